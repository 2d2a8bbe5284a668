using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostSmsDeleteAnswer
    {
        /// <summary>
        /// Gets or sets the Sms.
        /// </summary>
        [XmlElement(ElementName = "SMS")]
        public PostSmsDeleteSms Sms { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostSmsDeleteResponse
    {
        /// <summary>
        /// Gets or sets the Delete.
        /// </summary>
        public string Delete { get; set; }
    }

    /// <summary>
    /// This class represents the "SMS" element.
    /// </summary>
    public class PostSmsDeleteSms
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostSmsDeleteResponse Response { get; set; }
    }
}
