/*
 * Read-write view of a connection's IP, DNS, WINS and authentication settings and the device and
 * SIM identity.
 */
namespace Galrotro.Data
{
  using System.Collections.Generic;

  public interface IDiagnostics
  {
    bool ManualWNS { get; set; }
    bool ManualIp6DNS { get; set; }
    bool ManualDNS { get; set; }
    bool ManualIp6Adress { get; set; }
    bool ManualIpAdress { get; set; }
    string Apn { get; set; }
    string UserName { get; set; }
    string Password { get; set; }
    bool RequestAuthenticationDetails { get; set; }
    bool UseAuthentication { get; set; }
    string PrimaryDSN { get; set; }
    string SecondaryDSN { get; set; }
    string PrimaryIp6DSN { get; set; }
    string SecondaryIp6DSN { get; set; }
    string PrimaryWINS { get; set; }
    string SecondaryWINS { get; set; }
    string IpAdress { get; set; }
    /// <summary>
    /// Has no setter, so callers change the IPv6 addresses only through the returned list itself.
    /// </summary>
    List<string> Ip6Adresses { get; }
    bool EnableIpv6 { get; set; }
    string SimID { get; set; }
    string Make { get; set; }
    string Model { get; set; }
    string Revision { get; set; }
    string IMEI { get; set; }
    string IMSI { get; set; }
    string OwnNumber { get; set; }
  }
}
