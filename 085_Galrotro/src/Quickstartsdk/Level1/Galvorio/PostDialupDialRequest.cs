/*
 * Values that PostDialupDial formats into the <Action> and <token> request elements.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    internal class PostDialupDialRequest
    {
        #region Properties
        internal string Action { get; set; }
        internal string DecryptedToken { get; set; }
        #endregion
    }
}
