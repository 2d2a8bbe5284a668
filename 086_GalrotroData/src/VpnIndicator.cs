using System;

namespace Galrotro.Data
{
    /// <summary>
    /// This enumeration is used for VPN indications.
    /// </summary>
    [Serializable]
    public enum VpnIndicator
    {
        /// <summary>
        /// No action based on VPN was configured within the current Mobile Connect Management Interface.
        /// </summary>
        NotConfigured = 0,

        /// <summary>
        /// VPN client software is on and connected.
        /// </summary>
        On = 1,

        /// <summary>
        /// VPN client software is off or disconnected.
        /// </summary>
        Off = 2,

        /// <summary>
        /// VPN client software is not found.
        /// </summary>
        NotFound = 3,

        /// <summary>
        /// VPN is not needed any more.
        /// </summary>
        NotNeeded = 4,

        // Names the core uses; Interapp is intranet access found without a VPN client
        VpnOn = On,
        Connected = On,
        Interapp = 5,

        // Names the GUI views use
        NotConnected = NotConfigured,
        Broken = Off,
        NotRequired = NotNeeded,

        // Names the application host uses
        Active = On,

        // Names the status model (105) uses
        Null = NotConfigured,
        None = NotConfigured,
        NoVPNIndicator = NotNeeded,
        Enabled = Off,
        Disconnected = NotFound,
    };
}
