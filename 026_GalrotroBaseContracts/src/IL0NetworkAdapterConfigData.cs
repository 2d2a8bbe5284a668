/*
 * Carries one adapter's requested IP, DNS and WINS configuration, with a manual flag for each
 * setting and separate IPv4 and IPv6 fields. It is the payload for SetIpSettings and for
 * IL0NetworkAdapterConfigHandlerInService.PerformAction.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IL0NetworkAdapterConfigData
    {
        string DeviceId { get; }
        Guid NetworkAdapterId { get; }
        bool UseManualIpAddress { get; }
        bool UseManualIpAddressV6 { get; }
        string IpAddress { get; }
        string IpAddressV6 { get; }
        bool UseManualDns { get; }
        bool UseManualDnsV6 { get; }
        string PrimaryDns { get; }
        string PrimaryDnsV6 { get; }
        string SecondaryDns { get; }
        string SecondaryDnsV6 { get; }
        bool UseManualWins { get; }
        string PrimaryWins { get; }
        string SecondaryWins { get; }
    }
}
