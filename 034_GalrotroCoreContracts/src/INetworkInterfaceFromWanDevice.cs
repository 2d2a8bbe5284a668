/*
 * Maps a WanDevice to its .NET NetworkInterface object.
 */
using System.Net.NetworkInformation;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface INetworkInterfaceFromWanDevice
    {
        NetworkInterface GetNetworkInterface(WanDevice device);
    }
}
