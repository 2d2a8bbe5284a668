using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Contract for sending, receiving and deleting SMS messages.
    /// </summary>
    public interface IL1SmsHandler
    {
        event Action<IL1SentSmsInfo> SendingSmsCompleted;
        event Action<IL1ReceivedSmsInfo> SmsReceived;
        /// <summary>
        /// The caller picks id, and SendingSmsCompleted returns it so the result can be matched to
        /// this call.
        /// </summary>
        void SendSms(Guid id, String to, String message, String smsc, L1SmsMessageClass msgClass);

        IL1SmsData ReadSmsData();
        Boolean RemoveSmsMessages(RemoveSmsOption remove);
        Boolean DeleteSms(Int32 index);
    }
}
