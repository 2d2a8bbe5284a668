/*
 * Forwards each invocation to the device presenter's RemoveDevice, ignoring every argument in the
 * tag array.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	internal sealed class DeleteDeviceToolCommand: ICommand
	{
		private readonly IDevicePresenter presenter;

		private DeleteDeviceToolCommand( IDevicePresenter presenter )
		{
			this.presenter = presenter;
		}
		
		public void Execute(params object[] tag)
		{
			presenter.RemoveDevice();
		}
	}
}
