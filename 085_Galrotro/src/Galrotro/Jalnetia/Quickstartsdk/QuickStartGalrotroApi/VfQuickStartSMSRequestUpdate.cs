namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSMSRequestUpdate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VfQuickStartSMSRequestUpdate" /> class.
        /// </summary>
        public VfQuickStartSMSRequestUpdate()
        {
            // Only Update is created under Request, so the serialized body holds only the
            // ServiceCenter element, with its value left unset here.
            this.sms = new QuickStartSMS();
            this.sms.Request = new QuickStartSMSRequest();
            this.sms.Request.Update = new QuickStartSMSRequestUpdate();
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
