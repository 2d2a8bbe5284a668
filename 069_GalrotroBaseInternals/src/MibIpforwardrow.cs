/*
 * Holds one routing-table entry: destination, mask, next hop, interface index and first metric.
 * Callers can read it but not change it. The constructor stores its values without checks, and
 * RoutingTableCommandHandler rejects null addresses and a negative index or metric when it encodes
 * or parses.
 */
using System.Net;

using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals
{
    internal class MibIpforwardrow : IWin32MibIpforwardrow
    {
        #region Properties - IWin32MibIpforwardrow

        public IPAddress ForwardDest { get; private set; }

        public IPAddress ForwardMask { get; private set; }

        public IPAddress ForwardNextHop { get; private set; }

        public long ForwardIfIndex { get; private set; }

        public long ForwardMetric1 { get; private set; }
        
        #endregion

        #region Constructors

        internal MibIpforwardrow(
                IPAddress forwardDest,
                IPAddress forwardMask, 
                IPAddress forwardNextHop, 
                long forwardIfIndex, 
                long forwardMetric1)
        {
            this.ForwardDest = forwardDest;
            this.ForwardMask = forwardMask;
            this.ForwardNextHop = forwardNextHop;
            this.ForwardIfIndex = forwardIfIndex;
            this.ForwardMetric1 = forwardMetric1;
        }

        #endregion
    }
}
