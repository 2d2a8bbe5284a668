using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostUssdSendAnswer
    {
        /// <summary>
        /// Gets or sets the Ussd.
        /// </summary>
        [XmlElement(ElementName = "USSD")]
        public PostUssdSendUssd Ussd { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostUssdSendResponse
    {
        /// <summary>
        /// Gets or sets the Send.
        /// </summary>
        public string Send { get; set; }
    }

    /// <summary>
    /// This class represents the "USSD" element.
    /// </summary>
    public class PostUssdSendUssd
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostUssdSendResponse Response { get; set; }
    }
}
