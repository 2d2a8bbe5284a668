/*
 * One rank module entry: its type and whether its profiles are shown, defaulting to None and true,
 * both written as XML attributes.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
	[Serializable]
	public class RankModuleSetting
	{
		public RankModuleSetting()
		{
			RankModuleType = RankModuleType.None;
			ShowProfiles = true;
		}

		[XmlAttribute("RankModuleType")]
		public RankModuleType RankModuleType { get; set; }

		[XmlAttribute("ShowProfiles")]
		public Boolean ShowProfiles { get; set; }

		public override string ToString()
		{
			return " RankModuleSetting RankModuleType=" + RankModuleType + "; ShowProfiles=" + FormatHandler.TF(ShowProfiles) + Environment.NewLine;
		}
	}
}
