/*
 * A list of rank module settings keeping at most one entry per type when filled through its own
 * Add.
 */
using System.Collections.Generic;
using Galrotro.Common;

namespace Galrotro.Data
{
	public class RankModuleSettingList : List<RankModuleSetting>
	{
		/// <summary>
		/// This Add hides List.Add, so calls through a List or interface reference skip the
		/// duplicate check.
		/// </summary>
		public void Add(RankModuleSetting setting)
		{
			foreach (RankModuleSetting existingSetting in this)
			{
				if (existingSetting.RankModuleType == setting.RankModuleType)
				{
					existingSetting.ShowProfiles = setting.ShowProfiles;
					return;
				}
			}

			base.Add(setting);
		}
	}
}
