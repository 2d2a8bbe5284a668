/*
 * Contract for listing wired network adapters and signalling changes. Changed carries a flags
 * value, so one event can report several changes, for example AdapterArrival | AdapterStatusChange
 * = 9.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Contracts
{
    [Flags]
    public enum L1LanDeviceAccessChange
    {
        AdapterArrival = 1 << 0,
        AdapterRemoval = 1 << 1,
        AdapterSpeedChange = 1 << 2,
        AdapterStatusChange = 1 << 3,
    }

    public interface IL1LanDeviceAccess
    {
        event Action<L1LanDeviceAccessChange> Changed;

        Boolean GetAdapters(IList<IL1NetworkAdapter> adapters);
        IL1NetworkAdapter GetAdapter(Guid adapterUniqueId);
    }
}
