using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// This tool is drop menu and can be used for giving/removing opportunity for manage controlling connection
    /// </summary>
    internal class AbcSwitchingOptionsTool : ToolbarButton
    {
        /// <summary>
        /// The key of the tool.
        /// </summary>
        private const string KEY = "StatusRibbonTab.Abc.AutomaticSwitchingSettings";

        /// <summary>
        /// Initializes a new instance of the <see cref="AbcSwitchingOptionsTool"/> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public AbcSwitchingOptionsTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // Only the tooltip is set here, with no caption or image, so the menu button shows no
            // text or picture of its own.
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcSwitchingTooltipTitle);
            // Both tooltip strings are looked up once when the tool is built and are not read
            // again afterwards.
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcSwitchingTooltip);
        }
    }
}
