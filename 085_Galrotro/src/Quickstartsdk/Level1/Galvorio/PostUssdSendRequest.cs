/*
 * Values that PostUssdSend places into the <content> and <token> request elements.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    internal class PostUssdSendRequest
    {
        #region Properties
        internal string Content { get; set; }
        internal string DecryptedToken { get; set; }
        #endregion
    }
}
