/*
 * Passes the first tag argument, cast to IOption, to the usage presenter's SetPreventionOption. An
 * empty tag array throws before the presenter is reached.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	internal sealed class SetPreventionOption : ICommand
	{
		private readonly IUsagePresenter presenter;

		public SetPreventionOption( IUsagePresenter presenter )
		{
			this.presenter = presenter;
		}

		public void Execute(params object[] tag)
		{
			presenter.SetPreventionOption((IOption)tag[0]);
		}
	}
}
