using System;
namespace Galrotro.DeviceAccess.Contracts {
    /// <summary>
    /// Describes one or more changes.
    /// </summary>
    [Flags]
    public enum LanDeviceAccessChange {
        /// <summary>
        /// Adapter is arrived.
        /// </summary>
        AdapterArrival = 1,

        /// <summary>
        /// Adapter is removed.
        /// </summary>
        AdapterRemoval = 2,

        /// <summary>
        /// Adapter speed has changed.
        /// </summary>
        AdapterSpeedChange = 4,

        /// <summary>
        /// Adapter status has changed.
        /// </summary>
        AdapterStatusChange = 8,
        /// <summary>
        /// Each member is a distinct power of two, so changes can be combined with bitwise OR; a
        /// new member needs the next free bit, 32.
        /// </summary>
        AdapterConnectionNameChange = 16,
    }
}
