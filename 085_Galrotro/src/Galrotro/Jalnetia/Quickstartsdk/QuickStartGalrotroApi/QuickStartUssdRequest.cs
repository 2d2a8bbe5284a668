namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartUssdRequest
    {
        /// <summary>
        /// Gets or sets the send object
        /// </summary>
        [XmlElement]
        public QuickStartUssdRequestSend Send { get; set; }

        /// <summary>
        /// Gets or sets the select object
        /// </summary>
        [XmlElement]
        public QuickStartUssdRequestSelect Select { get; set; }
    }
}
