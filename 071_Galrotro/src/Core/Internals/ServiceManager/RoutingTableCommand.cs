/*
 * Pairs a routing-table command type with the forwarding row it applies to. Both are fixed at
 * construction and exposed read-only through the IL0RoutingTableCommand interface.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
    using System;

    using Galrotro.Core.Interfaces;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Internals.WlanManager;
    using Galrotro.Base.Factory;

    internal class RoutingTableCommand : IL0RoutingTableCommand
    {
        public L0RoutingTableCommandType Type { get; private set; }
        public IWin32MibIpforwardrow IpNetworkRoute { get; private set; }

        internal RoutingTableCommand(L0RoutingTableCommandType type, IWin32MibIpforwardrow ipNetworkRoute)
        {
            this.Type = type;
            this.IpNetworkRoute = ipNetworkRoute;
        }
    }
}
