namespace Galrotro.Core.Internals.Quickstart
{
    using System;
    using System.Diagnostics;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using LogEngine;

    /// <summary>
    /// Gets the IP address for a specific WAN network interface.
    /// </summary>
    internal sealed class IpV4AddressForWanDevice
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L2);
        /// <summary>
        /// Finds the network interface that belongs to a network adapter id.
        /// </summary>
        private readonly NetworkInterfaceFromWanDevice networkInterfaceFromWanDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="IpV4AddressForWanDevice"/> class.
        /// </summary>
        internal IpV4AddressForWanDevice()
        {
            networkInterfaceFromWanDevice = new NetworkInterfaceFromWanDevice();
        }

        #region Internal Functions

        /// <summary>
        /// Gets the ip address as string for the current network adapter.
        /// </summary>
        /// <param name="networkAdapterId">The network adapter id.</param>
        /// <returns>Ip address as string</returns>
        internal string GetIpAddressAsString(Guid networkAdapterId)
        {
            // An empty string, not null, is returned when no interface or no IPv4 gateway is
            // found; callers test for both.
            var networkInterface = this.networkInterfaceFromWanDevice.GetNetworkInterface(networkAdapterId);

            if (networkInterface == null)
            {
                return string.Empty;
            }

            IPInterfaceProperties properties = networkInterface.GetIPProperties();
            GatewayIPAddressInformationCollection gatewayCollection = properties.GatewayAddresses;

            // Only the first IPv4 gateway is used; IPv6 gateways are skipped. The gateway is the
            // address of the device's web interface.
            foreach (GatewayIPAddressInformation gatewayInformation in gatewayCollection)
            {
                if (gatewayInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    Logger.Log(TraceLevel.Info, "Ip address for network interface found: {0}", gatewayInformation.Address);
                    return gatewayInformation.Address.ToString();
                }
            }

            Logger.Log(TraceLevel.Warning, "No ip address for network interface found.");
            return string.Empty;
        }
        #endregion
    }
}
