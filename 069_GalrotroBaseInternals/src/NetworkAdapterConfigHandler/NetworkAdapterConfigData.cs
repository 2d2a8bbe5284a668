/*
 * Holds one network adapter's IPv4 and IPv6 address, DNS and WINS settings, together with flags
 * that say whether each is set manually; values are read through public getters and written only
 * through internal setters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.NetworkAdapterConfigHandler
{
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

        /// <summary>
        /// Strings start empty rather than null, the adapter id starts as Guid.Empty, and every
        /// manual flag starts false, so readers of a freshly created object get empty values with
        /// all manual options off.
        /// </summary>
        internal NetworkAdapterConfigData()
        {
            this.DeviceId = string.Empty;
            this.NetworkAdapterId = Guid.Empty;
            this.IpAddress = string.Empty;
            this.IpAddressV6 = string.Empty;
            this.PrimaryDns = string.Empty;
            this.PrimaryDnsV6 = string.Empty;
            this.PrimaryWins = string.Empty;
            this.SecondaryDns = string.Empty;
            this.SecondaryDnsV6 = string.Empty;
            this.SecondaryWins = string.Empty;
            this.UseManualDns = false;
            this.UseManualDnsV6 = false;
            this.UseManualIpAddress = false;
            this.UseManualIpAddressV6 = false;
            this.UseManualWins = false;
        }
    }
}
