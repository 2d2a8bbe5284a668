/*
 * Execution strategies, where Standard is an alias of Normal; both are zero and compare equal.
 */
namespace QUALALIA.ConnectionServices
{
    #region SyncExecStrategy

    internal enum SyncExecStrategy
    {
        Normal = 0,
        Suspend,
        Exit,
        Cleanup,
        Resume,
        Standard = Normal,
    }

    #endregion  // SyncExecStrategy
}
