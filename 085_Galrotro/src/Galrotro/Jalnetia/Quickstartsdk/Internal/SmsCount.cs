/*
 * Holds SMS counters from an XML "response" for local storage and for the SIM: unread, inbox,
 * outbox, draft, deleted and maximum, all as strings. GalvorioSmsHandler converts LocalUnread and
 * LocalMax to int when they are read.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    [XmlRoot(ElementName = "response")]
    public class SmsCount
    {
        [XmlElement]
        public string LocalUnread { get; set; }
        [XmlElement]
        public string LocalInbox { get; set; }
        [XmlElement]
        public string LocalOutbox { get; set; }
        [XmlElement]
        public string LocalDraft { get; set; }
        [XmlElement]
        public string LocalDeleted { get; set; }
        [XmlElement]
        public string SimUnread { get; set; }
        [XmlElement]
        public string SimInbox { get; set; }
        [XmlElement]
        public string SimOutbox { get; set; }
        [XmlElement]
        public string SimDraft { get; set; }
        [XmlElement]
        public string SimDeleted { get; set; }
        [XmlElement]
        public string SimMax { get; set; }
        /// <summary>
        /// Even without an attribute, XmlSerializer maps this public read-write property to an
        /// element named LocalMax.
        /// </summary>
        public string LocalMax { get; set; }
    }
}
