namespace Galrotro.View.Usage
{
    using Galrotro.View.Shared;
    using Galrotro.Gui.Interfaces.View;
    using Infragistics.Win.UltraWinToolbars;

    /// <summary>
    /// BlankLabelTool acts a space holder for the Limit in the Limit Group tools
    /// </summary>
    public sealed class BlankLabelTool : Galrotro.View.Shared.LabelTool 
    {
        /// <summary>
        /// The tool key is the toolbar prefix followed by this constant, so each toolbar gets its
        /// own blank label.
        /// </summary>
        private const string KEY = "UsageRibbonTab.Limits.BlankLabel";

        public BlankLabelTool(IToolbar toolbar, string prefix)
            : base(prefix + KEY, toolbar)
         {
            // Normal size keeps this placeholder the same height as the other small label tools.
            ToolSize = RibbonToolSize.Normal;
        }
    }
}
