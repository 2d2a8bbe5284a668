namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartSMSRequestSelect
    {
        /// <summary>
        /// Gets or sets the Page object
        /// </summary>
        [XmlElement(ElementName = "Page")]
        public Page page { get; set; }
    }
}
