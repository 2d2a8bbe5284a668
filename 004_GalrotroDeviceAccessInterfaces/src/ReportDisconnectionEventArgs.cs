using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// Provides information for ReportDisconnection event.
    /// </summary>
    public class ReportDisconnectionEventArgs
        : EventArgs
    {
        /// <summary>
        /// Gets the tick count.
        /// </summary>
        /// <value>
        /// The tick count.
        /// </value>
        /// <remarks>
        /// String representation of this value is as a <see cref="TimeSpan"/>
        /// and can be computed as: <c>new TimeSpan(eventArgs.TickCount).ToString()</c>
        /// </remarks>
        public long TickCount { get; private set; }

        /// <summary>
        /// Gets the disconnect reason.
        /// </summary>
        public DisconnectReason DisconnectReason { get; private set; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Gets identifier of the connect request.
        /// </summary>
        public ulong RequestId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDisconnectionEventArgs"/> class.
        /// </summary>
        /// <param name="tickCount">Time in number of ticks since system start.</param>
        /// <param name="disconnectReason">Disconnect message</param>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="requestId">Identifier of the connect request.</param>
        public ReportDisconnectionEventArgs(long tickCount, DisconnectReason disconnectReason,
                                            string errorMessage, ulong requestId)
        {
            // As with the other report arguments, the values are stored unchecked and never change
            // afterwards. ErrorMessage may therefore be null or empty even when DisconnectReason
            // signals a failure. RequestId matches the RequestId of the connection report for the
            // same request, so a consumer can pair the two and subtract their TickCount values to
            // get how long the connection lasted.
            TickCount = tickCount;
            DisconnectReason = disconnectReason;
            ErrorMessage = errorMessage;
            RequestId = requestId;
        }
    }
}
