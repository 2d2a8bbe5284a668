namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartSMSRequest
    {
        /// <summary>
        /// Gets or sets the select object
        /// </summary>
        [XmlElement]
        public QuickStartSMSRequestSelect Select { get; set; }

        /// <summary>
        /// Gets or sets the update object
        /// </summary>
        [XmlElement]
        public QuickStartSMSRequestUpdate Update { get; set; }

        /// <summary>
        /// Gets or sets the send object
        /// </summary>
        [XmlElement]
        public QuickStartSMSRequestSend Send { get; set; }
        
        /// <summary>
        /// Gets or sets the delete object
        /// </summary>
        [XmlElement]
        public QuickStartSMSRequestDelete Delete { get; set; }

        /// <summary>
        /// Gets or sets the page object
        /// </summary>
        [XmlElement(ElementName = "Page")]
        public Page page { get; set; }
    }
}
