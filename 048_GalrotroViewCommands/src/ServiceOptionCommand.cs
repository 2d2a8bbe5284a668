/*
 * Command that sets the preferred WAN connection through the device presenter, using an option
 * chosen in the view, and logs the choice.
 */
using System;

using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.Commands
{
    internal sealed class ServiceOptionCommand: ICommand
    {
        /// <summary>
        /// One static logger is shared by every instance of this command.
        /// </summary>
        private static UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        private readonly IDevicePresenter presenter;

        private ServiceOptionCommand(IDevicePresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // Any exception raised here is caught and logged as an error instead of reaching the
            // caller. This covers a bad argument, a failed cast, or an exception from SetServices.
            try
            {
                IOption option = (IOption)tag[0];
                PreferredWanConnection preferred = (PreferredWanConnection)option.Value;

                // The choice is logged before SetServices runs, so the log records the attempt
                // even when the call fails.
                logger.Log(System.Diagnostics.TraceLevel.Info, "Selecting preferred RAT: {0}", preferred.ToString());
                presenter.SetServices(preferred);
            }
            catch (Exception exception)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, exception, "Could not select preferred bearer.");
            }
        }

        #endregion
    }
}
