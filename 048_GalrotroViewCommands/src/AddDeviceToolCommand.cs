/*
 * Command that forwards each execution to the device presenter's add-device action, holding that
 * presenter from construction.
 */
#region Class Reference

#region Using Directives

using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;

#endregion

namespace Galrotro.View.Commands
{
    internal sealed class AddDeviceToolCommand : ICommand
    {
        private readonly IDevicePresenter presenter;

        private AddDeviceToolCommand(IDevicePresenter presenter)
        {
            this.presenter = presenter;
        }

        /// <summary>
        /// Any tag arguments are ignored; each call runs AddDevice once.
        /// </summary>
        public void Execute(params object[] tag)
        {
            presenter.AddDevice();
        }
    }
}
#endregion
