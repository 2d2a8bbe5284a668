/*
 * Bundles two settable strings, content and a decrypted token, with no logic.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    internal class UssdSendRequest
    {
        internal string Content { get; set; }
        internal string DecryptedToken { get; set; }                
    }
}
