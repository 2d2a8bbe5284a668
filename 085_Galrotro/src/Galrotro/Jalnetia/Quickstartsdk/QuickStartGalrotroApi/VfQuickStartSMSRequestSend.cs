namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSMSRequestSend
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VfQuickStartSMSRequestSend" /> class.
        /// </summary>
        public VfQuickStartSMSRequestSend()
        {
            // The Send node starts with SmsMessage unset; the message content has to be filled in
            // before serialization or the element is left out.
            this.sms = new QuickStartSMS();
                
            this.sms.Request = new QuickStartSMSRequest();
            this.sms.Request.Send = new QuickStartSMSRequestSend();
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
