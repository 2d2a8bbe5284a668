/*
 * Hands the first tag argument, cast to IOption, to the usage presenter as the limit unit. An
 * empty tag array throws before the presenter is reached.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	internal sealed class SetLimitUnit: ICommand
	{
		private readonly IUsagePresenter presenter;

		public SetLimitUnit( IUsagePresenter presenter )
		{
			this.presenter = presenter;
		}

		public void Execute(params object[] tag)
		{
			presenter.SetLimitUnit((IOption)tag[0]);
		}
	}
}
