namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;

    /// <summary>
    /// Ussd send response
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartUssdResponseSend
    {
        /// <summary>
        /// Gets or sets the Ussd object
        /// </summary>
        public QuickStartUssd USSD { get; set; }

        /// <summary>
        /// Gets or sets Error response from Galrotro API
        /// </summary>
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
