using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// This class contains the Command to open an AboutWindow.
    /// </summary>
    internal sealed class AboutMisaliaCommand : ICommand
    {
        /// <summary>
        /// This hols the about model.
        /// </summary>
        private readonly IAboutModel aboutModel;

        /// <summary>
        /// This holds the Switching Presenter
        /// </summary>
        private readonly ISwitchingPresenter switchingPresenter;

        /// <summary>
        /// This holds the Help Command
        /// </summary>
        private readonly ICommand helpCommand;

        /// <summary>
        /// Creates an AboutMisaliaCommand.
        /// </summary>
        public AboutMisaliaCommand(IAboutModel aboutModel, ISwitchingPresenter switchingPresenter, ICommand helpCommand)
        {
            this.switchingPresenter = switchingPresenter;
            this.helpCommand = helpCommand;
            this.aboutModel = aboutModel;
        }

        #region ICommand Members

        /// <summary>
        /// This method opens the window by ShowDialog(owner).
        /// </summary>
        /// <param name="tag">Not used.</param>
        public void Execute(params object[] tag)
        {
            // The splash screen is built in its non-default mode (false) so it can serve as the
            // about box.
            CommonDialogs.SplashScreen splash = new CommonDialogs.SplashScreen(false);
            splash.SetAbout(this.aboutModel);
            // Shown modally over whichever form the switching presenter reports as active, so the
            // caller blocks until it closes.
            splash.ShowDialog(switchingPresenter.ActiveForm);
            // Disposed explicitly because a form shown with ShowDialog is not disposed when it
            // closes; an exception from ShowDialog skips this.
            splash.Dispose();
        }

        #endregion
    }
}
