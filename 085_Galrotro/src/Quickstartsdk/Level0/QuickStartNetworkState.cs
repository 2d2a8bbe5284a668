/*
 * Lists network states, from Forbidden through registering and connecting to Disconnected.
 */
namespace Quickstartsdk.Level0
{
    public enum QuickStartNetworkState
    {
        Forbidden,
        Allowed,
        Registering,
        Registered,
        Connecting,
        Connected,
        Disconnecting,
        Disconnected,
    }
}
