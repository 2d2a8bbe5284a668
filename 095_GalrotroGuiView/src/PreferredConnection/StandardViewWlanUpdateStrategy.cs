/*
 * After Reset, a WLAN service either shows only the connection name or shows the link as visible,
 * in the Searching state, with the available networks as text. Non-WLAN services keep the reset
 * state.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.PreferredConnection
{
  public class StandardViewWlanUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
  {
    public ServiceType Mode
    {
      get { return ServiceType.WLAN; }
    }

    public void UpdateFrom(IMainConnection connection)
    {
      Reset();

      var wlanService = connection.Service as IWlanService;
      if (wlanService != null)
      {
        // The name-only branch is taken when no WLAN networks exist, when the name equals the
        // device-search string, or when the bearer is neither WLAN nor Console. In that branch,
        // Visible and SpecialState keep the values Reset gave them.
        if (wlanService.NoWlanNetworksExist ||
            connection.ConnectionName == Strings.StateSearchForDevice ||
            (connection.BearerType != RankModuleType.WLAN &&
             connection.BearerType != RankModuleType.Console))
        {
          Text = connection.ConnectionName;
          return;
        }

        Visible = true;
        SpecialState = SpecialState.Searching;
        Text = wlanService.AvailableNetworks;
      }
    }
  }
}
