/*
 * Request body for sending USSD, serialized under a request root with the content, the code type
 * and the session token in a token element.
 */
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    [XmlRoot(ElementName="request")]
    public class SendUssdRequest
    {
        [XmlElement]
        public string content { get; set; }
        [XmlElement]
        public string codeType { get; set; }

        // for session token
        [XmlElement("token")]
        public string Token { get; set; }
    }
}
