namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;

    /// <summary>
    /// SMS Send response
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSMSResponseSend
    {
        /// <summary>
        /// Gets or sets the SMS object
        /// </summary>
        [XmlElement(ElementName = "SMS")]
        public QuickStartSMS sms { get; set; }

        /// <summary>
        /// Gets or sets Error response from Galrotro API
        /// </summary>
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
