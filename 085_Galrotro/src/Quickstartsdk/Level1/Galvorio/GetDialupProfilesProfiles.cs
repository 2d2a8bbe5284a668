/*
 * Wrapper whose array is filled from the repeated <Profile> elements placed directly inside it.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    public class GetDialupProfilesProfiles
    {
        [XmlElement(ElementName = "Profile")]
        public GetDialupProfilesProfile[] Profiles { get; set; }
    }
}
