/*
 * Holds one network adapter's settings: manual or automatic choice of IP address, DNS and WINS,
 * with the addresses used.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
    internal class NetworkAdapterConfigData : IL0NetworkAdapterConfigData
    {
        /// <summary>
        /// Setters are internal, so only this assembly fills the values; interface users only read
        /// them.
        /// </summary>
        public string Path { get; internal set; }
        public string DeviceId { get; internal set; }
        public bool UseManualIpAddress { get; internal set; }
        public string IpAddress { get; internal set; }
        public bool UseManualDns { get; internal set; }
        public string PrimaryDns { get; internal set; }
        public string SecondaryDns { get; internal set; }
        public bool UseManualWins { get; internal set; }
        public string PrimaryWins { get; internal set; }
        public string SecondaryWins { get; internal set; }
    }
}
