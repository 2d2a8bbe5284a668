using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Opens the prompt settings window through the presenter.
    /// </summary>
    internal sealed class ShowPromptsCommand : ICommand
    {
        private readonly IPromptOptionsViewPresenter presenter;

        /// <summary>
        /// Create a ShowPromptsCommand
        /// </summary>
        /// <param name="presenter">A valid IPromptOptionsViewPresenter</param>
        public ShowPromptsCommand(IPromptOptionsViewPresenter presenter)
        {
            // No null check, so a null presenter fails only on Execute.
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// Calls a presenter method to open the prompt settings window
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // The arguments are ignored.
            presenter.ShowPromptOptions();
        }

        #endregion
    }
}
