namespace Quickstartsdk.Level1.Galrotro
{
    using System.Xml.Serialization;

    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class ErrorAnswer
    {
        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        public ErrorError Error { get; set; }
    }

    /// <summary>
    /// This class represents the "Error" element.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ErrorError
    {
        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public string ErrorCode { get; set; }
    }
}
