using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// Provides information about connection type change.
    /// </summary>
    public class ReportBearerChangeEventArgs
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
        /// Gets new connection type.
        /// </summary>
        public ConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportBearerChangeEventArgs"/> class.
        /// </summary>
        /// <param name="tickCount">The event date and time in ticks.</param>
        /// <param name="connectionType">Type of the connection.</param>
        public ReportBearerChangeEventArgs(long tickCount, ConnectionType connectionType)
        {
            // ConnectionType is the bearer in use after the change. TickCount shares its units
            // with the other report arguments, so the time spent on each bearer can be worked out
            // by subtracting consecutive TickCount values.
            TickCount = tickCount;
            ConnectionType = connectionType;
        }
    }
}
