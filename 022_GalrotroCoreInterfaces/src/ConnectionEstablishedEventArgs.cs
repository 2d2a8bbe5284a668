using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Arguments for Connected event
    /// </summary>
    internal class ConnectionEstablishedEventArgs : TickCountEventArgs
    {
        /// <summary>
        /// Gets a state if phone is in roaming
        /// </summary>
        public bool Roaming { get; private set; }

        /// <summary>
        /// Gets an unique id of a request to connect
        /// </summary>
        public long RequestId { get; private set; }

        /// <summary>
        /// Gets bearer type
        /// </summary>
        public ConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Network ID (carrier)
        /// </summary>
        public int CarrierId { get; private set; }

        /// <summary>
        /// Location Area Code
        /// </summary>
        public string Lac { get; private set; }

        /// <summary>
        /// Cell (id) 
        /// </summary>
        public string Cell { get; private set; }

        /// <summary>
        /// Creates new ConnectionEstablishedEventArgs instance
        /// </summary>
        /// <param name="connectionType">Bearer type</param>
        /// <param name="roaming">State if phone is roaming</param>
        /// <param name="carrierId">Network ID (carrier)</param>
        /// <param name="requestId">Id of a request to connect</param>
        /// <param name="lac">Location Area Code</param>
        /// <param name="cell">Cell (id)</param>
        public ConnectionEstablishedEventArgs(ConnectionType connectionType, bool roaming, int carrierId, long requestId, string lac, string cell)
        {
            // Only one constructor exists, so the tick count always comes from the
            // TickCountEventArgs default constructor; values are stored unchecked and null Lac or
            // Cell are kept as null.
            this.ConnectionType = connectionType;
            this.Roaming = roaming;
            this.CarrierId = carrierId;
            // RequestId links this event to the connect request that caused it, letting a handler
            // match it to the RequestId of a later ConnectionBrokenEventArgs.
            this.RequestId = requestId;
            this.Lac = lac;
            this.Cell = cell;
        }
    }
}
