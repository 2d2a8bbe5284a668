/*
 * Holds a snapshot of one WAN device, filled by Mobile's mapper. Read-only fields describe the
 * hardware. Settable ones (DisableOnExit, EnableOnStart, Index, IsDefault, SavePin,
 * PreferredConnection) can be changed by the caller and written back through Update. Update finds
 * the backend device by HardwareID through Mobile.QualaliaApi, so Mobile.GetApi must have
 * succeeded first.
 */
using System;
using Galrotro.Data;
using QUALALIA;
using System.Collections.ObjectModel;

namespace Galrotro.MisaliaApi
{
    public class MobileDevice : Contracts.IMobileDevice
    {
        public MobileDevice() { }
        /// <summary>
        /// The mapper never sets DisableOnExit, EnableOnStart, Index, IsCurrent or IsDefault, so
        /// they stay false or 0 until a caller assigns them.
        /// </summary>
        public MobileDevice(
            Contracts.ActivityMode activityStatus,
            string driverVersion,
            string firmwareVersion,
            string hardwareID,
            Guid id,
            string imei,
            string manufacturer,
            string model,
            string name,
            string pinCode,
            bool savePin,
            Contracts.PreferredWanConnection preferred,
            Contracts.DeviceType devType
            )
        {
            ActivityStatus = activityStatus;
            DriverVersion = driverVersion;
            FirmwareVersion = firmwareVersion;
            HardwareID = hardwareID;
            Id = id;
            IMEI = imei;
            Manufacturer = manufacturer;
            Model = model;
            Name = name;
            PinCode = pinCode;
            SavePin = savePin;
            PreferredConnection = preferred;
            SuppConnPrefs = Contracts.PreferredWanConnection.Ask; // Backend dont provide this information
            Type = devType;
        }

        #region IMobileDevice

        public Contracts.ActivityMode ActivityStatus { get; private set; }
        public bool DisableOnExit { get; set; }
        public string DriverVersion { get; private set; }
        public bool EnableOnStart { get; set; }
        public string FirmwareVersion { get; private set; }
        public string HardwareID { get; private set; }
        public Guid Id { get; private set; }
        public string IMEI { get; private set; }
        public int Index { get; set; }
        /// <summary>
        /// Settable, but Update does not copy it back.
        /// </summary>
        public bool IsCurrent { get; set; }
        public bool IsDefault { get; set; }
        public string Manufacturer { get; private set; }
        public string Model { get; private set; }
        public string Name { get; private set; }
        public string PinCode { get; private set; }
        public Contracts.PreferredWanConnection PreferredConnection { get; set; }
        public bool SavePin { get; set; }
        public Contracts.PreferredWanConnection SuppConnPrefs { get; private set; }
        public Contracts.DeviceType Type { get; private set; }

        public override string ToString()
        {
            return "TBD";
        }

        /// <summary>
        /// Copies the caller-settable values onto the first backend device whose HardwareID
        /// matches, then returns.
        /// </summary>
        public void Update()
        {
            ReadOnlyCollection<WanDevice> wanDevices = Mobile.QualaliaApi.ICS.GetClonedDevices().AsReadOnly();
            foreach (WanDevice device in wanDevices)
            {
                if (device.HardwareID == HardwareID)
                {
                    device.DisableOnExit = DisableOnExit;
                    device.EnableOnStart = EnableOnStart;
                    device.Index = Index;
                    device.IsDefault = IsDefault;
                    device.SavePin = SavePin;
                    // Casts between the two PreferredWanConnection enums by numeric value.
                    device.PreferredConnection = (PreferredWanConnection)PreferredConnection;
                    return;
                }
            }
            // Reached only when no device has this HardwareID, for example when it was removed
            // after this snapshot was taken.
            throw new System.ApplicationException("Device " + HardwareID + " not found");
        }

        #endregion
    }
}
