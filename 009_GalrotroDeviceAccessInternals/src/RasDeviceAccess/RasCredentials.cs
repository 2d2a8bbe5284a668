/*
 * Holder for a user name, password, domain and Win32Rascm mask behind IWin32Rascredentials; the
 * constructor leaves all of them at their defaults, and only this assembly can set them.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal class RasCredentials : IWin32Rascredentials
    {
        #region Interface IWin32Rascredentials

        public Win32Rascm Mask { get; internal set; }
        public string UserName { get; internal set; }
        public string Password { get; internal set; }
        public string Domain { get; internal set; }

        #endregion

        #region Constructor

        public RasCredentials()
        {
        }

        #endregion
    }
}
