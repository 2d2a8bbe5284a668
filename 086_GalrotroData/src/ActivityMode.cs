namespace Galrotro.Data
{
    using System;

    /// <summary>
    /// Activity state of a WAN device (<see cref="WAN.ActivityStatus"/>, <see cref="WanDevice.ActivityStatus"/>,
    /// <see cref="Device.ActivityStatus"/>).
    /// Implicit values start at Unknown = 0, so a new device reads Unknown until its state is known.
    /// </summary>
    [Serializable]
    public enum ActivityMode
    {
        Unknown,
        NoDevice,
        HwDisabled,
        SwDisabled,
        Active,
        SwUnknown,

        /// <summary>
        /// Device switched off; like NoDevice it counts as not present.
        /// </summary>
        OFF,

        /// <summary>
        /// Device in use by a connection.
        /// </summary>
        InUse
    } // ..enum
} // ..namespace
