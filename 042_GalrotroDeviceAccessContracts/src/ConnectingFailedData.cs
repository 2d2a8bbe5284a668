/*
 * Holds the details of connection outcomes as records whose values are fixed at construction
 * through private setters. ConnectingFailedData keeps the reason, error code, bearer, roaming flag
 * and network, location area and cell identifiers of a failed connect attempt, and renders them as
 * one log-style line. ConnectionBrokenEventArgs carries a disconnect reason, error message and
 * request id for a dropped connection.
 */
using System;
using System.Text;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts {

	public class ConnectingFailedData {
        public DisconnectReason Reason { get; private set; }
        public string ErrorCode { get; private set;}
        public ConnectionType Bearer { get; private set; }
        public bool Roaming { get; private set; }
        public string NetworkId { get; private set; }
        public string Lac { get; private set; }
        public string Cell { get; private set; }

	    public ConnectingFailedData(DisconnectReason reason,  string errorCode, ConnectionType bearer, bool roaming, string networkId, string lac, string cell) {
            Reason = reason;
            ErrorCode = errorCode;
            Bearer = bearer;
            Roaming = roaming;
            NetworkId = networkId;
            Lac = lac;
            Cell = cell;
        }

        public override string ToString() {
            // The capacity of 80 is only a starting size; the builder grows when the field values
            // are longer.
            var builder = new StringBuilder(80);
            builder.Append("ConnectingFailedData:");
            builder.Append(" DisconnectReason=" + Reason + "; ");
            // A null ErrorCode, NetworkId, Lac or Cell concatenates as empty text, so ToString
            // does not throw on missing fields.
            builder.Append(" ErrorCode=" + ErrorCode + "; ");
            builder.Append(" Bearer=" + Bearer + "; ");
            builder.Append(" Roaming=" + Roaming + "; ");
            builder.Append(" NetworkId=" + NetworkId + ";");
            builder.Append(" Lac=" + Lac + ";");
            builder.Append(" Cell=" + Cell + ";");
            return builder.ToString();
        }
    }


    [CLSCompliant(false)]
    public class ConnectionBrokenEventArgs : TickCountEventArgs {
        public DisconnectReason DisconnectReason { get; private set; }
        public string ErrorMessage { get; private set; }
        public ulong RequestId { get; private set; }
	    public ConnectionBrokenEventArgs(DisconnectReason disconnectReason, string errorMessage, ulong requestId) {
            DisconnectReason = disconnectReason;
            ErrorMessage = errorMessage;
            RequestId = requestId;
        }

        /// <summary>
        /// Passes tickCount on to TickCountEventArgs; the other constructor relies on the base's
        /// parameterless constructor instead.
        /// </summary>
        public ConnectionBrokenEventArgs(Int64 tickCount, DisconnectReason disconnectReason, string errorMessage, ulong requestId) : base(tickCount) {
            DisconnectReason = disconnectReason;
            ErrorMessage = errorMessage;
            RequestId = requestId;
        }
    }
}
