using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// This button can be used for showing help information for the controlling connection tool
    /// </summary>
    internal class HelpTool : ToolbarButton
    {
        /// <summary>
        /// The key of the tool.
        /// </summary>
        private const string KEY = "StatusRibbonTab.Abc.Help";

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpTool"/> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public HelpTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // Caption and tooltips come from the string resources, so they follow the language
            // active when the tool is built.
            Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcHelpToolName);
            // A 32 by 32 image is set here while the tool is drawn at normal ribbon size.
            Decoration.Image = Images.Help_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcHelpTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcHelpTooltip);
            // Normal size keeps this button in line with the other tools of its group.
            ToolSize = RibbonToolSize.Normal;
        }
    }
}
