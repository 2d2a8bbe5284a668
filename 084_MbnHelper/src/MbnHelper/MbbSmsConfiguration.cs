/*
 * Holds one device's SMS settings, copied from an IMbnSmsConfiguration object, for the device id
 * given at construction. SetMbnSMSConfiguration copies the service centre address, the highest
 * message index and the format. It leaves IsValid and Error untouched, so the code that reads the
 * configuration has to set them itself.
 */
using System;
using MbnApi;
using System.Diagnostics;

namespace MbnHelper
{
    /// <summary>
    /// SMS settings of a device as read from IMbnSmsConfiguration; IsValid and Error are set by
    /// the reader.
    /// </summary>
    internal class MbbSmsConfiguration
    {
        internal MbbSmsConfiguration(string deviceId)
        {
            this.m_DeviceID = deviceId;
        }

        internal void SetMbnSMSConfiguration(IMbnSmsConfiguration smsConfiguration)
        {
            this.m_ServiceCenterAddress = smsConfiguration.ServiceCenterAddress;
            this.m_MaxMessageIndex = (int)smsConfiguration.MaxMessageIndex;
            // The format is a numeric cast of the API value; before any read the snapshot holds an
            // empty address, index 0 and format NONE.
            this.m_SmsFormat = (MbbSmsFormat)smsConfiguration.SmsFormat;
        }

        public string ServiceCenterAddress { get { return this.m_ServiceCenterAddress; } }

        public int MaxMessageIndex { get { return this.m_MaxMessageIndex; } }

        public MbbSmsFormat SmsFormat { get { return this.m_SmsFormat; } }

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

        private string m_ServiceCenterAddress = string.Empty;
        private int m_MaxMessageIndex;
        private MbbSmsFormat m_SmsFormat = MbbSmsFormat.NONE;
        private string m_DeviceID = string.Empty;
        private bool m_IsValid;
        private MbnError m_Error;
    }
}
