/*
 * Event data for ILanDeviceAccess.Changed: a timestamp passed on to the base class, plus the
 * change flags.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts {
    public class LanDeviceAccessEventArgs : TimestampEventArgs {
        /// <summary>
        /// Flags can combine, so AdapterSpeedChange | AdapterStatusChange gives 4 | 8 = 12.
        /// </summary>
        public LanDeviceAccessChange Change {
            get;
            private set;
        }

        public LanDeviceAccessEventArgs(DateTime timestamp, LanDeviceAccessChange change)
            : base(timestamp) {
            Change = change;
        }
    }
}
