/*
 * Event data carrying one long result from a PIN unblock, set in the constructor and only read
 * afterwards.
 */
using System;

namespace Galrotro.Data
{
    /// <summary>
    /// Arg for PIN unblocking
    /// </summary>
    public class PinUnblockedEventArgs : EventArgs
    {
        private readonly long result;

        public long Result
        {
            get { return result; }
        }

        public PinUnblockedEventArgs(long result)
        {
            this.result = result;
        }
    }
}
