/*
 * Holds a PIN description read from an IMbnPin: format, length limits, mode and type, with the
 * mode converted and the rest cast onto local types. Device id, validity and error are set
 * separately and default to empty, false and E_MBN_OK.
 */
namespace MbnHelper {
	using System;
	using System.Text;
	using MbnApi;

	/* Contains all the information on the PIN */
	internal class MbbPin {
		private MbbPinFormat m_pinFormat;
		private int m_pinLengthMax;
		private int m_pinLengthMin;
		private MbnApiPinMode m_pinMode;
		private MbbPinType m_pinType;

		private String m_DeviceID = String.Empty;
		private bool m_IsValid = false;
		private MbnError m_Error = MbnError.E_MBN_OK;

		public MbbPin() {
		}

		/// <summary>
		/// Overwrites only the five PIN fields; device id, validity and error keep their values.
		/// </summary>
		internal void LoadValuesFromInterface(IMbnPin PIN) {
			m_pinFormat = (MbbPinFormat)PIN.PinFormat;
			m_pinLengthMax = (int)PIN.PinLengthMax;
			m_pinLengthMin = (int)PIN.PinLengthMin;
        
			m_pinMode = MbnApiConverter.PinModeFromApi(PIN.PinMode);
			m_pinType = (MbbPinType)PIN.pinType;
		}

		internal MbbPinFormat PinFormat {
			get { return m_pinFormat; }
		}

		public Int32 MaxPinLength {
			get { return m_pinLengthMax; }
		}

		public Int32 MinPinLength {
			get { return m_pinLengthMin; }
		}

		public MbnApiPinMode PinMode {
			get { return m_pinMode; }
		}

		internal MbbPinType PinType {
			get { return m_pinType; }
		}

		public String DeviceId {
			get { return m_DeviceID; }
			internal set { m_DeviceID = value; }
		}

		public bool IsValid {
			get { return m_IsValid; }
			internal set { m_IsValid = value; }
		}

		public MbnError Error {
			get { return m_Error; }
			internal set { m_Error = value; }
		}

		/// <summary>
		/// The output covers type, mode, format and device id, under a fixed leading label.
		/// </summary>
		public override String ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("MbbDevice => ");
			sb.Append("pinType:");
			sb.Append(PinType);
			sb.Append("; PinMode:");
			sb.Append(PinMode);
			sb.Append("; PinFormat:");
			sb.Append(PinFormat);
			sb.Append("; DeviceID:");
			sb.Append(DeviceId);
			return sb.ToString();
		}
	}
}
