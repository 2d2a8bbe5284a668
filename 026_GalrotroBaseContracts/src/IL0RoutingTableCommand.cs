/*
 * One routing table change, made of a command type and the forward row it acts on.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0RoutingTableCommand
    {
        L0RoutingTableCommandType Type { get; }
        IWin32MibIpforwardrow IpNetworkRoute { get; }
    }
}
