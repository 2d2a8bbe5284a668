/*
 * Starts an update check in a given mode and raises an event when the update service is not
 * connected.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IL0SwUpdate
    {
        void CheckUpdates(L0UpdateManagerMode updateMode);
        event Action OnAsyncUpdateServiceNotConnected;
    }
}
