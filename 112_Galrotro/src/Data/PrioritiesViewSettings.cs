/*
 * Holds the priorities view options: two permission flags and a list of rank module settings,
 * looked up by enum value or by type name.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
	[Serializable]
	public class PrioritiesViewSettings
	{
		/// <summary>
		/// Both flags start true and each of the five rank module types gets an entry with default
		/// values; the list's Add merges a duplicate type by updating ShowProfiles.
		/// </summary>
		public PrioritiesViewSettings()
		{
			AllowAddProfiles = true;
			AllowSelectNetworks = true;
			RankModuleSettings = new RankModuleSettingList();
			RankModuleSettings.Add(new RankModuleSetting { RankModuleType = RankModuleType.ConnectionPriority });
			RankModuleSettings.Add(new RankModuleSetting { RankModuleType = RankModuleType.FixedNetwork });
			RankModuleSettings.Add(new RankModuleSetting { RankModuleType = RankModuleType.Neighborhood });
			RankModuleSettings.Add(new RankModuleSetting { RankModuleType = RankModuleType.VerticalHandover });
			RankModuleSettings.Add(new RankModuleSetting { RankModuleType = RankModuleType.WlanSnapIn });
		}

		[XmlAttribute]
		public Boolean AllowSelectNetworks { get; set; }

		[XmlAttribute]
		public Boolean AllowAddProfiles { get; set; }

		[XmlArray("RankModules")]
		[XmlArrayItem("RankModule", typeof(RankModuleSetting))]
		public RankModuleSettingList RankModuleSettings { get; set; }

		/// <summary>
		/// Linear search returning the first entry with the type, or null when none exists.
		/// </summary>
		public RankModuleSetting this[RankModuleType rankModuleType]
		{
			get
			{
				foreach (RankModuleSetting s in RankModuleSettings)
				{
					if (s.RankModuleType == rankModuleType)
						return s;
				}
				return null;
			}
		}

		public RankModuleSetting this[string rankModuleTypeName]
		{
			get
			{
				// The name must match an enum member exactly, including case; Enum.Parse throws
				// ArgumentException otherwise.
				RankModuleType eType = (RankModuleType)Enum.Parse(typeof(RankModuleType), rankModuleTypeName);
				return this[eType];
			}
		}

		public override string ToString()
		{
			return " PrioritiesViewSettings AllowAddProfiles=" + FormatHandler.TF(AllowAddProfiles) +
				"; AllowSelectNetworks=" + FormatHandler.TF(AllowSelectNetworks) +
				Environment.NewLine + RankModuleSettings;
		}
	}
}
