/*
 * Holds ribbon state: the minimized flag and one visibility setting per ribbon tab, found by enum
 * value or by name.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
	[Serializable]
	public class RibbonSettings
	{
		/// <summary>
		/// Six tabs start visible, each added through the list's Add, which merges any repeated
		/// type into the existing entry.
		/// </summary>
		public RibbonSettings()
		{
			IsMinimized = false;
			RibbonTabSettings = new RibbonTabSettingList();
			RibbonTabSettings.Add(new RibbonTabSetting { Type = RibbonTabType.Status });
			RibbonTabSettings.Add(new RibbonTabSetting { Type = RibbonTabType.Custom });
			RibbonTabSettings.Add(new RibbonTabSetting { Type = RibbonTabType.Priorities });
			RibbonTabSettings.Add(new RibbonTabSetting { Type = RibbonTabType.Usage });
			RibbonTabSettings.Add(new RibbonTabSetting { Type = RibbonTabType.Shortcuts });
			RibbonTabSettings.Add(new RibbonTabSetting { Type = RibbonTabType.Devices });
		}

		[XmlAttribute("IsMinimized")]
		public Boolean IsMinimized { get; set; }

		[XmlElement("RibbonTab", typeof(RibbonTabSetting))]
		public RibbonTabSettingList RibbonTabSettings { get; set; }

		public RibbonTabSetting this[RibbonTabType type]
		{
			get
			{
				// Returns null when the list is missing or holds no tab of the type.
				if (RibbonTabSettings == null)
					return null;

				foreach (RibbonTabSetting s in RibbonTabSettings)
				{
					if (s.Type == type)
						return s;
				}
				return null;
			}
		}

		/// <summary>
		/// e.g. Status
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public RibbonTabSetting this[string type]
		{
			get
			{
				// Case-sensitive name such as Status; an unknown name makes Enum.Parse throw
				// ArgumentException.
				RibbonTabType eType = (RibbonTabType)Enum.Parse(typeof(RibbonTabType), type);
				return this[eType];
			}
		}		

		public override string ToString()
		{
			return " RibbonSettings IsMinimized=" + FormatHandler.TF(IsMinimized) +
				Environment.NewLine + RibbonTabSettings;

		}
	}
}
