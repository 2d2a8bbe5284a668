using System;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Everything known about the SIM: its identity, the remaining PIN and PUK attempts and its
    /// status, each group stamped with its own change ticks.
    /// </summary>
    public interface IL1MobileSimInfo : IL1MobileSimInfoAboutIdentity, IL1MobileSimInfoAboutAttempts,
        IL1MobileSimInfoAboutStatus
    {
        /// <summary>
        /// Remaining tries for the second PIN and its PUK, changing with AttemptsChangeTicks.
        /// </summary>
        Int32 Pin2AttemptsRemaining { get; }
        Int32 Puk2AttemptsRemaining { get; }
    }
}
