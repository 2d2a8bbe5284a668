/*
 * Holds the Win32Rasedflag options and entry name behind IWin32Rasentrydlg; the constructor sets
 * nothing, so Options stays zero and Entry stays null.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal class RasEntryDlg : IWin32Rasentrydlg
    {
        #region Interface IWin32Rasentrydlg

        public Win32Rasedflag Options { get; internal set; }
        public string Entry { get; internal set; }

        #endregion

        #region Constructor

        public RasEntryDlg()
        {
        }

        #endregion
    }
}
