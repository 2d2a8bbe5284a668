using System;

using Galrotro.Base.Contracts;

namespace Galrotro.Core.Internals.ProviderSelection
{
    /// <summary>
    /// Transient Class that holds infos about one currently plugged (hot spot) device
    /// </summary>
    internal class PluggedDevice
    {
        internal string LibraryName
        {
            get;
            private set;
        }

        // the id of the instance of the parent device for this adapter like USB & TI
        // the ids of parent instances building a tree with all other parents and finally the adapter
        // Quickstartsdk talks about DuplicateDeviceInstanceId, that is always the last listed ID
        internal string ParentInstanceId
        {
            get;
            private set;
        }

        // the id of the instance of this adapter like COM6
        // the ids of parent instances building a tree with all parents and finally the adapter
        // Quickstartsdk talks about DuplicateDeviceInstanceId, that is always the last listed ID
        internal string AdapterInstanceId
        {
            get;
            private set;
        }

        // the hardware id is the same for the same device but different for different devices with same driver
        internal string Model
        {
            get;
            private set;
        }

        // the name of device displayed
        internal string Name
        {
            get;
            private set;
        }

        // the producer of the driver
        internal string Manufacturer
        {
            get;
            private set;
        }

        // the actual com-port or empty (Alcatel/Lucent, Sierra MB, CDC etc)
        internal string ComPort
        {
            get;
            private set;
        }

        // driver version for LibUSB
        internal string DriverVersion
        {
            get;
            private set;
        }

        // GUID for NetAdapter, if accessible
        internal Guid NetAdapterId
        {
            get;
            private set;
        }

        // for WEB display
        internal IL0DeviceExtraInformationWebUi DeviceExtraInformationWebUi
        {
            get;
            private set;
        }

        // GSM SWITCH
        internal L0ImsiSwitchType ImsiSwitch
        {
            get;
            private set;
        }

        // Embedded MB
        internal bool Embedded
        {
            get;
            private set;
        }

        /// <summary>
        /// No argument is checked; null strings appear as empty text in ToString.
        /// </summary>
        internal PluggedDevice(
            string libraryName,
            string parentInstanceId,
            string adapterInstanceId,
            string model,
            string name,
            string manufacturer,
            string comPort,
            string driverVersion,
            Guid netAdapterId,
            IL0DeviceExtraInformationWebUi deviceExtraInformationWebUi,
            L0ImsiSwitchType imsiSwitch,
            bool embedded
        )
        {
            LibraryName = libraryName;
            ParentInstanceId = parentInstanceId;
            AdapterInstanceId = adapterInstanceId;
            Model = model;
            Name = name;
            Manufacturer = manufacturer;
            ComPort = comPort;
            DriverVersion = driverVersion;
            NetAdapterId = netAdapterId;
            DeviceExtraInformationWebUi = deviceExtraInformationWebUi;
            ImsiSwitch = imsiSwitch;
            Embedded = embedded;
        }

        /// <summary>
        /// NetAdapterId, extra web info, IMSI switch and Embedded are left out of this text.
        /// </summary>
        public override string ToString()
        {
            string res = "PluggedDevice Model:" + Model;
            res += ";Name:" + Name;
            res += ";LibraryName:" + LibraryName;
            res += ";ParentId:" + ParentInstanceId;
            res += ";AdapterId:" + AdapterInstanceId;
            res += ";Manufacturer:" + Manufacturer;
            res += ";ComPort:" + ComPort;
            res += ";DriverVersion:" + DriverVersion;
            return res;
        }
    }
}
