/*
 * A wizard page for the VPN switching choice built on SwitchingOptionsBase. It loads
 * Options.VpnOption into SwitchingOption and writes it back in SetItemData.
 */
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.View.Shared;

namespace Galrotro.View.AbcHelp
{
    internal sealed class VpnSwitchingOptions : SwitchingOptionsBase, IWizardView, IUserControl
    {
        /// <summary>
        /// Three description and label pairs go to the base in allow, not allow, prompt order; each
        /// description is resolved, but each label and the Title are passed as raw strings.
        /// </summary>
        public VpnSwitchingOptions() 
            : base(Resources.StringsResolverProxy.GetString(Resources.Strings.StrAllowVPNSwitchingDescription),   Resources.Strings.StrAllowVPNSwitching,
                   Resources.StringsResolverProxy.GetString(Resources.Strings.StrNotAllowVPNSwitchingDescription), Resources.Strings.StrNotAllowVPNSwitching,
                   Resources.StringsResolverProxy.GetString(Resources.Strings.StrPromptVPNSwitchingDescription),  Resources.Strings.StrPromptVPNSwitching)
        {
            Title = Resources.Strings.ABCHelpSwitchingVpnTitle;
        }

        protected override void OnMagicItemChanged()
        {
            SwitchingOption = Options.VpnOption;
        }

        #region IView Members
        public void SetItemData()
        {
            Options.VpnOption = SwitchingOption;
        }
        #endregion
    }
}
