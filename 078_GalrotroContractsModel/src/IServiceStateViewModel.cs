/*
 * View-model contract for a service's status display. A single Updated event sits beside read-only
 * flags that decide which indicators and texts are shown. It also provides the connection name,
 * type, state, elapsed time, available networks, signal strength and a tooltip per indicator. It
 * ends with actions a GUI can invoke, such as connecting, disconnecting, opening windows and
 * asking for a PIN or PUK.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    public interface IServiceStateViewModel
    {
        event EventHandler Updated;

        // View update relevant settings.
        bool ShowError { get; }
        string ErrorDescription { get; }
        SignalStrength SignalStrength { get; }

        bool Use5BarSignalStrength { get; }
        bool ShowEncrypted { get; }
        bool ShowRoaming { get; }
        string ConnectionName { get; }
        string ConnectionType { get; }
        string AvailableNetworks { get; }
        bool ShowAvailableNetworks { get; }

        bool ShowAbcState { get; }
        string AbcState { get; }
        /// <summary>
        /// Three-state value (Disconnected, Transition, Connected) declared in ModelConstants, so a
        /// view can show an in-between state and not only on or off.
        /// </summary>
        ViewConnectionState ConnectionState { get; }
        string TimeConnected { get; }
        bool IsConnectEnabled { get; }
        bool CanConnect { get; }
        bool ShowVpn { get; }
        bool ShowVpnConnected { get; }
        bool ShowTime { get; }
        bool ShowDataTransfer { get; }
        bool ShowSignalStrength { get; }
        bool ShowConnectionLamp { get; }

        string SignalStrengthTooltip { get; }
        string RoamingTooltip { get; }
        string EncryptionTooltip { get; }
        string VpnTooltip { get; }
        string TimeTooltip { get; }
        string DataTransferTooltip { get; }
        string ConnectionStateTooltip { get; }
        string AvailableNetworksTooltip { get; }

        bool ShowPinOrPukRequired { get; }
        bool ShowConnectionName { get; }
        bool ShowDeviceLocked { get; }

        // Actions that can be performed by GUIs
        void ConncetOrDisconnectService();
        void OpenAdvancedWindow();
        void OpenAvailableWiFiWindow();
        void AskForPinOrPuk();
        void OpenUnlockDeviceUrl();
    }
}
