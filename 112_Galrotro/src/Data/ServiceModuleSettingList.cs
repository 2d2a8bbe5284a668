/*
 * Service setting list whose own Add merges by ServiceType, copying both show flags onto the
 * existing entry instead of adding a second one.
 */
using System.Collections.Generic;
using Galrotro.Common;

namespace Galrotro.Data
{
	public class ServiceModuleSettingList : List<ServiceModuleSetting>
	{
		/// <summary>
		/// Hides List.Add, so the merge applies only when called on this type.
		/// </summary>
		public void Add(ServiceModuleSetting setting)
		{
			foreach (ServiceModuleSetting existingSetting in this)
			{
				if (existingSetting.ServiceType == setting.ServiceType)
				{
					existingSetting.ShowThroughput = setting.ShowThroughput;
					existingSetting.ShowVolume = setting.ShowVolume;
					return;
				}
			}
			base.Add(setting);
		}
	}
}
