/*
 * XML mapping for a reply whose root element is "response", with a Messages child deserialized as
 * PostSmsSmsListMessages.
 */
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    [XmlRoot(ElementName = "response")]
    public class PostSmsSmsListResponse
    {
        public PostSmsSmsListMessages Messages { get; set; }
    }
}
