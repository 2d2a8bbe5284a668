using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command for opening the ABC options 
    /// </summary>
    internal sealed class AbcSwitchingOptionsCommand : ICommand
    {
        /// <summary>
        /// The presenter that controls switching options.
        /// </summary>
        private readonly IAbcSwitchingOptionsPresenter presenter;

        /// <summary>
        /// Constructor for all dependencies of AbcSwitchingOptionsCommand.
        /// </summary>
        /// <param name="presenter">The IAbcSwitchingOptionsPresenter.</param>
        public AbcSwitchingOptionsCommand(IAbcSwitchingOptionsPresenter presenter)
        {
            // No null check here, unlike the other ABC commands, so a null presenter only fails on
            // Execute.
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// Does the work for this command.
        /// </summary>
        /// <param name="tag">Not used.</param>
        public void Execute(params object[] tag)
        {
            // The arguments are ignored; opening the options is left entirely to the presenter.
            presenter.ShowAbcOptions();
        }

        #endregion
    }
}
