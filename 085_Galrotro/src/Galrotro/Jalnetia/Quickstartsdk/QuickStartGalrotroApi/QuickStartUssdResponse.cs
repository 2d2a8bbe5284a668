namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML response
    /// </summary>
    public class QuickStartUssdResponse
    {
        /// <summary>
        /// Gets or sets the send object
        /// </summary>
        [XmlElement]
        public QuickStartUssdResponseSend Send { get; set; }

        /// <summary>
        /// Gets or sets the select object
        /// </summary>
        [XmlElement]
        public QuickStartUssdResponseSelect Select { get; set; }
    }
}
