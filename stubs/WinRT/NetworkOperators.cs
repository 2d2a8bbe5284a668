// Stand-in for the Windows Runtime metadata (Windows.winmd), namespace
// Windows.Networking.NetworkOperators: declarations only of the USSD types and members that 039
// (MbnsdkWinRtWrapper) uses, with the values of the Windows Runtime enum. There is no Windows
// Runtime under Mono: creating a USSD session throws PlatformNotSupportedException, which
// WinRtUssd reports to its subscribers as a failed request.
using System;
using Windows.Foundation;

namespace Windows.Networking.NetworkOperators
{
    /// <summary>
    /// Result of a USSD request.
    /// </summary>
    public enum UssdResultCode
    {
        NoActionRequired = 0,
        ActionRequired = 1,
        Terminated = 2,
        OtherLocalClient = 3,
        OperationNotSupported = 4,
        NetworkTimeout = 5,
    }

    /// <summary>
    /// A USSD session on a mobile broadband interface.
    /// </summary>
    public sealed class UssdSession
    {
        private UssdSession()
        {
        }

        /// <summary> Creates a session on the network interface with the given id. </summary>
        public static UssdSession CreateFromNetworkInterfaceId(string networkInterfaceId)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Sends a message and waits for the network's reply. </summary>
        public IAsyncOperation<UssdReply> SendMessageAndGetReplyAsync(UssdMessage message)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Closes the session. </summary>
        public void Close()
        {
            throw new PlatformNotSupportedException();
        }
    }

    /// <summary>
    /// A USSD message.
    /// </summary>
    public sealed class UssdMessage
    {
        /// <summary> Creates a message with the given text. </summary>
        public UssdMessage(string messageText)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Text of the message. </summary>
        public string PayloadAsText { get; set; }

        /// <summary> Data coding scheme of the message. </summary>
        public byte DataCodingScheme { get; set; }
    }

    /// <summary>
    /// The network's reply to a USSD message.
    /// </summary>
    public sealed class UssdReply
    {
        private UssdReply()
        {
        }

        /// <summary> Result of the request. </summary>
        public UssdResultCode ResultCode { get; private set; }

        /// <summary> The reply message. </summary>
        public UssdMessage Message { get; private set; }
    }
}
