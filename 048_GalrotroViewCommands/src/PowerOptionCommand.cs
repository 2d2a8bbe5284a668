/*
 * Command that applies a power option chosen in the view by passing the option's value and its
 * selected state to the device presenter.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
    internal sealed class PowerOptionCommand: ICommand
    {
        private readonly IDevicePresenter presenter;

        private PowerOptionCommand(IDevicePresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // The option's Value is unboxed to PowerOptions, so a null or unrelated value makes
            // the cast throw.
            IOption option = (IOption)tag[0];

            presenter.SetPowerMode((PowerOptions)option.Value, option.Selected);
        }

        #endregion
    }
}
