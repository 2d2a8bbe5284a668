/*
 * Command that calls the program presenter's NoneWLAN when executed. Execute does not read any of
 * the arguments passed to it.
 */
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class NoneWLAN : ICommand
    {
        readonly IProgramPresenter presenter;

        public NoneWLAN(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            presenter.NoneWLAN();
        }

        #endregion
    }
}
