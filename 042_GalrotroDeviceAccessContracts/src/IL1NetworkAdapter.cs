/*
 * A network adapter joins device details with its index and unique id, and adds byte counters,
 * speed, status and adapter type.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1NetworkAdapter : IL1DeviceInterface, IL1NetworkAdapterInfo
    {
        Int64 ReceivedBytes { get; }
        Int64 SentBytes { get; }
        Int64 Speed { get; }
        Win32IfOperStatus Status { get; }

        L0NetworkAdapterType Type { get; }
    }
}
