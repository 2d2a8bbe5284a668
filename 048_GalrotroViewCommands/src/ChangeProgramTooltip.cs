/*
 * Command that passes new tooltip text from the view to the program presenter.
 */
using System;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class ChangeProgramTooltip : ICommand
    {
        IProgramPresenter presenter;

        public ChangeProgramTooltip(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }


        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // A null first argument reaches the presenter as null. Any non-string argument makes
            // the cast throw.
            String tooltiptext = (String)tag[0];
            presenter.ChangeProgramTooltip(tooltiptext);
        }

        #endregion
    }
}
