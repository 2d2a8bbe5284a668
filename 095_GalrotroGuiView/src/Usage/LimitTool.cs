/*
 * The combo box where a usage limit is entered, placed on the limits group at Normal ribbon size.
 */
namespace Galrotro.Gui.View.Usage
{
    using Infragistics.Win;

    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class LimitTool : ToolbarComboBox
    {
        private const string MyKey = Keys.UsageRibbonTabLimits + ".Limit";

        internal LimitTool(IToolbar toolbar, IValidator validator, IOptionConverter converter)
            : base(MyKey, toolbar)
        {
            Decoration.TooltipTitle = Strings.UsageLimitTooltipTitle;
            Decoration.Tooltip = Strings.UsageLimitTooltip;

            // Input is limited to digits, and the tool starts disabled.
            IsDigit = true;
            Enabled = false;
            // The validator and option converter come from the caller; LimitsRibbonGroup passes in
            // its own.
            Validator = validator;
            Converter = converter;

            DropDownStyle = DropDownStyle.Default;

            ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Normal;
        }
    }
}
