namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// interface for the three connection types WWAN, WLAN, VPN
    /// </summary>
    public interface IConnectionUi : IMobileCoreProfiles
    {
        /// <summary>
        /// True while web sessions are open on this connection.
        /// </summary>
        bool HasWebSessions { get; }
    }
}
