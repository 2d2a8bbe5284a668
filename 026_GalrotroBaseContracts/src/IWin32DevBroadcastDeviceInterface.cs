/*
 * A device-interface broadcast that extends the common header with the class GUID, the instance id
 * and a network adapter GUID.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32DevBroadcastDeviceInterface : IWin32DevBroadcastHdr
    {
        Guid ClassGuid { get; }
        string InstanceId { get; }
        Guid NetworkAdapterUniqueId { get; }
    }
}
