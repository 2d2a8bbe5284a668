/*
 * Extends the layer-two connection contract with status, bearer type, latest throughput sample,
 * connect and disconnect reasons, connect permission and IP version support.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Contracts
{
    [CLSCompliant(false)]
    public interface IConnection : IL2Connection
    {
        ConnectionStatus Status { get; }

        /// <summary>
        /// Bearer of the connection: Lan, Wlan or Wwan.
        /// </summary>
        Bearer Type { get; }

        ThroughputSample Throughput { get; }

        ConnectReason ConnectReason { get; set; }

        L0DisconnectReason DisconnectReason { get; set; } 

        bool IsConnectAllowed { get; set; }

        /// <summary>
        /// Raised with ConnectionChange flags telling whether status or throughput changed, or that
        /// the connection was invalidated.
        /// </summary>
        event EventHandler<ConnectionEventArgs> Changed;

        IPVersionSupport IPVersionSupport { get; set; }
    }
}
