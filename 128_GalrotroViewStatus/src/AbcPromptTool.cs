using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// This tool can be used for switching off notifications, which are appearing for controlling connection
    /// </summary>
    internal class AbcPromptTool : StateTool
    {
        /// <summary>
        /// The key of the tool.
        /// </summary>
        private const string KEY = "StatusRibbonTab.Abc.Prompt";

        /// <summary>
        /// Initializes a new instance of the <see cref="AbcPromptTool"/> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="optionSet">The option set.</param>
        public AbcPromptTool(IToolbar toolbar, IOptionSet optionSet)
            : base(KEY, toolbar)
        {
            // The option set is stored before any decoration is applied, so it is already in place
            // for the base state logic.
            OptionSetInternal = optionSet;
            // Caption, title and tooltip are resolved from the string resources here, so they show
            // the language active when the tool is built.
            Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcPromptToolName);
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcPromptTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcPromptTooltip);
            // The glyph style shows only the state image on the toolbar, and the normal size keeps
            // it beside the other tools.
            ToolbarDisplayStyle = StateButtonToolbarDisplayStyle.Glyph;
            ToolSize = RibbonToolSize.Normal;
        }
    }
}
