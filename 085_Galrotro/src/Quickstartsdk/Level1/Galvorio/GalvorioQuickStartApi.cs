/*
 * Maps two device replies that share a response root element: an SMS list with its count, and a
 * list of new events.
 */
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    [XmlRoot(ElementName = "response")]
    public class QuerySmsListResponse
    {
        [XmlElement]
        public string Count
        {
            get;
            set;
        }

        /// <summary>
        /// XmlArray reads a Messages wrapper whose child elements take the default name Message.
        /// </summary>
        [XmlArray]
        public Message[] Messages
        {
            get;
            set;
        }
    }

    [XmlRoot(ElementName = "response")]
    public class QueryNewEventResponse
    {
        /// <summary>
        /// Each event is read from an item element inside a wrapper named after the property,
        /// items.
        /// </summary>
        [XmlArrayItem(ElementName = "item")]
        public Item[] items
        {
            get;
            set;
        }
    }
}
