/*
 * Defines the large ribbon button for searching WiFi networks, registered under its key; its
 * caption and tooltip text are resource strings passed through StringsResolverProxy.GetString
 * before use, and its image is the 32x32 WLAN select icon.
 */
using System.Drawing;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

using Infragistics.Win.UltraWinToolbars;

namespace Galrotro.View.Connection
{
    internal class SearchWiFiNetworksTool : ToolbarButton
    {
        private const string KEY = "PrioritiesRibbonTab.Networks.WiFi";

        public SearchWiFiNetworksTool(IToolbar toolbar) : base(KEY, toolbar)
        {
            Decoration.Caption        = StringsResolverProxy.GetString(Strings.WlanGroupName);
            Decoration.Image          = Images.Select_WLAN_32x32;

            Decoration.TooltipTitle   = StringsResolverProxy.GetString(Strings.WLANTooltipTitle);
            Decoration.Tooltip        = StringsResolverProxy.GetString(Strings.WLANTooltip);
            
            ToolSize = RibbonToolSize.Large;
        }
    }
}
