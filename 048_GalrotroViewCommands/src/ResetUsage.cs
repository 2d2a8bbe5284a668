/*
 * Asks the usage presenter to reset usage on every execution, ignoring any tag arguments and
 * keeping no other state.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	internal sealed class ResetUsage: ICommand
	{
		private readonly IUsagePresenter presenter;

		public ResetUsage( IUsagePresenter presenter )
		{
			this.presenter = presenter;
		}

		public void Execute(params object[] tag)
		{
			presenter.ResetUsage();
		}
	}
}
