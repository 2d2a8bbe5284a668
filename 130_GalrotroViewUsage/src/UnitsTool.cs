/*
 * Defines the units combo box that sits next to the units label. Its key is the caller's prefix
 * plus a fixed suffix, and it shares the label's tooltip.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Usage {

  internal sealed class UnitsTool : ToolbarComboBox {

    private const string KEY = "UsageRibbonTab.Limits.Units";

    /// <summary>
    ///   初始化 <see cref="UnitsTool"/> 类的新实例。
    /// </summary>
    public UnitsTool(IToolbar toolbar, string prefix)
      : base(prefix + KEY, toolbar) {
        Decoration.TooltipTitle = Strings.UsageUnitsTooltipTitle;
        Decoration.Tooltip = Strings.UsageUnitsTooltip;
        // The combo box starts disabled, and nothing in this class enables it.
        Enabled = false;
        DropDownStyle = DropDownStyle.DropDown;
        ToolSize = RibbonToolSize.Normal;
      }
  }
}
