/*
 * Root of the profile list reply: <response> holds <CurrentProfile> and a <Profiles> element that
 * wraps the <Profile> entries.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetDialupProfilesResponse
    {
        #region Properties
        public string CurrentProfile { get; set; }
        public GetDialupProfilesProfiles Profiles { get; set; }
        #endregion
    }
}
