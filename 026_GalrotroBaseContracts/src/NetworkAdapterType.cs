namespace Galrotro.Base.Contracts {

    /// <summary>
    /// Type of network adapter.
    /// </summary>
    public enum NetworkAdapterType {
        /// <summary>
        /// Unknown type.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Regular LAN.
        /// </summary>
        Lan,
        /// <summary>
        /// Regular Wlan.
        /// </summary>
        Wlan,
        /// <summary>
        /// Dell network adapter.
        /// </summary>
        Dell,
        /// <summary>
        /// HP network adapter.
        /// </summary>
        Hp,
        /// <summary>
        /// Lenovo network adapter.
        /// </summary>
        Lenovo,
        /// <summary>
        /// Galvorio network adapter.
        /// </summary>
        Galvorio,
        /// <summary>
        /// ZTE network adapter.
        /// </summary>
        Zte,
        /// <summary>
        /// Att VPN client
        /// </summary>
        AttVpn,
        /// <summary>
        /// Cisco VPN client
        /// </summary>
        CiscoVpn,
        /// <summary>
        /// Fortinet VPN client
        /// </summary>
        FortinetVpn,
        /// <summary>
        /// OpenVPN VPN client
        /// </summary>
        OpenVpn,
        /// <summary>
        /// SonicWall VPN client
        /// </summary>
        SonicWallVpn,
        /// <summary>
        /// Windows Mobile device, USB 
        /// </summary>
        WindowsMobile,
        /// <summary>
        /// Panasonic Toughbook.
        /// </summary>
        Panasonic,
        /// <summary>
        /// Samsung Intel Lte Mbb network adapter
        /// </summary>
        Samsung,
    }
}
