/*
 * Shows a modal prompt with two buttons and two checkboxes, and reports the user's choice through
 * DialogResult and two flags. The constructor passes a params struct to InitializePrompt, which
 * sets the heading and message text. It then adds a View button that sets OK and a Skip button
 * that sets Cancel. The second checkbox starts disabled and is enabled only while the first is
 * checked. Callers read ShowAgain and OpenWebPage after the prompt closes.
 */
using System.Windows.Forms;
using Galrotro.CommonDialogs;

namespace Galrotro.Plugin.CallBrowser
{
    public class CallBrowserPrompt : GalrotroPrompt
    {
        private CheckBox cbDontShowAgain;
        private CheckBox cbOpenWebPage;

        /// <summary>
        /// Inverts the "don't show again" box, so this is true unless the user ticked it.
        /// </summary>
        public bool ShowAgain { get { return !cbDontShowAgain.Checked; } }
        public bool OpenWebPage { get { return cbOpenWebPage.Checked; } }

        public CallBrowserPrompt(CallBrowserPromptParams promptParams)
        {
            InitializePrompt(promptParams);
        }

        private void InitializePrompt(CallBrowserPromptParams promptParams)
        {
            SetHeading(promptParams.HeaderText);
            SetMessage(promptParams.MessageText);

            PromptButton btnView = new PromptButton(promptParams.ViewButtonText)
                                       {
                                           ClickHandler = () => { DialogResult = System.Windows.Forms.DialogResult.OK; },
                                           IsAcceptButton = true
                                       };

            PromptButton btnSkip = new PromptButton(promptParams.SkipButtonText)
                                       {
                                           ClickHandler = () => { DialogResult = System.Windows.Forms.DialogResult.Cancel; },
                                           IsClosingAction = true,
                                           IsCancelButton = true
                                       };

            AddButtons(btnView, btnSkip);

            cbDontShowAgain = InternalAddCheckBox(promptParams.CheckBox1Text);
            cbOpenWebPage = InternalAddCheckBox(promptParams.CheckBox2Text);
            // Starts disabled because the first box starts unchecked; the handler below then keeps
            // Enabled equal to that box's Checked state.
            cbOpenWebPage.Enabled = false;

            cbDontShowAgain.CheckedChanged += (sender, e) => { cbOpenWebPage.Enabled = cbDontShowAgain.Checked; };
            ShowModal = true;
        }
    }
}
