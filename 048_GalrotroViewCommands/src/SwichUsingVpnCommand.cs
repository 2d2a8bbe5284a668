/*
 * Command tied to one client name. Each Execute calls the program presenter's SwichUsingVpn with
 * that name and ignores the arguments passed in.
 */
using System;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class SwichUsingVpnCommand : ICommand
    {
        readonly IProgramPresenter presenter;
        /// <summary>
        /// The client name is fixed at construction, so each client needs its own command instance.
        /// </summary>
        readonly String client;

        public SwichUsingVpnCommand(String client, IProgramPresenter presenter)
        {
            this.presenter = presenter;
            this.client = client;
        }

        #region ICommand Members

        public void Execute(params object[] par)
        {
            presenter.SwichUsingVpn(client);
        }
        #endregion
    }
}
