/*
 * Describes one preferred WLAN stored as XML: SSID, authentication, profile file name, lock flag
 * and a WISPr element, with empty text, Locked true and a new WISPr object by default.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
	[Serializable]
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class PreferredWlan
	{
		public PreferredWlan()
		{
			Ssid = string.Empty;
			FileName = string.Empty;
			WISPr = new WISPrData();
			Locked = true;
		}

		[XmlAttribute("SSID")]
		public String Ssid { get; set; }

		[XmlAttribute("Authentication")]
		public WlanAuthentication Authentication { get; set; }

		[XmlAttribute("FileName")]
		public String FileName { get; set; }

		[XmlAttribute("Locked")]
		public Boolean Locked { get; set; }
		
		[XmlElement("WISPr")]
		public WISPrData WISPr { get; set; }

		public override string ToString()
		{
			// WISPr text is appended only when WISPr is not null.
			string res = "SSID=" + Ssid + ";Authentication=" + Authentication + ";File=" + FileName + ";Locked=" + FormatHandler.TF(Locked);
			if (WISPr != null)
				res += "; WISPr: " + WISPr.ToString();
			return res;
		}
	}
}
