/*
 * Command that passes a PIN-change option chosen in the view to the device presenter's
 * ChangePinCode.
 */
using System;

using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
    internal sealed class ChangePinOptionCommand: ICommand
    {
        private readonly IDevicePresenter presenter;

        private ChangePinOptionCommand(IDevicePresenter presenter)
        {
            // A null presenter is rejected when the command is built, so Execute cannot fail later
            // on a missing presenter.
            if (presenter == null)
            {
                throw new ArgumentNullException("presenter");
            }

            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // The first argument must be an Option<ChangePinOptions>. Any other type throws
            // InvalidCastException, and an empty argument array throws IndexOutOfRangeException.
            Option<ChangePinOptions> value = (Option<ChangePinOptions>)tag[0];

            presenter.ChangePinCode(value.TypedValue);
        }

        #endregion
    }
}
