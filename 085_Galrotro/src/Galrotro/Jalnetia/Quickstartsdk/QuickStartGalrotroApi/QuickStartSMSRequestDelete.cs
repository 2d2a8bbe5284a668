namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartSMSRequestDelete
    {
        /// <summary>
        /// Gets or sets the SMS message
        /// </summary>
        [XmlElement]
        public List<global::Quickstartsdk.Level0.QsSmsMessage> SmsMessage { get; set; }
    }
}
