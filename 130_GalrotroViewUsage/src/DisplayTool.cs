// Namespace Declarations

using System.Collections.Generic;
using Galrotro.Resources;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.View.Shared;


namespace Galrotro.View.Usage
{
    /// <summary>
    /// DisplayTool displayed in LimitGroup.
    /// </summary>
    internal sealed class DisplayTool : PopupContainerTool
    {
        private const string KEY = "UsageRibbonTab.Limits.Display";
        private const string KEY_RADIOBUTTON = "UsageRibbonTab.Limits.Display.Options";

        /// <summary>
        /// Initializes DisplayTool.
        /// </summary>
        public DisplayTool(IToolbar toolbar, string prefix)
            : base(prefix + KEY, toolbar)
        {
            // UI Text
            Decoration.Caption = Strings.StrDisplay;
            Decoration.Image = Images.ImgDisplay;
            Decoration.TooltipTitle = Strings.DisplayUsageTooltipTitle;
            Decoration.Tooltip = Strings.DisplayUsageTooltip;

            #region Setup RadioButtons

            // Setup Radio Buttons
            Option<Contracts.Common.UsageType> options1 = new Option<Contracts.Common.UsageType>(Strings.DisplayOptionVolumeSession, Contracts.Common.UsageType.VolumeSession, false);
            // The options are created unselected, and the display options of the usage item decide
            // the selection later.
            Option<Contracts.Common.UsageType> options2 = new Option<Contracts.Common.UsageType>(Strings.DisplayOptionTimeSession, Contracts.Common.UsageType.TimeSession, false);
            Option<Contracts.Common.UsageType> options3 = new Option<Contracts.Common.UsageType>(Strings.DisplayOptionVolumeMonth, Contracts.Common.UsageType.VolumeMonth, false);
            Option<Contracts.Common.UsageType> options4 = new Option<Contracts.Common.UsageType>(Strings.DisplayOptionTimeMonth, Contracts.Common.UsageType.TimeMonth, false);
                #endregion

            // Setup tool
            SetCustomTool(new RadioButtonListTool(KEY_RADIOBUTTON, new List<IOption> { options1, options3, options2, options4 }));
       }
    }
}
