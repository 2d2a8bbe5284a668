/*
 * Builds the IMSI switch popup tool for the software group, with its decoration taken from
 * resources. Its popup content is a checkbox list that holds a single option, the IMSI
 * registration entry.
 */
using System.Collections.Generic;
using System.Drawing;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Device
{
    internal sealed class ImsiSwitchTool : PopupContainerTool
    {
        private const string MyKey = "DevicesRibbonTab.Software.ImsiSwitch";
        private const string MyKeyCheckBox = "DevicesRibbonTab.Software.ImsiSwitch.Options";

        internal ImsiSwitchTool(IToolbar toolbar) : base(MyKey, toolbar)
        {
            Decoration.Caption = Strings.StrImsiSwitch;
            Decoration.Image = Images.ImgImsiSwitch;
            Decoration.TooltipTitle = Strings.InternationalRoamingTooltipTitle;
            Decoration.Tooltip = Strings.InternationalRoamingTooltip;

            // Pairs a display string with ImsiRegistration; SoftwareGroupPresenter later sets the
            // checked state for this same value through the custom tool.
            Option<ImsiSwitchOptions> imsiOption = new Option<ImsiSwitchOptions>(Strings.StrRegisterImsiSwitchCard,
                                                                                 ImsiSwitchOptions.ImsiRegistration);

            SetCustomTool(new CheckBoxListTool(MyKeyCheckBox, new List<IOption> { imsiOption }));
        }
    }
}
