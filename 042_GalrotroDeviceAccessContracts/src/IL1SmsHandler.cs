using System;
using System.Collections.ObjectModel;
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
        /// Raised with the messages newly read from the device store.
        /// </summary>
        event Action<ReadOnlyCollection<IL1ReceivedSmsInfo>> SmsMessagesChanged;
        /// <summary>
        /// Raised when NumberOfNewMessagesOnDevice changes.
        /// </summary>
        event Action NewSmsMessagesOnDeviceChanged;
        Int32 NumberOfNewMessagesOnDevice { get; }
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
