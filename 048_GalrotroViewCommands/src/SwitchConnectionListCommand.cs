using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command Object for Switching the Connection List behaviour depending on roaming situation.
    /// </summary>
    internal sealed class SwitchConnectionListCommand : ICommand
    {
        /// <summary>
        /// The presenter that controls what behaviour the connection list should have.
        /// </summary>
        private readonly IConnectionPresenter presenter;

        /// <summary>
        /// Fixed at construction; separate instances are used for each roaming situation.
        /// </summary>
        private readonly RoamingSituation roamingSituation;

        /// <summary>
        /// Constructor for all dependencies of SwitchConnectionListCommand.
        /// </summary>
        /// <param name="presenter">The IConnectionPresenter.</param>
        /// <param name="roamingSituation">The roaming situation the connection list is switched to.</param>
        public SwitchConnectionListCommand(IConnectionPresenter presenter, RoamingSituation roamingSituation)
        {
            // Fails early at construction instead of when the list is switched.
            if(presenter == null)
                throw new System.ArgumentNullException("presenter");

            this.presenter = presenter;
            this.roamingSituation = roamingSituation;
        }

        #region ICommand Members

        /// <summary>
        /// Does the work for this command.
        /// </summary>
        /// <param name="tag">Not used.</param>
        public void Execute(params object[] tag)
        {
            // Always sends the same situation; the arguments are ignored.
            this.presenter.SwitchConnectionList(roamingSituation);
        }

        #endregion
    }
}
