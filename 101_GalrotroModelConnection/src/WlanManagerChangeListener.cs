/*
 * A WLAN system profile is saved, and the code then waits for the model's change event until the
 * manager knows a connection with that SSID that carries a profile. It then posts the connect
 * request. Subscribing before the save means a change raised while the profile is being stored
 * still reaches the handler. The listener keeps itself alive only through that event subscription,
 * so it stays attached until a matching connection appears.
 */
using System;
using System.Diagnostics;
using Galrotro.Contracts.Adapter;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Thread = System.Threading.Thread;

namespace Galrotro.Model.Connection
{
    /// <summary>
    /// Saves the profile and waits for a wlan manager change. If a connection can then be created
    /// the wlan process is triggered and will connect.
    /// </summary>
    internal class WlanManagerChangeListener
    {
        #region fields

        private readonly WlanModel wlanModel;
        private readonly IServiceManager serviceManager;
        /// <summary>
        /// Profile being saved; its Ssid is the key used on each change to look for the resulting
        /// connection.
        /// </summary>
        private readonly WlanSystemProfile wlanSystemProfile;

        #endregion fields

        #region ctor

        public WlanManagerChangeListener(WlanModel wlanModel, IServiceManager serviceManager, WlanSystemProfile wlanSystemProfile)
        {
            this.wlanModel = wlanModel;
            this.serviceManager = serviceManager;
            this.wlanSystemProfile = wlanSystemProfile;
        }

        public void SaveProfileAndListenForUpdates()
        {
            // The handler is attached before the save so that a change fired during
            // SaveWlanSystemProfile is not missed.
            wlanModel.Changed += WLanConnectionManager_WlanManagerChanged;
            // The second argument turns auto-VPN off for the stored profile.
            wlanModel.SaveWlanSystemProfile(wlanSystemProfile, false);
        }

        #endregion ctor

        /// <summary>
        /// Returns true with the connection name only when a connection exists for the SSID and
        /// already has a profile; otherwise it returns false with a null name.
        /// </summary>
        private bool GetConnectionName(out string connectionName)
        {
            connectionName = null;

            IL2WlanConnection connection = wlanModel.GetConnection(wlanSystemProfile.Ssid);

            if (connection == null || !connection.HasProfile)
            {
                return false;
            }

            connectionName = connection.Name;
            return true;
        }


        /// <summary>
        /// Runs on every change the model forwards, whatever the change flags are, and ignores the
        /// ones where the profile is not yet visible.
        /// </summary>
        private void WLanConnectionManager_WlanManagerChanged(L2WlanManagerChange change)
        {
            try
            {

                string connectionName;
                bool foundProfile = GetConnectionName(out connectionName);


                if (!foundProfile)
                {
                    return;
                }

                // The handler unsubscribes before posting the connect, so a later change cannot
                // trigger a second connect for the same profile.
                wlanModel.Changed -= WLanConnectionManager_WlanManagerChanged;
                wlanModel.PostConnectWlanToServiceManager(connectionName);
            }
            catch (Exception ex)
            {
                // If lookup or posting throws, the error is logged. When the throw comes before
                // the unsubscribe, the handler stays attached and tries again on the next change.
                LoggerProvider.GetKnownLogger(KnownLoggerType.Platform)
                    .Log(TraceLevel.Error, ex, "Error while waiting for wlan updates");
            }
        }
    }
}
