/*
 * Drives a Fortinet client COM object to connect, disconnect and send XAuth responses for one
 * tunnel at a time, and re-raises client callbacks as VpnWrapperEvent. ConnectFortinet records the
 * tunnel in curFortinetTunnel, which DisconnectFortinet and SendFortinetAuthentication then use,
 * so a connect must come first. The connect and disconnect callbacks refresh IsFortinetConnected
 * by asking the client about the tunnel. Each operation returns without effect while
 * isFortinetApiAvailible is false and logs COM errors instead of throwing them.
 */
namespace Galrotro.Core.Internals.Vpn
{
    using System;
    using System.Diagnostics;

    using Galrotro.LogEngine;
    using Galrotro.Core.Contracts;

    internal class VpnFortinetWrapper
    {
        /// <summary>
        /// The Logger instance.
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// Set only after Connect returns without an exception; used by the disconnect and XAuth
        /// calls.
        /// </summary>
        private string curFortinetTunnel;
        private FCCOMINTDLLLib.VPN fortinetClient;
        private string[] fortinetTunnels;
        private bool isFortinetApiAvailible;

        internal VpnFortinetWrapper()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VpnHandler);
        }

        internal event VpnWrapperEvent VpnWrapperEvent;

        internal string[] FortinetTunels
        {
            get { return this.fortinetTunnels; }
        }

        internal bool IsFortinetAvailble
        {
            get { return this.isFortinetApiAvailible; }
        }

        internal bool IsFortinetConnected { get; private set; }

        /// <summary>
        /// Ignored while the API is unavailable or already connected. The tunnel is validated only
        /// after those checks, so an empty tunnel throws only when a connect would otherwise be
        /// attempted. IsFortinetConnected is not set here; the OnConnect callback sets it.
        /// </summary>
        internal void ConnectFortinet(string tunnel)
        {
            if (!this.isFortinetApiAvailible || this.IsFortinetConnected) { return; }
            if (string.IsNullOrEmpty(tunnel)) { throw new ArgumentNullException("tunnel"); }

            this.logger.Log(TraceLevel.Verbose, "VpnWrapper. Connect to fortinet VPN. Tunnel " + tunnel);
            try
            {
                this.fortinetClient.Connect(tunnel);
                this.curFortinetTunnel = tunnel;
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// IsFortinetAvailble reads the same flag that ConnectFortinet checks directly.
        /// </summary>
        internal void DisconnectFortinet()
        {
            if (!this.IsFortinetAvailble || !this.IsFortinetConnected) { return; }
            this.logger.Log(TraceLevel.Verbose, "VpnWrapper. Fortinet Disconnecting... ");
            try
            {
                this.fortinetClient.Disconnect(this.curFortinetTunnel);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Answers the client for the tunnel recorded by the last successful connect. Empty
        /// arguments throw only when the API is available, and savePass is passed through
        /// unchanged.
        /// </summary>
        internal void SendFortinetAuthentication(string user, string password, bool savePass)
        {
            if (!this.isFortinetApiAvailible) { return; }
            if (string.IsNullOrEmpty(user)) { throw new ArgumentNullException("user"); }
            if (string.IsNullOrEmpty(password)) { throw new ArgumentNullException("password"); }

            this.logger.Log(TraceLevel.Verbose, "VpnWrapper. Sending fortinet authentication informations... ");
            try
            {
                this.fortinetClient.SendXAuthResponse(this.curFortinetTunnel, user, password, savePass);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Raises with this wrapper as sender whatever sender was passed in, and does nothing when
        /// there are no subscribers.
        /// </summary>
        internal void WrapperEvent(object sender, VpnMessageArgs args)
        {
            if (null != this.VpnWrapperEvent) { this.VpnWrapperEvent(this, args); }
        }

        /// <summary>
        /// The connected flag is read back from the client for that tunnel rather than assumed
        /// true, but StatusChanged is always reported.
        /// </summary>
        private void fortinetClient_OnConnect(string tunnel)
        {
            this.IsFortinetConnected = this.fortinetClient.IsConnected(tunnel);
            VpnMessageArgs args = this.ProvideMsgArgs(Contracts.ClientType.Fortinet, VpnEventType.StatusChanged);
            this.WrapperEvent(this, args);
        }

        /// <summary>
        /// Only refreshes the flag; no event is raised on disconnect.
        /// </summary>
        private void fortinetClient_OnDisconnect(string tunnel)
        {
            this.IsFortinetConnected = this.fortinetClient.IsConnected(tunnel);
        }

        /// <summary>
        /// The event carries no prompt details; the answer is expected through
        /// SendFortinetAuthentication.
        /// </summary>
        private void fortinetClient_OnXAuthRequest(string tunnel)
        {
            VpnMessageArgs args = this.ProvideMsgArgs(Contracts.ClientType.Fortinet, VpnEventType.UserPromptCredentials);
            this.WrapperEvent(this, args);
        }

        private VpnMessageArgs ProvideMsgArgs(Contracts.ClientType client, VpnEventType action)
        {
            return new VpnMessageArgs
            {
                clientType = client,
                eventType = action
            };
        }
    }
}
