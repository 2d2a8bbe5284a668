/*
 * Values that PostDialupProfiles formats, in order, into its profile request template, with
 * DecryptedToken filling <token>. Each string is inserted as given, so flags such as SetDefault,
 * Modify, IpIsStatic and DnsIsStatic must already hold the exact text to send.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    internal class PostDialupProfilesRequest
    {
        #region Properties
        internal string SetDefault { get; set; }
        internal string Modify { get; set; }
        internal string Name { get; set; }
        internal string ApnName { get; set; }
        internal string Username { get; set; }
        internal string Password { get; set; }
        internal string AuthMode { get; set; }
        internal string IpIsStatic { get; set; }
        internal string IpAddress { get; set; }
        internal string DnsIsStatic { get; set; }
        internal string PrimaryDns { get; set; }
        internal string SecondaryDns { get; set; }
        internal string DecryptedToken { get; set; }
        #endregion
    }
}
