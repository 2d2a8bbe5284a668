/*
 * Fills the status link for WLAN-direct connections from the connection's WLAN service. A
 * connection without a WLAN service leaves the link in its reset state.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    public class StatusViewWlanUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
    {
        public ServiceType Mode
        {
            get
            {
                return ServiceType.WLanDirect;
            }
        }

        public void UpdateFrom(IMainConnection connection)
        {
            Reset();
            var wlanConnection = connection.Service as IWlanService;
            if (wlanConnection != null)
            {
                // With no WLAN networks, a device-search name, or a bearer type other than Wlan or
                // Dial, only the name is set and the link keeps its reset visibility and state.
                // Otherwise the link turns visible and green, with the network count in brackets.
                if (wlanConnection.NoWlanNetworksExist || connection.ConnectionName == Strings.StateSearchForDevice
                    || (connection.BearerType != RankModuleType.Wlan && connection.BearerType != RankModuleType.Dial))
                {
                    Text = connection.ConnectionName;
                }
                else
                {
                    Visible = true;
                    SpecialState = SpecialState.Green;
                    Text = string.Format("{0} ({1})", connection.ConnectionName, wlanConnection.AvailableNetworks);
                }
            }
        }
    }
}
