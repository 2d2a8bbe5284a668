// Namespace Declarations
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.Resources;


namespace Galrotro.View.Usage
{
    /// <summary>
    /// LimitTool displayed in UsageLimitGroup.
    /// </summary>
    internal sealed class LimitTool : ToolbarComboBox
    {
        /// <summary>
        /// Appended to the toolbar prefix by the base constructor.
        /// </summary>
        private const string KEY = "UsageRibbonTab.Limits.Limit";

        /// <summary>
        /// Initializes LimitTool.
        /// </summary>
        public LimitTool(IToolbar toolbar, string prefix, IValidator validator, IOptionConverter converter)
            : base(prefix + KEY, toolbar)
        {
            // UI Texts
            Decoration.TooltipTitle = Strings.UsageLimitTooltipTitle;
            Decoration.Tooltip = Strings.UsageLimitTooltip;
            // IsDigit, Validator and Converter are set on the base ToolbarComboBox, which decides
            // how typed text is filtered and turned into options.
            IsDigit = true;
            // The tool starts disabled, and this class never enables it.
            Enabled = false;
            Validator = validator;
            Converter = converter;
            DropDownStyle = Infragistics.Win.DropDownStyle.Default;
            // Normal size lets the combo box sit in a row beside the limit label, as the other
            // Normal-size tools do.
            ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Normal;
        }
    }
}
