namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartGetSmsList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VfQuickStartGetSmsList" /> class.
        /// </summary>
        public VfQuickStartGetSmsList()
        {
            this.sms = new QuickStartSMS();
                
            this.sms.Request = new QuickStartSMSRequest();
            this.sms.Request.page = new Page();
            // Every list request asks for page 1 of the Inbox folder with 10 messages per page;
            // messages past the tenth are never fetched by this request.
            this.sms.Request.page.folder = "Inbox";
            this.sms.Request.page.pageNumber = "1";
            this.sms.Request.page.numberOfMessgesPerPage = "10";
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
