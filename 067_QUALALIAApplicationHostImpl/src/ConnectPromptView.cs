/*
 * Builds a connect prompt on the switch-network window: the base gets the network together with
 * the Connect reason, InitializePrompt adds the content and buttons, and ShowSelectionDialog opens
 * it over the main window handle. Every way out, including cancel, goes through
 * ReturnSelectedOption with one ConnectPromptSelection value.
 */
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using Galrotro.View.SecondaryWindows;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Asks whether to switch to the named network (suspending the current connection) or to
    /// connect it beside the current one.
    /// </summary>
    internal sealed class ConnectPromptView : frmSwitchNetwork
    {
        internal ConnectPromptView(string network) : base(network, L2AbcPromptReason.Connect)
        {
        }

        protected override void InitializePrompt()
        {
            switchConnectionPromptContent = new SwitchNetworkPromptContent();
            SetContent(switchConnectionPromptContent);
            // Switch is the accept button, so the default key picks suspending the current
            // connection. Connect keeps the old connection running beside the new one.
            AddButton(new PromptButton(Strings.ButtonSwitch)
            {
                ClickHandler = () => ReturnSelectedOption(ConnectPromptSelection.SwitchOn_Suspend),
                IsAcceptButton = true
            });
            AddButton(new PromptButton(Strings.ButtonConnect)
            {
                ClickHandler = () => ReturnSelectedOption(ConnectPromptSelection.SwitchOn_KeepOld)
            });
            AddCancelAction(() => ReturnSelectedOption(ConnectPromptSelection.Cancel));
            SetMaximalWidth(375);
        }

        internal void ShowSelectionDialog()
        {
            ShowSelectionDialog(DisplayMessages.MainHandle);
        }
    }
}
