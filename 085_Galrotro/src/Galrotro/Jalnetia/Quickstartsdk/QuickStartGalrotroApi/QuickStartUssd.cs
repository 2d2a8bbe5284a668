namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartUssd
    {
        /// <summary>
        /// Gets or sets the USSD request 
        /// </summary>
        [XmlElement]
        public QuickStartUssdRequest Request { get; set; }
        
        /// <summary>
        /// Gets or sets the USSD response 
        /// </summary>
        [XmlElement]
        public QuickStartUssdResponse Response { get; set; }
    }
}
