/*
 * Values that PostSmsConfig formats into the SMS settings request, one element each, with
 * DecryptedToken placed in <token>. All are strings inserted unchanged.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    internal class PostSmsConfigRequest
    {
        #region Properties
        internal string SaveMode { get; set; }
        internal string Validity { get; set; }
        internal string Sca { get; set; }
        internal string UseSReport { get; set; }
        internal string SendType { get; set; }
        internal string Priority { get; set; }
        internal string DecryptedToken { get; set; }
        #endregion
    }
}
