/*
 * Large toolbar button for ABC help, with a localized caption, help image and tooltips; this class
 * adds no click handling, and AbcRibbonGroup places it last in its tool list.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class HelpTool : ToolbarButton
    {
        const string KEY = "StatusRibbonTab.Abc.Help";

        public HelpTool(IToolbar toolbar) : 
            base(KEY, toolbar)
        {
            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcHelpToolName);
            this.Decoration.Image = Galrotro.Resources.Images.Help_32x32;
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcHelpTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcHelpTooltip);
            this.ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
        }
    }
}
