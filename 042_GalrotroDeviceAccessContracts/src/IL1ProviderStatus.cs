/*
 * Exposes a settable provider status and an event that carries ProviderStatusChangeData.
 */
using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Contracts {
    public interface IL1ProviderStatus {
        L1ProviderStatusData StatusData { get; set; }
        event Action<ProviderStatusChangeData> ProviderStatusConfirmed;
    }
}
