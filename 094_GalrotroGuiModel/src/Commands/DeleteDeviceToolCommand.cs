namespace Galrotro.Gui.Model.Commands
{
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;

    /// <summary>
    /// Class that allows deleting the default device when switch to network is used and corresponding icon is clicked.
    /// </summary>
    internal sealed class DeleteDeviceToolCommand : ICommand
    {
        private readonly IDeviceLogicModel deviceLogic;
        /// <summary>
        /// The arguments are ignored; the device to remove is chosen by the device logic.
        /// </summary>
        public void Execute(params object[] notUsed)
        {
            this.deviceLogic.RemoveDevice();
        }

        /// <summary>
        /// The constructor is private, so this type cannot be created from outside the class.
        /// </summary>
        private DeleteDeviceToolCommand(IDeviceLogicModel deviceLogic)
        {
            this.deviceLogic = deviceLogic;
        }
    }
}
