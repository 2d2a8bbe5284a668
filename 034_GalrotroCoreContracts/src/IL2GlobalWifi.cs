/*
 * Global Wi-Fi account contract: allowed and registered checks, register with credentials, update
 * and unregister. Each of register, update and unregister has its own completion event carrying an
 * L2GlobalWifiFunctionResult.
 */
using System;

namespace Galrotro.Core.Contracts
{
    public interface IL2GlobalWifi
    {
        event Action<L2GlobalWifiFunctionResult> RegisteringFinished;
        event Action<L2GlobalWifiFunctionResult> UpdatingFinished;
        event Action<L2GlobalWifiFunctionResult> UnregisteringFinished;

        bool IsAllowed();

        bool IsRegistered();

        void Register(string username, string password);

        void Update(bool delta);

        void Unregister();
    }
}
