/*
 * Adapter index and id lookups with a plain Changed event; the list getter fills a list the caller
 * supplies.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1NetworkAdapterAwareness
    {
        event Action Changed;

        Boolean GetAdapterInfoList(IList<IL1NetworkAdapterInfo> adapterInfoList);
        IL1NetworkAdapterInfo GetAdapterInfo(Guid adapterUniqueId);
    }
}
