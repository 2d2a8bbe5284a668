/*
 * State tool for dial-up connections in the connection types group, with localized caption,
 * tooltips and a dial-up image; it sets no option set and no size, so the base defaults apply.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class ManageDialUpTool : StateTool
    {
        const string KEY = "StatusRibbonTab.ConnectionTypes.DialUp";

        public ManageDialUpTool(IToolbar toolbar) : 
            base(KEY, toolbar)
        {
            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.DialUpRibbonTool);
            this.Decoration.Image = Images.Dial_Up_32x32;
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcDialUpTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcDialUpTooltip);
        }
    }
}
