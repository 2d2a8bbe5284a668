namespace QUALALIA.ConnectionServices
{
    #region SMState

    // It now becomes a little clear that the user/GUI facing states are actually SessionState,
    // i.e. session across multiple connections.
    //
    // Various UI elements and code checks for SMStartup to signify the fully "idle" state,
    // in which no session is active and no connection exists.

    internal enum SMState
    {
        /// <summary>
        /// SMStartup is the fully idle state, with no session and no connection.
        /// </summary>
        SMStartup,
        SMIdle,
        SMSingleSession,
    }

    #endregion SMState
}
