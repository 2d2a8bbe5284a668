/*
 * XML request body carrying a lowercase mode element and a token element, both as strings.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRoot(ElementName = "request")]
    public class DeviceMode
    {
        [XmlElement(ElementName = "mode")]
        public string Mode { get; set; }

        [XmlElement(ElementName = "token")]
        public string Token { get; set; }

    }
}
