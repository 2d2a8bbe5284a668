/*
 * Plain toolbar button used as the ABC group's dialog box launcher; it sets only a localized
 * tooltip title and text, with no caption, image or size.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class AbcSwitchingOptionsTool : ToolbarButton
    {
        const string KEY = "StatusRibbonTab.Abc.AutomaticSwitchingSettings";

        public AbcSwitchingOptionsTool(IToolbar toolbar) : 
            base(KEY, toolbar)
        {
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcSwitchingTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcSwitchingTooltip);
        }
    }
}
