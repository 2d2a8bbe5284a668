/*
 * Holds an adapter index and a Guid, set once by the internal constructor and exposed read-only
 * through INetworkAdapterInfo.
 */
namespace Galrotro.DeviceAccess.Internals
{
    using System;
    using Galrotro.DeviceAccess.Contracts;

    internal class NetworkAdapterInfo : INetworkAdapterInfo
    {
        public long Index { get; private set; }

        public Guid UniqueId { get; private set; }

        internal NetworkAdapterInfo(long index, Guid uniqueId)
        {
            Index = index;
            UniqueId = uniqueId;
        }
    }
}
