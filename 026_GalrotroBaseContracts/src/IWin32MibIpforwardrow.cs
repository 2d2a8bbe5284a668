/*
 * One IPv4 route: destination, mask and next hop as IPAddress values, the outgoing interface
 * index, and the primary metric.
 */
using System;
using System.Net;

namespace Galrotro.Base.Contracts
{
    public interface IWin32MibIpforwardrow
    {
        IPAddress ForwardDest { get; }
        IPAddress ForwardMask { get; }
        IPAddress ForwardNextHop { get; }
        Int64 ForwardIfIndex { get; }
        Int64 ForwardMetric1 { get; }
    }
}
