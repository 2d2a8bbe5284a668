/*
 * Command that calls the program presenter's NoneVPN when executed. Execute does not read the
 * arguments passed to it.
 */
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class NoneVPN:ICommand
    {
        readonly IProgramPresenter presenter;

        public NoneVPN(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            presenter.NoneVPN();
        }

        #endregion
    }
}
