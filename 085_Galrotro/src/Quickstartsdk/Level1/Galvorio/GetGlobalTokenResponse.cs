/*
 * Reads the <token> child of a <response> document into Token as a string.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetGlobalTokenResponse
    {
        [XmlElement(ElementName = "token", IsNullable = false)]
        public string Token { get; set; }
    }
}
