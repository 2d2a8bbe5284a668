using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    /// <summary>
    /// request structure for Connect/dialup
    /// </summary>
    [XmlRoot(ElementName = "request")]
    public class DialUpRequest
    {
        /// <summary>
        /// Disconnect or connect
        /// 0 - Disconnect; 1 - Connect
        /// </summary>
        [XmlElement]
        public string Action { get; set; }

        /// <summary>
        /// Get Token
        /// </summary>
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }

}
