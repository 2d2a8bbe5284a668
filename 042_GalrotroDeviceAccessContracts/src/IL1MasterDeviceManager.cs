/*
 * Contract that merges LAN, WLAN and composite devices behind one Changed flags event and list
 * getters. Each getter fills a list the caller supplies and returns a Boolean.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Contracts
{
    [Flags]
    public enum L1MasterDeviceManagerChange
    {
        LanAdapterArrival = 1 << 0,
        LanAdapterRemoval = 1 << 1,
        LanAdapterSpeedChange = 1 << 2,
        LanAdapterStatusChange = 1 << 3,

        /// <summary>
        /// The WLAN bits are the L1WlanDeviceAccessChange values shifted left by four, so
        /// AdapterArrival 1 becomes WlanAdapterArrival 16. The LAN bits match
        /// L1LanDeviceAccessChange one to one.
        /// </summary>
        WlanAdapterArrival = 1 << 4,
        WlanAdapterRemoval = 1 << 5,
        WlanAdapterReceivedBytesChange = 1 << 6,
        WlanAdapterSentBytesChange = 1 << 7,
        WlanAdapterSpeedChange = 1 << 8,
        WlanAdapterStatusChange = 1 << 9,

        CompositeDeviceArrival = 1 << 10,
        CompositeDeviceRemoval = 1 << 11,
        CompositeDeviceChange = 1 << 12,
    }
        
    public interface IL1MasterDeviceManager
    {
        event Action<L1MasterDeviceManagerChange> Changed;

        Boolean GetLanAdapters(IList<IL1NetworkAdapter> lanAdapters);
        Boolean GetWlanAdapters(IList<IL1NetworkAdapter> wlanAdapters);
        Boolean GetAllAdapters(IList<IL1NetworkAdapter> adapters);
        IL1NetworkAdapter GetAdapter(Guid adapterUniqueId);

        Boolean GetCompositeDevices(IList<IL1CompositeDevice> devices);
    }
}
