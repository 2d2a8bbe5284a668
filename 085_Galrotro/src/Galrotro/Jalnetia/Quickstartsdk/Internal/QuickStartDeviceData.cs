/*
 * Internal holder of device identity, version and capability values with no behavior of its own.
 * GalvorioRndisDeviceHandler.GetRndisDeviceInfo returns one produced by converting the device's
 * information reply.
 */
using System.Net.NetworkInformation;
using CommonObjects.Level0;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    internal class QuickStartDeviceData
    {
        /// <summary>
        /// Properties keep their defaults (null strings, false flags, default enum values) unless a
        /// converter assigns them. No property is validated here.
        /// </summary>
        internal string DeviceName { get; set; }
        internal string SerialNumber { get; set; }
        internal string IMEI { get; set; }
        internal string IMSI { get; set; }
        internal string ICCID { get; set; }
        internal string Msisdn { get; set; }
        internal string Model { get; set; }
        internal string Manufacturer { get; set; }
        internal string FirmwareVersion { get; set; }
        internal string HardwareVersion { get; set; }
        internal string SoftwareVersion { get; set; }
        internal string WebserverVersion { get; set; }
        internal string Uptime { get; set; }
        internal string MacAddress1 { get; set; }
        internal string MacAddress2 { get; set; }
        internal string ProductFamily { get; set; }
        internal string Classify { get; set; }
        internal Contracts.JalnetiaRadioAccessPreference SelectedRndisRadioAccessPreference { get; set; } //preferrence for network selection (4G/4G4G,4G3G,3G only, etc..)
        internal Contracts.JalnetiaRadioAccessPreference SupportedRadioAccessPreference { get; set; } //possible JalnetiaRadioAccessPreference values that can be choosen supported by device
        internal bool SecurityEnabled { get; set; }
        internal bool IsWiFiAvailible { get; set; }
    }
}
