namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Linq;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML response
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSMSResponseDelete
    {
        #region xml attributes
        
        /// <summary>
        /// Gets or sets the SMS model object
        /// </summary>
        [XmlElement(ElementName = "SMS")]
        public QuickStartSMS sms { get; set; }

        /// <summary>
        /// Gets or sets Error response from Galrotro API
        /// </summary>
        [XmlElement]
        public QuickStartError Error { get; set; }

        #endregion
    }
}
