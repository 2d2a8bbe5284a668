/*
 * SIM card facts, split into identity, remaining PIN and PUK attempts, and status, each with its
 * own change ticks.
 */
using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
    public enum L1SimStatus
    {
        Unknown,
        PinRequired,
        PukRequired,
        SimBlocked,
        Accessible,

        // Names the core uses
        NetworkLocked = 5,
        /// <summary>
        /// Values 5 to 8 are states of their own past Accessible (4). Locked, Unlocked, Permanent,
        /// Pin and Puk only rename 1, 4, 3, 1 and 2.
        /// </summary>
        NotStarting = 6,
        Starting = 7,
        NotFound = 8,
        Locked = PinRequired,
        Unlocked = Accessible,
        Permanent = SimBlocked,

        // Names the status model (105) uses
        Pin = PinRequired,
        Puk = PukRequired,
    }

    public interface IL1MobileSimInfoAboutIdentity
    {
        String IccId { get; }
        String HomeOpId { get; }
        String Imsi { get; }
        String Msisdn { get; }
        SimSecurity Security { get; }
        Int64 IdentityChangeTicks { get; }
    }

    public interface IL1MobileSimInfoAboutAttempts
    {
        Int32 PinAttemptsRemaining { get; }
        Int32 PukAttemptsRemaining { get; }
        Int64 AttemptsChangeTicks { get; }
    }

    public interface IL1MobileSimInfoAboutStatus
    {
        L1SimStatus Status { get; }
        Int64 StatusChangeTicks { get; }
    }
}
