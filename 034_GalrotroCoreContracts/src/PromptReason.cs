using System;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Reason for prompting the user
    /// </summary>
    [Flags]
    public enum PromptReason
    {
        /// <summary>
        /// Not specified, should generate a warning if displayed
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Typically Desktop just switching to roaming on MBB connection.
        /// </summary>
        SwitchToRoaming = 1,
        /// <summary>
        /// Typically Desktop just switching to WebSessions on MBB connection.
        /// </summary>
        SwitchToWebSessions = 2,
        /// <summary>
        /// Typically via panic sense automatically switching from WWAN to WiFi.
        /// </summary>
        SwitchFromBusy = 4,
        /// <summary>
        /// When a user tries to switch off an active or connecting VPN.
        /// </summary>
        SwitchFromVpn = 8,
    }
}
