/*
 * Manual IPv4 and IPv6 address settings, each a use-manual flag paired with an address string.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IIpAddressSettings
    {
        bool UseManualIpAddress { get; set; }
        string IpAddress { get; set; }

        bool UseManualIpV6Address { get; set; }
        string IpV6Address { get; set; }
    }
}
