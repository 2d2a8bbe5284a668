/*
 * Property bag for one network adapter's IP configuration. IPv4 and IPv6 each have manual-address
 * and manual-DNS switches with their address, primary DNS and secondary DNS values. Manual WINS,
 * with primary and secondary servers, exists only without a V6 counterpart. Everything is publicly
 * readable but settable only inside the assembly, and nothing is validated.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
    using System;

    using Galrotro.Base.Contracts;

    internal class NetworkAdapterConfigData : IL0NetworkAdapterConfigData
    {
        public string DeviceId { get; internal set; }

        public Guid NetworkAdapterId { get; internal set; }

        public bool UseManualIpAddress { get; internal set; }

        public bool UseManualIpAddressV6 { get; internal set; }

        public string IpAddress { get; internal set; }

        public string IpAddressV6 { get; internal set; }

        public bool UseManualDns { get; internal set; }

        public bool UseManualDnsV6 { get; internal set; }

        public string PrimaryDns { get; internal set; }

        public string PrimaryDnsV6 { get; internal set; }

        public string SecondaryDns { get; internal set; }

        public string SecondaryDnsV6 { get; internal set; }

        public bool UseManualWins { get; internal set; }

        public string PrimaryWins { get; internal set; }

        public string SecondaryWins { get; internal set; }
    }
}
