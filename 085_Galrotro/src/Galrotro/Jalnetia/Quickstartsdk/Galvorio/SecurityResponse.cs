/*
 * Reads the token element from an XML response root into a string.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRoot(ElementName = "response")]
    public class SecurityResponse
    {
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }
}
