namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// IP State
    /// </summary>
    public enum IpStatus
    {
        /// <summary>
        /// IP4 configuration only
        /// </summary>
        Ip4Only,
        /// <summary>
        /// IP4 & IP6 configuration
        /// </summary>
        Ip6Active,
        /// <summary>
        /// IP 6 disabled by the user
        /// </summary>
        Ip6UserDisabled,
    }
}
