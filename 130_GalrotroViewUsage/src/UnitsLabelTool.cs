/*
 * Defines the units label in the usage tab's limits area. Its key is the caller's prefix followed
 * by a fixed suffix, so several instances can exist side by side under different prefixes.
 */
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Usage {

  public sealed class UnitsLabelTool : Galrotro.View.Shared.LabelTool {

    private const string KEY = "UsageRibbonTab.Limits.UnitLabel";

    public UnitsLabelTool(IToolbar toolbar, string prefix)
      : base(prefix + KEY, toolbar) {
        Decoration.Caption = Strings.StrUnits;
        Decoration.Image = Images.ImgUnits;
        Decoration.TooltipTitle = Strings.UsageUnitsTooltipTitle;
        Decoration.Tooltip = Strings.UsageUnitsTooltip;
        ToolSize = RibbonToolSize.Normal;
      }
  }
}
