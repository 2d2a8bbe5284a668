using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostUssdSelectAnswer
    {
        /// <summary>
        /// Gets or sets the Ussd.
        /// </summary>
        [XmlElement(ElementName = "USSD")]
        public PostUssdSelectUssd Ussd { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostUssdSelectResponse
    {
        /// <summary>
        /// Gets or sets the select.
        /// </summary>
        public PostUssdSelectSelect Select { get; set; }
    }

    /// <summary>
    /// This class represents the "Select" element.
    /// </summary>
    public class PostUssdSelectSelect
    {
        /// <summary>
        /// Gets or sets the Message.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// This class represents the "USSD" element.
    /// </summary>
    public class PostUssdSelectUssd
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostUssdSelectResponse Response { get; set; }
    }
}
