/*
 * XML delete request: each Index array entry becomes a repeated Index element, followed by a
 * lowercase token.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    [XmlRoot(ElementName = "request")]
    public class DeleteSmsRequest
    {
        [XmlElement]
        public string[] Index { get; set; }

        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }
}
