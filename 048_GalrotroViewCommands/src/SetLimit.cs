/*
 * Hands the first tag argument to the usage presenter as the new limit option. The cast requires
 * an IOption, and an empty tag array throws.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	internal sealed class SetLimit : ICommand
	{
		private readonly IUsagePresenter presenter;

		public SetLimit( IUsagePresenter presenter )
		{
			this.presenter = presenter;
		}

		public void Execute(params object[] tag)
		{
			presenter.SetLimit((IOption)tag[0]);
		}
	}
}
