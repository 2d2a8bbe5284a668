/*
 * Event data holding one DateTime, set in the constructor and read-only from outside the class.
 */
using System;

namespace Galrotro.Base.Contracts
{

    public class TimestampEventArgs : EventArgs
    {
        public DateTime Timestamp { get; private set; }

        public TimestampEventArgs(DateTime timestamp)
        {
            Timestamp = timestamp;
        }
    }
}
