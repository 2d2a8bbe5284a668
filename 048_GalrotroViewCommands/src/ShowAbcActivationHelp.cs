/*
 * Command that calls ShowAbcActivationHelp on the main presenter. The arguments passed to Execute
 * are never read.
 */
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class ShowAbcActivationHelp : ICommand
    {
        readonly IMainPresenter presenter;

        public ShowAbcActivationHelp(IMainPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            presenter.ShowAbcActivationHelp();
            
        }

        #endregion
    }
}
