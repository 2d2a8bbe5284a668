/*
 * A wizard page for the web session switching choice built on SwitchingOptionsBase. It loads
 * Options.WebSessionOption into SwitchingOption and copies it back in SetItemData.
 */
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.View.Commands;
using Galrotro.View.Shared;

namespace Galrotro.View.AbcHelp
{
    internal sealed class WebSessionsOptions : SwitchingOptionsBase, IWizardView, IUserControl
    {
        /// <summary>
        /// Pairs go in allow, not allow, prompt order, and all six strings pass through
        /// StringsResolverProxy, as the Title does.
        /// </summary>
        public WebSessionsOptions()
            : base(Resources.StringsResolverProxy.GetString(Resources.Strings.StrAllowWebSessionsSwitchingDescription),  Resources.StringsResolverProxy.GetString(Resources.Strings.StrAllowWebSessionsSwitching),
                   Resources.StringsResolverProxy.GetString(Resources.Strings.StrNotAllowWebSessionsSwitchingDescription), Resources.StringsResolverProxy.GetString(Resources.Strings.StrNotAllowWebSessionsSwitching),
                   Resources.StringsResolverProxy.GetString(Resources.Strings.StrPromptWebSessionsSwitchingDescription), Resources.StringsResolverProxy.GetString(Resources.Strings.StrPromptWebSessionsSwitching))
        {
            Title = Resources.StringsResolverProxy.GetString(Resources.Strings.ABCHelpSwitchingWebSessionsTitle);
        }

        public override bool ShouldShow
        {
            // The page's ShouldShow answer comes from Options.HasWebSessions.
            get { return Options.HasWebSessions; }
        }

        protected override void OnMagicItemChanged()
        {
            SwitchingOption = Options.WebSessionOption;
        }

        #region IView Members
        public void SetItemData()
        {
            // Stores whichever of the three choices the base currently holds.
            Options.WebSessionOption = SwitchingOption;
        }
        #endregion
    }
}
