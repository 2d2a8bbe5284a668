using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Activates Abc functionality on the Gui
    /// </summary>
    internal sealed class AbcOnCommand : ICommand
    {
        /// <summary>
        /// Presenter that switches ABC on; the constructor guarantees it is never null.
        /// </summary>
        private readonly IMainPresenter presenter;

        /// <summary>
        /// Create an AbcOnCommand
        /// </summary>
        /// <param name="presenter">A valid IMainPresenter</param>
        public AbcOnCommand(IMainPresenter presenter)
        {
            if (presenter == null)
                throw new System.ArgumentNullException("presenter");
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// This assumes the event handler is being called by an ABC Wizard installation prompt
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // Ignores the arguments entirely, so the call site may pass anything or nothing.
            presenter.TurnAbcOn();
        }

        #endregion
    }
}
