/*
 * Builds the limits group's Display popup, whose content is a radio button list of four UsageType
 * choices covering volume and time, each per session or per month.
 */
namespace Galrotro.Gui.View.Usage
{
    using System.Collections.Generic;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    /// <summary>
    /// Radiobutton list to switch between time and volume
    /// </summary>
    internal sealed class DisplayTool : PopupContainerTool
    {
        /// <summary>
        /// Key of the form Keys.UsageRibbonTabLimits + ".Display"; the radio list key adds
        /// ".Options" to it, so both stay under the same limits prefix.
        /// </summary>
        private const string MyKey = Keys.UsageRibbonTabLimits + ".Display";

        private const string MyKeyRadioButton = MyKey + ".Options";

        internal DisplayTool(IToolbar toolbar)
            : base(MyKey, toolbar)
        {
            Decoration.Caption = Strings.StrDisplay;
            Decoration.Image = Images.ImgDisplay;
            Decoration.TooltipTitle = Strings.DisplayUsageTooltipTitle;
            Decoration.Tooltip = Strings.DisplayUsageTooltip;

            var optionVolumeSession = new Option<UsageType>(Strings.DisplayOptionVolumeSession, UsageType.Volume);
            var optionTimeSession = new Option<UsageType>(Strings.DisplayOptionTimeSession, UsageType.Time);
            var optionVolumeMonth = new Option<UsageType>(Strings.DisplayOptionVolumeMonth, UsageType.VolumeMonth);
            var optionTimeMonth = new Option<UsageType>(Strings.DisplayOptionTimeMonth, UsageType.TimeMonth);
            // The list order, which sets the order of the radio buttons, is volume per session,
            // volume per month, time per session and then time per month. This differs from the
            // order in which the options are declared.
            var options = new List<IOption>
                {
                    optionVolumeSession,
                    optionVolumeMonth,
                    optionTimeSession,
                    optionTimeMonth
                };

            // The radio list becomes the popup's content through SetCustomTool once every option
            // is in place.
            var customTool = new RadioButtonListTool(MyKeyRadioButton, options);
            SetCustomTool(customTool);
        }
    }
}
