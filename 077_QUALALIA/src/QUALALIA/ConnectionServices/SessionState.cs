namespace QUALALIA.ConnectionServices
{
    #region SessionState

    /// <summary>
    /// Directly corresponds to the GUI's display (and WMSCStates).
    /// It would make for easier code understanding if the naming and values were aligned to MWan.SessionStatus
    /// </summary>
    internal enum SessionState
    {
        /// <summary>
        /// Fully disconnected state. (Full de-registration, cleanup done, not reusable.)
        /// </summary>
        Idle,

        // Disconnecting, disconnecting with error.

        /// <summary>
        /// Offline, or disconnected under session management.(Registered and cleanup not done, reusable.)
        /// </summary>
        Inactive,

        // Connecting, connected, online.

        /// <summary>
        /// In a session.
        /// </summary>
        Active,

        /// <summary>
        /// Cancel disconnecting, during which connecting is disallowed.
        /// </summary>
        CancelDisconnect,
    }

    #endregion SessionState
}
