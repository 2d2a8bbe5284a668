/*
 * Turns an option from the view into a warning setting. Its Value is cast to WarningOptions and
 * passed together with its Selected flag, so tag[0] must be an IOption.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	internal sealed class SetWarning: ICommand
	{
		private readonly IUsagePresenter presenter;

		public SetWarning( IUsagePresenter presenter )
		{
			this.presenter = presenter;
		}

		public void Execute(params object[] tag)
		{
			IOption option = (IOption)tag[0];
			presenter.SetWarning( (WarningOptions)option.Value, option.Selected );
		}
	}
}
