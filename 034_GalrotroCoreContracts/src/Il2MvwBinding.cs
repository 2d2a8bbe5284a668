/*
 * Declares the conflict handling modes (deactivate, ignore or notify) and a Flags enum of progress
 * bar kinds. Several aliases reuse the eight base bits, while the host names add further bits from
 * 256 up to 8192.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Platform;

namespace Galrotro.Core.Contracts
{
    public enum L2ConflictManagementMode
    {
        Deactivate = 0,
        Ignore = 1,
        Notify = 2,
    }

    [Flags]
    public enum ProgressbarType
    {
        Enabling = 1,
        Disabling = 2,
        Connecting = 4,
        Disconnecting = 8,
        ViewAvailableMobiles = 16,
        SelectWan = 32,
        UnlockSim = 64,
        TogglePinRequired = 128,

        // Names the application host uses
        None = 0,
        Connect = Connecting,
        Disconnect = Disconnecting,
        EnableMobileDevice = Enabling,
        DisableMobileDevice = Disabling,
        QueryingNetworks = ViewAvailableMobiles,
        PreferredSelection = SelectWan,
        /// <summary>
        /// Each added bit doubles the one before it, so Clearing is 256 and WlanConnection is 8192.
        /// </summary>
        Clearing = 256,
        OptionalLowDiskSpace = 512,
        Reconnect = 1024,
        TerminateServicePriorToWlanConnection = 2048,
        Ussd = 4096,
        WlanConnection = 8192,

        // Names the GUI models (006, 028, 047) use
        Selecting = SelectWan,
        Viewing = ViewAvailableMobiles,

        // Names the dial-up view (015) uses
        DialUp = Connecting,
        DialUpDisconnect = Disconnecting,
    }
} // Galrotro.Core.Contracts
