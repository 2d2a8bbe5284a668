using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    #region Enums
    /// <summary>
    /// OpCodes uses by Signal functions to load,unload devices
    /// </summary> 
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum OpCode
    {
        /// <summary>
        /// Startup and Shutdown tell Signal to load and unload devices.
        /// </summary>
        Startup = 0,
        Shutdown = 1,
        SystemShutdown = 2,
        ConnectViaAPI = 3,
        DisconnectViaAPI = 4
    }

    /// <summary>
    /// Enum to specify how the QUALALIA should be launched
    /// if NormalMode, then the client dialogue box will
    /// be shown, and connection will be attempted as per
    /// usual user logon. Any other selection, no GUI,
    /// just connect and exit immediately.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum QualaliaLaunchMode 
    {
        /// <summary>
        /// Any value other than NormalMode launches without the dialog, connects and exits.
        /// </summary>
        NormalMode = 0,     // Launch program, no specified connection
        MobMode_Default = 1,
        MobMode_GPRS_Only = 2,
        MobMode_3G_Only = 3,
        MobMode_GPRS_Pref = 4,
        MobMode_3G_Pref = 5
    }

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

    /// <summary>
    /// Enum has the supported types Guest, Fast user, Domain joined.
    /// </summary>
    [Serializable, Flags()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum WindowsLogon
    {
        /// <summary>
        /// Flags; a logon can be more than one kind, for example Guest | Fast = 5.
        /// </summary>
        Undefined = 0x0000,
        Guest = 0x0001,
        Domain = 0x0002,
        Fast = 0x0004,
    }
    #endregion
}
