// Namespace Declarations

using System.Collections.Generic;
using Galrotro.Resources;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;


namespace Galrotro.View.Usage
{
    /// <summary>
    /// DisplayTool displayed in LimitGroup.
    /// </summary>
    internal sealed class DisplayTool : PopupContainerTool
    {
        /// <summary>
        /// Appended to the toolbar prefix in the base constructor, so each toolbar's display tool
        /// has its own key.
        /// </summary>
        private const string KEY = "UsageRibbonTab.Limits.Display";
        /// <summary>
        /// Key for the inner radio button list; it is used without the prefix.
        /// </summary>
        private const string KEY_RADIOBUTTON = "UsageRibbonTab.Limits.Display.Options";

        /// <summary>
        /// Initializes DisplayTool.
        /// </summary>
        public DisplayTool(IToolbar toolbar, string prefix)
            : base(prefix + KEY, toolbar)
        {
            // UI Text
            Decoration.Caption = Strings.StrDisplay;
            // Caption, image and tooltip text all come from the shared resource classes, so
            // changing the wording means editing those resources.
            Decoration.Image = Images.ImgDisplay;
            Decoration.TooltipTitle = Strings.DisplayUsageTooltipTitle;
            Decoration.Tooltip = Strings.DisplayUsageTooltip;

            #region Setup RadioButtons

            // Setup Radio Buttons
            Option<UsageType> options1 = new Option<UsageType>(Strings.DisplayOptionVolumeSession, UsageType.VolumeSession, false, false);
            // There is one option per UsageType. The list passed below orders them volume session,
            // volume month, time session, time month, so both volume choices come before the time
            // choices, whatever order they are declared in. If a provider such as
            // DisplayToolProvider clears and refills the option tool, these initial options are
            // replaced.
            Option<UsageType> options2 = new Option<UsageType>(Strings.DisplayOptionTimeSession, UsageType.TimeSession, false, false);
            Option<UsageType> options3 = new Option<UsageType>(Strings.DisplayOptionVolumeMonth, UsageType.VolumeMonth, false, false);
            Option<UsageType> options4 = new Option<UsageType>(Strings.DisplayOptionTimeMonth, UsageType.TimeMonth, false, false);
                #endregion

            // Setup tool
            SetCustomTool(new RadioButtonListTool(KEY_RADIOBUTTON, new List<IOption> { options1, options3, options2, options4 }));
       }
    }
}
