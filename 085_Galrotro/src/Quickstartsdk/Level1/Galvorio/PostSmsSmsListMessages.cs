/*
 * Collects each <Message> element placed directly inside the wrapper into Messages.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    public class PostSmsSmsListMessages
    {
        [XmlElement(ElementName = "Message")]
        public PostSmsSmsListMessage[] Messages { get; set; }
    }
}
