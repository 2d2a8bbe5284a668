/*
 * Access point name, authentication flags and credentials, and an IPv6 switch for a mobile
 * connection profile.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IAccessPointDetails
    {
        string AccessPointName { get; set; }
        bool UseAuthentication { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        bool RequestAuthenticationDetails { get; set; }
        bool EnableIpv6 { get; set; }
    }
}
