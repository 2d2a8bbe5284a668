/*
 * Command that takes the SwitchingOptions value from a chosen option and passes it to the main
 * presenter's SetVpnOptions.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
    internal sealed class SwitchingVPNCommand: ICommand
    {
        readonly IMainPresenter presenter;

        public SwitchingVPNCommand(IMainPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // Only the option's Value is read and its Selected flag is ignored. A null or
            // unrelated Value makes the unboxing cast throw.
            IOption option = (IOption)tag[0];
            presenter.SetVpnOptions((SwitchingOptions)option.Value);
        }

        #endregion
    }
}
