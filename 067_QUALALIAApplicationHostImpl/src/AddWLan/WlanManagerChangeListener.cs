/*
 * After saving a new WLAN system profile, waits for a change notification in which the connection
 * for that profile's SSID carries a profile. Then it stops listening and asks the presenter to
 * connect that connection through the service manager. The handler is attached before the save, so
 * a notification raised during the save is not missed.
 */
using System;
using Galrotro.Contracts.Adapter;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl.AddWLan
{
    class WlanManagerChangeListener
    {
        readonly WLanModel wlanModel;
        readonly IServiceManager serviceManager;
        readonly WLanPresenter wlanPresenter;
        readonly WlanSystemProfile wlanSystemProfile;

        public WlanManagerChangeListener(WLanModel wlanModel, IServiceManager serviceManager, WLanPresenter wlanPresenter, WlanSystemProfile wlanSystemProfile)
        {
            this.wlanModel = wlanModel;
            this.serviceManager = serviceManager;
            this.wlanPresenter = wlanPresenter;
            this.wlanSystemProfile = wlanSystemProfile;
        }

        public void SaveProfileAndListenForUpdates()
        {
            wlanModel.Changed += WLanConnectionManager_WlanManagerChanged;
            // The profile is saved without auto VPN.
            wlanModel.SaveWlanSystemProfile(this.wlanSystemProfile, false);
        }

        bool GetConnectionName(out string connectionName)
        {
            connectionName = null;
            var connection = wlanModel.GetConnection(wlanSystemProfile.Ssid);
            // Returns false until the connection for the SSID exists and has a profile, which
            // keeps the handler subscribed for later notifications.
            if (connection == null || !connection.HasProfile)
                return false;
            connectionName = connection.Name;
            return true;
        }

        /// <summary>
        /// Every change kind triggers the check, not only profile-related ones.
        /// </summary>
        void WLanConnectionManager_WlanManagerChanged(L2WlanManagerChange change)
        {
            try
            {
                string connectionName;
                var connectionNameFound = GetConnectionName(out connectionName);
                if (!connectionNameFound)
                    return;

                // Unsubscribes before connecting, so later notifications do not post the
                // connection again.
                wlanModel.Changed -= WLanConnectionManager_WlanManagerChanged;
                this.wlanPresenter.PostConnectWlanToServiceManager(this.serviceManager, connectionName);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; if one occurs before the unsubscribe, the
                // handler stays attached and tries again on the next change.
                LoggerProvider.GetKnownLogger(KnownLoggerType.WLanModel).Log(System.Diagnostics.TraceLevel.Error, ex, "Error while waiting for wlan updates");
            }
        }
    }
}
