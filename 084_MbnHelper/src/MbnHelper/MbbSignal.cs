/*
 * Keeps the last signal strength reported for one device, taken from an IMbnSignal object that is
 * also read as IMbnInterface to get the device id. SetSignal reads the strength twice, once for
 * the log line and once for the stored value, then marks the snapshot valid with no error.
 */
using System;
using MbnApi;
using System.Diagnostics;

namespace MbnHelper
{
    /// <summary>
    /// Signal strength of a device as read from IMbnSignal: 0 to 31, or 99 when unknown.
    /// </summary>
    internal class MbbSignal
    {
        internal void SetSignal(IMbnSignal signal)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "INC: IMbnSignal:SignalStrength={0};InterfaceId={1}", signal.GetSignalStrength().ToString(), ((IMbnInterface)signal).InterfaceID);

            // The unsigned strength is cast to int; before the first SetSignal it reads 0 and
            // IsValid is false.
            this.m_SignalStrength = (int)signal.GetSignalStrength();
            this.m_DeviceID = ((IMbnInterface)signal).InterfaceID;

            this.IsValid = true;
            this.Error = MbnError.E_MBN_OK;
        }

        public int GetSignalStrength()
        {
            return this.m_SignalStrength;
        }

        public string DeviceId
        {
            get
            {
                return this.m_DeviceID;
            }

            internal set
            {
                this.m_DeviceID = value;
            }
        }

        public bool IsValid
        {
            get
            {
                return this.m_IsValid;
            }

            internal set
            {
                this.m_IsValid = value;
            }
        }

        public MbnError Error
        {
            get
            {
                return this.m_Error;
            }

            internal set
            {
                this.m_Error = value;
            }
        }

        private int m_SignalStrength;
        private string m_DeviceID = string.Empty;
        private bool m_IsValid;
        private MbnError m_Error;
    }
}
