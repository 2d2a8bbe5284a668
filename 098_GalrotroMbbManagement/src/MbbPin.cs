/*
 * Describes one PIN of a device: its type, mode, format and allowed length range, copied from a
 * native IMbnPin by SetPIN. SetPIN does not touch DeviceId, IsValid or Error; they are set
 * separately through their internal setters.
 */
using System.Linq;
using System.Text;
using MbnApi;

namespace Galrotro.MbbManagement
{
    internal class MbbPin : IMbbPin, IMbbObject
    {
        private string m_DeviceID = string.Empty;
        private MbbPinFormat m_pinFormat;
        private int m_pinLengthMax;
        private int m_pinLengthMin;
        private MbbPinMode m_pinMode;
        private MbbPinType m_pinType;

        private bool m_IsValid;
        private MbnError m_Error;

        public MbbPin() { }

        /// <summary>
        /// PIN must not be null, since its properties are read without a check. The lengths are
        /// cast to int, and the enums keep the native numeric values.
        /// </summary>
        internal void SetPIN(MbnApi.IMbnPin PIN)
        {
            this.m_pinFormat = (MbbPinFormat)PIN.PinFormat;
            this.m_pinLengthMax = (int)PIN.PinLengthMax;
            this.m_pinLengthMin = (int)PIN.PinLengthMin;
            this.m_pinMode = (MbbPinMode)PIN.PinMode;
            this.m_pinType = (MbbPinType)PIN.pinType;
        }

        public MbbPinFormat PinFormat { get { return this.m_pinFormat; } }
        public int MaxPinLength { get { return this.m_pinLengthMax; } }
        public int MinPinLength { get { return this.m_pinLengthMin; } }
        public MbbPinMode PinMode { get { return this.m_pinMode; } }
        public MbbPinType PinType { get { return this.m_pinType; } }

        /// <summary> The device ID where this PIN belongs to </summary>
        public string DeviceId { get { return this.m_DeviceID; } internal set { this.m_DeviceID = value; } }

        public bool IsValid { get { return this.m_IsValid; } internal set { this.m_IsValid = value; } }
        public MbnError Error { get { return this.m_Error; } internal set { this.m_Error = value; } }

        /// <summary>
        /// Includes type, mode, format and device id but not the length limits; the text starts
        /// with the literal label "MbbDevice =&gt;".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("MbbDevice => "));
            sb.Append("pinType:"); sb.Append(this.PinType);
            sb.Append("; PinMode:"); sb.Append(this.PinMode);
            sb.Append("; PinFormat:"); sb.Append(this.PinFormat);
            sb.Append("; DeviceID:"); sb.Append(this.DeviceId);

            return sb.ToString();
        }
    }
}
