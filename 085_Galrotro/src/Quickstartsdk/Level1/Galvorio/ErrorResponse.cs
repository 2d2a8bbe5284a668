/*
 * Deserialization target for an <error> document: its <code> and <message> child elements fill
 * Code and Message as strings.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("error")]
    public class ErrorResponse
    {
        #region Properties
        [XmlElement(ElementName = "code", IsNullable = false)]
        public string Code { get; set; }
        [XmlElement(ElementName = "message", IsNullable = false)]
        public string Message { get; set; }
        #endregion
    }
}
