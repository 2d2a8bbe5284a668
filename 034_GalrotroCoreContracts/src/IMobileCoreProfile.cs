/*
 * Declares a mobile data connection profile with APN and credentials, manual DNS, WINS and IP
 * settings for IPv4 and IPv6, security, net restriction, a name and a sort order. Most members can
 * be set, but IsCustom and IsActive are read-only.
 */
using Galrotro.Data;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IMobileCoreProfile
    {
        string Apn { get; set; }

        bool UseAuthentication { get; set; }

        string User { get; set; }

        string Password { get; set; }

        bool RequestAuthenticationDetails { get; set; }

        string PrimaryDns { get; set; }

        string SecondaryDns { get; set; }

        string PrimaryDnsV6 { get; set; }

        string SecondaryDnsV6 { get; set; }

        bool UseManualWins { get; set; }

        string PrimaryWins { get; set; }

        string SecondaryWins { get; set; }

        /// <summary>
        /// UseManualDns and UseManualDnsV6 are separate switches, so the IPv4 and IPv6 DNS choices
        /// can differ.
        /// </summary>
        bool UseManualDns { get; set; }

        bool UseManualDnsV6 { get; set; }

        bool IsCustom { get; }

        Security Security { get; set; }

        bool UseManualIpAddress { get; set; }

        string IpAddress { get; set; }

        bool UseManualIpAddressV6 { get; set; }

        string IpAddressV6 { get; set; }

        bool EnableIpv6 { get; set; }

        bool IsActive { get; }

        string Name { get; set; }

        bool AutoVPN { get; set; }

        int SortOrder { get; set; }

        Allowed NetRestriction { get; set; }

        /// <summary>
        /// Copy returns the same interface type, so a caller can edit the result through the same
        /// setters.
        /// </summary>
        IMobileCoreProfile Copy();
    }
} // Galrotro.Core.Contracts
