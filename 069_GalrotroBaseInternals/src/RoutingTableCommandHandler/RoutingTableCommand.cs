/*
 * Pairs a routing table command type with the route it applies to. Both are set only by the
 * constructor and exposed read-only through IL0RoutingTableCommand.
 */
using System;
using System.Timers;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.RoutingTableCommandHandler
{
    internal class RoutingTableCommand : IL0RoutingTableCommand
    {
        public L0RoutingTableCommandType Type { get; private set; }
        public IWin32MibIpforwardrow IpNetworkRoute { get; private set; }

        internal RoutingTableCommand(L0RoutingTableCommandType type, IWin32MibIpforwardrow ipNetworkRoute)
        {
            Type = type;
            IpNetworkRoute = ipNetworkRoute;
        }
    }
}
