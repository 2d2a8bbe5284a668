namespace Galrotro.Gui.Model.Commands
{
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;

    /// <summary>
    /// Class that provides a command that can be executed when the 'imsi switch' option available is clicked.
    /// </summary>
    internal class ImsiSwitchOptionCommand : ICommand
    {
        /// <summary>
        /// The device logic.
        /// </summary>
        private readonly IDeviceLogicModel deviceLogic;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImsiSwitchOptionCommand"/> class.
        /// </summary>
        /// <param name="deviceLogic">
        /// The device logic.
        /// </param>
        internal ImsiSwitchOptionCommand(IDeviceLogicModel deviceLogic)
        {
            this.deviceLogic = deviceLogic;
        }

        /// <summary>
        /// Called when the command should be executed.
        /// </summary>
        /// <param name="tag">
        /// Tag to recover the availble option for IMSI switch.
        /// </param>
        public void Execute(params object[] tag)
        {
            // An empty or missing argument list does nothing, as does a first argument that is not
            // an IOption.
            if (tag == null || tag.Length < 1)
            {
                return;
            }

            IOption option = tag[0] as IOption;
            if (option == null)
            {
                return;
            }

            // The cast assumes option.Value holds an ImsiSwitchOptions; any other boxed type
            // throws InvalidCastException here.
            this.deviceLogic.ChooseImsiSwitchMode((ImsiSwitchOptions)option.Value, option.Selected);
        }
    }
}
