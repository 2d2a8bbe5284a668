using System;
using System.ComponentModel;

namespace Galrotro.Data
{
    /// <summary>
    /// Enumerates how the SDK is initialzied.
    /// </summary>
    [Serializable]
    public enum QualaliaExitMode
    {
        /// <summary>
        /// No action is done for the process of the SDK.
        /// </summary>
        None = 0,

        /// <summary>
        /// Demanding that the SDK is created in order to host a new instance of a QUALALIA application.
        /// </summary>
        [Browsable(false)]
        ApplicationExit = 1,

        /// <summary>
        /// Demanding that the SDK is initalized during the Windows shutdown process.
        /// </summary>
        [Browsable(false)]
        WindowsShutdown = 2,

        /// <summary>
        /// Demanding that the SDK is initialized on restarting the Mobile Connect Management Interface.
        /// </summary>
        [Browsable(false)]
        Restart = 3,

        /// <summary>
        /// Demanding that the SDK is in background.
        /// </summary>
        InBackground = 4, 

        /// <summary>
        /// Demanding when setup is successfully completed. 
        /// </summary>
        DoNotStartNewInstance = 5,

        /// <summary>
        /// Demanding when setup process is cancelled.
        /// </summary>
        [Browsable(false)]
        CancelSetupProcess = 6,

        /// <summary>
        /// Names the Platform classes use for the values above.
        /// </summary>
        Never = None,

        // Names the core uses
        NormalExit = ApplicationExit,
        Unexpected = 7,

        // Names the GUI views use
        Background = InBackground,
        CloseNoBackground = None,
        Exit = ApplicationExit,
        Close = 8,

        // Names the application host uses
        NoStart = DoNotStartNewInstance,
        RestartQUALALIA = Restart,
        ExitToWin = WindowsShutdown,
        Exception = Unexpected,
        VisibleWithAbort = 9,
        VisibleWithPrompt = 10,
        ExitOnSysTrayMenu = 11,
        ExitWinCloseQualalia = 12,
        MinimizeInSysTray = 13,
        NoExitWinCloseQualalia = 14,
        QuitQualaliaGui = 15,
        ResetOnExit = 16,
    }
}
