/*
 * Specializes the switch-network dialog. InitializePrompt fills it with a
 * SwitchNetworkPromptContent, adds a Switch button that is the accept button and returns Connect,
 * registers a cancel action that returns Cancel, and caps the width at 375.
 */
using Galrotro.Resources;
namespace Galrotro.View.SecondaryWindows
{
    using Galrotro.CommonDialogs;
    using Galrotro.Core.Contracts;

    public sealed class SwitchNetworkPromptView : frmSwitchNetwork
    {
        /// <summary>
        /// The network and reason go straight to the base form and are not stored here.
        /// </summary>
        public SwitchNetworkPromptView(string network, L2AbcPromptReason reason) : base(network, reason)
        {
        }

        /// <summary>
        /// Initializes prompt window with content.
        /// </summary>
        protected override void InitializePrompt()
        {
            switchConnectionPromptContent = new SwitchNetworkPromptContent();
            SetContent(switchConnectionPromptContent);

            PromptButton buttonYes = new PromptButton(Strings.ButtonSwitch)
            {
                ClickHandler = () => ReturnSelectedOption(ConnectPromptSelection.Connect),
                IsAcceptButton = true
            };

            AddCancelAction(() => ReturnSelectedOption(ConnectPromptSelection.Cancel));
            AddButton(buttonYes);

            SetMaximalWidth(375);
        }
    }
}
