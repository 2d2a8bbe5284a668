/*
 * Request body for changing profiles: three flag strings set by the caller, the profile written as
 * a Profile element, and the session token written as a token element.
 */
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    [XmlRoot(ElementName="request")]
    public class SetProfileRequest
    {
        [XmlElement]
        public string Delete { get; set; }
        [XmlElement]
        public string SetDefault { get; set; }
        [XmlElement]
        public string Modify { get; set; }

        [XmlElement("Profile")]
        public Profile ProfileToSet { get; set; }

        // for session token
        [XmlElement("token")]
        public string Token { get; set; }
    }    
}
