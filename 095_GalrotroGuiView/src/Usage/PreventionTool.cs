/*
 * Builds the limits group's Prevention popup, which holds a radio button list choosing whether a
 * connection is prevented or allowed once the usage limit is reached. The popup has a caption,
 * image and tooltip and is sized Normal.
 */
namespace Galrotro.Gui.View.Usage
{
    using System.Collections.Generic;

    using Infragistics.Win.UltraWinToolbars;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class PreventionTool : PopupContainerTool
    {
        private const string MyKey = Keys.UsageRibbonTabLimits + ".Prevention";

        /// <summary>
        /// The radio list key adds ".Options" to the popup's key, which is
        /// Keys.UsageRibbonTabLimits + ".Prevention".
        /// </summary>
        private const string MyKeyRadioButton = MyKey + ".Options";
         
        internal PreventionTool(IToolbar toolbar)
            : base(MyKey, toolbar)
        {
            Decoration.Caption = Strings.StrPrevention;
            Decoration.Image = Images.ImgPrevention;
            Decoration.TooltipTitle = Strings.UsagePreventionTooltipTitle;
            Decoration.Tooltip = Strings.UsagePreventionTooltip;

            ToolSize = RibbonToolSize.Normal;

            // optionConnect carries UsageLimitOptions.Prevent with the prevent-connection text,
            // and optionDontConnect carries Allow with the allow-connection text.
            var optionConnect = new Option<UsageLimitOptions>(Strings.StrPreventConnection, UsageLimitOptions.Prevent);
            var optionDontConnect = new Option<UsageLimitOptions>(Strings.StrAllowConnection, UsageLimitOptions.Allow);
            // Prevent is listed first and Allow second, which sets the order of the radio buttons.
            var options = new List<IOption>
                {
                    optionConnect,
                    optionDontConnect
                };

            var customTool = new RadioButtonListTool(MyKeyRadioButton, options);
            SetCustomTool(customTool);
        }
    }
}
