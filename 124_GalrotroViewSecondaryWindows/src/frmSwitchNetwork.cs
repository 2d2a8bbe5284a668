using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
namespace Galrotro.View.SecondaryWindows
{
    using System.Windows.Forms;

    /// <summary>
    /// Prompt asking whether to switch to another network. Subclasses build the content and the
    /// buttons in InitializePrompt; the network is shown as the heading and the reason on the
    /// content. SelectedOption holds the last choice, Cancel until one is made.
    /// </summary>
    public class frmSwitchNetwork : GalrotroPrompt
    {
        protected SwitchNetworkPromptContent switchConnectionPromptContent;

        public ConnectPromptSelection SelectedOption { get; private set; }

        public frmSwitchNetwork(string network, L2AbcPromptReason reason)
        {
            if (DesignMode)
            {
                return;
            }

            this.SelectedOption = ConnectPromptSelection.Cancel;
            InitializePrompt();
            SetHeading(network);
            if (this.switchConnectionPromptContent != null)
            {
                this.switchConnectionPromptContent.SetReason(reason);
            }
        }

        protected virtual void InitializePrompt()
        {
        }

        public void ShowSelectionDialog(IWin32Window mainHandle)
        {
            ShowPrompt(mainHandle);
        }

        protected void ReturnSelectedOption(ConnectPromptSelection connectPromptSelection)
        {
            this.SelectedOption = connectPromptSelection;
        }
    }
}
