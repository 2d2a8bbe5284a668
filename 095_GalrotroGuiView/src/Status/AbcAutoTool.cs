/*
 * Creates the ribbon state button for the automatic Abc choice, tied to the shared option set. Its
 * caption and tooltip come from localized resources. It shows as a glyph at normal ribbon size,
 * while the On and Off tools are large.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class AbcAutoTool : StateTool
    {
        private const string KEY = "StatusRibbonTab.Abc.Auto";

        public AbcAutoTool(IToolbar toolbar, IOptionSet optionSet)
            : base(KEY, toolbar)
        {
            this.OptionSetInternal = optionSet;

            this.Decoration.Caption = Resources.StringsResolverProxy.GetString(Strings.AbcRadioButtonAuto);
            this.Decoration.TooltipTitle = Resources.StringsResolverProxy.GetString(Strings.AbcAutomaticTooltipTitle);
            this.Decoration.Tooltip = Resources.StringsResolverProxy.GetString(Strings.AbcAutomaticTooltip);
            this.ToolbarDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonToolbarDisplayStyle.Glyph;

            ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Normal;
        }
    }
}
