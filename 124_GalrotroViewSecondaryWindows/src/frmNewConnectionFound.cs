/*
 * Asks the user how to handle a newly found connection on a network and records the answer. The
 * constructor logs the event and builds the prompt: content showing the connection and network
 * names, plus Connect, Details and Cancel buttons. Each button's handler writes its choice into
 * SelectedOption. A caller shows the prompt with ShowSelectionDialog and then reads
 * SelectedOption; it stays Automatic if no button handler ran.
 */
using Galrotro.CommonDialogs;
using Galrotro.LogEngine;
using Galrotro.Resources;
namespace Galrotro.View.SecondaryWindows
{
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;


    public class frmNewConnectionFound : GalrotroPrompt
    {
        /// <summary>
        /// One logger shared by every instance, writing to the GUI log.
        /// </summary>
        protected static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

        protected OpenConnectionPromptContent openConnectionPromptContent;

        public ConnectPromptSelection SelectedOption { get; private set; }

        public frmNewConnectionFound(string connectionFound, string network)
        {
            // In the designer the prompt is left empty and SelectedOption keeps the enum's
            // default, not Automatic.
            if (DesignMode)
            {
                return;
            }

            // Any failure while building is logged and swallowed, so the form still exists but may
            // lack content or buttons.
            try
            {
                logger.Log(TraceLevel.Verbose, "New Connection:" + connectionFound + " Network:" + network);
                InitPrompt(connectionFound, network);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void InitPrompt(string connectionFound, string network)
        {
            InitializePrompt(connectionFound, network);
        }

        protected virtual void InitializePrompt(string connectionFound, string network)
        {
            this.SelectedOption = ConnectPromptSelection.Automatic;
                // Always have a 'valid' value available for checking

            connectionFound = string.IsNullOrEmpty(connectionFound)
                                  ? Strings.StringUnknown
                                  : connectionFound;
            // A null or empty connection name is shown as the unknown-string text, while network
            // is passed through as given.
            this.openConnectionPromptContent = new OpenConnectionPromptContent(connectionFound, network);
            this.SetContent(this.openConnectionPromptContent);

            var btnConnect = new PromptButton(Strings.ButtonConnect)
                                 {
                                     ClickHandler = () => ReturnSelectedOption(ConnectPromptSelection.Connect),
                                     IsAcceptButton = true
                                 };
            var btnShowMore = new PromptButton(Strings.ButtonDetails)
                                  {
                                      ClickHandler = () =>
                                          ReturnSelectedOption(ConnectPromptSelection.ViewAllOptions)
                                  };
            var btnCancel = new PromptButton(Strings.ButtonCancel)
                                {
                                    ClickHandler = () =>ReturnSelectedOption(ConnectPromptSelection.Cancel),
                                    IsClosingAction = true,
                                    IsCancelButton = true
                                };
            // Only Cancel is flagged as a closing action.
            this.AddButtons(btnConnect, btnShowMore, btnCancel);
        }

        public void ShowSelectionDialog(IWin32Window mainHandle)
        {
            ShowPrompt(mainHandle);
        }

        public void ShowSelectionDialog()
        {
            ShowPrompt(true);
        }

        /// <summary>
        /// Each click overwrites the previous value, so the last button pressed wins.
        /// </summary>
        protected void ReturnSelectedOption(ConnectPromptSelection connectPromptSelection)
        {
            this.SelectedOption = connectPromptSelection;
        }
    }
}
