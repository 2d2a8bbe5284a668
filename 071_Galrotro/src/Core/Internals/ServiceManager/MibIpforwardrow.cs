/*
 * Holds one IPv4 route entry: destination, mask, next hop, interface index and first metric. The
 * parameterless constructor sets every address to IPAddress.Any and both numbers to 0. The other
 * constructor takes each value from another implementation of the same interface. ToString puts
 * the five values on one line for logging.
 */
using System;
using System.Net;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Internals.ServiceManager
{
    internal class MibIpforwardrow : IWin32MibIpforwardrow
    {
        public IPAddress ForwardDest { get; internal set; }

        public IPAddress ForwardMask { get; internal set; }

        public IPAddress ForwardNextHop { get; internal set; }

        public long ForwardIfIndex { get; internal set; }

        public long ForwardMetric1 { get; internal set; }

        internal MibIpforwardrow()
        {
            ForwardDest = IPAddress.Any;
            ForwardMask = IPAddress.Any;
            ForwardNextHop = IPAddress.Any;
            ForwardIfIndex = 0;
            ForwardMetric1 = 0;
        }

        /// <summary>
        /// A null forwardRow throws NullReferenceException on the first property read.
        /// </summary>
        internal MibIpforwardrow(Galrotro.Base.Contracts.IWin32MibIpforwardrow forwardRow)
        {
            ForwardDest = forwardRow.ForwardDest;
            ForwardMask = forwardRow.ForwardMask;
            ForwardNextHop = forwardRow.ForwardNextHop;
            ForwardIfIndex = forwardRow.ForwardIfIndex;
            ForwardMetric1 = forwardRow.ForwardMetric1;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder(400);
            sb.AppendFormat("Forward-Row => Dest: {0}", ForwardDest);
            sb.AppendFormat("; Mask: {0}", ForwardMask);
            sb.AppendFormat("; Index: {0}", ForwardIfIndex.ToString());
            sb.AppendFormat("; Metric: {0}", ForwardMetric1.ToString());
            sb.AppendFormat("; NextHop: {0}", ForwardNextHop);
            return sb.ToString();
        }
    }
}
