using System;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Core.Contracts;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Handles a manual connect while a twin service may be connected.
    /// </summary>
    internal class TwinServiceManualConnectHandler
    {
        #region members

        private readonly MobileConService mobileConnectionService;
        private readonly MobileConService twinService;

        #endregion

        #region events

        /// <summary>
        /// Notification to SystrayIcon to execute the menu item manual connect again.
        /// </summary>
        internal event Action OnConnectAllowed;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TwinServiceManualConnectHandler"/> class.
        /// </summary>
        /// <param name="mobileConnectionService">The service.</param>
        /// <param name="twinService">The twin service.</param>
        internal TwinServiceManualConnectHandler(MobileConService mobileConnectionService, MobileConService twinService)
        {
            this.mobileConnectionService = mobileConnectionService;
            this.twinService = twinService;
        }

        #endregion

        #region methods

        /// <summary>
        /// Post process method of the on connect allowed. Propmts for switch, if twin is connected
        /// and set services.
        /// </summary>
        internal void ProcessConnectAllowed()
        {
            // Without a twin service the connect proceeds at once. With a connected twin, the user
            // is asked and OnConnectAllowed is not raised here; the manual connect is then driven
            // through the twin's disconnect handler.
            if (twinService != null)
            {
                if (twinService.State == State.Connected)
                {
                    mobileConnectionService.ServiceManager.Userdialogs.SwitchConnectionDialog4Mobile(
                        twinService, mobileConnectionService, (confirmed, suspend) => HandlePostPrompt(twinService, confirmed));
                    return;
                }
                // Removes a reconnect hook left from an earlier switch, so one disconnect does not
                // trigger a manual connect twice.
                twinService.DoDisconnectConnect -= mobileConnectionService.DoManualConnect;
            }
            OnConnectAllowed();
        }

        /// <summary>
        /// Handles the post a prompt if twin service is switched on at manual connect.
        /// </summary>
        /// <param name="sv">The twin service</param>
        /// <param name="doSwitch">if set to <c>true</c> switch confirmed.</param>
        private void HandlePostPrompt(MobileConService sv, bool doSwitch)
        {
            if (doSwitch)
            {
                logger.Log(TraceLevel.Info, "Switch to twin service.");
                sv.Disconnect();
                // Once the twin has disconnected, it starts the manual connect on this service.
                // The subscription stays until ProcessConnectAllowed runs with the twin no longer
                // connected.
                sv.DoDisconnectConnect += mobileConnectionService.DoManualConnect;

                mobileConnectionService.ServiceManager.SetPreferredAndFocusedServices();
            }
            // LastState is updated whether or not the switch was confirmed.
            mobileConnectionService.LastState = mobileConnectionService.State;
        }

        #endregion

        #region data

        /// <summary>
        /// The logger
        /// </summary>
        protected static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Common);
        #endregion
    }
}
