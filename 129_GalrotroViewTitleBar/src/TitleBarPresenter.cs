/*
 * Applies the profile's switching-windows setting to every title view at construction.
 * EnableSwitching sets AllowSwitching on each view and can be called again later to change it.
 */
using System.Collections.Generic;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.View;
using Galrotro.DataAccessor;

namespace Galrotro.View.TitleBar
{
	public class TitleBarPresenter : ITitleBarPresenter
	{
		readonly IEnumerable<ITitleView> titleViews;

		public TitleBarPresenter(IEnumerable<ITitleView> titleViews)
		{
			this.titleViews = titleViews;
			bool switchingWindowsEnabled = OpcoSettings.Profile.Misc.SwitchingWindowsSettings.Enabled;
			EnableSwitching(switchingWindowsEnabled);
		}

		public void EnableSwitching(bool enabled)
		{
			foreach (ITitleView titleView in titleViews)
			{
				titleView.AllowSwitching = enabled;
			}
		}
	}
}
