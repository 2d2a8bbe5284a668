/*
 * Pairs a routing-table command type with an IP forwarding table row, both held as plain public
 * fields.
 */
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.BusinessLogic
{
    internal struct ServiceCallRow
    {
        public RoutingTableCommandType callType;
        public IphlpapiDll.MibIpForwardRow forwardRow;
    }
}
