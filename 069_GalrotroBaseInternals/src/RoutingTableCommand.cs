/*
 * Pairs a routing-table operation type with the route it applies to. Both are stored unchecked,
 * and RoutingTableCommandHandler validates them when it encodes a command.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals
{
    internal class RoutingTableCommand : IRoutingTableCommand
    {
        #region Properties - IRoutingTableCommand

        public RoutingTableCommandType Type { get; private set; }

        public IWin32MibIpforwardrow IpNetworkRoute { get; private set; }

        #endregion

        #region Constructors

        internal RoutingTableCommand(RoutingTableCommandType type, IWin32MibIpforwardrow ipNetworkRoute)
        {
            this.Type = type;
            this.IpNetworkRoute = ipNetworkRoute;
        }

        #endregion
    }
}
