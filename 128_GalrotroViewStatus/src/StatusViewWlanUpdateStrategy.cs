namespace Galrotro.View.Status
{
    using Galrotro.Contracts.Common;
    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    /// <summary>
    /// Represents a <see cref="StatusView"/> Wlan update strategy.
    /// </summary>
    public class StatusViewWlanUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
    {
        /// <summary>
        /// Gets the mode that corresponds to this update strategy.
        /// </summary>
        public ServiceType Mode
        {
            get { return ServiceType.Wlan; }
        }

        /// <summary>
        /// Indicates that the implementer should update its status with the supplied connection.
        /// </summary>
        /// <param name="connection">A conforming connection object.</param>
        public void UpdateFrom(IMainConnection connection)
        {
            // Reset runs first, so a non-Wlan service leaves the link in its reset state.
            Reset();
            var wlanService = connection.Service as IWlanService;
            // In the plain-name branch, visibility and style stay as Reset left them. Only the
            // text changes.
            if (wlanService != null)
            {
                // Plain name when no network is available, while searching for a device,
                // or when the connection is neither Wi-Fi nor mobile broadband Wi-Fi.
                if ((wlanService.NbAvailableWlans == 0) ||
                    (connection.ConnectionName == Strings.StateSearchForDevice) ||
                    (connection.BearerType != RankModuleType.Wifi && connection.BearerType != RankModuleType.WiFiOnlyMbb))
                {
                    Text = connection.ConnectionName;
                }
                else
                {
                    Visible = true;
                    SpecialState = SpecialState.Bold;
                    // For example, name "X" with 4 available networks gives "X (4)", shown bold.
                    Text = string.Format("{0} ({1})", connection.ConnectionName, wlanService.AvailableNetworks);
                }
            }
        }
    }
}
