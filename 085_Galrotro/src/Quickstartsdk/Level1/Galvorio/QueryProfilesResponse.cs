/*
 * Reads a profiles reply: the current profile name and a Profiles element that wraps one entry per
 * profile.
 */
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{   
    [XmlRoot(ElementName="response")]
    public class QueryProfilesResponse
    {
        [XmlElement]
        public string CurrentProfile { get; set; }

        [XmlArray]
        public Profile[] Profiles { get; set; }
    }    
}
