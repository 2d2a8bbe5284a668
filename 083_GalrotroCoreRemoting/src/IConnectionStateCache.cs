/*
 * Declares the caching call and the two notification events that a connection state cache exposes.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Core.Remoting
{
    public interface IConnectionStateCache
    {
        void CacheData(ServiceType type, ConnectionData data, State mobileServiceState);

        event EventHandler ConnectToCached;
        event EventHandler DisconnectToCached;
    }
}
