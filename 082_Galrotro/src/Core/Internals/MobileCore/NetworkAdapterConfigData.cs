/*
 * Holds one network adapter's addressing settings as properties that only this assembly can set.
 * IPv4 and IPv6 values are kept apart, and flags choose manual IP, DNS and WINS settings.
 */
using System;

namespace Galrotro.Core.Internals.MobileCore
{
    using Galrotro.Base.Contracts;

    /// <summary>
    /// Implements the interface in Galrotro.Base.Contracts
    /// for internal use when the Device Layer is available.
    /// </summary>
    internal class NetworkAdapterConfigData : IL0NetworkAdapterConfigData
    {
        public string DeviceId { get; internal set; }

        /// <summary>
        /// No defaults are assigned, so this stays Guid.Empty until it is set.
        /// </summary>
        public Guid NetworkAdapterId { get; internal set; }

        public bool UseManualIpAddress { get; internal set; }

        public bool UseManualIpAddressV6 { get; internal set; }

        /// <summary>
        /// Read together with UseManualIpAddress; these strings are stored without any format
        /// check.
        /// </summary>
        public string IpAddress { get; internal set; }

        public string IpAddressV6 { get; internal set; }

        public bool UseManualDns { get; internal set; }

        public bool UseManualDnsV6 { get; internal set; }

        public string PrimaryDns { get; internal set; }

        public string PrimaryDnsV6 { get; internal set; }

        public string SecondaryDns { get; internal set; }

        public string SecondaryDnsV6 { get; internal set; }

        /// <summary>
        /// WINS has only IPv4 fields, unlike the address and DNS settings.
        /// </summary>
        public bool UseManualWins { get; internal set; }

        public string PrimaryWins { get; internal set; }

        public string SecondaryWins { get; internal set; }
    }
}
