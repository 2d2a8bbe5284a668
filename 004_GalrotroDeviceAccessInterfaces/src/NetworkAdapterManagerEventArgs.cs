using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// Defines possible changes occured with network adapters.
    /// </summary>
    [Flags]
    public enum NetworkAdapterManagerChange
    {
        /// <summary>
        /// Indicates that LAN network adapter has been added.
        /// </summary>
        LanAdapterArrival = 0x00000001,

        /// <summary>
        /// Indicates that LAN network adapter has been removed.
        /// </summary>
        LanAdapterRemoval = 0x00000002,

        /// <summary>
        /// Indicates that LAN network adapter speed has been changed.
        /// </summary>
        LanAdapterSpeedChange = 0x00000004,

        /// <summary>
        /// Indicates that LAN network adapter status has been changed.
        /// </summary>
        LanAdapterStatusChange = 0x00000008,

        /// <summary>
        /// Indicates that LAN network adapter connection name has been changed.
        /// </summary>
        LanAdapterConnectionNameChange = 0x00000010,

        /// <summary>
        /// Indicates that WLAN network adapter has been added.
        /// </summary>
        WlanAdapterArrival = 0x00000020,

        /// <summary>
        /// Indicates that WLAN network adapter has been removed.
        /// </summary>
        WlanAdapterRemoval = 0x00000040,

        /// <summary>
        /// Indicates that WLAN network adapter received bytes count has been changed.
        /// </summary>
        WlanAdapterReceivedBytesChange = 0x00000080,

        /// <summary>
        /// Indicates that WLAN network adapter sent bytes count has been changed.
        /// </summary>
        WlanAdapterSentBytesChange = 0x00000100,

        /// <summary>
        /// Indicates that WLAN network adapter speed has been changed.
        /// </summary>
        WlanAdapterSpeedChange = 0x00000200,

        /// <summary>
        /// Indicates that WLAN network adapter status has been changed.
        /// </summary>
        WlanAdapterStatusChange = 0x00000400,

        /// <summary>
        /// Indicates that WLAN network adapter connection name has been changed.
        /// </summary>
        WlanAdapterConnectionNameChange = 0x00000800,
    }

    /// <summary>
    /// Provides data for the <see cref="INetworkAdapterManager.Changed"/> event.
    /// </summary>
    public class NetworkAdapterManagerEventArgs
        : TimestampEventArgs
    {
        /// <summary>
        /// Gets the change.
        /// </summary>
        /// <value>
        /// The change.
        /// </value>
        public NetworkAdapterManagerChange Change { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAdapterManagerEventArgs"/> class.
        /// </summary>
        /// <param name="timestamp">
        /// The <see cref="DateTime"/> when the change has occured.
        /// </param>
        /// <param name="change">
        /// Change occured.
        /// </param>
        public NetworkAdapterManagerEventArgs(DateTime timestamp, NetworkAdapterManagerChange change)
            : base(timestamp)
        {
            // The enum is marked Flags and each member is a distinct power of two, so one event
            // can carry several changes at once, for example LanAdapterArrival |
            // LanAdapterStatusChange gives 0x01 | 0x08 = 0x09. Handlers should test bits with
            // HasFlag or a mask rather than compare for equality. The value is stored exactly as
            // given: no check is made that it is nonzero or that its bits name defined members. A
            // new member must take an unused power of two, the next being 0x00001000, or it will
            // overlap an existing change.
            Change = change;
        }
    }
}
