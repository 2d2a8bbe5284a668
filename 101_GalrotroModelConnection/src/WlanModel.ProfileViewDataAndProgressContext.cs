/*
 * Holds the settings of one WLAN profile as a read-only value object and relays the completion of
 * a WLAN connect operation back to its WlanModel. WlanProgressContext is handed out as an
 * IProgressObserver. When progress completes, it posts a callback through the service manager's
 * synchronization context, so WlanModel.WlanConnectProgressCompleted runs there rather than on the
 * thread that reported completion. The context passes itself to that callback, which lets the
 * model read the connection name, service manager and timeout it carries.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Event;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.Model.Common;
using Galrotro.Model.Resource;

namespace Galrotro.Model.Connection
{
    #region WlanProfileViewData

    /// <summary>
    /// WLAN Profil
    /// </summary>
    internal class WlanProfileViewData : IWlanProfileViewData
    {
        public string Ssid { get; private set; }
        public bool IsPreferred { get; private set; }

        public L2WlanConnectionType ConnectionType { get; private set; }
        public L2WlanConnectionProfileMode ConnectionMode { get; private set; }
        
        public L2WlanAuthenticationType SecurityType { get; private set; }
        public L2WlanEncryptionType EncryptionType { get; private set; }
        public L2WlanSystemProfileCharacterType CharacterType { get; private set; }
        public string Password { get; private set; }

        public bool IsAutoVpn { get; private set; }

        /// <summary>
        /// Every property is assigned here and has only a private setter, so a profile's values
        /// stay fixed after construction.
        /// </summary>
        public WlanProfileViewData(string ssid, bool isPreferred,
            L2WlanConnectionType initialConnectionType, L2WlanConnectionProfileMode initialConnectionMode,
            L2WlanAuthenticationType initialSecurityType, L2WlanEncryptionType initialEncryptionType,
            L2WlanSystemProfileCharacterType initialCharacterType, string initialPassword, bool isAutoVpn)
        {
            Ssid = ssid;
            IsPreferred = isPreferred;
            ConnectionType = initialConnectionType;
            ConnectionMode = initialConnectionMode;
            SecurityType = initialSecurityType;
            EncryptionType = initialEncryptionType;
            CharacterType = initialCharacterType;
            Password = initialPassword;
            IsAutoVpn = isAutoVpn;
        }
    }

    #endregion

    #region WlanProgressContext

    /// <summary>
    /// WLAN Progress Context
    /// </summary>
    internal class WlanProgressContext : IProgressObserver
    {
        public string ConnectionName { get; private set; }
        public IServiceManager ServiceManager { get; private set; }

        /// <summary>
        /// Publicly settable, so callers can replace the default of 60 that the constructor
        /// assigns.
        /// </summary>
        public int TimeToTimeout { get; set; }
        private readonly WlanModel wlanModel;

        public WlanProgressContext(WlanModel wlanModel, string connectionName, IServiceManager serviceManager)
        {
            this.ServiceManager = serviceManager;
            this.wlanModel = wlanModel;
            this.ConnectionName = connectionName;

            // Default value
            TimeToTimeout = 60;
        }

        public void ProgressCompleted(bool autoCancel)
        {
            // Without a model there is nothing to notify, so the completion is dropped and no
            // callback is posted.
            if (wlanModel == null)
            {
                return;
            }

            SendOrPostCallback callback = (state) => wlanModel.WlanConnectProgressCompleted(autoCancel, this);
            ServiceManager.SyncContext.Post(callback);
        }
    }

    #endregion
}
