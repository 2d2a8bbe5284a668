using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Contains the info relative to an event raised when the application is set for exit
    /// </summary>
    internal class AtExitEventArgs : TickCountEventArgs
    {
        private uint waitersCount;
        private EventHandler<EventArgs> waiter;

        /// <summary>
        /// Parameterized constructor for the exit event
        /// </summary>
        /// <param name="waiter">Event handler to be called at exit (if there's something to close, free, dispose, save)</param>
        internal AtExitEventArgs(EventHandler<EventArgs> waiter)
        {
            this.waiter = waiter;
            waitersCount = 0;
        }

        /// <summary>
        /// Returns the event handler that must be called at exit
        /// </summary>
        internal EventHandler<EventArgs> Waiter
        {
            get
            {
                // Every read of Waiter counts as one waiter, so handlers must read it exactly once
                // per request to wait; reading it to inspect or compare inflates the count. Not
                // thread-safe: concurrent reads can lose increments.
                waitersCount += 1;
                return waiter;
            }
        }

        /// <summary>
        /// Returns the number of waiters created
        /// </summary>
        internal uint WaitersCount
        {
            get
            {
                // Zero means no handler asked to finish work before exit.
                return waitersCount;
            }
        }
    }
}
