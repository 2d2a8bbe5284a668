using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Knows how to add a new connection profile
    /// </summary>
    internal sealed class AddConnectionSettingsCommand : ICommand
    {
        /// <summary>
        /// Presenter that adds profiles; not null-checked, so a null one only fails on Execute.
        /// </summary>
        private readonly IConnectionPresenter presenter;

        /// <summary>
        /// Create an AddConnectionSettingsCommand
        /// </summary>
        /// <param name="presenter">A valid IConnectionPresenter</param>
        public AddConnectionSettingsCommand(IConnectionPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// Calls a presenter AddConnectionSettings() method
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // Arguments are ignored; the presenter decides what the new profile contains.
            presenter.AddConnectionSettings();
        }

        #endregion
    }
}
