/*
 * Event data for IWlanDeviceAccess.Changed: a timestamp passed on to the base class, plus the
 * change flags.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts {
    public class WlanDeviceAccessEventArgs : TimestampEventArgs {
        /// <summary>
        /// Flags can combine, so AdapterSpeedChange | AdapterStatusChange gives 16 | 32 = 48.
        /// </summary>
        public WlanDeviceAccessChange Change {
            get;
            private set;
        }

        public WlanDeviceAccessEventArgs(DateTime timestamp, WlanDeviceAccessChange change)
            : base(timestamp) {
            Change = change;
        }
    }
}
