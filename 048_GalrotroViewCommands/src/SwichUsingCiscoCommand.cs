/*
 * Command that passes the option chosen in the view to the program presenter's SwichUsingCisco.
 */
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
    sealed class SwichUsingCiscoCommand : ICommand
    {
        readonly IProgramPresenter presenter;

        public SwichUsingCiscoCommand(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }


        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // The cast is direct. A null first argument passes through, and any value that is not
            // an IOption throws.
            IOption selected = (IOption)tag[0];
            presenter.SwichUsingCisco(selected);
        }

        #endregion
    }
}
