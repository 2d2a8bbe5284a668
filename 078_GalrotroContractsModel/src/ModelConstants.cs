/*
 * Declares three enums: ranking bearer types, IMSI switching dialog choices, and view connection
 * states. All use default numbering from zero.
 */
namespace Galrotro.Contracts.Model
{
    public enum RankType
    {
        WLAN,
        Mobile,
        DialUp,
        Lan,
        None,
        NoChange
    }

    public enum ImsiSwitchOptions
    {
        // IMSI switching dialog
        None,
        Register
    }

    public enum ViewConnectionState
    {
        Disconnected,
        Transition,
        Connected
    }
}
