/*
 * Fixed Units label for the usage ribbon, set up once in the constructor with its caption, image,
 * tooltip and normal ribbon size.
 */
using Galrotro.View.Shared;
using Galrotro.Resources;

using Galrotro.Gui.Interfaces.View;
using Infragistics.Win.UltraWinToolbars;

namespace Galrotro.Gui.View.Usage
{
    internal sealed class UnitsLabelTool : Galrotro.View.Shared.LabelTool
    {
        internal UnitsLabelTool(IToolbar toolbar)
            : base(MyKey, toolbar)
        {
            Decoration.Caption = Strings.StrUnits;
            Decoration.Image = Images.ImgUnits;
            Decoration.TooltipTitle = Strings.UsageUnitsTooltipTitle;
            Decoration.Tooltip = Strings.UsageUnitsTooltip;
            ToolSize = RibbonToolSize.Normal;
        }

        /// <summary>
        /// Because this is a const, the base call can use it even though it is declared after the
        /// constructor.
        /// </summary>
        private const string MyKey = "UsageRibbonTab.Limits.UnitLabel";
    }
}
