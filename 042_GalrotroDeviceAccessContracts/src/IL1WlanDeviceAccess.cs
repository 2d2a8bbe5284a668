/*
 * Contract for listing wireless adapters and signalling changes through a flags value.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Multiplying a value by 16 gives the matching L1MasterDeviceManagerChange bit, so
    /// AdapterSpeedChange 16 becomes WlanAdapterSpeedChange 256.
    /// </summary>
    [Flags]
    public enum L1WlanDeviceAccessChange
    {
        AdapterArrival = 1 << 0,
        AdapterRemoval = 1 << 1,
        AdapterReceivedBytesChange = 1 << 2,
        AdapterSentBytesChange = 1 << 3,
        AdapterSpeedChange = 1 << 4,
        AdapterStatusChange = 1 << 5,
    }
            
    public interface IL1WlanDeviceAccess
    {
        event Action<L1WlanDeviceAccessChange> Changed;

        Boolean GetAdapters(IList<IL1NetworkAdapter> adapters);
        IL1NetworkAdapter GetAdapter(Guid adapterUniqueId);
    }
}
