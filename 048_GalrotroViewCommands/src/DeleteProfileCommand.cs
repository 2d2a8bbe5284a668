using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command that triggers deleting of the selected connection profile.
    /// </summary>
    public class DeleteProfileCommand : ICommand
    {
        private readonly IConnectionPresenter presenter;

        /// <summary>
        /// Create an DeleteProfileCommand
        /// </summary>
        /// <param name="presenter">A valid IConnectionPresenter</param>
        public DeleteProfileCommand(IConnectionPresenter presenter)
        {
            // Fails early at construction instead of on the first delete.
            if (presenter == null)
            {
                throw new ArgumentNullException("presenter");   
            }
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// Calls a presenter DeleteProfile() method
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // Which profile is removed is decided by the presenter's current selection, not by the
            // arguments.
            presenter.DeleteProfile();
        }

        #endregion

    }
}
