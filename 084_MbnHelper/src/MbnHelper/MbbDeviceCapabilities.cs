/*
 * Holds a snapshot of one device's interface capabilities. Until SetMbnInterfaceCapabilities
 * copies them in from an MBN_INTERFACE_CAPS, each value reads as its None, Unknown or empty
 * default. After that, the getters return the copied values.
 */
namespace MbnHelper  {
	using System;
	using System.Diagnostics;
	using MbnApi;

	/* Description of the device capabilities */
	internal class MbbDeviceCapabilities {
		private MbbCellularClass m_CellularClass = MbbCellularClass.None;
		private MbbVoiceClass m_VoiceClass = MbbVoiceClass.None;
		private MbnApiDataClass m_DataClass = MbnApiDataClass.Unknown;
		private String m_CustomDataClass = String.Empty;
		private MbbBandClass m_gsmBandClass = MbbBandClass.BandClass_NONE;
		private MbbBandClass m_cdmaBandClass = MbbBandClass.BandClass_NONE;
		private String m_CustomBandClass = String.Empty;

		private MbbSmsCaps m_SMSCaps = MbbSmsCaps.NONE;
		private MbbCtrlClass m_ControlCaps = MbbCtrlClass.NONE;

		private String m_DeviceID = String.Empty;
		private String m_Manufacturer = String.Empty;
		private String m_Model = String.Empty;
		private String m_FirmwareInfo = String.Empty;

		public MbbDeviceCapabilities() {
		}

		/// <summary>
		/// Numeric class fields are cast directly onto local enums, so those enums must share the
		/// API's numbering; only the data class goes through the converter. Strings are copied as
		/// given and replace the empty defaults. Each group is logged as it is copied.
		/// </summary>
		internal void SetMbnInterfaceCapabilities(MBN_INTERFACE_CAPS mbnInterfaceCapabilities)
		{
			m_CellularClass = (MbbCellularClass)mbnInterfaceCapabilities.cellularClass;
			m_VoiceClass = (MbbVoiceClass)mbnInterfaceCapabilities.voiceClass;
			MbnHelperLogger.Log(TraceLevel.Info, "INC: Capabilities.m_CellularClass={0};.m_VoiceClass={1}", m_CellularClass.ToString(), m_VoiceClass.ToString());

			m_DataClass = MbnApiConverter.DataClassFromApi((MBN_DATA_CLASS)mbnInterfaceCapabilities.dataClass);
			m_CustomDataClass = mbnInterfaceCapabilities.customDataClass;
			MbnHelperLogger.Log(TraceLevel.Info, "INC: Capabilities.m_DataClass={0};.m_CustomDataClass={1}", m_DataClass.ToString(), m_CustomDataClass);

			m_gsmBandClass = (MbbBandClass)mbnInterfaceCapabilities.gsmBandClass;
			m_cdmaBandClass = (MbbBandClass)mbnInterfaceCapabilities.cdmaBandClass;
			MbnHelperLogger.Log(TraceLevel.Info, "INC: Capabilities.m_gsmBandClass={0};.m_cdmaBandClass={1}", m_gsmBandClass.ToString(), m_cdmaBandClass.ToString());
			m_CustomBandClass = mbnInterfaceCapabilities.customBandClass;

			m_SMSCaps = (MbbSmsCaps)mbnInterfaceCapabilities.smsCaps;
			MbnHelperLogger.Log(TraceLevel.Info, "INC: Capabilities.m_CustomBandClass={0};.m_SMSCaps={1}", m_CustomBandClass, m_SMSCaps.ToString());

			m_ControlCaps = (MbbCtrlClass)mbnInterfaceCapabilities.controlCaps;
			m_DeviceID = mbnInterfaceCapabilities.deviceID;
			MbnHelperLogger.Log(TraceLevel.Info, "INC: Capabilities.m_ControlCaps={0};.m_DeviceID={1}", m_ControlCaps.ToString(), m_DeviceID.ToString());

			m_Manufacturer = mbnInterfaceCapabilities.manufacturer;
			m_Model = mbnInterfaceCapabilities.model;
			m_FirmwareInfo = mbnInterfaceCapabilities.firmwareInfo;
			MbnHelperLogger.Log(TraceLevel.Info, "INC: Capabilities.m_Manufacturer={0};.m_Model={1};m_FirmwareInfo={2}", m_Manufacturer, m_Model, m_FirmwareInfo);
		}

		internal MbbCellularClass CellularClass {
			get { return m_CellularClass; }
		}

		internal MbbVoiceClass VoiceClass {
			get { return m_VoiceClass; }
		}

		public MbnApiDataClass DataClass {
			get { return m_DataClass; }
		}

		public string CustomDataClass {
			get { return m_CustomDataClass; }
		}

		internal MbbBandClass GsmBandClass {
			get { return m_gsmBandClass; }
		}

		internal MbbBandClass CdmaBandClass {
			get { return m_cdmaBandClass; }
		}

		internal string CustomBandClass {
			get { return m_CustomBandClass; }
		}

		internal MbbSmsCaps SmsCaps {
			get { return m_SMSCaps; }
		}

		internal MbbCtrlClass ControlCaps {
			get { return m_ControlCaps; }
		}

		public String DeviceId {
			get { return m_DeviceID; }
		}

		/// <summary>
		/// Read by MbbDevice.GetMfr, which upper-cases it for substring matching.
		/// </summary>
		public String Manufacturer {
			get { return m_Manufacturer; }
		}

		/// <summary>
		/// Used by MbbDevice.GetMfr as a fallback when the manufacturer text matches nothing.
		/// </summary>
		public String Model {
			get { return m_Model; }
		}

		public String FirmwareInfo {
			get { return m_FirmwareInfo; }
		}
	}
}
