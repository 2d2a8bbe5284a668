/*
 * Returns available WLAN connections on request and raises an event with the new collection when
 * they change.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    public interface IL2WlanAvailableNetworkHandling
    {
        event Action<ICollection<IL2WlanConnection>> WlanConnectionsChanged;
        IList<IL2WlanConnection> GetWlanConnections();
    }
}
