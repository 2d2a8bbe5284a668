using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Explicit values so the notification type keeps its meaning as a number.
    /// </summary>
    public enum L2AbcNotificationType
    {
        Unknown = 0,
        Connect = 1,
        Disconnect = 2,
        Switch = 3,
        SwitchSeamless = 4,

        // Names the core uses
        None = Unknown,
        Establish = Connect,
        Break = Disconnect,
        EstablishBreak = Switch,

        // Names the application host uses
        Established = Connect,
        Broken = Disconnect,
        Switched = Switch,
        Left = SwitchSeamless,
    }

    /// <summary>
    /// Flags: several prompt reasons can hold at once, for example 1 | 8 = 9 for roaming and VPN
    /// together. Unknown is 0, the state with no reason set.
    /// </summary>
    [Flags]
    public enum L2AbcPromptReason
    {
        Unknown = 0,
        SwitchToRoaming = 1,
        SwitchToWebSessions = 2,
        SwitchFromBusy = 4,
        SwitchFromVpn = 8,
        SwitchToIpv4 = 16,

        // Names the core uses
        None = Unknown,
        Roaming = SwitchToRoaming,
        Websession = SwitchToWebSessions,
        Busy = SwitchFromBusy,
        Vpn = SwitchFromVpn,
        NoIPv6Support = SwitchToIpv4,

        // Names the GUI uses
        Transfer = SwitchFromBusy,
        WebSession = SwitchFromVpn,
        NewWebSession = SwitchToWebSessions,

        // Names the application host uses
        Connect = 100,
    }
} // Galrotro.Core.Contracts
