/*
 * XML response body whose Version element is read into a string.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRoot(ElementName = "response")]
    public class ApiVersion
    {
        [XmlElement]
        public string Version { get; set; }
    }
}
