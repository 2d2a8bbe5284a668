namespace Galrotro.Core.Internals.MobileCore
{
    using System;

    using Galrotro.Base.Contracts;

    /// <summary>
    /// Contains network adapter configuration data.
    /// </summary>
    internal class NetworkAdapterConfigData : IL0NetworkAdapterConfigData
    {
        /// <summary>
        /// Gets device id.
        /// </summary>
        public string DeviceId { get; internal set; }

        /// <summary>
        /// Gets GUI network adapter id.
        /// </summary>
        public Guid NetworkAdapterId { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether manual IP address should be used.
        /// </summary>
        public bool UseManualIpAddress { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether manual IP address v6 should be used.
        /// </summary>
        public bool UseManualIpAddressV6 { get; internal set; }

        /// <summary>
        /// Gets IP address.
        /// </summary>
        public string IpAddress { get; internal set; }

        /// <summary>
        /// Gets IP address v6.
        /// </summary>
        public string IpAddressV6 { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether manual DNS should be used.
        /// </summary>
        public bool UseManualDns { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether manual DNS v6 should be used.
        /// </summary>
        public bool UseManualDnsV6 { get; internal set; }

        /// <summary>
        /// Gets primary DNS address.
        /// </summary>
        public string PrimaryDns { get; internal set; }

        /// <summary>
        /// Gets primary DNS v6 address.
        /// </summary>
        public string PrimaryDnsV6 { get; internal set; }

        /// <summary>
        /// Gets secondary DNS address.
        /// </summary>
        public string SecondaryDns { get; internal set; }

        /// <summary>
        /// Gets secondary DNS v6 address.
        /// </summary>
        public string SecondaryDnsV6 { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether manual WINS should be used.
        /// </summary>
        public bool UseManualWins { get; internal set; }

        /// <summary>
        /// Gets primary WINS address.
        /// </summary>
        public string PrimaryWins { get; internal set; }

        /// <summary>
        /// Gets secondary WINS address.
        /// </summary>
        public string SecondaryWins { get; internal set; }
    }
}
