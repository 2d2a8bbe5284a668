/*
 * Passes an option chosen in the view to the device presenter as an IMSI switch mode plus its
 * selected flag. The option must arrive as tag[0], and its Value must cast to ImsiSwitchOptions.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	internal class ImsiSwitchOptionCommand : ICommand
	{
		private readonly IDevicePresenter presenter;

		private ImsiSwitchOptionCommand( IDevicePresenter presenter )
		{
			this.presenter = presenter;
		}

		public void Execute(params object[] tag)
		{
			IOption option = (IOption)tag[0];
			presenter.ChooseImsiSwitchMode((ImsiSwitchOptions)option.Value, option.Selected);
		}
	}
}
