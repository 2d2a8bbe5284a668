/*
 * Declares two XML-bound shapes. QueryCsPsStateResponse reads csstate and psstate strings from a
 * response root, and Message holds nine string values whose element names come from the property
 * names, since its XmlElement attributes give no ElementName.
 */
using System;
using System.Xml.Serialization;
using CommonObjects.Level0;
using Quickstartsdk.Level0;

namespace Quickstartsdk.Level1.Galvorio
{
	[XmlRoot(ElementName = "response")]
	public class QueryCsPsStateResponse
	{
		[XmlElement(ElementName = "csstate")]
		public string CsState { get; set; }
		[XmlElement(ElementName = "psstate")]
		public string PsState { get; set; }
	}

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
