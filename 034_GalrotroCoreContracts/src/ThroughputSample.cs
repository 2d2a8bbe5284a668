/*
 * A numbered, timestamped pair of received and sent byte counters; sequential layout keeps the
 * fields in their declared order when marshaled.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Core.Contracts
{
    [CLSCompliant(false)]
	[StructLayout(LayoutKind.Sequential)]
    public struct ThroughputSample
    {
        public UInt32 Number;
        public Int64 Timestamp;
        public Int64 BytesReceived;
        public Int64 BytesTransmitted;
    }
}
