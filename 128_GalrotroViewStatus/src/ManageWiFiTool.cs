using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// This tool is drop menu and can be used for giving/removing opportunity for manage "Wi-Fi" connections
    /// </summary>
    internal class ManageWiFiTool : StateTool
    {
        /// <summary>
        /// The key of the tool.
        /// </summary>
        private const string KEY = "StatusRibbonTab.ConnectionTypes.WiFi";

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageWiFiTool"/> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public ManageWiFiTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // The Wi-Fi tool takes its caption and tooltips from the Wlan string resources in the
            // Abc group.
            Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcWlanToolName);
            // No tool size is set here, so the size comes from the base class.
            Decoration.Image = Images.WLAN_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcWlanTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcWlanTooltip);
        }
    }
}
