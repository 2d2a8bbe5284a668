/*
 * Wizard page for choosing how VPN switching is handled. It hands the base class three
 * description/label pairs: allow, not allow and prompt. When the item changes, it loads the
 * current choice from Options.VpnOption. SetItemData writes the selected SwitchingOption back to
 * the same property.
 */
using System.Text;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.Gui.View.AbcHelp
{
    internal sealed class VpnSwitchingOptions : SwitchingOptionsBase, IWizardView, IUserControl
    {
        internal VpnSwitchingOptions()
            : base(StringsResolverProxy.GetString(Strings.StrAllowVPNSwitchingDescription), Strings.StrAllowVPNSwitching,
                   StringsResolverProxy.GetString(Strings.StrNotAllowVPNSwitchingDescription), Strings.StrNotAllowVPNSwitching,
                   StringsResolverProxy.GetString(Strings.StrPromptVPNSwitchingDescription), Strings.StrPromptVPNSwitching)
        {
            Title = Strings.ABCHelpSwitchingVpnTitle;
        }

        protected override void OnMagicItemChanged()
        {
            SwitchingOption = Options.VpnOption;
        }

        public void SetItemData()
        {
            Options.VpnOption = SwitchingOption;
        }
    }
}
