namespace Galrotro.Gui.Model.Commands
{
    using System;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;

    /// <summary>
    /// Class that opens a window that displays the available wlan networks.
    /// </summary>
    internal sealed class ShowAvailableWlansCommand : ICommand
    {
        #region Constructors and Destructors
        /// <summary>
        /// The Wlan Logic Model.
        /// </summary>
        private readonly IWlanLogicModel wlanLogic;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowAvailableWlansCommand"/> class.
        /// </summary>
        /// <param name="wlanLogic">The Wlan Logic Model.</param>
        /// <exception cref="ArgumentNullException">wlanLogic</exception>
        internal ShowAvailableWlansCommand(IWlanLogicModel wlanLogic)
        {
            // Rejects null at construction, so Execute can call without checking.
            if (null == wlanLogic)
            {
                throw new ArgumentNullException("wlanLogic");
            }

            this.wlanLogic = wlanLogic;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="notUsed">The not used.</param>
        public void Execute(params object[] notUsed)
        {
            // The arguments are ignored; which networks are listed is decided by the WLAN logic
            // model.
            this.wlanLogic.ViewAvailableNetworks();
        }
        #endregion
    }
}
