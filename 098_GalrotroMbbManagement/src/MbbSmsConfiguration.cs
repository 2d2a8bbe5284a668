/*
 * Holds the SMS settings read for one device. The device id is fixed at construction, and
 * SetMbnSmsConfiguration copies the service centre address, highest message index and format from
 * the API object.
 */
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// SMS configuration of a device: service centre address, message format and storage size.
    /// </summary>
    internal class MbbSmsConfiguration
    {
        public MbbSmsConfiguration(string deviceId)
        {
            this.DeviceId = deviceId;
            this.ServiceCenterAddress = string.Empty;
            this.Error = MbnError.E_MBN_OK;
        }

        /// <summary>
        /// This method leaves IsValid and Error exactly as they were.
        /// </summary>
        internal void SetMbnSmsConfiguration(IMbnSmsConfiguration configuration)
        {
            this.ServiceCenterAddress = configuration.ServiceCenterAddress;
            this.MaxMessageIndex = configuration.MaxMessageIndex;
            this.SmsFormat = configuration.SmsFormat;
        }

        public string DeviceId { get; private set; }
        public string ServiceCenterAddress { get; private set; }
        public uint MaxMessageIndex { get; private set; }
        public MBN_SMS_FORMAT SmsFormat { get; private set; }
        public bool IsValid { get; internal set; }
        public MbnError Error { get; internal set; }
    }
}
