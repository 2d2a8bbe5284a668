namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartSMSRequestSend
    {
        /// <summary>
        /// Gets or sets the SMS messages, one for each recipient.
        /// </summary>
        [XmlElement]
        public List<global::Quickstartsdk.Level0.QsSmsMessage> SmsMessage { get; set; }
    }
}
