/*
 * State tool for Wi-Fi in the connection types group; its caption and tooltips come from the Wlan
 * string keys and it shows the WLAN image, with no option set or size.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class ManageWiFiTool : StateTool
    {
        const string KEY = "StatusRibbonTab.ConnectionTypes.WiFi";

        public ManageWiFiTool(IToolbar toolbar) : 
            base(KEY, toolbar)
        {
            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcWlanToolName);
            this.Decoration.Image = Images.WLAN_32x32;
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcWlanTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcWlanTooltip);
        }
    }
}
