/*
 * Holds one routing table row: destination, mask, next hop, interface index and first metric. All
 * are set only by the internal constructor and exposed read-only through IWin32MibIpforwardrow.
 */
using System.Net;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.RoutingTableCommandHandler
{
    internal class MibIpforwardrow : IWin32MibIpforwardrow
    {
        public IPAddress ForwardDest { get; private set; }
        public IPAddress ForwardMask { get; private set; }
        public IPAddress ForwardNextHop { get; private set; }
        public long ForwardIfIndex { get; private set; }
        public long ForwardMetric1 { get; private set; }

        internal MibIpforwardrow(IPAddress forwardDest, IPAddress forwardMask, IPAddress forwardNextHop, long forwardIfIndex, long forwardMetric1)
        {
            ForwardDest = forwardDest;
            ForwardMask = forwardMask;
            ForwardNextHop = forwardNextHop;
            ForwardIfIndex = forwardIfIndex;
            ForwardMetric1 = forwardMetric1;
        }
    }
}
