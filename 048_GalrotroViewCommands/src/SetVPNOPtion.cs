/*
 * Command tied to one client name. Each Execute passes that name, together with the option
 * supplied at call time, to the program presenter's ExecuteVpnOption.
 */
using System;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
    sealed class SetVpnOption : ICommand
    {
        readonly IProgramPresenter presenter;
        readonly String client;

        public SetVpnOption(String client, IProgramPresenter presenter)
        {
            this.presenter = presenter;
            this.client = client;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // The as-cast passes null to the presenter when the first argument is not an IOption.
            // An empty argument array still throws.
            presenter.ExecuteVpnOption(client, tag[0] as IOption);
        }

        #endregion
    }
}
