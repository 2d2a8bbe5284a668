/*
 * A label for the limit combo box on the limits ribbon group, with the limit caption and a
 * 16-pixel image at Normal size.
 */
namespace Galrotro.Gui.View.Usage
{
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class LimitLabelTool : LabelTool
    {
        private const string MyKey = Keys.UsageRibbonTabLimits + ".LimitLabel";

        internal LimitLabelTool(IToolbar toolbar)
            : base(MyKey, toolbar)
        {
            Decoration.Caption = Strings.StrLimit;
            Decoration.Image = Images.ImgLimit16;
            // These are the same tooltip strings that LimitTool uses, so the label and the combo
            // box show matching help.
            Decoration.TooltipTitle = Strings.UsageLimitTooltipTitle;
            Decoration.Tooltip = Strings.UsageLimitTooltip;
            ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Normal;
        }
    }
}
