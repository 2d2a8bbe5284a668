/*
 * Wraps a VPNClass tunnel client, guarding connect, disconnect and authentication calls by API
 * availability and connection state, and logging client exceptions instead of rethrowing them.
 * ConnectFortinet remembers its tunnel in curFortinetTunnel, and DisconnectFortinet and
 * SendFortinetAuthentication then act on that tunnel, so they belong after a connect. Connect and
 * authentication-request callbacks become VpnMessageArgs raised through VpnWrapperEvent. The
 * connect and disconnect callbacks refresh IsFortinetConnected from the client.
 */
using System;
using System.Diagnostics;
using System.Management;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Vpn
{
    class VpnFortinetWrapper
    {
        private readonly Logger logger;
        private string curFortinetTunnel;
        private FCCOMINTDLLLib.VPNClass fortinetClient;
        private string[] fortinetTunnels;
        private bool isFortinetApiAvailible;

        internal VpnFortinetWrapper()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VpnMonitor);
        }

        internal event VpnWrapperEvent VpnWrapperEvent;

        #region Properties

        internal string[] FortinetTunels
        {
            get { return fortinetTunnels; }
        }

        internal bool IsFortinetAvailble
        {
            get { return isFortinetApiAvailible; }
        }

        internal bool IsFortinetConnected { get; private set; }

        #endregion

        #region Fortinet API

        internal void ConnectFortinet(string tunnel)
        {
            // When the API is unavailable or already connected, this returns silently before the
            // tunnel is checked, so an empty tunnel throws only when a connect would be tried.
            if (!isFortinetApiAvailible || IsFortinetConnected)
                return;

            if (string.IsNullOrEmpty(tunnel))
                throw new ArgumentNullException("tunnel");

            logger.Log(TraceLevel.Verbose, "VpnWrapper. Connect to fortinet VPN. Tunnel " + tunnel);

            try
            {
                fortinetClient.Connect(tunnel);
                // Stored only after Connect returns without throwing, so a failed connect keeps
                // the previous tunnel name.
                curFortinetTunnel = tunnel;
            }
            catch (Exception exp)
            {
                logger.Log(TraceLevel.Error, exp);
            }
        }

        internal void DisconnectFortinet()
        {
            if (!IsFortinetAvailble || !IsFortinetConnected)
                return;
            logger.Log(TraceLevel.Verbose, "VpnWrapper. Fortinet Disconnecting... ");
            try
            {
                // curFortinetTunnel is not cleared here, and IsFortinetConnected changes only in
                // the connect and disconnect callbacks.
                fortinetClient.Disconnect(curFortinetTunnel);
            }
            catch (Exception exp)
            {
                logger.Log(TraceLevel.Error, exp);
            }
        }

        internal void SendFortinetAuthentication(string user, string password, bool savePass)
        {
            if (!isFortinetApiAvailible)
                return;

            if (string.IsNullOrEmpty(user))
                throw new ArgumentNullException("user");

            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");

            logger.Log(TraceLevel.Verbose, "VpnWrapper. Sending fortinet authentication informations... ");

            try
            {
                // Uses the tunnel remembered from the last successful connect, and passes savePass
                // straight through.
                fortinetClient.SendXAuthResponse(curFortinetTunnel, user, password, savePass);
            }
            catch (Exception exp)
            {
                logger.Log(TraceLevel.Error, exp);
            }
        }
        #endregion

        internal void WrapperEvent(object sender, VpnMessageArgs args)
        {
            // The sender passed in is replaced by this wrapper, and nothing is raised when there
            // are no subscribers.
            if (VpnWrapperEvent != null)
                VpnWrapperEvent(this, args);
        }

        void fortinetClient_OnConnect(string tunnel)
        {
            // The state is read back from the client for the reporting tunnel, yet
            // ConnectionEstabilished is raised even if that read gives false.
            IsFortinetConnected = fortinetClient.IsConnected(tunnel);
            VpnMessageArgs msgArgs = ProvideMsgArgs(ClientType.Fortinet, VpnEventType.ConnectionEstabilished);
            WrapperEvent(this, msgArgs);
        }

        void fortinetClient_OnDisconnect(string tunnel)
        {
            IsFortinetConnected = fortinetClient.IsConnected(tunnel);
        }

        void fortinetClient_OnXAuthRequest(string tunnel)
        {
            VpnMessageArgs msgArgs = ProvideMsgArgs(ClientType.Fortinet,
                    VpnEventType.AuthenticationRequest);
            WrapperEvent(this, msgArgs);
        }

        private VpnMessageArgs ProvideMsgArgs(ClientType client, VpnEventType action)
        {
            VpnMessageArgs msgArgs = new VpnMessageArgs();
            msgArgs.clientType = client;
            msgArgs.eventType = action;
            return msgArgs;
        }
    }
}
