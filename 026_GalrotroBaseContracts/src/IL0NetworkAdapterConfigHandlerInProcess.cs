/*
 * Boolean checks keyed by adapter GUID: whether the adapter is ready, and whether a given IP or
 * DNS server list is OK.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IL0NetworkAdapterConfigHandlerInProcess
    {
        bool IsAdapterReadyToUse(Guid adapterId);
        bool IsIpOk(Guid adapterId, string ip);
        bool IsDnsOk(Guid deviceId, string[] dns);
    }
}
