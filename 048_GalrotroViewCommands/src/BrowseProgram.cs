/*
 * Command that, when executed, asks the program presenter to browse for a program. Execute reads
 * none of the arguments passed to it.
 */
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class BrowseProgram: ICommand
    {
        readonly IProgramPresenter presenter;

        public BrowseProgram(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            presenter.BrowseProgram();
        }


        #endregion
    }
}
