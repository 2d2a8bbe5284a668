/*
 * The index and GUID that identify a network adapter for lookups.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1NetworkAdapterInfo
    {
        Int64 Index { get; }
        Guid UniqueId { get; }
    }
}
