/*
 * Defines the XML messages exchanged with the device for profile and device operations, each with
 * a QuickStart root element. The constructors of the request wrappers build the chain Profiles or
 * Device, then Request, then a single operation element, so a new instance serializes directly
 * into a request such as QuickStart/Device/Request/Reboot. Response wrappers are filled by
 * deserialization, with the payload under Response and any device error under Error.
 * VfQuickStartDeviceResponseSelect.Convert then maps a device select payload, together with
 * capability flags from a QsDevice, into the internal QuickStartDeviceData.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    /// <summary>
    /// Request wrapper for reading profiles, which serializes to QuickStart/Profiles/Request/Select
    /// with an empty Select element.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartProfilesRequestSelect
    {
        public VfQuickStartProfilesRequestSelect()
        {
            // Every level is created here because XmlSerializer leaves out null reference
            // properties. A missing link would drop the Select element, and the request would name
            // no operation.
            profiles = new QuickStartProfiles();
            profiles.Request = new QuickStartProfilesRequest();
            profiles.Request.Select = new QuickStartProfilesRequestSelect();
        }
        [XmlElement(ElementName = "Profiles")]
        public QuickStartProfiles profiles { get; set; }
    }

    /// <summary>
    /// Filled by deserializing a device reply: profiles.Response.Select carries the profile list,
    /// and Error is set only when the reply contains an Error element.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartProfilesResponseSelect
    {
        [XmlElement(ElementName = "Profiles")]
        public QuickStartProfiles profiles { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }

    /// <summary>
    /// Request wrapper for writing a profile, which serializes to
    /// QuickStart/Profiles/Request/Update/Profile.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartProfilesRequestUpdate
    {
        public VfQuickStartProfilesRequestUpdate()
        {
            profiles = new QuickStartProfiles();
            profiles.Request = new QuickStartProfilesRequest();
            profiles.Request.Update = new QuickStartProfilesRequestUpdate();
            // The empty QsProfile is created up front so that callers can set its fields directly
            // before serializing.
            profiles.Request.Update.profile = new global::Quickstartsdk.Level0.QsProfile();
        }    
        [XmlElement(ElementName = "Profiles")]
        public QuickStartProfiles profiles { get; set; }
    }


    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartProfilesResponseUpdate
    {
        [XmlElement(ElementName = "Profiles")]
        public QuickStartProfiles profiles { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }


    /// <summary>
    /// One envelope serves both directions: requests fill Request and replies fill Response, and
    /// whichever is null is left out of the XML.
    /// </summary>
    public class QuickStartProfiles
    {
        [XmlElement]
        public QuickStartProfilesRequest Request { get; set; }
        [XmlElement]
        public QuickStartProfilesResponse Response { get; set; }
    }

    /// <summary>
    /// Each Vf profile wrapper sets only one of these properties, so the serialized request carries
    /// a single operation element.
    /// </summary>
    public class QuickStartProfilesRequest
    {
        [XmlElement]
        public QuickStartProfilesRequestSelect Select { get; set; }
        [XmlElement]
        public QuickStartProfilesRequestCreate Create { get; set; }
        [XmlElement]
        public QuickStartProfilesRequestDelete Delete { get; set; }
        [XmlElement]
        public QuickStartProfilesRequestUpdate Update { get; set; }
    }

    public class QuickStartProfilesResponse
    {
        [XmlElement]
        public QuickStartProfilesResponseSelect Select { get; set; }
        [XmlElement]
        public QuickStartProfilesResponseCreate Create { get; set; }
        [XmlElement]
        public QuickStartProfilesResponseDelete Delete { get; set; }
        [XmlElement]
        public QuickStartProfilesResponseUpdate Update { get; set; }
    }

    /// <summary>
    /// Empty marker types serialize as empty elements, and the presence of the element alone
    /// selects the operation.
    /// </summary>
    public class QuickStartProfilesRequestSelect
    {
    }

    public class QuickStartProfilesResponseSelect
    {
        /// <summary>
        /// XmlElement on a list maps each QsProfile to a repeated Profile element directly inside
        /// Select, with no wrapping list element.
        /// </summary>
        [XmlElement(ElementName = "Profile")]
        public List<global::Quickstartsdk.Level0.QsProfile> profile { get; set;}
    }

    public class QuickStartProfilesRequestCreate
    {
    }

    public class QuickStartProfilesResponseCreate
    {
    }

    public class QuickStartProfilesRequestDelete
    {
    }

    public class QuickStartProfilesResponseDelete
    {
    }
            
    public class QuickStartProfilesRequestUpdate
    {
        [XmlElement(ElementName = "Profile")]
        public global::Quickstartsdk.Level0.QsProfile profile { get; set; }
    }

    public class QuickStartProfilesResponseUpdate
    {
    }

    /// <summary>
    /// Request wrapper for reading device information, which serializes to
    /// QuickStart/Device/Request/Select.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartDeviceRequestSelect
    {
        public VfQuickStartDeviceRequestSelect()
        {
            device = new QuickStartDevice();
            device.Request = new QuickStartDeviceRequest();
            device.Request.Select = new QuickStartDeviceRequestSelect();
        }

        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
    }

    /// <summary>
    /// Deserialized reply to the device select request; the data that Convert reads sits under
    /// device.Response.Select.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartDeviceResponseSelect
    {
        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }

        /// <summary>
        /// Convert xml deserialized response to sdk internal data type 
        /// </summary>
        internal global::Quickstartsdk.Level0.QuickStartDeviceData Convert(global::Quickstartsdk.Level0.QsDevice supportedDevice)
        {
            // Expects deserialization to have populated device.Response.Select. A reply without
            // that element leaves it null, and the dereferences below throw
            // NullReferenceException.
            global::Quickstartsdk.Level0.QuickStartDeviceData _deviceData = new global::Quickstartsdk.Level0.QuickStartDeviceData();
            _deviceData.Manufacturer = device.Response.Select.Manufacturer;
            _deviceData.Model = device.Response.Select.Model;
            _deviceData.IMEI =                device.Response.Select.Imei;
            // The select reply carries no SIM identifiers, so IMSI, ICCID and Msisdn are set to
            // empty strings instead of being left null.
            _deviceData.IMSI =                string.Empty;
            _deviceData.ICCID = string.Empty;
            _deviceData.Msisdn = string.Empty;
            _deviceData.SecurityEnabled = supportedDevice.SecurityEnabled;
            // Wi-Fi availability comes from the QsDevice passed in, not from the device reply.
            _deviceData.IsWiFiAvailible = supportedDevice.IsWiFiAvailable;
            // The firmware version from the reply becomes the software version in the SDK data.
            _deviceData.SoftwareVersion = device.Response.Select.FwVersion;
            _deviceData.SecurityEnabled = false;

            // Each listed technology is ORed into one flags value; for example, a list holding A
            // and B yields A | B, and an empty list leaves the enum's default value. The
            // SupportedRadioAccessTechnology element and its list must both be present, otherwise
            // the loop throws NullReferenceException.
            foreach (JalnetiaRadioAccessPreference rat in device.Response.Select.SupportedRadioAccessTechnology.RadioAccessPreference)
            {
                _deviceData.SupportedRadioAccessPreference |= rat;                
            }
            // The current technology is copied as a single value, without combining.
            _deviceData.SelectedRndisRadioAccessPreference = device.Response.Select.CurrentRadioAccessTechnology;

            return _deviceData;
        }
    }

    public class QuickStartDeviceRequestSelect
    {
    }

    /// <summary>
    /// Payload of a device select reply, where each property maps to a child element of the same
    /// name. For enum-typed properties, the element text must match a serialized enum value,
    /// otherwise XmlSerializer fails with InvalidOperationException.
    /// </summary>
    public class QuickStartDeviceResponseSelect
    {
        [XmlElement]
        public string Language { get; set; }
        [XmlElement]
        public string lanIpAddress { get; set; }
        [XmlElement]
        public string lanDomainName { get; set; }
        [XmlElement]
        public string SerialNumber { get; set; }
        [XmlElement]
        public SupportedConnectionModes SupportedConnectionMode { get; set; }
        /// <summary>
        /// SupportedFeatures elements are repeated, each holding one string, with no wrapping
        /// element.
        /// </summary>
        [XmlElement]
        public List<string> SupportedFeatures { get; set; }
        [XmlElement]
        public string SKU { get; set; }
        [XmlElement]
        public string WebUIProductName { get; set; }
        [XmlElement]
        public string Manufacturer { get; set; }
        [XmlElement]
        public string Model { get; set; }
        [XmlElement]
        public string Imei { get; set; }
        [XmlElement]
        public string HwVersion { get; set; }
        [XmlElement]
        public string FwVersion { get; set; }
        [XmlElement]
        public string HTTPAPPIVersion { get; set; }
        [XmlElement]
        public Radio Radio { get; set; }
        [XmlElement]
        public SupportedRadioAccessTechnologies SupportedRadioAccessTechnology { get; set; }
        [XmlElement]
        public JalnetiaRadioAccessPreference CurrentRadioAccessTechnology { get; set; }
        [XmlElement]
        public OperatorSelectionMode OperatorSelectionMode { get; set; }
        [XmlElement(ElementName = "ConnectionMode")]
        public global::Quickstartsdk.Level1.Galrotro.ConnectionMode ConnectionMode { get; set; }

        [XmlElement]
        public RoamingConnectMode RoamingConnectMode { get; set; }
    }

    
    /// <summary>
    /// Unlike the other device request wrappers, this one also declares Error; it stays null on a
    /// request and is left out of the XML.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartDeviceRequestUpdate
    {
        public VfQuickStartDeviceRequestUpdate()
        {
            device = new QuickStartDevice();
            device.Request = new QuickStartDeviceRequest();
            device.Request.Update = new QuickStartDeviceRequestUpdate();
        }

        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }

    public class QuickStartDeviceRequestUpdate
    {
    }

    /// <summary>
    /// This type is both a root wrapper and the type of QuickStartDeviceResponse.Update. When it is
    /// nested, XmlRoot is ignored, and the element is named Update with its own Device and Error
    /// children.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class QuickStartDeviceResponseUpdate
    {
        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }

    /// <summary>
    /// The Disconnect, Connect, Reboot, ResetDataCounters and RestoreFactorySettings wrappers
    /// repeat the Select pattern. Each constructor sets only its own operation element under
    /// Device/Request, and each matching response type can act as a root or as a nested element.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartDeviceRequestDisconnect
    {
        public VfQuickStartDeviceRequestDisconnect()
        {
            device = new QuickStartDevice();
            device.Request = new QuickStartDeviceRequest();
            device.Request.Disconnect = new QuickStartDeviceRequestDisconnect();
        }

        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
    public class QuickStartDeviceRequestDisconnect
    {
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class QuickStartDeviceResponseDisconnect
    {
        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartDeviceRequestConnect
    {
        public VfQuickStartDeviceRequestConnect()
        {
            device = new QuickStartDevice();
            device.Request = new QuickStartDeviceRequest();
            device.Request.Connect = new QuickStartDeviceRequestConnect();
        }

        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
    public class QuickStartDeviceRequestConnect
    {
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class QuickStartDeviceResponseConnect
    {
        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }


    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartDeviceRequestReboot
    {
        public VfQuickStartDeviceRequestReboot()
        {
            device = new QuickStartDevice();
            device.Request = new QuickStartDeviceRequest();
            device.Request.Reboot = new QuickStartDeviceRequestReboot();
        }

        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
    public class QuickStartDeviceRequestReboot
    {
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class QuickStartDeviceResponseReboot
    {
        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartDeviceRequestResetDataCounters
    {
        public VfQuickStartDeviceRequestResetDataCounters()
        {
            device = new QuickStartDevice();
            device.Request = new QuickStartDeviceRequest();
            device.Request.ResetDataCounters = new QuickStartDeviceRequestResetDataCounters();
        }

        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
    public class QuickStartDeviceRequestResetDataCounters
    {
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class QuickStartDeviceResponseResetDataCounters
    {
        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartDeviceRequestRestoreFactorySettings
    {
        public VfQuickStartDeviceRequestRestoreFactorySettings()
        {
            device = new QuickStartDevice();
            device.Request = new QuickStartDeviceRequest();
            device.Request.RestoreFactorySettings = new QuickStartDeviceRequestRestoreFactorySettings();
        }

        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
    public class QuickStartDeviceRequestRestoreFactorySettings
    {
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class QuickStartDeviceResponseRestoreFactorySettings
    {
        [XmlElement(ElementName = "Device")]
        public QuickStartDevice device { get; set; }
        [XmlElement]
        public QuickStartError Error { get; set; }
    }

    /// <summary>
    /// Device envelope: requests fill Request and replies fill Response, and a null side is left
    /// out of the XML.
    /// </summary>
    public class QuickStartDevice
    {
        [XmlElement]
        public QuickStartDeviceRequest Request { get; set; }
        [XmlElement]
        public QuickStartDeviceResponse Response { get; set; }
    }
    /// <summary>
    /// Each Vf device wrapper fills exactly one of these properties.
    /// </summary>
    public class QuickStartDeviceRequest
    {
        [XmlElement]
        public QuickStartDeviceRequestSelect Select { get; set; }
        [XmlElement]
        public QuickStartDeviceRequestUpdate Update { get; set; }
        [XmlElement]
        public QuickStartDeviceRequestConnect Connect { get; set; }
        [XmlElement]
        public QuickStartDeviceRequestDisconnect Disconnect { get; set; }
        [XmlElement]
        public QuickStartDeviceRequestReboot Reboot { get; set; }
        [XmlElement]
        public QuickStartDeviceRequestResetDataCounters ResetDataCounters { get; set; }
        [XmlElement]
        public QuickStartDeviceRequestRestoreFactorySettings RestoreFactorySettings { get; set; }
    }
    public class QuickStartDeviceResponse
    {
        [XmlElement]
        public QuickStartDeviceResponseSelect Select { get; set; }
        [XmlElement]
        public QuickStartDeviceResponseUpdate Update { get; set; }
        [XmlElement]
        public QuickStartDeviceResponseConnect Connect { get; set; }
        [XmlElement]
        public QuickStartDeviceResponseDisconnect Disconnect { get; set; }
        [XmlElement]
        public QuickStartDeviceResponseReboot Reboot { get; set; }
        [XmlElement]
        public QuickStartDeviceResponseResetDataCounters ResetDataCounters { get; set; }
        [XmlElement]
        public QuickStartDeviceResponseRestoreFactorySettings RestoreFactorySettings { get; set; }
    }
    /// <summary>
    /// Holds the repeated RadioAccessPreference elements that Convert ORs into a single flags
    /// value.
    /// </summary>
    public class SupportedRadioAccessTechnologies
    {
        [XmlElement(ElementName = "RadioAccessPreference")]
        public List<JalnetiaRadioAccessPreference> RadioAccessPreference { get; set; }
    }
}
