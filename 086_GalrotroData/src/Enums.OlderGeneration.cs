using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    #region Enums
    /// <summary>
    /// Enum for users specified stop actions
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum QualaliaExitMode
    {
        NormalMode = 0,         // Launch
        DisconnectOnly = 1,     // Close the connection, but keep QUALALIA running
        ExitAll = 2             // Close connection and QUALALIA
    }

    /// <summary>
    /// Action to start or connect with or without connecting Dialup/VPN/ to 3G automatic or manually.
    /// </summary>
    [Serializable, Flags()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum QualaliaAction
    {
        /// <summary>
        /// Flags; actions combine, for example Disconnect | ExitProgram = 6. Values are not
        /// contiguous: 0x10000 and 0x40000 are not used.
        /// </summary>
        None = 0x0000,
        Connect = 0x0001,      // False - Manual, True - Automatic.
        Disconnect = 0x0002,   // End Connection   
        ExitProgram = 0x0004,
        ActivateSms = 0x0008,
        Hibernate = 0x0010,
        Reboot = 0x0020,
        DisableWireless = 0x0040,
        OpenSessionMonitor = 0x0080,
        SwitchToInternational = 0x0100,
        SwitchToDomestic = 0x0200,
        OpenLogFile = 0x0400,
        ResumeAutomatic = 0x0800,
        SuppressError = 0x1000,
        DisableDeviceOnExit = 0x2000,
        CloseTrayIcon = 0x4000,
        ChangeState = 0x8000,
        ExitForLowMemory = 0x00020000,
        UncheckedConnection = 0x00080000,
        ExitForSwUpdate = 0x01000000,
        ExitForSwUpdateVersionCheckede = 0x02000000
    }

    #endregion
}
