// Namespace Declarations
using System.Collections.Generic;
using Galrotro.Resources;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.Model;


namespace Galrotro.View.Usage
{
    /// <summary>
    /// PreventionTool displayed in UsageLimitsGroup.
    /// </summary>
    internal sealed class PreventionTool : PopupContainerTool
    {
        /// <summary>
        /// Appended to the toolbar prefix by the base constructor, so each toolbar's prevention
        /// tool has its own key.
        /// </summary>
        private const string KEY = "UsageRibbonTab.Limits.Prevention";
        /// <summary>
        /// Key for the inner radio button list; it is used without the prefix.
        /// </summary>
        private const string KEY_RADIOBUTTON = "UsageRibbonTab.Limits.Prevention.Options";

        /// <summary>
        /// Initializes PreventionTool.
        /// </summary>
        public PreventionTool(IToolbar toolbar, string prefix)
            : base(prefix + KEY, toolbar)
        {
            // UI Texts
            Decoration.Caption = Strings.StrPrevention;
            Decoration.Image = Images.ImgPrevention;
            Decoration.TooltipTitle = Strings.UsagePreventionTooltipTitle;
            Decoration.Tooltip = Strings.UsagePreventionTooltip;
            // Set explicitly to Normal, whereas DisplayTool and DaySelectionTool leave their size
            // at the base class setting.
            ToolSize = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Normal;
            // Each radio option pairs a localized caption with a UsageLimitOptions value. Both are
            // built with the same two false flags, in the same way DisplayTool builds its options.
            Option<UsageLimitOptions> preventConnection = new Option<UsageLimitOptions>(Strings.StrPreventConnection, UsageLimitOptions.DontAllowConnection, false, false);
            // The list passed below puts the prevent-connection choice before the allow-connection
            // choice, so that is the order users see.
            Option<UsageLimitOptions> allowConnection = new Option<UsageLimitOptions>(Strings.StrAllowConnection, UsageLimitOptions.AllowConnection, false, false);

            // Setup tool
            SetCustomTool(new RadioButtonListTool(KEY_RADIOBUTTON, new List<IOption> { preventConnection, allowConnection }));
        }
    }
}
