/*
 * Read-only snapshot of connection settings and identity values. It holds manual-entry flags, the
 * APN and credentials, DNS and WINS servers, IPv4 and IPv6 addresses, and device and SIM
 * identifiers.
 */
using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    public interface IL2Diagnostics
    {
        bool ManualWNS { get; }
        bool ManualIp6DNS { get; }
        bool ManualDNS { get; }
        bool ManualIp6Adress { get; }
        bool ManualIpAdress { get; }
        string Apn { get; }
        string UserName { get; }
        string Password { get; }
        bool RequestAuthenticationDetails { get; }
        bool UseAuthentication { get; }
        string PrimaryDSN { get; }
        string SecondaryDSN { get; }
        string PrimaryIp6DSN { get; }
        string SecondaryIp6DSN { get; }
        string PrimaryWINS { get; }
        string SecondaryWINS { get; }
        string IpAdress { get; }
        /// <summary>
        /// IPv6 addresses come as a List, unlike the single IPv4 address string above.
        /// </summary>
        List<string> Ip6Adresses { get; }
        bool EnableIpv6 { get; }
        string SimID { get; }
        string Make { get; }
        string Model { get; }
        string Revision { get; }
        string IMEI { get; }
        string IMSI { get; }
        string OwnNumber { get; }


    }
}
