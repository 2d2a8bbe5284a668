/*
 * Link update strategy for Wlan connections. After Reset, it shows the available-networks link
 * only when the service is an IWlanService with at least one available network, the name is not
 * the search-for-device state, and the bearer is Wlan or Wimax. In every other case with a WLAN
 * service, the text is just the connection name.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.PreferredConnection
{
    public class StandardViewWlanUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
    {
        public ServiceType Mode
        {
            get { return ServiceType.Wlan; }
        }

        public void UpdateFrom(IMainConnection connection)
        {
            // Reset runs first. If the service is not an IWlanService, nothing else is set, not
            // even Text.
            Reset();

            var wlanService = connection.Service as IWlanService;

            if (wlanService != null)
            {
                // Example: three available WLANs with a Wimax bearer show the link; the same with
                // any other bearer shows only the connection name.
                if (wlanService.NbAvailableWlans == 0 || connection.ConnectionName == Strings.StateSearchForDevice ||
                    (connection.BearerType != RankModuleType.Wlan && connection.BearerType != RankModuleType.Wimax))
                {
                    Text = connection.ConnectionName;
                    return;
                }

                Visible = true;
                SpecialState = SpecialState.AvailableNetworks;
                Text = wlanService.AvailableNetworks;
            }
        }
    }
}
