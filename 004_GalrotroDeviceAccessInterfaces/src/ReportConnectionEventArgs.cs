using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// Provides information for ReportConnectionEvent.
    /// </summary>
    public class ReportConnectionEventArgs
        : EventArgs
    {
        /// <summary>
        /// Gets a value indicating whether connection gaining during roaming.
        /// </summary>
        /// <value>
        /// <c>true</c> if roaming; otherwise, <c>false</c>.
        /// </value>
        public bool Roaming { get; private set; }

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
        /// Gets identifier of the connect request.
        /// </summary>
        public ulong RequestId { get; private set; }

        /// <summary>
        /// Gets the type of the connection.
        /// </summary>
        /// <value>
        /// The type of the connection.
        /// </value>
        public ConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Carrier Id
        /// </summary>
        public string CarrierId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportConnectionEventArgs"/> class.
        /// </summary>
        /// <param name="tickCount">
        /// The event date and time in ticks.
        /// </param>
        /// <param name="connectionType">
        /// Type of the connection.
        /// </param>
        /// <param name="roaming">
        /// <c>True</c> - if connection during roaming, 
        /// <c>false</c> - if connection in HomeZone.
        /// </param>
        /// <param name="carrierId">The carrier identifier.</param>
        /// <param name="requestId">Identifier of the connect request.</param>
        public ReportConnectionEventArgs(long tickCount, ConnectionType connectionType, bool roaming, string carrierId, ulong requestId)
        {
            // The values are stored as passed, with no validation. TickCount is a count of
            // 100-nanosecond ticks, as TimeSpan reads it: 10,000,000 ticks is one second, so new
            // TimeSpan(36000000000).ToString() gives "01:00:00". CarrierId may be null, because
            // nothing here rejects it. RequestId is the value that ties this connection to the
            // disconnection report for the same request.
            TickCount = tickCount;
            ConnectionType = connectionType;
            Roaming = roaming;
            CarrierId = carrierId;
            RequestId = requestId;
        }
    }
}
