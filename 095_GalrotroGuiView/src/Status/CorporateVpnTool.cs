/*
 * Popup container button for choosing whether the corporate VPN is used. Its custom tool is a
 * two-entry radio list of Yes and No options, which AbcPresenter fetches through CustomTool and
 * sets from the model.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Collections.Generic;
    using Infragistics.Win.UltraWinToolbars;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class CorporateVpnTool : PopupContainerTool
    {
        const string KEY = "StatusRibbonTab.Abc.CorporateVpn";
        const string KEY_RADIOBUTTON = "StatusRibbonTab.Abc.CorporateVpn.Options";

        public CorporateVpnTool(IToolbar toolbar) : 
            base(KEY, toolbar)
        {
            this.Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcVpnToolName);
            this.Decoration.Image = Images.VPN_32x32;
            this.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcVpnTooltipTitle);
            this.Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcVpnTooltip);
            // Large size, matching the other large ABC tools.
            this.ToolSize = RibbonToolSize.Large;

            //Create 2 options and add them to the radio buttons
            var yesOption = new Option<YesNoOptions>(Strings.AbcVpnAutoTool, YesNoOptions.Yes, false, false);
            var noOption = new Option<YesNoOptions>(Strings.AbcNoVpnTool, YesNoOptions.No, false, false);

            this.SetCustomTool(new RadioButtonListTool(KEY_RADIOBUTTON, new List<IOption> { yesOption, noOption }));
        }
    }
}
