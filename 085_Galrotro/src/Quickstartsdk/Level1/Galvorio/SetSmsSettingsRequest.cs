using System.Xml.Serialization;


namespace Quickstartsdk.Level1.Galvorio
{
    /// <summary>
    /// request structure for Sms/settings
    /// </summary>
    [XmlRoot(ElementName = "request")]
    public class SetSmsSettingsRequest
    {
        /// <summary>
        /// If the SMS was saved in Flash memory, it is used or SIM card, 0 uses Flash memory, and 1 uses the SIM card.
        /// </summary>
        [XmlElement]
        public string SaveMode { get; set; }

        /// <summary>
        /// SMS Validity Period
        /// </summary>
        [XmlElement]
        public string Validity { get; set; }

        /// <summary>
        /// Service center number
        /// </summary>
        [XmlElement]
        public string Csa { get; set; }

        /// <summary>
        /// Whether to use the status report
        /// </summary>
        [XmlElement]
        public string UseSReport { get; set; }

        /// <summary>
        /// Message Sending Options
        /// </summary>
        [XmlElement]
        public string SendType { get; set; }

        /// <summary>
        /// Get Token
        /// </summary>
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }

    }
}
