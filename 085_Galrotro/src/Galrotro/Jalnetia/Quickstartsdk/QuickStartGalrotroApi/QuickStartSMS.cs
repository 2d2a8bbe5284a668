namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartSMS
    {
        /// <summary>
        /// Gets or sets the SMS request 
        /// </summary>
        [XmlElement]
        public QuickStartSMSRequest Request { get; set; }
            
        /// <summary>
        /// Gets or sets the SMS response 
        /// </summary>
        [XmlElement]
        public QuickStartSMSResponse Response { get; set; }
    }
}
