/*
 * Defines the XML shapes for a USSD exchange: a "request" carrying content, codeType and a token
 * element named in lower case, and a "response" whose only field is the returned content text.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRoot(ElementName = "request")]
    public class GalvorioUssdData
    {
        [XmlElement]
        public string content
        {
            get;
            set;
        }
        [XmlElement]
        public string codeType
        {
            get;
            set;
        }
        [XmlElement(ElementName = "token")]
        public string Token
        {
            get;
            set;
        }
    }

    [XmlRoot(ElementName = "response")]
    public class GalvorioUssdResponse
    {
        [XmlElement]
        public string content
        {
            get;
            set;
        }
    }
}
