/*
 * Body of an XML send-SMS request: fixed string elements, recipients nested under Phones, and a
 * lowercase token element.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    [XmlRoot(ElementName = "request")]
    public class SendSmsRequest
    {
        [XmlElement]
        public string Index { get; set; }

        [XmlElement]
        public PhoneList Phones { get; set; }

        [XmlElement]
        public string Sca { get; set; }

        [XmlElement]
        public string Content { get; set; }

        [XmlElement]
        public string Length { get; set; }

        [XmlElement]
        public string Reserved { get; set; }

        [XmlElement]
        public string Date { get; set; }

        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }

    /// <summary>
    /// Wraps the numbers so that each array entry becomes its own Phone element inside Phones.
    /// </summary>
    public class PhoneList
    {
        [XmlElement]
        public string[] Phone { get; set; }
    }
}
