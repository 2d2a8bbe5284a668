/*
 * Six SDK lifecycle states, starting with Initializing at value zero.
 */
namespace QUALALIA.ConnectionServices
{
    #region SdkState

    internal enum SdkState
    {
        Initializing,
        Running,
        Stopping,
        Stopped,
        Resetting,
        ResetPaused,
    }

    #endregion SdkState
}
