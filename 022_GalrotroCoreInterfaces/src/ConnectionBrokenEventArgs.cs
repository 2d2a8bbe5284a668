using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Represents a event data when connection is broken
    /// </summary>
    internal class ConnectionBrokenEventArgs : TickCountEventArgs
    {
        /// <summary>
        /// Gets type of Disconnect reason
        /// </summary>
        public DisconnectReason DisconnectReason { get; private set; }

        /// <summary>
        /// Gets error message if getting disconnected with error occured
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Gets an unique request id
        /// </summary>
        public long RequestId { get; private set; }

        /// <summary>
        /// Creates new instance of Connection closed event arguments
        /// </summary>
        /// <param name="disconnectReason">Type of disconnect reason</param>
        /// <param name="errorMessage">Error message if getting disconnected with error occured</param>
        /// <param name="requestId">Unique request id</param>
        public ConnectionBrokenEventArgs(DisconnectReason disconnectReason, string errorMessage, long requestId)
        {
            // This overload leaves the tick count to the TickCountEventArgs default constructor;
            // use the other overload when the moment of the drop must be recorded explicitly.
            this.DisconnectReason = disconnectReason;
            this.ErrorMessage = errorMessage;
            this.RequestId = requestId;
        }

        /// <summary>
        /// Creates new instance of Connection closed event arguments
        /// </summary>
        /// <param name="tickCount">Tick count for event</param>
        /// <param name="disconnectReason">Type of disconnect reason</param>
        /// <param name="errorMessage">Error message if getting disconnected with error occured</param>
        /// <param name="requestId">Unique request id</param>
        public ConnectionBrokenEventArgs(long tickCount, DisconnectReason disconnectReason, string errorMessage, long requestId)
            : base(tickCount)
        {
            // Same assignments as the overload above; any new field must be set in both
            // constructors or it stays at its default in one path.
            this.DisconnectReason = disconnectReason;
            this.ErrorMessage = errorMessage;
            this.RequestId = requestId;
        }
    }
}
