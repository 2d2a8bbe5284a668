/*
 * Tab list whose own Add keeps one entry per type by copying Visible onto an existing entry.
 */
using System;
using System.Collections.Generic;
using Galrotro.Common;

namespace Galrotro.Data
{
	[Serializable]
	public class RibbonTabSettingList : List<RibbonTabSetting>
	{
		/// <summary>
		/// Hides List.Add; only calls made on this type get the merge.
		/// </summary>
		public void Add(RibbonTabSetting setting)
		{
			foreach (RibbonTabSetting existingSetting in this)
			{
				if (existingSetting.Type == setting.Type)
				{
					existingSetting.Visible = setting.Visible;
					return;
				}
			}

			base.Add(setting);
		}
	}
}
