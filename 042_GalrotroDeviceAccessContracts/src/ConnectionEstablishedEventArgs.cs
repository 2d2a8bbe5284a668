/*
 * Reports an established connection: its type, roaming flag, carrier id, a request id, and the
 * location area and cell. Both constructors set the same properties. Only the second passes an
 * explicit tick count to the TickCountEventArgs base.
 */
using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts {
	[CLSCompliant(false)]
    public class ConnectionEstablishedEventArgs : TickCountEventArgs {
	    public bool Roaming { get; private set; }
        public ulong RequestId { get; private set; }
        public ConnectionType ConnectionType { get; private set; }
        public string CarrierId { get; private set; }

        public string Lac { get; private set; }
        public string Cell { get; private set; }

	    /// <summary>
	    /// Private setters leave no way to change these values after construction.
	    /// </summary>
	    public ConnectionEstablishedEventArgs(ConnectionType connectionType, bool roaming, string carrierId, ulong requestId, string lac, string cell) {
            ConnectionType = connectionType;
            Roaming = roaming;
            CarrierId = carrierId;
            RequestId = requestId;
            Lac = lac;
            Cell = cell;
        }

        public ConnectionEstablishedEventArgs(Int64 tickCount, ConnectionType connectionType, bool roaming, string carrierId, ulong requestId, string lac, string cell) : base(tickCount) {
            ConnectionType = connectionType;
            Roaming = roaming;
            CarrierId = carrierId;
            RequestId = requestId;
            Lac = lac;
            Cell = cell;
        }

    }
}
