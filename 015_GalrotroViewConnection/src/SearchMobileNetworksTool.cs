/*
 * Defines the large ribbon button for searching mobile networks, registered under its key; its
 * caption and tooltip text are resource strings passed through StringsResolverProxy.GetString
 * before use, and its image is the 32x32 select icon.
 */
using System.Drawing;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

using Infragistics.Win.UltraWinToolbars;

namespace Galrotro.View.Connection
{
    internal class SearchMobileNetworksTool : ToolbarButton
    {
        private const string KEY = "PrioritiesRibbonTab.Networks.Mobile";

        public SearchMobileNetworksTool(IToolbar toolbar) : base(KEY, toolbar)
        {
            Decoration.Caption        = StringsResolverProxy.GetString(Strings.MobileGroupName);
            Decoration.Image          = Images.Select_32x32;

            Decoration.TooltipTitle   = StringsResolverProxy.GetString(Strings.MobileTooltipTitle);
            Decoration.Tooltip        = StringsResolverProxy.GetString(Strings.MobileTooltip);
            
            ToolSize = RibbonToolSize.Large;
        }
    }
}
