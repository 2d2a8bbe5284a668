/*
 * Public run states stored as int, with Normal at zero followed by Suspend through Kill.
 */
namespace QUALALIA.ConnectionServices
{
    #region SyncRunState

    public enum SyncRunState : int
    {
        Normal,
        Suspend,
        Resume,
        Exit,
        Close,
        Kill,
    }

    #endregion SyncRunState
}
