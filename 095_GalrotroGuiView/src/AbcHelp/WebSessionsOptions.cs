/*
 * Wizard page for choosing how web session switching is handled. It passes the base class three
 * localized description/label pairs: allow, not allow and prompt. On an item change it copies
 * Options.WebSessionOption into SwitchingOption, and SetItemData copies the selection back.
 */
using System.Text;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.Gui.View.AbcHelp
{
    internal sealed class WebSessionsOptions : SwitchingOptionsBase, IWizardView, IUserControl
    {
        internal WebSessionsOptions()
            : base(StringsResolverProxy.GetString(Strings.StrAllowWebSessionsSwitchingDescription), StringsResolverProxy.GetString(Strings.StrAllowWebSessionsSwitching),
                   StringsResolverProxy.GetString(Strings.StrNotAllowWebSessionsSwitchingDescription), StringsResolverProxy.GetString(Strings.StrNotAllowWebSessionsSwitching),
                   StringsResolverProxy.GetString(Strings.StrPromptWebSessionsSwitchingDescription), StringsResolverProxy.GetString(Strings.StrPromptWebSessionsSwitching))
        {
            Title = StringsResolverProxy.GetString(Strings.ABCHelpSwitchingWebSessionsTitle);
        }

        public override bool ShouldShow
        {
            get
            {
                // Whether the page is offered depends on the options object, not on the view: it
                // is shown only when Options reports web sessions.
                return Options.HasWebSessions;
            }
        }

        protected override void OnMagicItemChanged()
        {
            SwitchingOption = Options.WebSessionOption;
        }

        public void SetItemData()
        {
            Options.WebSessionOption = SwitchingOption;
        }
    }
}
