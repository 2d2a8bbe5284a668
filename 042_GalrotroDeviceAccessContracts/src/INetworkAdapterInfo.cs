/*
 * Identifies an adapter by an index and by the Guid that GetAdapter takes.
 */
using System;
namespace Galrotro.DeviceAccess.Contracts {
    public interface INetworkAdapterInfo {
        long Index {
            get;
        }

        Guid UniqueId {
            get;
        }
    }
}
