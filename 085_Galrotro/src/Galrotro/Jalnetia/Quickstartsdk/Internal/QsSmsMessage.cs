/*
 * Data shape for one SMS message as XML. The id is read and written as an attribute, and the other
 * six values as child elements with capitalized names, so the property name and the XML name
 * differ for status, priority and type.
 */
namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    using System.Xml.Serialization;

    public class QsSmsMessage
    {
        /// <summary>
        /// No name is given, so the attribute uses the property name id.
        /// </summary>
        [XmlAttribute]
        public int id
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Status")]
        public string status
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Content")]
        public string Content
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Phone")]
        public string Phone
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Date")]
        public string Date
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Priority")]
        public string priority
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Type")]
        public string type
        {
            get;
            set;
        }
    }
}
