/*
 * Pairs a provider state with a device id. A default struct has state Active, the enum's zero
 * member.
 */
using System;
namespace Galrotro.DeviceAccess.Contracts {

	public enum L1ProviderState { Active, NotActive, NotReady }

    public struct L1ProviderStatusData {
        public L1ProviderState state;
        public Guid devId;
        public L1ProviderStatusData(L1ProviderState s, Guid id) {
            state = s;
            devId = id;
        }
    }
}
