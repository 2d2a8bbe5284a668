using System;
using System.Threading;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Provides a static library for an artificial, 64-bit tick count
    /// </summary>
    public static class TickProvider
    {
        /// <summary>
        /// Length of an overflow of the 32-bit per Environment.TickCount
        /// </summary>
        const Int64 OverflowValue = (Int64)UInt32.MaxValue + 1;

        /// <summary>
        /// Lock handle for multithreading
        /// </summary>
        /// <remarks>
        /// <para>Equal to all thread managing objects like critical sections
        /// under Windows/C++</para>
        /// </remarks>
        static object tickCountLock = new object();

        /// <summary>
        /// Current returned value for reference.
        /// Initialize with current machine tick count value, because
        /// we consider machine start as beginning of the runtime
        /// </summary>
        static Int64 currentReferenceValue = (UInt32)Environment.TickCount;

        /// <summary>
        /// Stores the accumulated overflow value.
        /// Environment.TickCount is only a 32-bit value that wraps around
        /// after about 49.7 days; each wrap adds <see cref="OverflowValue" />.
        /// </summary>
        static Int64 currentOverflow = 0;

        /// <summary>
        /// Get the current tick count in millseconds.
        /// </summary>
        /// <returns>Current tick count of Environnment.TickCount, but
        /// represented by a 64-bit integer</returns>
        public static Int64 GetTickCount()
        {
            // Thread lock
            lock (TickProvider.tickCountLock)
            {
                // Calculate current value
                Int64 currentValue = (UInt32)Environment.TickCount
                    + TickProvider.currentOverflow;

                // If calculated value is smaller than reference, however, then
                // we just experienced an overflow and must correct some system
                // variables
                if (currentValue < TickProvider.currentReferenceValue)
                {
                    // Only one wrap is detected per call; if no call happens for a full wrap
                    // period (about 49.7 days) the overflow is missed and the value jumps back.
                    TickProvider.currentOverflow += OverflowValue;
                    // Example: reference 4294967000, raw tick 200 after the wrap. 200 is below the
                    // reference, so 4294967296 is added, giving 4294967496.
                    currentValue += OverflowValue;
                }

                // With this query we protect the reference count from an overflow
                // itself
                if (currentValue - TickProvider.currentReferenceValue > OverflowValue)
                {
                    // Moves the reference up one wrap when the value has moved more than a full
                    // wrap ahead, so the less-than test above keeps comparing within one 32-bit
                    // window.
                    TickProvider.currentReferenceValue += OverflowValue;
                }

                // Keep the reference at the last returned value
                TickProvider.currentReferenceValue = currentValue;
    
                // Generate return value
                return currentValue;
            }   // end lock
        }
    }
}
