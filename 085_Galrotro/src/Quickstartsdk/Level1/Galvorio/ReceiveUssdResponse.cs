/*
 * XML shape of a device reply: a root element "response" that holds one content string.
 */
using System;
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    [XmlRoot(ElementName = "response")]
    public class ReceiveUssdResponse
    {
		[XmlElement]
        public String content { get; set; }
    }
}
