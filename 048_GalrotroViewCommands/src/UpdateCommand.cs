/*
 * Starts an immediate update check on the updates model on every execution, and ignores any tag
 * arguments passed in.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
	internal sealed class UpdateCommand: ICommand
	{
		private readonly IUpdatesModel updatesModel;

		public UpdateCommand( IUpdatesModel updatesModel )
		{
            this.updatesModel = updatesModel;
		}

		public void Execute(params object[] tag)
		{
			updatesModel.CheckUpdatesNow();
		}
	}
}
