using System;

namespace Galrotro.Data
{
    /// <summary>
    /// This enumeration is used for mobile connect management interface actions.
    /// <para>
    /// Tip: Using this enumeration via <see cref="Galrotro.ExecuteQualalia"/> method a magic message, implemented into the given handle.
    /// This message is used for executing some actions on the master application.
    /// </para>
    /// </summary>
    [Serializable]
    public enum QualaliaAction
    {
        /// <summary>
        /// No action is done.
        /// </summary>
        None = 0,

        /// <summary>
        /// Instructs the master application to refresh all GUI contols.
        /// </summary>
        RefreshGUI = 1,

        /// <summary>
        /// Instructs the master application to refresh all data.
        /// </summary>
        RefreshData = 2,

        /// <summary>
        /// Instructs the master application to make the main window active.
        /// </summary>
        Show = 4,

        /// <summary>
        /// Instructs the master application to hide the main window.
        /// </summary>
        Hide = 8,

        /// <summary>
        /// Instructs the master application to switch on the automatic browser configuration.
        /// </summary>
        AbcOn = 16,

        /// <summary>
        /// Instructs the master application to switch off the automatic browser configuration.
        /// </summary>
        AbcOff = 32,

        // Names the application host uses
        Refresh = RefreshGUI,
        ReloadOnly = RefreshData,
        SetSleepMode = 100,
        ResumeFromSleepMode = 101,
    }
}
