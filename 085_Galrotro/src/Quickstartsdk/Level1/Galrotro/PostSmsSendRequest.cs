/*
 * Input for PostSmsSend: message text and phone number, each escaped before sending.
 */
namespace Quickstartsdk.Level1.Galrotro
{
    internal class PostSmsSendRequest
    {
        internal string Content { get; set; }
        internal string Phone { get; set; }
    }
}
