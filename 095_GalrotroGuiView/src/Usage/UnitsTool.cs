/*
 * Units combo box for the usage ribbon, sharing its tooltip strings with the units label.
 */
using System.Windows.Forms;
using Galrotro.View.Shared;
using Galrotro.Resources;

using Galrotro.Gui.Interfaces.View;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

namespace Galrotro.Gui.View.Usage
{
    internal sealed class UnitsTool : ToolbarComboBox
    {
        private const string MyKey = "UsageRibbonTab.Limits.Units";

        internal UnitsTool(IToolbar toolbar)
            : base(MyKey, toolbar)
        {
            Decoration.TooltipTitle = Strings.UsageUnitsTooltipTitle;
            Decoration.Tooltip = Strings.UsageUnitsTooltip;
            // The tool starts disabled, and nothing in this class enables it.
            Enabled = false;
            // DropDown style lets the user type a value as well as pick one from the list.
            DropDownStyle = DropDownStyle.DropDown;
            ToolSize = RibbonToolSize.Normal;

        }
    }
}
