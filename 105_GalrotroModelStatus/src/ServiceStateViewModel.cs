/*
 * Turns the state of one chosen connection into the flat properties and tooltips a status view
 * binds to. It also forwards the view's actions to the status, WLAN and advanced-window services.
 * The constructor, every ConnectionsListChanged event, and a MainConnectionChanged from the chosen
 * connection all rewrite the properties and raise Updated once. The error branch runs when there
 * is no connection or when the connection reports a state description. ABC mode changes touch only
 * the two ABC properties.
 */
namespace Galrotro.Model.Status
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using System.Text;

    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    class ServiceStateViewModel : IServiceStateViewModel
    {
        private readonly IStatusModel statusModel;
        private readonly IAbcModel abcModel;
        private readonly ICommand openAdvancedWindowCommand;
        private readonly IWlanLogicModel wlanLogic;
        private readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        /// <summary>
        /// This is the connection the properties describe. After any refresh it is null only when
        /// the status model listed no connections.
        /// </summary>
        private IMainConnection selectedConnection;

        /// <summary>
        /// The list subscribed to last time is kept so that exactly those connections can be
        /// unsubscribed before the list is read again.
        /// </summary>
        private IEnumerable<IMainConnection> registeredConnections;

        internal ServiceStateViewModel(
            IStatusModel statusModel,
            IAbcModel abcModel,
            ICommand openAdvancedWindowCommand,
            IWlanLogicModel wlanLogic)
        {
            this.wlanLogic = wlanLogic;

            this.statusModel = statusModel;
            this.abcModel = abcModel;
            this.openAdvancedWindowCommand = openAdvancedWindowCommand;

            this.statusModel.ConnectionsListChanged += this.HandleUpdateConnectionList;
            this.abcModel.AbcModeChanged += this.HandleUpdateAbcMode;

            // Fills every property once and raises Updated, which cannot have subscribers yet at
            // this point.
            this.SelectConnectionAndUpdateViewModel();
        }

        public event Action Updated;

        public bool ShowError { get; private set; }

        public string ErrorDescription { get; private set; }

        public bool ShowSignalStrength { get; set; }

        public SignalStrength SignalStrength { get; private set; }

        public bool Use5BarSignalStrength { get; private set; }

        public bool ShowEncrypted { get; private set; }

        public bool ShowRoaming { get; private set; }

        public bool IsPacketSwitching { get; private set; }

        public string ConnectionName { get; private set; }

        public string ConnectionType { get; private set; }

        public string AvailableNetworks { get; private set; }

        public bool ShowAvailableNetworks { get; private set; }

        public bool ShowAbcState { get; private set; }

        public string AbcState { get; private set; }

        public bool ShowConnectionLamp { get; private set; }

        public ViewConnectionState ConnectionState { get; private set; }

        public string TimeConnected { get; private set; }

        public bool IsConnectEnabled { get; private set; }

        public bool CanConnect { get; private set; }

        public bool ShowVpn { get; private set; }

        public bool ShowVpnConnected { get; private set; }

        public bool ShowTime { get; private set; }

        public bool ShowDataTransfer { get; private set; }

        public string SignalStrengthTooltip { get; private set; }

        public string RoamingTooltip { get; private set; }

        public string EncryptionTooltip { get; private set; }

        public string VpnTooltip { get; private set; }

        public string TimeTooltip { get; private set; }

        public string DataTransferTooltip { get; private set; }

        public string ConnectionStateTooltip { get; private set; }

        public string AvailableNetworksTooltip { get; private set; }

        public bool ShowPinOrPukRequired { get; private set; }

        public bool ShowConnectionName { get; private set; }

        public bool ShowDeviceLocked { get; private set; }

        /// <summary>
        /// Acts on selectedConnection, so it expects at least one connection to have been listed.
        /// </summary>
        public void ConncetOrDisconnectService()
        {
            this.selectedConnection.DoChangeServiceState();
        }

        public void OpenAdvancedWindow()
        {
            this.openAdvancedWindowCommand.Execute(null);
        }

        public void ViewAvailableWlanNetworks()
        {
            this.wlanLogic.ViewAvailableNetworks();
        }

        public void AskForPinOrPuk()
        {
            this.statusModel.UnlockSim(this.selectedConnection);
        }

        public void OpenUnlockDeviceUrl()
        {
           this.statusModel.OpenUnlockDeviceUrl();
        }

        public void CallNotifier()
        {
            this.statusModel.CallNotifier();
        }

        private void SelectConnectionAndUpdateViewModel()
        {
            this.FindConnectionToShowAndRegisterEvent();
            this.UpdateViewModelFromConnection();
        }

        /// <summary>
        /// Handles MainConnectionChanged from any registered connection, and ignores a null
        /// argument. A connection that now reports IsSelected replaces the current selection. The
        /// properties are refreshed only when the sender is the selected connection, so changes on
        /// other connections are ignored.
        /// </summary>
        private void HandleMainConnectionChanged(IMainConnection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.IsSelected)
            {
                this.selectedConnection = connection;
            }

            if (connection == this.selectedConnection)
            {
                this.UpdateViewModelFromConnection();
            }
        }

        private void HandleUpdateConnectionList()
        {
            this.SelectConnectionAndUpdateViewModel();
        }

        /// <summary>
        /// Refreshes only the two ABC properties and raises Updated. It also runs in the error
        /// state, where it can set ShowAbcState back to true.
        /// </summary>
        private void HandleUpdateAbcMode()
        {
            this.ShowAbcState = this.abcModel.HasAbc && this.abcModel.IsAbcFullMode;
            this.AbcState = this.abcModel.BriefAbcStateDescription;

            this.InvokeUpdated();
        }

        private void UpdateViewModelFromConnection()
        {
            // This is cleared first so that moving from the error branch to the normal one leaves
            // no old message. SetShowError writes it again when needed.
            this.ErrorDescription = string.Empty;

            // The error branch covers both a missing connection and any connection whose
            // StateDescription is non-empty, whatever its other state.
            if (this.selectedConnection == null || !string.IsNullOrEmpty(this.selectedConnection.StateDescription))
            {
                this.SetShowError();
            }
            else
            {
                this.SetShowConnection();
            }

            this.InvokeUpdated();
        }

        private void SetShowConnection()
        {
            this.ShowError = false;

            // A mobile bearer hides the lamp, time, data transfer, connect control and name.
            // Sierra and Wlan bearers count as WLAN and show available networks. Other bearer
            // types are neither.
            var isMobileBearer = this.selectedConnection.BearerType == RankModuleType.Mobile;
            var isWlanBearer = this.selectedConnection.BearerType == RankModuleType.Sierra || this.selectedConnection.BearerType == RankModuleType.Wlan;

            this.ShowSignalStrength = true;
            // Only mobile connections use the display with fewer than five bars.
            this.Use5BarSignalStrength = !isMobileBearer;
            this.SignalStrength = this.selectedConnection.ConnectionStrength;

            this.SignalStrengthTooltip = this.selectedConnection.SignalStrengthDescription;

            this.ShowEncrypted = this.selectedConnection.ExtendedInformation == ExtendedInformation.Encrypted;
            this.EncryptionTooltip = this.ShowEncrypted ? StringsResolverProxy.GetString(Strings.TooltipSecureWLANSymbol) : string.Empty;
            this.ShowRoaming = this.selectedConnection.ExtendedInformation == ExtendedInformation.Roaming;
            this.IsPacketSwitching = this.selectedConnection.IsPacketSwitching;

            this.RoamingTooltip = this.ShowRoaming ? Strings.TooltipRoamingSymbol : string.Empty;

            this.ConnectionName = this.selectedConnection.ConnectionName;
            this.ConnectionType = this.selectedConnection.BearerTypeDescription;

            // AvailableNetworks and its tooltip change only for a WLAN service. For any other
            // service they keep the values from an earlier update.
            var wlanService = this.selectedConnection.Service as IWlanService;

            if (wlanService != null)
            {
                this.AvailableNetworks = wlanService.AvailableNetworks;
                this.AvailableNetworksTooltip = Strings.WlanAvailableNetworksTooltip;
            }

            this.ShowAvailableNetworks = isWlanBearer;

            this.ShowAbcState = this.abcModel.HasAbc && this.abcModel.IsAbcFullMode;
            this.AbcState = this.abcModel.BriefAbcStateDescription;

            this.ShowConnectionLamp = !isMobileBearer;
            // Connecting maps to Transition, Connected and Verified map to Connected, and every
            // other brief state maps to Disconnected.
            this.ConnectionState = this.selectedConnection.BriefState == BriefConnectionState.Connecting ? ViewConnectionState.Transition : (this.selectedConnection.BriefState == BriefConnectionState.Connected || this.selectedConnection.BriefState == BriefConnectionState.Verified) ? ViewConnectionState.Connected : ViewConnectionState.Disconnected;

            this.ShowTime = !isMobileBearer;
            this.TimeConnected = this.selectedConnection.ConnectionTime.ToString();
            this.TimeTooltip = Strings.TooltipTimeConnectedSymbol;

            this.CanConnect = !isMobileBearer;
            // This depends on the state mapped above, so for example Connecting gives Transition
            // and therefore true. CanConnect, by contrast, depends only on the bearer.
            this.IsConnectEnabled = this.ConnectionState == ViewConnectionState.Connected || this.ConnectionState == ViewConnectionState.Transition;

            // ConnectLabel is used only in the Connected state, while Transition and Disconnected
            // both get DisconnectLabel.
            this.ConnectionStateTooltip = this.ConnectionState == ViewConnectionState.Connected ? Strings.ConnectLabel : Strings.DisconnectLabel;

            this.UpdateVpnState();

            this.ShowDataTransfer = !isMobileBearer;
            this.DataTransferTooltip = Strings.TooltipDataTransferredSymbol;

            // The name is hidden whenever either of these states applies or the bearer is mobile.
            this.ShowPinOrPukRequired = this.selectedConnection.State == State.RequiresAuthentication;
            this.ShowDeviceLocked = this.selectedConnection.State == State.DeviceLocked;
            this.ShowConnectionName = !this.ShowPinOrPukRequired && !this.ShowDeviceLocked && !isMobileBearer;
        }

        /// <summary>
        /// Shows the error text and hides or blanks the connection details. ErrorDescription falls
        /// back to a resource prompt when there is no connection. SignalStrength,
        /// SignalStrengthTooltip, VpnTooltip, IsPacketSwitching and AvailableNetworks are not
        /// touched, so they keep their last values.
        /// </summary>
        private void SetShowError()
        {
            this.ShowError = true;
            this.ErrorDescription = this.selectedConnection == null ? Strings.SelectConnectionToBeManaged : this.selectedConnection.StateDescription;
            this.ShowSignalStrength = false;
            this.Use5BarSignalStrength = false;
            this.ShowEncrypted = false;
            this.ShowRoaming = false;
            this.ConnectionName = string.Empty;
            this.ConnectionType = string.Empty;

            this.ShowAvailableNetworks = false;
            this.ShowAbcState = false;
            this.AbcState = string.Empty;
            this.ShowConnectionLamp = false;
            // The error state sets Transition here even though ShowConnectionLamp is false.
            this.ConnectionState = ViewConnectionState.Transition;
            this.ShowTime = false;
            this.TimeConnected = string.Empty;
            this.CanConnect = false;
            this.IsConnectEnabled = false;

            this.ShowVpn = false;
            this.ShowVpnConnected = false;
            this.ShowDataTransfer = false;
            this.EncryptionTooltip = string.Empty;
            this.RoamingTooltip = string.Empty;
            this.AvailableNetworksTooltip = string.Empty;
            this.ConnectionStateTooltip = string.Empty;
            this.TimeTooltip = string.Empty;
            this.DataTransferTooltip = string.Empty;

            this.ShowPinOrPukRequired = false;
            this.ShowConnectionName = false;
            this.ShowDeviceLocked = false;
        }

        /// <summary>
        /// Enabled and Connected show the VPN icon, and only Connected adds the connected mark.
        /// Null and NoVPNIndicator clear all three properties. Disconnected hides the icon but
        /// keeps the tooltip text. Any other value leaves all three as they were.
        /// </summary>
        private void UpdateVpnState()
        {
            switch (this.selectedConnection.VPNIndicator)
            {
                case VpnIndicator.Null:
                case VpnIndicator.NoVPNIndicator:
                    this.ShowVpn = false;
                    this.VpnTooltip = string.Empty;
                    this.ShowVpnConnected = false;
                    break;

                case VpnIndicator.Enabled:
                    this.ShowVpn = true;
                    this.VpnTooltip = Strings.ConnectionIndLabel;
                    this.ShowVpnConnected = false;
                    break;

                case VpnIndicator.Connected:
                    this.ShowVpn = true;
                    this.VpnTooltip = Strings.ConnectionIndLabel;
                    this.ShowVpnConnected = true;
                    break;

                case VpnIndicator.Disconnected:
                    this.ShowVpn = false;
                    this.VpnTooltip = Strings.ConnectionIndLabel;
                    this.ShowVpnConnected = false;
                    break;
            }
        }

        /// <summary>
        /// Reads the connection list again and subscribes to each connection's
        /// MainConnectionChanged, after dropping the old subscriptions. If several connections
        /// report IsSelected, the last one wins. If none does, the first listed is used, and an
        /// empty list leaves selectedConnection null. For example, with A, B, C where only B is
        /// selected, B is chosen, and with none selected, A is.
        /// </summary>
        private void FindConnectionToShowAndRegisterEvent()
        {
            this.UnregisterMainConnectionChanged();

            this.registeredConnections = this.statusModel.Connections;
            IMainConnection firstConnection = null;
            var foundSelected = false;
            foreach (var connection in this.registeredConnections)
            {
                this.logger.Log(TraceLevel.Verbose, "GPI Connection:{0}", connection.ServiceMode);

                if (firstConnection == null)
                {
                    this.logger.Log(TraceLevel.Verbose, "GPI first:{0}", connection.ServiceMode);
                    firstConnection = connection;
                }

                if (connection.IsSelected)
                {
                    this.logger.Log(TraceLevel.Verbose, "GPI selected:{0}", connection.ServiceMode);
                    this.selectedConnection = connection;
                    foundSelected = true;
                }

                connection.MainConnectionChanged += this.HandleMainConnectionChanged;
            }

            if (!foundSelected)
            {
                this.selectedConnection = firstConnection;
            }
        }

        /// <summary>
        /// Does nothing before the first list has been stored.
        /// </summary>
        private void UnregisterMainConnectionChanged()
        {
            if (this.registeredConnections == null)
            {
                return;
            }

            foreach (var connection in this.registeredConnections)
            {
                connection.MainConnectionChanged -= this.HandleMainConnectionChanged;
            }
        }

        private void InvokeUpdated()
        {
            if (this.Updated != null)
            {
                this.Updated();
            }
        }

        /// <summary>
        /// Lists every public property of this type as "Name: value;" and writes [null] for null
        /// values. Other values are formatted through AppendFormat, so they appear by their own
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder(64);
            foreach (var property in typeof(ServiceStateViewModel).GetProperties())
            {
                var propertyValue = property.GetValue(this, null);
                if (propertyValue == null)
                {
                    builder.AppendFormat("{0}: [null];", property.Name);
                }
                else
                {
                    builder.AppendFormat("{0}: {1};", property.Name, propertyValue);
                }
            }

            return builder.ToString();
        }
    }
}
