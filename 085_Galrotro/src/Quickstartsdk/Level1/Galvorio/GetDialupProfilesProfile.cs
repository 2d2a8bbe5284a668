/*
 * One entry of the dial-up profile list, filled by XmlSerializer from a <Profile> element whose
 * children carry the property names, such as <ApnName> into ApnName. Every value stays a string.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    public class GetDialupProfilesProfile
    {
        #region Properties
        public string Index { get; set; }
        public string Name { get; set; }
        public string ApnName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string AuthMode { get; set; }
        public string IpAddress { get; set; }
        public string PrimaryDns { get; set; }
        public string SecondaryDns { get; set; }
        #endregion
    }
}
