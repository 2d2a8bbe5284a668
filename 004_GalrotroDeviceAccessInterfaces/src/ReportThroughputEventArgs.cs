using System;

namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// Provides information about throughput change.
    /// </summary>
    public class ReportThroughputEventArgs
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
        /// Gets an amount of data in bytes received since
        /// connection start.
        /// </summary>
        public ulong ReceivedBytes { get; private set; }

        /// <summary>
        /// Gets an amount of data in bytes transmitted since
        /// connection start.
        /// </summary>
        public ulong TransmittedBytes { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportThroughputEventArgs"/> class.
        /// </summary>
        /// <param name="tickCount">The event date and time in ticks.</param>
        /// <param name="receivedBytes">Amount of data in bytes received since connection start.</param>
        /// <param name="transmittedBytes">Amount of data in bytes transmitted since connection start.</param>
        public ReportThroughputEventArgs(long tickCount, ulong receivedBytes, ulong transmittedBytes)
        {
            // Both byte counts are running totals since the connection started, not amounts since
            // the previous report. A rate is therefore found from two reports. For example,
            // 2,000,000 more received bytes over 10,000,000 ticks is 2,000,000 bytes per second.
            // The counts are unsigned, so a connection that restarts with a lower total will
            // underflow when a consumer subtracts the older value from the newer one.
            TickCount = tickCount;
            ReceivedBytes = receivedBytes;
            TransmittedBytes = transmittedBytes;
        }
    }
}
