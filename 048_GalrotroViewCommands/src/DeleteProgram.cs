using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Orders the program model/presenter to delete a custom program
    /// </summary>
    internal sealed class DeleteProgram : ICommand
    {
        private readonly IProgramPresenter presenter;

        /// <summary>
        /// Create a DeleteProgram command
        /// </summary>
        /// <param name="presenter">A valid IProgramPresenter</param>
        public DeleteProgram(IProgramPresenter presenter)
        {
            // No null check, so a null presenter fails only when the command runs.
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// Executes DeleteProgram on the presenter.
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // The presenter decides which custom program is deleted; the arguments are ignored.
            presenter.DeleteProgram();
        }

        #endregion
    }
}
