/*
 * One ribbon tab entry: its type and visibility, stored as XML attributes and defaulting to None
 * and visible.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
	[Serializable]
	public class RibbonTabSetting
	{
		public RibbonTabSetting()
		{
			Visible = true;
			Type = RibbonTabType.None;
		}

		[XmlAttribute("Type")]
		public RibbonTabType Type { get; set; }

		[XmlAttribute("Visible")]
		public Boolean Visible { get; set; }

		public override string ToString()
		{
			return " RibbonTab Type=" + Type + " Visible=" + FormatHandler.TF(Visible) + Environment.NewLine;
		}
	}
}
