/*
 * State tool for LAN connections in the connection types group, with localized caption, tooltips
 * and a LAN image; it sets no option set and no size, so the base defaults apply.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class ManageLanTool : StateTool
    {
        const string KEY = "StatusRibbonTab.ConnectionTypes.Lan";

        public ManageLanTool(IToolbar toolbar) : 
            base(KEY, toolbar)
        {
            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcLanToolName);
            this.Decoration.Image = Images.LAN_32x32;
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcLanTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcLanTooltip);
        }
    }
}
