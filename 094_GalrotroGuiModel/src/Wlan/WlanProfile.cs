/*
 * WLAN connection profile that only forwards its bearer type to ConnectionProfile.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.Model.Wlan
{
	internal class WlanProfile : ConnectionProfile
	{
		internal WlanProfile(RankModuleType bearer)
			: base(bearer)
		{
		}
	}
}
