using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostSmsPageAnswer
    {
        /// <summary>
        /// Gets or sets the Sms.
        /// </summary>
        [XmlElement(ElementName = "SMS")]
        public PostSmsPageSms Sms { get; set; }
    }

    /// <summary>
    /// This class represents the "Page" element.
    /// </summary>
    public class PostSmsPagePage
    {
        /// <summary>
        /// Gets or sets the SmsMessages.
        /// </summary>
        [XmlElement(ElementName = "SmsMessage")]
        public PostSmsPageSmsMessage[] SmsMessages { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostSmsPageResponse
    {
        /// <summary>
        /// Gets or sets the Page.
        /// </summary>
        public PostSmsPagePage Page { get; set; }
    }

    /// <summary>
    /// This class represents the "SMS" element.
    /// </summary>
    public class PostSmsPageSms
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostSmsPageResponse Response { get; set; }
    }

    /// <summary>
    /// This class represents the "SmsMessage" element.
    /// </summary>
    public class PostSmsPageSmsMessage
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the Content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the Phone.
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets the Date.
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        public string Type { get; set; }
    }
}
