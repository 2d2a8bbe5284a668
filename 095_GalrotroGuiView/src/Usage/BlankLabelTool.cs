/*
 * A blank label on the limits ribbon group, sized Normal and given no caption, image or tooltip of
 * its own.
 */
namespace Galrotro.Gui.View.Usage
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.View.Shared;

    internal sealed class BlankLabelTool : LabelTool
    {
        private const string MyKey = Keys.UsageRibbonTabLimits + ".BlankLabel";

        internal BlankLabelTool(IToolbar toolbar)
            : base(MyKey, toolbar)
        {
            ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Normal;
        }
    }
}
