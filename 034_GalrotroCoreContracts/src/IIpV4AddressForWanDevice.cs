/*
 * Resolves a WanDevice to its IPv4 address as text.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IIpV4AddressForWanDevice
    {
        string GetIpAddressAsString(WanDevice device);
    }
}
