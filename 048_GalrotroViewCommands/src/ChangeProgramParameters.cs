/*
 * Command that passes a parameter string supplied by the view to the program presenter.
 */
using System;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class ChangeProgramParameters : ICommand
    {
        readonly IProgramPresenter presenter;

        public ChangeProgramParameters(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // The first argument is cast directly. A null passes through to the presenter, and any
            // non-string value throws InvalidCastException.
            String parameters = (String)tag[0];

            presenter.ChangeProgramParameters(parameters);
        }

        #endregion
    }
}
