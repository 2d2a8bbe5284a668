/*
 * Carries one SMS record for XmlSerializer: id maps to an XML attribute, while status, content,
 * phone, date, priority and type map to the named child elements as strings.
 */
using System;
using System.Xml.Serialization;

namespace Quickstartsdk.Level0
{
	public class QsSmsMessage
	{
		[XmlAttribute]
		public int id { get; set; }
		[XmlElement(ElementName = "Status")]
		public string status { get; set; }
		[XmlElement(ElementName = "Content")]
		public string Content { get; set; }
		[XmlElement(ElementName = "Phone")]
		public string Phone { get; set; }
		[XmlElement(ElementName = "Date")]
		public string Date { get; set; }
		[XmlElement(ElementName = "Priority")]
		public String priority { get; set; }
		[XmlElement(ElementName = "Type")]
		public String type { get; set; }
	}
}
