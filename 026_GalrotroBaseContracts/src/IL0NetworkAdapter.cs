/*
 * Identifies a network adapter by instance id, numeric index and unique GUID, and gives its
 * adapter type.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IL0NetworkAdapter
    {
        string InstanceId { get; }
        Int64 Index { get; }
        Guid UniqueId { get; }
        L0NetworkAdapterType Type { get; }
    }
}
