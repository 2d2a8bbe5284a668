/*
 * Carries the entry name, phone number, user name, password and domain behind IWin32Rasdialparams;
 * the empty constructor leaves all five null until code in this assembly sets them.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal class RasDialParams : IWin32Rasdialparams
    {
        #region Interface IWin32Rasdialparams

        public string EntryName { get; internal set; }
        public string PhoneNumber { get; internal set; }
        public string UserName { get; internal set; }
        public string Password { get; internal set; }
        public string Domain { get; internal set; }

        #endregion

        #region Constructor

        public RasDialParams()
        {
        }

        #endregion
    }
}
