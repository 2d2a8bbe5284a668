/*
 * Outcomes of a synchronous execution request, where Block is zero and the default.
 */
namespace QUALALIA.ConnectionServices
{
    #region SyncExecAction

    internal enum SyncExecAction
    {
        Block = 0,
        Execute,
        Postpone,
        Discard,
        InternalError,
    }

    #endregion  // SyncExecAction
}
