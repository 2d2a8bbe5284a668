using System.Xml.Serialization;


namespace Quickstartsdk.Level1.Galvorio
{
    /// <summary>
    /// request structure for Pin/operation
    /// </summary>
    [XmlRoot(ElementName = "request")]
    public class PinOperationRequest
    {
        /// <summary>
        /// g)1 - PIN o)2 - PUK i)3 - Turn on SIM PIN,4 - Turn off SIM PIN 5 - Change PIN
        /// </summary>
        [XmlElement]
        public string OperateType { get; set; }

        /// <summary>
        /// Current PIN code
        /// </summary>
        [XmlElement]
        public string CurrentPin { get; set; }

        /// <summary>
        /// New PIN Code
        /// </summary>
        [XmlElement]
        public string NewPin { get; set; }

        /// <summary>
        /// PUK code
        /// </summary>
        [XmlElement]
        public string PukCode { get; set; }

        /// <summary>
        /// Get Token
        /// </summary>
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }

    }

}
