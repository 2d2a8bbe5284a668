/*
 * Holds a snapshot of a device's interface capabilities, copied from the native MBN_INTERFACE_CAPS
 * structure and exposed through read-only properties. SetMbnInterfaceCapabilities is the only
 * writer. Until it runs, the string values are empty and the enum values hold their zero defaults.
 * The enum fields are filled by plain casts, so the native numeric values pass through unchanged.
 */
using MbnApi;

namespace Galrotro.MbbManagement
{
    internal class MbbDeviceCapabilities : IMbbDeviceCapabilities
    {
        /// <summary>
        /// Cellular, voice, data, band, SMS and control values as cast from the native caps; the
        /// GSM and CDMA bands share the MbbBandClass type.
        /// </summary>
        private MbbCellularClass m_CellularClass;
        private MbbVoiceClass m_VoiceClass;
        private MbbDataClass m_DataClass;
        /// <summary>
        /// The string fields default to empty rather than null, so reads before
        /// SetMbnInterfaceCapabilities return an empty string.
        /// </summary>
        private string m_CustomDataClass = string.Empty;
        private MbbBandClass m_gsmBandClass;
        private MbbBandClass m_cdmaBandClass;
        private string m_CustomBandClass = string.Empty;
        private MbbSmsCaps m_SMSCaps;
        private MbbCtrlClass m_ControlCaps;
        private string m_DeviceID = string.Empty;
        private string m_Manufacturer = string.Empty;
        private string m_Model = string.Empty;
        private string m_FirmwareInfo = string.Empty;

        public MbbDeviceCapabilities() { }

        /// <summary>
        /// Each call overwrites every field from the given struct. Strings are copied as they are,
        /// so a null native string replaces the empty default.
        /// </summary>
        internal void SetMbnInterfaceCapabilities(MbnApi.MBN_INTERFACE_CAPS mbnInterfaceCapabilities)
        {
            this.m_CellularClass = (MbbCellularClass)mbnInterfaceCapabilities.cellularClass;
            this.m_VoiceClass = (MbbVoiceClass)mbnInterfaceCapabilities.voiceClass;
            this.m_DataClass = (MbbDataClass)mbnInterfaceCapabilities.dataClass;
            this.m_CustomDataClass = mbnInterfaceCapabilities.customDataClass;
            this.m_gsmBandClass = (MbbBandClass)mbnInterfaceCapabilities.gsmBandClass;
            this.m_cdmaBandClass = (MbbBandClass)mbnInterfaceCapabilities.cdmaBandClass;
            this.m_CustomBandClass = mbnInterfaceCapabilities.customBandClass;
            this.m_SMSCaps = (MbbSmsCaps)mbnInterfaceCapabilities.smsCaps;
            this.m_ControlCaps = (MbbCtrlClass)mbnInterfaceCapabilities.controlCaps;
            this.m_DeviceID = mbnInterfaceCapabilities.deviceID;
            this.m_Manufacturer = mbnInterfaceCapabilities.manufacturer;
            this.m_Model = mbnInterfaceCapabilities.model;
            this.m_FirmwareInfo = mbnInterfaceCapabilities.firmwareInfo;
        }

        public MbbCellularClass CellularClass { get { return this.m_CellularClass; } }
        public MbbVoiceClass VoiceClass { get { return this.m_VoiceClass; } }
        public MbbDataClass DataClass { get { return this.m_DataClass; } }
        public string CustomDataClass { get { return this.m_CustomDataClass; } }
        public MbbBandClass GsmBandClass { get { return this.m_gsmBandClass; } }
        public MbbBandClass CdmaBandClass { get { return this.m_cdmaBandClass; } }
        public string CustomBandClass { get { return this.m_CustomBandClass; } }
        public MbbSmsCaps SmsCaps { get { return this.m_SMSCaps; } }
        public MbbCtrlClass ControlCaps { get { return this.m_ControlCaps; } }
        public string DeviceId { get { return this.m_DeviceID; } }
        public string Manufacturer { get { return this.m_Manufacturer; } }
        public string Model { get { return this.m_Model; } }
        public string FirmwareInfo { get { return this.m_FirmwareInfo; } }

    }
}
