namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartSMSRequestSend
    {
        /// <summary>
        /// Gets or sets the SMS message.
        /// </summary>
        public global::Quickstartsdk.Level0.QsSmsMessage SmsMessage { get; set; }
    }
}
