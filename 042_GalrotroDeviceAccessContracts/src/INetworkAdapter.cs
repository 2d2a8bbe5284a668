/*
 * Describes one network adapter by combining device details and identity with traffic counters,
 * speed, status and connection name.
 */
using Galrotro.Base.Contracts;
namespace Galrotro.DeviceAccess.Contracts {
    public interface INetworkAdapter : IDeviceInterface, INetworkAdapterInfo {
        /// <summary>
        /// All values are read-only to consumers of this contract.
        /// </summary>
        long ReceivedBytes {
            get;
        }

        long SentBytes {
            get;
        }

        long Speed {
            get;
        }

        Win32IfOperStatus Status {
            get;
        }

        string ConnectionName {
            get;
        }
    }
}
