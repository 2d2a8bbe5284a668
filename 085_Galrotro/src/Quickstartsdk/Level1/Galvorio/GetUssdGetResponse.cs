/*
 * Reads the lowercase <content> child of the USSD <response> document into Content as a string.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetUssdGetResponse
    {
        #region Properties
        [XmlElement(ElementName = "content", IsNullable = false)]
        public string Content { get; set; }
        #endregion
    }
}
