namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class Page
    {
        /// <summary>
        /// Gets or sets the page folder
        /// </summary>
        [XmlAttribute(AttributeName = "Folder")]
        public string folder { get; set; }
            
        /// <summary>
        /// Gets or sets the page number
        /// </summary>
        [XmlAttribute(AttributeName = "PageNumber")]
        public string pageNumber { get; set; }

        /// <summary>
        /// Gets or sets the number of messages per page
        /// </summary>
        [XmlAttribute(AttributeName = "NumberOfMessgesPerPage")]
        public string numberOfMessgesPerPage { get; set; }

        /// <summary>
        /// Gets or sets the list of messages
        /// </summary>
        [XmlElement(ElementName = "SmsMessage")]
        public List<global::Quickstartsdk.Level0.QsSmsMessage> messagesList { get; set; }
    }
}
