using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command Object which handles the launching of the ABC Wizard.
    /// </summary>
    internal sealed class LaunchAbcWizardCommand : ICommand
    {
        /// <summary>
        /// This is the presenter used to manage the ABC Wizard Window.
        /// </summary>
        private readonly IAbcWizardPresenter presenter;

        /// <summary>
        /// This constructor stores a reference to the ABC Wizard presenter.
        /// </summary>
        /// <param name="presenter">This object used to manage the presentation of the ABC Wizard.</param>
        public LaunchAbcWizardCommand(IAbcWizardPresenter presenter)
        {
            // No null check, so a null presenter fails only when the wizard is launched.
            this.presenter = presenter;
        }

        #region Implementation of ICommand

        /// <summary>
        /// This method shows the ABC Wizard.
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // Ignores the arguments; the presenter decides how the wizard window is shown.
            presenter.ShowAbcWizard();
        }

        #endregion
    }
}
