/*
 * Input for PostUssdSend: the command is escaped and sent inside Send/Command.
 */
namespace Quickstartsdk.Level1.Galrotro
{
    internal class PostUssdSendRequest
    {
        internal string Command { get; set; }
    }
}
