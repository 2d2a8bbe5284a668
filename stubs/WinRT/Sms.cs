// Stand-in for the Windows Runtime metadata (Windows.winmd), namespace Windows.Devices.Sms:
// declarations only of the SMS types and members that 039 (MbnsdkWinRtWrapper) uses, with the
// values of the Windows Runtime enums. There is no Windows Runtime under Mono: getting the SMS
// device throws PlatformNotSupportedException, which WinRtSms catches and logs as a missing device.
using System;
using System.Collections.Generic;
using Windows.Foundation;

namespace Windows.Devices.Sms
{
    /// <summary>
    /// State of the SMS device.
    /// </summary>
    public enum SmsDeviceStatus
    {
        Off = 0,
        Ready = 1,
        SimNotInserted = 2,
        BadSim = 3,
        DeviceFailure = 4,
        SubscriptionNotActivated = 5,
        DeviceLocked = 6,
        DeviceBlocked = 7,
    }

    /// <summary>
    /// Selects the messages of the device store.
    /// </summary>
    public enum SmsMessageFilter
    {
        All = 0,
        Inbox = 1,
        Unread = 2,
        Read = 3,
        Sent = 4,
        Draft = 5,
    }

    /// <summary>
    /// Format of a binary message.
    /// </summary>
    public enum SmsDataFormat
    {
        Unknown = 0,
        CdmaSubmit = 1,
        GsmSubmit = 2,
        CdmaDeliver = 3,
        GsmDeliver = 4,
    }

    /// <summary>
    /// Message class of a message.
    /// </summary>
    public enum SmsMessageClass
    {
        None = 0,
        Class0 = 1,
        Class1 = 2,
        Class2 = 3,
        Class3 = 4,
    }

    /// <summary>
    /// Character encoding of a text message.
    /// </summary>
    public enum SmsEncoding
    {
        Unknown = 0,
        Optimal = 1,
        SevenBitAscii = 2,
        Unicode = 3,
        GsmSevenBit = 4,
        EightBit = 5,
        Latin = 6,
        Korean = 7,
        IA5 = 8,
        ShiftJis = 9,
        LatinHebrew = 10,
    }

    /// <summary>
    /// Raised when the state of the SMS device changes.
    /// </summary>
    public delegate void SmsDeviceStatusChangedEventHandler(SmsDevice sender);

    /// <summary>
    /// Raised when the SMS device receives a message.
    /// </summary>
    public delegate void SmsMessageReceivedEventHandler(SmsDevice sender, SmsMessageReceivedEventArgs e);

    /// <summary>
    /// A message of the SMS device.
    /// </summary>
    public interface ISmsMessage
    {
        /// <summary> Id of the message in the store. </summary>
        uint Id { get; }

        /// <summary> Message class. </summary>
        SmsMessageClass MessageClass { get; }
    }

    /// <summary>
    /// A text message.
    /// </summary>
    public interface ISmsTextMessage : ISmsMessage
    {
    }

    /// <summary>
    /// A binary (PDU) message.
    /// </summary>
    public interface ISmsBinaryMessage : ISmsMessage
    {
    }

    /// <summary>
    /// The SMS device of a mobile broadband modem.
    /// </summary>
    public sealed class SmsDevice
    {
        private SmsDevice()
        {
        }

        /// <summary> Raised when the state of the device changes. </summary>
        public event SmsDeviceStatusChangedEventHandler SmsDeviceStatusChanged;

        /// <summary> Raised when a message arrives. </summary>
        public event SmsMessageReceivedEventHandler SmsMessageReceived;

        /// <summary> Phone number of the account. </summary>
        public string AccountPhoneNumber
        {
            get { throw new PlatformNotSupportedException(); }
        }

        /// <summary> State of the device. </summary>
        public SmsDeviceStatus DeviceStatus
        {
            get { throw new PlatformNotSupportedException(); }
        }

        /// <summary> Message store of the device. </summary>
        public SmsDeviceMessageStore MessageStore
        {
            get { throw new PlatformNotSupportedException(); }
        }

        /// <summary> Gets the default SMS device. </summary>
        public static IAsyncOperation<SmsDevice> GetDefaultAsync()
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Sends a message. </summary>
        public IAsyncAction SendMessageAsync(ISmsMessage message)
        {
            throw new PlatformNotSupportedException();
        }
    }

    /// <summary>
    /// The message store of an SMS device.
    /// </summary>
    public sealed class SmsDeviceMessageStore
    {
        private SmsDeviceMessageStore()
        {
        }

        /// <summary> Number of messages the store holds at most. </summary>
        public uint MaxMessages
        {
            get { throw new PlatformNotSupportedException(); }
        }

        /// <summary> Reads the messages that the filter selects. </summary>
        public IAsyncOperationWithProgress<IReadOnlyList<ISmsMessage>, int> GetMessagesAsync(SmsMessageFilter messageFilter)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Deletes the messages that the filter selects. </summary>
        public IAsyncAction DeleteMessagesAsync(SmsMessageFilter messageFilter)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Deletes the message with the given id. </summary>
        public IAsyncAction DeleteMessageAsync(uint messageId)
        {
            throw new PlatformNotSupportedException();
        }
    }

    /// <summary>
    /// A text message.
    /// </summary>
    public sealed class SmsTextMessage : ISmsTextMessage
    {
        /// <summary> Creates an empty text message. </summary>
        public SmsTextMessage()
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Text of the message. </summary>
        public string Body { get; set; }

        /// <summary> Recipient. </summary>
        public string To { get; set; }

        /// <summary> Sender. </summary>
        public string From { get; set; }

        /// <summary> Id of the message in the store. </summary>
        public uint Id { get; private set; }

        /// <summary> Message class. </summary>
        public SmsMessageClass MessageClass { get; set; }

        /// <summary> Character encoding. </summary>
        public SmsEncoding Encoding { get; set; }

        /// <summary> Number of parts of a long message. </summary>
        public uint PartCount { get; private set; }

        /// <summary> Number of this part. </summary>
        public uint PartNumber { get; private set; }

        /// <summary> Reference that joins the parts of a long message. </summary>
        public uint PartReferenceId { get; private set; }

        /// <summary> Time stamp of the message. </summary>
        public DateTimeOffset Timestamp { get; private set; }

        /// <summary> Decodes a binary message into a text message. </summary>
        public static SmsTextMessage FromBinaryMessage(SmsBinaryMessage binaryMessage)
        {
            throw new PlatformNotSupportedException();
        }
    }

    /// <summary>
    /// A binary (PDU) message.
    /// </summary>
    public sealed class SmsBinaryMessage : ISmsBinaryMessage
    {
        private SmsBinaryMessage()
        {
        }

        /// <summary> Format of the message. </summary>
        public SmsDataFormat Format { get; set; }

        /// <summary> Id of the message in the store. </summary>
        public uint Id { get; private set; }

        /// <summary> Message class. </summary>
        public SmsMessageClass MessageClass { get; private set; }

        /// <summary> Raw bytes of the message. </summary>
        public byte[] GetData()
        {
            throw new PlatformNotSupportedException();
        }
    }

    /// <summary>
    /// Data of a received message.
    /// </summary>
    public sealed class SmsMessageReceivedEventArgs
    {
        private SmsMessageReceivedEventArgs()
        {
        }

        /// <summary> The message as a text message. </summary>
        public SmsTextMessage TextMessage
        {
            get { throw new PlatformNotSupportedException(); }
        }
    }
}
