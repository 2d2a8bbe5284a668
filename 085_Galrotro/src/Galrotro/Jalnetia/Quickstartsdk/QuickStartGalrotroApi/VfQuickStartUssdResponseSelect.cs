namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;

    /// <summary>
    /// Ussd select response
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartUssdResponseSelect
    {
        /// <summary>
        /// Gets or sets the Ussd object
        /// </summary>
        [XmlElement]
        public QuickStartUssd USSD { get; set; }

        /// <summary>
        /// Gets or sets Error response from Galrotro API
        /// </summary>
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
