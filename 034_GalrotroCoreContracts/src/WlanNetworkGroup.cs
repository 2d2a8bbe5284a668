namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Represents a group of WLAN networks.
    /// </summary>
    public enum WlanNetworkGroup
    {
        /// <summary>
        /// Group of GlobalWiFi WLAN networks.
        /// </summary>
        GlobalWiFi = 0,

        /// <summary>
        /// Group of WISPr WLAN networks.
        /// </summary>
        WISPr = 1,

        /// <summary>
        /// Group of other WLAN networks.
        /// </summary>
        Other = 2
    }
}
