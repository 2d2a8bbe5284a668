using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.LogEngine;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Knows how to manage one of the connection types 
    /// </summary>
    internal sealed class ManageConnectionCommand : ICommand
    {
        /// <summary>
        /// Fixed per instance; each connection type gets its own command.
        /// </summary>
        private readonly RankModuleType bearerType;
        private readonly IConnectionPresenter presenter;

        /// <summary>
        /// Create a ManageconnectionCommand
        /// </summary>
        /// <param name="presenter">A valid IConnectionPresenter</param>
        /// <param name="bearerType">The type of connection to manage</param>
        public ManageConnectionCommand(IConnectionPresenter presenter, RankModuleType bearerType)
        {
            this.bearerType = bearerType;
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// Calls a presenter SwitchManageStatus() method
        /// </summary>
        /// <param name="tag">The option whose selection state is applied</param>
        public void Execute(params object[] tag)
        {
            // Expects an IOption as the first argument; anything else throws InvalidCastException.
            var option = (IOption)tag[0];
            LoggerProvider.GetKnownLogger(KnownLoggerType.MobileConnect).Log(System.Diagnostics.TraceLevel.Verbose, "Manage switch: {0}={1}", this.bearerType, option.Selected.ToString());

            // Passes only the checked state, so a repeated click with the same state resends the
            // same value.
            this.presenter.SwitchManageStatus(bearerType, option.Selected);
        }

        #endregion
    }
}
