/*
 * Wraps a single URL string that is stored as an XML attribute and starts empty; nothing here
 * checks or parses the value.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galrotro.Platform
{
	[Serializable]
	[TypeConverter(typeof (ExpandableObjectConverter))]
	public sealed class UrlDef
	{
		[XmlAttribute("URL")]
		public string URL { get; set; }

		public UrlDef()
		{
			URL = string.Empty;
		}

		public override string ToString()
		{
			return "URL=" + URL;
		}
	}
}
