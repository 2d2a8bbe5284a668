/*
 * One SMS record for XML serialization, with every field as a string element named after its
 * property. It has no XmlRoot, so it serves nested in another document or as a root named Message.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{

    public class Message
    {
        [XmlElement]
        public string Smstat { get; set; }
        [XmlElement]
        public string Index { get; set; }
        [XmlElement]
        public string Phone { get; set; }
        [XmlElement]
        public string Content { get; set; }
        [XmlElement]
        public string Date { get; set; }
        [XmlElement]
        public string Sca { get; set; }
        [XmlElement]
        public string SaveType { get; set; }
        [XmlElement]
        public string Priority { get; set; }
        [XmlElement]
        public string SmsType { get; set; }
    }
}
