using System;

namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// Provides information about roaming state change.
    /// </summary>
    public class ReportRoamingChangeEventArgs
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
        /// Indicates roaming state.
        /// </summary>
        public bool Roaming { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportRoamingChangeEventArgs"/> class.
        /// </summary>
        /// <param name="tickCount">The event date and time in ticks.</param>
        /// <param name="roaming">
        /// Roaming state.
        /// <c>true</c> - roaming, <c>false</c> otherwise.
        /// </param>
        public ReportRoamingChangeEventArgs(long tickCount, bool roaming)
        {
            // TickCount uses the same 100-nanosecond units as the connection and disconnection
            // reports, so the three can be ordered or subtracted directly. Roaming holds the new
            // state after the change, not the previous one.
            TickCount = tickCount;
            Roaming = roaming;
        }
    }
}
