/*
 * Passes the first tag argument, cast to IOption, to the usage presenter's SetDisplayOption. An
 * empty tag array throws, and so does a non-IOption argument.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	internal sealed class SetDisplayOption: ICommand
	{
		private readonly IUsagePresenter presenter;

		public SetDisplayOption( IUsagePresenter presenter )
		{
			this.presenter = presenter;
		}

		public void Execute(params object[] tag)
		{
			presenter.SetDisplayOption((IOption)tag[0]);
		}
	}
}
