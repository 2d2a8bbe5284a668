/*
 * Connection profile extended with mobile settings: network preference, access point, DNS with a
 * separate IPv6 DNS, WINS, security and IP addresses. The sub-settings are get-only objects that
 * are edited through their own setters.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IMobileConnectionProfile : IConnectionProfile
    {
        NetworkPreferenceOptions NetworkPreferenceOptions { get; set; }
        IAccessPointDetails AccessPoint { get; }
        INetworkDetails Dns { get; }
        INetworkDetails DnsForIpV6 { get; }
        INetworkDetails Wins { get; }
        ISecuritySettings SecuritySettings { get; }
        IIpAddressSettings IpAddressSettings { get; }
        bool IsActive { get; }
    }
}
