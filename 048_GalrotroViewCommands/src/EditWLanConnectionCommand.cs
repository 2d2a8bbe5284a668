/*
 * Command that asks the connection presenter to edit the WLAN connection named by the first
 * argument.
 */
using System;

using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
    internal sealed class EditWLanConnectionCommand: ICommand
    {
        readonly IConnectionPresenter presenter;

        public EditWLanConnectionCommand(IConnectionPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // A null argument array makes the command return without doing anything.
            if (tag == null)
            {
                return;
            }

            // The as-cast turns a non-string first argument into null, so only a string reaches
            // the presenter. An empty array still throws.
            String network = tag[0] as String;

            if (network != null)
            {
                presenter.ExecuteEditWLanConnection(network);
            }
        }


        #endregion
    }
}
