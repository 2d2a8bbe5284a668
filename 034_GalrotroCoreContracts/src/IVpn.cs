/*
 * Declares the VPN support types: a user prompt payload, event and message kinds, a description of
 * each client, and the handler. The handler discovers clients, monitors the VPN, connects and
 * disconnects it, sends vendor-specific credentials and reports through events. Clients are listed
 * in ClientList, and state is shown through VpnStatus and the connection flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// UserPromptInfo is a struct, so assigning it copies the fields, but UserNames still refers to
    /// the same array.
    /// </summary>
    public struct UserPromptInfo
    {
        public string[] UserNames;
        public string Password;
        public string Message;
    }

    public enum VpnEventType
    {
        UserPromptCredentials = 0,
        StatusChanged = 1,
        StatusIsConnected = 2,
        StatusIsDisconnected = 3,
        VpnNotification = 4,
        ConnectFailed = 5,
        CloseNotificationsView = 6,
        ClientNotAvailable = 7,

        // Names the shortcut model (057) uses
        Prompt = UserPromptCredentials,
    }

    public enum VpnMessageEnum
    {
        VpnNotInstalled = 0,
        NoNetwork = 1,
        ReconnectNotPossible = 2,
        VpnConnectionInProgress = 3,
        VpnIsConnected = 4,
        VpnConnectionFailed = 5,
        VpnIsAlreadyRunning = 6,
        VpnClientNotFound = 7,

        // Names the shortcut model (057) uses
        ConnectFailed = VpnConnectionFailed,
        VpnConnectFailed = VpnConnectionFailed,
        StopVpnWhileRunning = VpnIsAlreadyRunning,
        /// <summary>
        /// ConnectFailed and VpnConnectFailed are aliases of 5 and StopVpnWhileRunning of 6, so
        /// they add no new values. The explicit 8 follows VpnClientNotFound, 7, and the next four
        /// members count on to 9, 10, 11 and 12.
        /// </summary>
        ConnectVariableFailed = 8,
        ConnectLanguageFailed,
        ConnectLaunchSettingsFailed,
        ConnectLaunchFailed,
        ConnectBrandMissingFailed,
    }

    public interface IVpnClient
    {
        string ClientName { get; }

        bool IsClientInstalled { get; }

        bool UseClient { get; set; }

        /// <summary>
        /// ArrayList is non-generic, so its items come back as object and must be cast when read.
        /// </summary>
        ArrayList ClientProfiles { get; }

        string SettingsName { get; set; }
    }

    public interface IVpnHandler
    {
        bool UseVpn { get; }

        bool VpnShortcut { get; set; }

        void EstablishSupportedVpnClients();

        void StartVpnMonitoring();

        void StopVpnMonitoring();

        void ConnectVpn();

        void DialUpConnectVpn();

        void ConnectVpn(bool openCheck);

        void DisconnectVpn();

        void SendFortinetAuthentication(string user, string pass, bool savePass);

        void SendCiscoAnyConnectAuthentication(string user, string pass);

        event Action VpnInstallationEvent;

        event Action<VpnMessageArgs> VpnMessageEvent;

        bool UseOtherVpn { get; set; }

        string OtherVpnLocation { get; set; }

        string OtherVpnParameter { get; set; }

        VpnIndicator VpnStatus { get; }

        List<IVpnClient> ClientList { get; }

        bool VpnConnectionIsEstablished { get; }

        void OpenVpn();

        void CloseVpn();

        void DeselectVpn();

        bool VpnAlreadyConnecting { get; }
    }
} // Galrotro.Core.Contracts
