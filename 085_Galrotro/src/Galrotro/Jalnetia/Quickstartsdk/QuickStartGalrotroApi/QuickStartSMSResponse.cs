namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML response
    /// </summary>
    public class QuickStartSMSResponse
    {    
        /// <summary>
        /// Gets or sets the update object
        /// </summary>
        [XmlElement]
        public QuickStartSMSResponseUpdate Update { get; set; }

        /// <summary>
        /// Gets or sets the send object
        /// </summary>
        [XmlElement]
        public QuickStartSMSResponseSend Send { get; set; }

        /// <summary>
        /// Gets or sets the delete object
        /// </summary>
        [XmlElement]
        public QuickStartSMSResponseDelete Delete { get; set; }

        /// <summary>
        /// Gets or sets the Page object
        /// </summary>
        [XmlElement(ElementName = "Page")]
        public Page page { get; set; }
    }
}
