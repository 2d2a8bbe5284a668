namespace Galrotro.Gui.Model.Commands
{
    using System;

    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;

    /// <summary>
    /// Class that opens a window that displays the available cellular netoworks.
    /// </summary>
    internal sealed class ShowAvailableNetworksCommand : ICommand
    {
        #region Constructors and Destructors
        /// <summary>
        /// The connections model
        /// </summary>
        private readonly IConnectionsModel connectionsModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowAvailableNetworksCommand"/> class.
        /// </summary>
        /// <param name="connectionsModel">The Connection model.</param>
        /// <exception cref="ArgumentNullException">connectionsModel</exception>
        internal ShowAvailableNetworksCommand(IConnectionsModel connectionsModel)
        {
            // The check fails early, so Execute never needs a null test.
            if (null == connectionsModel)
            {
                throw new ArgumentNullException("connectionsModel");
            }

            this.connectionsModel = connectionsModel;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="notUsed">The not used.</param>
        public void Execute(params object[] notUsed)
        {
            // Always shows cellular networks; the arguments are ignored.
            this.connectionsModel.ViewAvailableNetworks(ServiceType.Mobile);
        }
        #endregion
    }
}
