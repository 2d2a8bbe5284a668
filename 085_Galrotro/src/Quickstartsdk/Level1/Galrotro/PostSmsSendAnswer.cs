using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostSmsSendAnswer
    {
        /// <summary>
        /// Gets or sets the Sms.
        /// </summary>
        [XmlElement(ElementName = "SMS")]
        public PostSmsSendSms Sms { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostSmsSendResponse
    {
        /// <summary>
        /// Gets or sets the Send.
        /// </summary>
        public string Send { get; set; }
    }

    /// <summary>
    /// This class represents the "SMS" element.
    /// </summary>
    public class PostSmsSendSms
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostSmsSendResponse Response { get; set; }
    }
}
