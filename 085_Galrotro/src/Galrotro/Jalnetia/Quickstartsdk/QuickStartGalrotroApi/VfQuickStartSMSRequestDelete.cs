namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSMSRequestDelete
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VfQuickStartSMSRequestDelete" /> class.
        /// </summary>
        public VfQuickStartSMSRequestDelete()
        {
            this.sms = new QuickStartSMS();
                
            this.sms.Request = new QuickStartSMSRequest();
            this.sms.Request.Delete = new QuickStartSMSRequestDelete();
        }

        #region xml attributes

        /// <summary>
        /// Gets or sets the SMS model object
        /// </summary>
        [XmlElement(ElementName = "SMS")]
        public QuickStartSMS sms { get; set; }		

        #endregion
    }
}
