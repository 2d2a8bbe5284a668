using System;
namespace Galrotro.DeviceAccess.Contracts {
    /// <summary>
    /// Describes one or more changes.
    /// </summary>
    [Flags]
    public enum WlanDeviceAccessChange {
        /// <summary>
        /// Adapter is arrived.
        /// </summary>
        AdapterArrival = 1,

        /// <summary>
        /// Adapter is removed.
        /// </summary>
        AdapterRemoval = 2,

        /// <summary>
        /// Adapter received bytes has changed.
        /// </summary>
        AdapterReceivedBytesChange = 4,

        /// <summary>
        /// Adapter sent bytes has changed.
        /// </summary>
        AdapterSentBytesChange = 8,

        /// <summary>
        /// Adapter speed has changed.
        /// </summary>
        AdapterSpeedChange = 16,

        /// <summary>
        /// Adapter status has changed.
        /// </summary>
        AdapterStatusChange = 32,
        /// <summary>
        /// The values differ from the LAN enum, so the two enums cannot be cast into each other by
        /// value; a new member needs bit 128.
        /// </summary>
        AdapterConnectionNameChange = 64,
    }
}
