/*
 * Holds a snapshot of one PIN's state, type and remaining attempts taken from an MBN_PIN_INFO
 * record. SetPINInfo fills all three fields and logs them. UpdatePinState and UpdatePinType later
 * change one field each without a fresh record, while the getters and ToString only read.
 */
using System;
using MbnApi;
using System.Diagnostics;
using System.Text;

namespace MbnHelper
{
    internal class MbbPinInfo
    {
        private MbnApiPinState m_pinState;
        private MbbPinType m_pinType;

        /// <summary>
        /// Fields are assigned in order. If a conversion throws partway, the fields already set
        /// keep their new values and the later ones keep their old values. The exception is logged
        /// at Error level and not rethrown.
        /// </summary>
        internal void SetPINInfo(MBN_PIN_INFO PINInfo)
        {
            try
            {
                m_pinState = MbnApiConverter.PinStateFromApi(PINInfo.pinState);
                // The numeric pin type is cast straight to MbbPinType, so a value with no matching
                // enum member is kept as a bare number.
                m_pinType = (MbbPinType)PINInfo.pinType;
                this.m_AttemptsRemaining = PINInfo.attemptsRemaining;

                MbnHelperLogger.Log(TraceLevel.Info, "SetPinInfo:m_pinType={0},m_pinState={1},attemptsRemaining={2}",
                    this.m_pinType.ToString(), this.m_pinState.ToString(), this.m_AttemptsRemaining.ToString());
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }


        public MbnApiPinState PinState
        {
            get
            {
                return this.m_pinState;
            }
        }
        
        internal MbbPinType PinType
        {
            get
            {
                return this.m_pinType;
            }
        }

        /// <summary>
        /// Reads -1 until SetPINInfo stores a count from a record.
        /// </summary>
        private long  m_AttemptsRemaining = -1;
        
        public long AttemptsRemaining 
        {
            get
            {
                return this.m_AttemptsRemaining;
            }
        }

            /// <summary>
            /// Replaces only the state and leaves the pin type and attempt count as they were.
            /// </summary>
            internal void UpdatePinState(MbnApiPinState newState)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "PinState updated from MBN SDK logic to" + newState.ToString());

                this.m_pinState = newState;
            }


        internal void UpdatePinType(MbbPinType pinType)
        {
            m_pinType = pinType;
        }


        public override string ToString()
        {
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append("MbbPINInfo: ");
            sBuilder.Append(";AttemptsRemaining:");
            sBuilder.Append(this.AttemptsRemaining);
            sBuilder.Append(";pinType:");
            sBuilder.Append(this.PinType);
            sBuilder.Append(";pinState:");
            sBuilder.Append(this.PinState);
            return sBuilder.ToString();
        }

        public MbbPinInfo()
        {
		}
    }
}
