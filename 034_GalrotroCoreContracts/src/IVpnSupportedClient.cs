/*
 * Names eight VPN client kinds and the contract for one client: checking installation and
 * connection, connecting, disconnecting, and monitoring registry changes through a handler given
 * when monitoring starts.
 */
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public enum VpnSupportedClientEnum
    {
        AnyConnect = 0,
        Checkpoint,
        Cisco,
        F5Networks,
        Fortinet,
        NCP,
        Nortel,
        SonicWall
    }

    public interface IVpnSupportedClient
    {
        event RegistryChangedEventHandler RegistryHasChanged;

        string ClientName { get; }

        bool IsClientInstalled { get; set; }

        bool UseClient { get; set; }

        bool IsClientConnected { get; }

        void CheckClientInstallation();

        void CheckVpnClientConnection();

        void ConnectToVpnClient();

        void DisconnectFromVpnClient();

        /// <summary>
        /// Both extra delegates are typed object and default to null, so callers may omit them.
        /// </summary>
        void StartVpnMonitoring(RegistryChangedEventHandler eventHandler, object checkConnectionDelegate = null, object clientDelegate = null);

        void StopVpnMonitoring();
    }
}
