/*
 * Immutable pair of a start time and an Int64 duration, both set only by the constructor.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts {
    public class NetworkAvailableData {
        public DateTime Start { get; private set; }
        public Int64 Duration { get; private set; }

        public NetworkAvailableData(DateTime start, Int64 duration) {
            this.Start = start;
            this.Duration = duration;
        }
    }
}
