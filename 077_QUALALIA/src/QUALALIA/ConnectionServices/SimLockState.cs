/*
 * SIM lock states, where Unknown is zero, so an unset value reads as Unknown.
 */
namespace QUALALIA.ConnectionServices
{
    #region SimLockState

    internal enum SimLockState
    {
        Unknown = 0,
        UnlockWithPin1,
        UnlockWithPuk1,
        UnlockWithPin2,
        UnlockWithPuk2,
        Unlocked,
        SimKaput,
    }

    #endregion SimLockState
}
