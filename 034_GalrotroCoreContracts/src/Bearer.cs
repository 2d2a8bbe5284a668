namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Bearer type
    /// </summary>
    public enum Bearer
    {
        /// <summary>
        /// Unknown bearer
        /// </summary>
        Unknown         = 0,
        /// <summary>
        /// LAN bearer type
        /// </summary>
        Lan             = 1,
        /// <summary>
        /// WLAN bearer type
        /// </summary>
        Wlan            = 2,
        /// <summary>
        /// WWAN bearer type
        /// </summary>
        Wwan            = 3,
    }
}
