/*
 * State tool for WWAN in the connection types group; its caption and tooltips come from the Mobile
 * string keys and it shows the mobile image, with no option set or size.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class ManageWwanTool : StateTool
    {
        const string KEY = "StatusRibbonTab.ConnectionTypes.Wwan";

        public ManageWwanTool(IToolbar toolbar) : 
            base(KEY, toolbar)
        {
            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcMobileToolName);
            this.Decoration.Image = Images.Mobile_32x32;
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcMobileTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcMobileTooltip);
        }
    }
}
