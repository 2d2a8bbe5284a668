/*
 * Holds one network adapter's IPv4 and IPv6 address, DNS and WINS settings, plus flags for manual
 * configuration, and exposes them read-only through IL0NetworkAdapterConfigData.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
    using System;
    using global::Galrotro.Base.Contracts;

    internal class NetworkAdapterConfigData : IL0NetworkAdapterConfigData
    {
        #region Properties (15) 

        /// <summary>
        /// Setters are internal, so only code in this assembly can fill these values.
        /// </summary>
        public string DeviceId { get; internal set; }

        public string IpAddress { get; internal set; }

        public string IpAddressV6 { get; internal set; }

        public Guid NetworkAdapterId { get; internal set; }

        public string PrimaryDns { get; internal set; }

        public string PrimaryDnsV6 { get; internal set; }

        public string PrimaryWins { get; internal set; }

        public string SecondaryDns { get; internal set; }

        public string SecondaryDnsV6 { get; internal set; }

        public string SecondaryWins { get; internal set; }

        /// <summary>
        /// Each UseManual flag is a separate bool, and nothing here ties it to the matching address
        /// strings, so whoever sets them must keep the two consistent.
        /// </summary>
        public bool UseManualDns { get; internal set; }

        public bool UseManualDnsV6 { get; internal set; }

        public bool UseManualIpAddress { get; internal set; }

        public bool UseManualIpAddressV6 { get; internal set; }

        public bool UseManualWins { get; internal set; }

        #endregion Properties 
    }
}
