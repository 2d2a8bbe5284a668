/*
 * Ribbon state button for the Prompt switching mode in the ABC group, shown large in state-button
 * style with localized caption and tooltips.
 */
namespace Galrotro.Gui.View.Status
{
    using Infragistics.Win.UltraWinToolbars;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class AbcPromptTool : StateTool
    {
        const string KEY = "StatusRibbonTab.Abc.Prompt";

        public AbcPromptTool(IToolbar toolbar, IOptionSet optionSet) : 
            base(KEY, toolbar)
        {
            // Joins the option set passed in; AbcRibbonGroup passes its mode set, which the
            // automatic tool shares.
            this.OptionSetInternal = optionSet;
            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcPromptToolName);
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcPromptTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcPromptTooltip);
            this.ToolbarDisplayStyle = StateButtonToolbarDisplayStyle.StateButton;
            this.ToolSize = RibbonToolSize.Large;
        }
    }
}
