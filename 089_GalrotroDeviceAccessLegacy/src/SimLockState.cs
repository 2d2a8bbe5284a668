namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// The SIM Lock state.
    /// { Unknown = 0, UnlockWithPin1, UnlockWithPuk1, UnlockWithPin2, UnlockWithPuk2, Unlocked, SimKaput }
    /// </summary>
    internal enum SimLockState
    {
        /// <summary>
        /// unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// pin1 locked
        /// </summary>
        UnlockWithPin1,

        /// <summary>
        /// puk1 locked
        /// </summary>
        UnlockWithPuk1,

        /// <summary>
        /// pin2 locked
        /// </summary>
        UnlockWithPin2,

        /// <summary>
        /// puk2 locked
        /// </summary>
        UnlockWithPuk2,

        /// <summary>
        /// unlocked
        /// </summary>
        Unlocked,

        /// <summary>
        /// sim card kaput - no SIM
        /// </summary>
        SimKaput
    }
}
