/*
 * Tracks one WLAN connection for the host and turns the core WLAN manager's reports into
 * ConnectionData snapshots for the base RadioService state handling. Manager Changed events
 * rebuild a fresh snapshot under updateLock and set dataDirtyFlag. UpdateService then clones that
 * snapshot under the same lock and passes it to UpdateState, but only when it is dirty or the
 * service is connected. Connect and disconnect requests from the WLAN logic model are posted to
 * ServiceManager's synchronization context. Pending-call flags and progress bars are cleared when
 * the manager or a state change reports the outcome. Counters captured at connect time let a
 * statistics reset subtract the earlier baseline.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Platform;
using static Galrotro.Platform.OPCO;
using Galrotro.Resources;
using Galrotro.LogEngine;
using Utilities = Galrotro.Platform.Utilities;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class WlanService : RadioService, IWlanService
    {
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IWlanLogicModel wlanLogic;
        private readonly IL2WlanManager wlanManager;
        private readonly IL2WlanService coreWlanService;
        /// <summary>
        /// Guards replacing dataFromWlanManager and the clone-and-clear of dataDirtyFlag, since
        /// manager events and UpdateService can touch the snapshot from different calls.
        /// </summary>
        private object updateLock = new object();

        /// <summary>
        /// Backing field for Preferred; set it through the property so that bearerType stays in
        /// step.
        /// </summary>
        private bool isPreferred;
        /// <summary>
        /// Transfer counter from the moment of connecting; SetResetUsageDataInProfile subtracts it
        /// from DataTransferAtReset to get the volume used since connect.
        /// </summary>
        private long dataTransferAtConnect;
        /// <summary>
        /// Duration counter from the moment of connecting, used the same way as
        /// dataTransferAtConnect for the reset duration.
        /// </summary>
        private long durationAtConnect;
        /// <summary>
        /// Latest snapshot from the manager; UpdateWlanService replaces it, and UpdateService
        /// refreshes its traffic figures in place while connected.
        /// </summary>
        private ConnectionData dataFromWlanManager;
        /// <summary>
        /// True when the snapshot holds data not yet passed to UpdateState; UpdateService returns
        /// early while it is false and clears it after cloning.
        /// </summary>
        private bool dataDirtyFlag;

        internal WlanService(ServiceManager serviceManager, IL2CoreGuiSeparation coreGuiSeparation,
            ICoreInstanceProvider coreInstanceProvider, IWlanLogicModel wlanLogic)
            : base(serviceManager, coreGuiSeparation)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Service, "*SRV Wlan*");
            ServiceType = ServiceType.Wlan;
            // Going through the setter also sets bearerType to WLAN_None before any connection
            // data arrives.
            Preferred = false;
            this.coreInstanceProvider = coreInstanceProvider;
            this.wlanLogic = wlanLogic;
            this.wlanLogic.ConnectionShouldBeEstablished += OnConnectionShouldBeEstablished;
            this.wlanLogic.ConnectionShouldBeBroken += OnConnectionShouldBeBroken;
            wlanManager = this.coreInstanceProvider.GetInstanceOf<IL2WlanManager>();
            wlanManager.Changed += HandleWlanManagerChanged;
            coreWlanService = this.coreInstanceProvider.GetInstanceOf<IL2WlanService>();
            UpdateFromWlanConnections();
            // When the reporting manager saves, SaveReporting hands the current connection state
            // to the WLAN manager's usage accounting.
            Galrotro.ReportingManager.ReportingManager.SaveReportingEvent += SaveReporting;
        }

        /// <summary> Gets a value indicating whether this instance is volume based. </summary>
        /// <value> True if this instance is volume based, false if not. </value>
        public override bool IsVolumeBased
        {
            get { return MisaliaSettings.Profile.UsageData.WLAN.UseData; }
        }

        /// <summary> Time spent in last closed connection,
        /// will never be less that DurationAtReset. </summary>
        /// <value> The previous duration. </value>
        public override long PreviousDuration
        {
            get
            {
                // Subtracts the reset baseline from the last session: Duration 500 with
                // DurationAtReset 200 gives 300, while Duration 100 with baseline 200 gives 0
                // rather than a negative value.
                var last = MisaliaSettings.Profile.UsageData.LastWLANSession();
                if (last != null && last.Duration >= last.DurationAtReset)
                    return last.Duration - last.DurationAtReset;
                return 0;
            }
        }

        /// <summary> Data transfer spent in last closed connection,
        /// In bytes. Will never be less that DataTransferAtReset. </summary>
        /// <value> The previous data transfer. </value>
        public override long PreviousDataTransfer
        {
            get
            {
                var last = MisaliaSettings.Profile.UsageData.LastWLANSession();
                if (last != null)
                {
                    // Upload plus download, scaled by ByteConvertionFactor into bytes; if the
                    // result is below VolumeAtReset, the getter falls through and returns 0.
                    var dt = (last.Up + last.Down) * Utilities.ByteConvertionFactor;
                    if (dt >= last.VolumeAtReset)
                        return dt - last.VolumeAtReset;
                }
                return 0;
            }
        }

        /// <summary> Specifies whether this IService or IPayloadService is enabled. </summary>
        /// <value> True if this instance is enabled, false if not. </value>
        public override bool IsEnabled
        {
            get
            {
                ServiceModule sm, sm2;
                // When roaming, the International module table is consulted, otherwise the
                // National one. The result is false only when both the WLAN_None and WLAN_Manual
                // modules are null or disabled.
                if (ServiceManager.Roaming)
                {
                    sm = MisaliaSettings.Profile.International[RankModuleType.WLAN_None];
                    sm2 = MisaliaSettings.Profile.International[RankModuleType.WLAN_Manual];
                }
                else
                {
                    sm = MisaliaSettings.Profile.National[RankModuleType.WLAN_None];
                    sm2 = MisaliaSettings.Profile.National[RankModuleType.WLAN_Manual];
                }

                return !(ServiceModule.IsNullOrDisabled(sm2) && ServiceModule.IsNullOrDisabled(sm));
            }
        }

        private int NbAvailableWlans { get; set; }

        public bool NoWlanNetworksExist
        {
            // A count of zero, or a negative count, is reported as no networks.
            get { return NbAvailableWlans < 1; }
        }

        public bool Encrypted { get; private set; }

        public bool Preferred
        {
            get { return isPreferred; }
            private set
            {
                isPreferred = value;
                // A preferred connection maps to the WLAN_Manual bearer and any other to
                // WLAN_None.
                bearerType = (isPreferred) ? RankModuleType.WLAN_Manual : RankModuleType.WLAN_None;
            }
        }

        public string AvailableNetworks
        {
            // For example, 3 networks yields "3 " followed by the resource text.
            get { return String.Format("{0} {1}", NbAvailableWlans.ToString(), Strings.NetworkAvailableString); }
        }


        private void HandleWlanManagerChanged(L2WlanManagerChange change)
        {
            logger.Log(TraceLevel.Verbose, "HandleWlanManagerChanged(): enter; change = {0}", change.ToString());
            // Every kind of change triggers the same full recount and snapshot rebuild, whatever
            // the change value is.
            UpdateFromWlanConnections();
        }

        private void OnConnectionShouldBeEstablished(string profileName)
        {
            try
            {
                // The work is posted to ServiceManager's context instead of running on the event
                // raiser's thread. The inner catch logs failures of ConnectTo, which run later
                // outside the outer try; the outer catch only covers Post itself.
                SendOrPostCallback @delegate = delegate
                {
                    try
                    {
                        ConnectTo(profileName);
                    }
                    catch(Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };
                ServiceManager.SyncContext.Post(@delegate);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnConnectionShouldBeBroken()
        {
            try
            {
                // Posted in the same way as the connect request, so DisconnectPrivate runs on
                // ServiceManager's context with its own exception logging.
                SendOrPostCallback @delegate = delegate
                {
                    try
                    {
                        DisconnectPrivate();
                    }
                    catch(Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };
                ServiceManager.SyncContext.Post(@delegate);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary> Sets the service bearer name. </summary>
        protected override void SetBearerDisplayName()
        {
            BearerTypeDisplayName = OpcoSettings.Profile.DisplayNames.WLAN;
        }

        private void UpdateFromWlanConnections()
        {
            try
            {
                // The count is stored before the null check, so NoWlanNetworksExist and
                // AvailableNetworks stay current even when there is no connection.
                var networks = wlanManager.CurrentNumberOfNetworks;
                NbAvailableWlans = networks;
                // With no current connection, the progress bar and pending-flag handling is
                // skipped, but the snapshot is still rebuilt.
                if (wlanManager.CurrentConnection == null)
                {
                    logger.Log(TraceLevel.Verbose, "UpdateFromWlanConnections(1): exit; DefaultConnection == null");
                    UpdateWlanService();
                    return;
                }

                logger.Log(TraceLevel.Verbose, "UpdateFromWlanConnections(2): " + wlanManager.CurrentConnection +
                                               "; Networks:" + networks.ToString());

                if (wlanManager.CurrentConnection.ConnectionIsEstablished)
                {
                    // An established link ends a connect attempt if the service still showed
                    // NotConnected or IsConnecting, or a connect call was pending.
                    if (Data.ConnectionState == State.NotConnected ||
                        Data.ConnectionState == State.IsConnecting ||
                        (ConnectCallPending == true))
                    {
                        // connection established; remove void progress bar
                        RemoveProgressbarThreadSynchronized(ProgressbarType.Connecting, ServiceType);
                        ConnectCallPending = false;
                    }
                }
                else
                {
                    // A link that is not established ends a disconnect that the service still
                    // showed as Connected or IsDisconnecting, or that was pending; both pending
                    // flags are cleared.
                    if (Data.ConnectionState == State.Connected ||
                        Data.ConnectionState == State.IsDisconnecting ||
                        (DisconnectCallPending == true))
                    {
                        // disconnect done; remove void progress bar
                        RemoveProgressbarThreadSynchronized(ProgressbarType.Disconnecting, ServiceType);
                        ConnectCallPending = false;
                        DisconnectCallPending = false;
                    }
                }

                UpdateWlanService();
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void RemoveProgressbarThreadSynchronized(ProgressbarType type, ServiceType serviceType)
        {
            // Progress bar removal is routed through ServiceManager's synchronization context,
            // because this method is reached from manager change events.
            ServiceManager.SyncContext.Send(delegate(object callback)
            {
                ServiceManager.Progressbar.RemoveProgressbar(type, serviceType);
            });
        }
        private void UpdateWlanService()
        {
            lock (updateLock)
            {
                // A new ConnectionData is built on each call, so nothing from the previous
                // snapshot carries over; Bearer is always WLAN.
                dataFromWlanManager = new ConnectionData();
                dataFromWlanManager.Bearer = ConnectionType.WLAN;

                var info = wlanManager.GetCurrentInfoForUpdateService();

                // Without a connection, the network name is the generic connections label. The
                // state is Disabled when there is no interface, otherwise Enabled. No traffic
                // figures are filled in.
                if (info.NoConnection)
                {
                    dataFromWlanManager.Network = StringsResolverProxy.GetString
                        (Strings.WLANConnections);
                    dataFromWlanManager.NetworkString =
                        dataFromWlanManager.Network; // shown in EasyLaunchUI (aka ELUI)
                    dataFromWlanManager.ConnectionState = (info.NoInterface) ? State.Disabled : State.Enabled;
                }
                else
                {
                    // Without a profile the connection is never treated as preferred, and any
                    // status other than Connected maps to NotConnected.
                    if (info.NoProfile)
                    {
                        Preferred = false;
                        if (info.Status != ConnectionStatus.Connected)
                        {
                            dataFromWlanManager.ConnectionState = State.NotConnected;
                        }
                        else
                        {
                            dataFromWlanManager.ConnectionState = State.Connected;
                        }
                    }
                    else
                    {
                        // With a profile, a status other than these three leaves ConnectionState
                        // at whatever the new ConnectionData holds.
                        switch (info.Status)
                        {
                            case ConnectionStatus.Disconnected:
                                dataFromWlanManager.ConnectionState = State.NotConnected;
                                break;
                            case ConnectionStatus.IsConnecting:
                                dataFromWlanManager.ConnectionState = State.IsConnecting;
                                break;
                            case ConnectionStatus.Connected:
                                dataFromWlanManager.ConnectionState = State.Connected;
                                break;
                        }
                    }

                    // Adds name, security, signal and traffic data; it does this only in the
                    // connection branch.
                    SetDataFromWlanManager(dataFromWlanManager);
                }

                // The flag is set on every path, so the next UpdateService passes this snapshot on
                // even when only the no-connection label changed.
                dataDirtyFlag = true;
            }
        }

        private void SetDataFromWlanManager(ConnectionData connectionData)
        {
            var conn = wlanManager.CurrentConnection;
            // Without a current connection, the data is left untouched and Encrypted and Preferred
            // keep their old values.
            if (connectionData == null || conn == null) return;
            connectionData.Network = conn.Name;
            connectionData.NetworkString = conn.Name;
            Encrypted = conn.SecurityEnabled;
            connectionData.PasswordProtected = conn.SecurityEnabled;
            connectionData.SignalStrength = conn.SignalQualityInPercent;

            long durationInMillis = 0;
            long downloadedBytes = 0;
            long uploadedBytes = 0;
            long downlinkSpeed = 0;
            long uplinkSpeed = 0;
            // Counters are read only while Connected; in any other state the zeros below overwrite
            // earlier figures in the snapshot.
            if (connectionData.ConnectionState == State.Connected)
            {
                wlanManager.GetCurrentConnectionData(out durationInMillis,
                    out downloadedBytes, out uploadedBytes,
                    out downlinkSpeed, out uplinkSpeed);

                // wlanManager will return durationInMillis, but we need it in seconds!
                durationInMillis = durationInMillis/1000;
            }

            connectionData.DataDownload = downloadedBytes;
            connectionData.DataUpload = uploadedBytes;
            connectionData.UplinkSpeed = uplinkSpeed;
            connectionData.DownlinkSpeed = downlinkSpeed;
            connectionData.Duration = durationInMillis;

            // Cleared first, so a connection whose Preferred is null ends up not preferred.
            Preferred = false;
            var pref = conn.Preferred;
            if (pref != null) 
                Preferred = pref.Value;
        }

        private void ConnectTo(String connectionName)
        {
            DoManualConnectPrivate(connectionName);
        }

        #region outbound operations (start)

        /// <summary> Performs operations for the Connect method,
        /// e.g. calls ServiceHandler.InitiateConnection... </summary>
        protected override void DoConnect()
        {
            // The base-driven connect uses the current Network value, while requests from the
            // logic model pass their profile name through ConnectTo.
            DoConnectPrivate(Network);
        }

        private void DoConnectPrivate(string connectionName)
        {
            coreWlanService.ConnectToWlanConnection(connectionName);
        }

        #endregion

        #region outbound operations (end)

        /// <summary> Called by ServiceManager.Disconnect... </summary>
        internal override void Disconnect()
        {
            DisconnectPrivate();
        }

        private void DisconnectPrivate()
        {
            // When the service is not Connected, only the connect-pending flag is cleared and no
            // disconnect is issued.
            using (var t = new Tracer(ServiceType))
                try
                {
                    if (State != State.Connected)
                    {
                        ConnectCallPending = false;
                        return;
                    }
                    vpnHandler.DisconnectVpn();
                    Do_DisconnectPrivate();
                    // After a successful Do_DisconnectPrivate, LastState is IsDisconnecting, so
                    // the Disconnecting bar is shown. If it failed and LastState was restored to
                    // Connected, no bar appears.
                    if (LastState != State.Connected)
                    {
                        ConnectCallPending = false;
                        DisconnectCallPending = true;
                        ServiceManager.Progressbar.ShowProgressbar(
                            ProgressbarType.Disconnecting, ServiceType, Network);
                    }
                }
                catch (Exception e)
                {
                    t.WriteErrorLine(e);
                }
        }

        /// <summary> Performs operations specific to the service type for the disconnect call,
        /// e.g. calls ServiceHandler.Disconnect... </summary>
        protected override void Do_Disconnect()
        {
            Do_DisconnectPrivate();
        }

        private void Do_DisconnectPrivate()
        {
            try
            {
                logger.Log(TraceLevel.Info, "Do_Disconnect(1): " + wlanManager.CurrentConnection);
                // Pending flags are set before the core call, so a manager change raised during
                // the disconnect already sees a disconnect as pending.
                ConnectCallPending = false;
                DisconnectCallPending = true;
                vpnHandler.DisconnectVpn();
                coreWlanService.DisconnectFromCurrentWlanConnection();
                // LastState and Data move to IsDisconnecting only after the core call returns
                // without throwing.
                LastState = State.IsDisconnecting;
                LogStateChanged(State.IsDisconnecting);
                Data.ConnectionState = State.IsDisconnecting;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Do_Disconnect(4)");
                // On failure, LastState is rolled back to the displayed state, which keeps
                // DisconnectPrivate from showing a Disconnecting bar for a disconnect that never
                // started.
                LastState = Data.ConnectionState;
            }
        }

        /// <summary> Called before a standby to give a service the chance
        /// to save the session if it has no standby support. </summary>
        public override void DisconnectStandby()
        {
        }

        #endregion

        #region reporting

        private void SaveReporting(object sender, EventArgs e)
        {
            wlanManager.DisconnectedUsage(Data.ConnectionState);
        }

        #endregion

        /// <summary>
        /// Hands the manager's current connection to the logic model, which creates a profile for
        /// it and connects.
        /// </summary>
        public override void DoManualConnect()
        {
            var conn = wlanManager.CurrentConnection;
            wlanLogic.CreateProfileAndConnect(conn);
        }

        private void DoManualConnectPrivate(string connectionName)
        {
            try
            {
                // The service is marked as connecting before other manual services are
                // disconnected and the connect is issued, so the UI shows progress at once.
                ConnectCallPending = true;
                LogStateChanged(State.IsConnecting);
                Data.ConnectionState = State.IsConnecting;
                ServiceManager.DisconnectIfManual(ServiceType);
                DoConnectPrivate(connectionName);
                wlanLogic.StartProgressBar(connectionName);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "DoManualConnect()");
                // Any failure along the way resets the service to NotConnected and clears the
                // pending flag.
                ConnectCallPending = false;
                Data.ConnectionState = State.NotConnected;
            }
        }

        internal void UpdateService()
        {
            try
            {
                // While connected, the traffic figures are refreshed and the snapshot marked
                // dirty, so each call passes on fresh counters even without manager events.
                if (State == State.Connected && wlanManager.CurrentConnection != null)
                {
                    // Update dataFromWlanManager with current data if state is Connected
                    SetDataFromWlanManager(dataFromWlanManager);
                    dataDirtyFlag = true;
                }

                if (dataDirtyFlag == false)
                    return;
                ConnectionData data;
                lock (updateLock)
                {
                    // The clone and the flag reset happen together under the lock, so a rebuild
                    // from a manager event cannot fall between them; UpdateState receives the
                    // clone.
                    data = dataFromWlanManager.Clone();
                    dataDirtyFlag = false;
                }
                UpdateState(data);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "UpdateService()");
            }
        }

        /// <summary> called when the user resets his/her statistics so that 
        ///           only the new statistics from that moment are shown </summary>
        protected override void SetResetUsageDataInProfile()
        {
            var p = MisaliaSettings.Profile;
            if (State == State.Connected)
            {
                // While connected, the amounts since connecting are used: DataTransferAtReset 5000
                // with 2000 at connect gives a volume of 3000.
                var volume = DataTransferAtReset - dataTransferAtConnect;
                var duration = DurationAtReset - durationAtConnect;
                p.UsageData.ResetUsage(ServiceType.Wlan, false, duration, volume);
            }
            else
            {
                // When not connected, the totals of the last closed WLAN session are used instead,
                // and ResetUsage is told so with true; with no last session nothing is reset.
                var last = MisaliaSettings.Profile.UsageData.LastWLANSession();
                if (last != null)
                {
                    var volume = (last.Up + last.Down) * Utilities.ByteConvertionFactor;
                    p.UsageData.ResetUsage(ServiceType.Wlan, true, last.Duration, volume);
                }
            }
        }

        /// <summary> brief Sets the service view to connected state. </summary>
        /// <param name="serviceData"> Information describing the service. </param>
        protected override void StateChanged2Connected(ConnectionData serviceData)
        {
            try
            {
                // Both the reset baseline and the connect baseline start at the counters the
                // connection reports on arrival.
                DataTransferAtReset = serviceData.DataTransfer;
                dataTransferAtConnect = DataTransferAtReset;
                DurationAtReset = serviceData.Duration;
                durationAtConnect = DurationAtReset;

                wlanManager.ConnectedUsage(Data.Network);

                logger.Log(TraceLevel.Verbose, "Connected Module: " + ServiceType);
                ConnectCallPending = false;
                ServiceManager.Progressbar.RemoveProgressbar(
                    ProgressbarType.Connecting, ServiceType);
                // Requests polling once the WLAN link is up.
                ServiceManager.FireRequestPolling(true);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "StateChanged2Connected");
            }
        }

        protected override void StateChangedToDisconnected()
        {
            // The base transition runs first; afterwards the WLAN manager's usage accounting is
            // told that the connection is down.
            base.StateChangedToDisconnected();
            wlanManager.DisconnectedUsage(State.NotConnected);
        }

        /// <summary> brief State changed or state changed to connected. </summary>
        /// <param name="serviceData"> Information describing the service data. </param>
        /// <param name="changed">     true if serviceData changed. </param>
        protected override void StateChangedOrConnected(ConnectionData serviceData, bool changed)
        {
            try
            {
                // Any state other than IsDisconnecting means a disconnect is no longer under way,
                // so its progress bar is removed.
                if (serviceData.ConnectionState != State.IsDisconnecting)
                {
                    ServiceManager.Progressbar.RemoveProgressbar(
                        ProgressbarType.Disconnecting, ServiceType);
                }

                // Each of these states ends a connect attempt, so the pending flag and the
                // Connecting bar are both cleared.
                if (serviceData.ConnectionState == State.Disabled ||
                    serviceData.ConnectionState == State.WaitingForService ||
                    serviceData.ConnectionState == State.Broken ||
                    serviceData.ConnectionState == State.Disabling ||
                    serviceData.ConnectionState == State.ConnectionForbidden ||
                    serviceData.ConnectionState == State.Enabling ||
                    serviceData.ConnectionState == State.NoDevice ||
                    serviceData.ConnectionState == State.NotAvailable ||
                    serviceData.ConnectionState == State.VpnIsConnecting)
                {
                    ConnectCallPending = false;
                    ServiceManager.Progressbar.RemoveProgressbar(
                        ProgressbarType.Connecting, ServiceType);
                }

                // Once the service itself reports IsConnecting, the call is no longer pending, but
                // the Connecting bar stays.
                if (serviceData.ConnectionState == State.IsConnecting)
                {
                    ConnectCallPending = false;
                }

                if (connectCallPending)
                {
                    // A Ready or Enabled state while a connect is still pending also closes the
                    // attempt and removes the Connecting bar.
                    if (serviceData.ConnectionState == State.Ready
                        || serviceData.ConnectionState == State.Enabled)
                    {
                        ConnectCallPending = false;
                        ServiceManager.Progressbar.RemoveProgressbar(
                            ProgressbarType.Connecting, ServiceType);
                    }
                }

                if (serviceData.ConnectionState == State.Connected)
                {
                    ServiceManager.SetNotification();
                    ConnectCallPending = false;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "StateChangedOrConnectedAndMobile");
            }
        }

        /// <summary> brief Do what needs to be done when state does not changes
        ///           and state is not connected. </summary>
        /// <returns> true if it succeeds, false if it fails. </returns>
        protected override bool StateDidNotChangeIsNotConnected()
        {
            bool inTraffic = false;
            try
            {
                // WaitingForService, which is used for a missing profile, only refreshes the views
                // and returns true without the base handling. Any exception makes the method
                // return false.
                if (State == State.WaitingForService)
                {
                    logger.Log(TraceLevel.Verbose, "Wlan Service has no profile");
                    UpdateViews();
                    inTraffic = true;
                }
                else
                {
                    inTraffic = base.StateDidNotChangeIsNotConnected();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "StateDidNotChangeIsNotConnected");
            }
            return inTraffic;
        }
    }
}
