/*
 * Command that asks the program presenter to show its integration options. Execute takes no data
 * from its arguments.
 */
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class ShowIntegrationOptionsCommand: ICommand
    {
        readonly IProgramPresenter presenter;

        public ShowIntegrationOptionsCommand(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            presenter.ShowIntegrationOptions();
        }

        #endregion
    }
}
