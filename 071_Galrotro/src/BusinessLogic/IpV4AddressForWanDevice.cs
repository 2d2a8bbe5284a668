using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Returns the IPv4 gateway address of a given <see cref="WanDevice"/>
    /// </summary>
    internal sealed class IpV4AddressForWanDevice : IIpV4AddressForWanDevice
    {
        /// <summary>
        /// Logger instance for this class.
        /// </summary>
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic);

        /// <summary>
        /// Reference to the NetworkInterfaceFromWanDevice class.
        /// </summary>
        private readonly INetworkInterfaceFromWanDevice networkInterfaceFromWanDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="IpV4AddressForWanDevice"/> class.
        /// </summary>
        /// <param name="networkInterfaceFromWanDevice">
        /// Returns the network interface for a given wan device.
        /// </param>
        public IpV4AddressForWanDevice(
            INetworkInterfaceFromWanDevice networkInterfaceFromWanDevice)
        {
            this.networkInterfaceFromWanDevice = networkInterfaceFromWanDevice;
        }

        #region Implementation of IIpV4AddressForWanDevice
        /// <summary>
        /// Gets the IP address for a specified wan device.
        /// </summary>
        /// <param name="device">the specified wan device.</param>
        /// <returns>The IPv4 address of the gateway.</returns>
        public string GetIpAddressAsString(WanDevice device)
        {
            // A device without a matching adapter yields an empty string rather than null.
            NetworkInterface networkInterface = networkInterfaceFromWanDevice.GetNetworkInterface(device);
            if (networkInterface == null)
            {
                return string.Empty;
            }

            var ipProperties = networkInterface.GetIPProperties();
            GatewayIPAddressInformationCollection gateways = ipProperties.GatewayAddresses;
            // Only the first IPv4 gateway is returned and IPv6 gateways are skipped. When there is
            // none, the result is an empty string.
            foreach (var gateway in gateways)
            {
                if (gateway.Address.AddressFamily != AddressFamily.InterNetwork)
                {
                    continue;
                }

                Logger.Log(TraceLevel.Info, "Ip address for network interface found: {0}", gateway.Address);
                return gateway.Address.ToString();
            }

            Logger.Log(TraceLevel.Warning, "No ip address for network interface found.");
            return string.Empty;
        }
        #endregion
    }
}
