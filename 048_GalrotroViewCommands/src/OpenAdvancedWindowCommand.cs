using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.View.Shared;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command Object for Opening the Advanced Window.
    /// </summary>
    internal sealed class OpenAdvancedWindowCommand : ICommand
    {
        /// <summary>
        /// This is a log variable.
        /// </summary>
        private static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        private readonly ISwitchingPresenter switchingPresenter;

        private readonly IFunctionProvider function;
        
        /// <summary>
        /// Initializes a new instance of the OpenAdvancedWindowCommand class. Initialise with a valid IFunction toolbar object.
        /// </summary>
        /// <param name="function"></param>
        public OpenAdvancedWindowCommand(ISwitchingPresenter switchingPresenter, IFunctionProvider function)
        {
            this.switchingPresenter = switchingPresenter;
            this.function = function;
        }

        #region ICommand Members

        /// <summary>
        /// This method opens the window.
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            logger.Log(TraceLevel.Verbose, "Opening Advanced Window ...");

            try
            {
                // An already visible window is restored from minimised and raised rather than
                // opened a second time.
                if (this.switchingPresenter.AdvancedView.Visible)
                {
                    this.switchingPresenter.AdvancedView.WindowState = FormWindowState.Normal;
                    this.switchingPresenter.AdvancedView.BringToFront();
                }
                else
                {
                    this.switchingPresenter.ShowAdvancedWindow();
                    // After first showing, focus moves to the function control; this step is
                    // skipped when the window was already visible.
                    this.function.Function.Select();
                }
            }
            catch (Exception exception)
            {
                // Every failure is logged and swallowed, so the caller never sees an exception
                // from this command.
                logger.Log(TraceLevel.Error, exception, "Failed to open advanced window.");
            }
        }

        #endregion
    }
}
