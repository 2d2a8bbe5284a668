/*
 * Exposes read-only display state for one service connection: error, signal, roaming, encryption,
 * VPN, time, data transfer and ABC state, with Show flags and tooltip strings. It also exposes
 * user commands. Updated is the only event, so views re-read the properties when it fires instead
 * of getting per-property notices.
 */
using System;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface IServiceStateViewModel
    {
        event Action Updated;

        bool ShowError { get; }

        string ErrorDescription { get; }

        SignalStrength SignalStrength { get; }

        bool Use5BarSignalStrength { get; }
        
        bool ShowEncrypted { get; }
        
        bool ShowRoaming { get; }
        
        bool IsPacketSwitching { get; }
        
        string ConnectionName { get; }
        
        string ConnectionType { get; }
        
        string AvailableNetworks { get; }

        bool ShowAvailableNetworks { get; }
        
        bool ShowAbcState { get; }
       
        string AbcState { get; }
        
        ViewConnectionState ConnectionState { get; }
        
        string TimeConnected { get; }

        bool IsConnectEnabled { get; }

        /// <summary>
        /// Kept separate from IsConnectEnabled, so whether connecting is possible and whether the
        /// control is enabled are exposed independently.
        /// </summary>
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

        /// <summary>
        /// One parameterless command covers both connecting and disconnecting; callers do not
        /// choose the direction.
        /// </summary>
        void ConncetOrDisconnectService();

        void OpenAdvancedWindow();

        void ViewAvailableWlanNetworks();

        void AskForPinOrPuk();

        void OpenUnlockDeviceUrl();
    }
}
