/*
 * Sets up a ribbon popup tool for the corporate VPN setting, taking its caption, image and
 * tooltips from resource strings and filling the popup with a radio list of two choices, one
 * mapped to YesNoOptions.Yes and one to YesNoOptions.No.
 */
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    internal sealed class CorporateVpnTool : PopupContainerTool
    {
        private const string KEY = "StatusRibbonTab.Abc.CorporateVpn";
        /// <summary>
        /// Key of the radio button list placed in the popup, kept separate from the tool's own KEY.
        /// </summary>
        private const string KEY_RADIOBUTTON = "StatusRibbonTab.Abc.CorporateVpn.Options";
        public CorporateVpnTool(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            Decoration.Caption = StringsResolverProxy.GetString(Strings.AbcVpnToolName);
            Decoration.Image = Images.VPN_32x32;
            Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcVpnTooltipTitle);
            Decoration.Tooltip = StringsResolverProxy.GetString(Strings.AbcVpnTooltip);

            ToolSize = RibbonToolSize.Normal;

            // Each option pairs a resource string with the YesNoOptions value it stands for.
            Option<YesNoOptions> autotool = new Option<YesNoOptions>(Strings.AbcVpnAutoTool, YesNoOptions.Yes, false, false);
            Option<YesNoOptions> notool = new Option<YesNoOptions>(Strings.AbcNoVpnTool, YesNoOptions.No, false, false);
            SetCustomTool(new RadioButtonListTool(KEY_RADIOBUTTON, new System.Collections.Generic.List<IOption>{ autotool, notool } ));
        }
    }
}
