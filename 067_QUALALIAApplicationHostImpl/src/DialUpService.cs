/*
 * Implements the dial-up service on top of the RAS handler held in rasapi, turning its phonebook
 * entries and connection status into ConnectionData records for the shared radio-service state
 * machine. Connect and disconnect requests each start a single background worker thread, which
 * dials or hangs up and then spins until cEndThread is set. The handler's ConnectionFinished
 * event, or a cancelled progress bar, sets that flag, aborts the worker and clears cThread so that
 * a new operation can start. After each step, SetData refreshes counters and state from the
 * handler, and UpdateState pushes the record to the base class.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.BusinessLogic;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Resources = Galrotro.Resources;
using StringsResolverProxy = Galrotro.Resources.StringsResolverProxy;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class DialUpService : RadioService, IDialUpService, ICoreDialUpService
    {
        /// <summary>
        /// Serialises the creation of the worker thread in StartConnectionThread and
        /// StartDisconnectionThread.
        /// </summary>
        private readonly object lockThis = new object();
        /// <summary>
        /// The worker thread currently dialling or hanging up, or null when none runs. Only
        /// OnConnectionFinished clears it, and while it is non-null no new operation starts.
        /// </summary>
        private Thread cThread;
        /// <summary>
        /// Start handshake: the worker sets it first thing, and the starter waits on it for up to
        /// 100 ms.
        /// </summary>
        private AutoResetEvent cThreadSync;
        /// <summary>
        /// Stop flag the worker spins on after its RAS call. OnConnectionFinished sets it, and the
        /// worker's finally block sets it again.
        /// </summary>
        private bool cEndThread;
        /// <summary>
        /// Record that UpdateState refreshes and hands to the base class. The constructor creates
        /// it in the RatDetected state.
        /// </summary>
        private ConnectionData connection;
        /// <summary>
        /// Phonebook entry used by the latest connect or disconnect. It keeps its previous value
        /// when the handler reports no entry name.
        /// </summary>
        private string networkName;
        private readonly IL1DialUpHandler rasapi;
        /// <summary>
        /// Cached connection status of the entry. It is re-read from rasapi after every worker run
        /// and handler event.
        /// </summary>
        private bool dialUpConnected;
        private readonly IL2MobileCore mobileCore;

        public string NoAvailableNetworks
        {
            get
            {
                return StringsResolverProxy.GetString(Resources.Strings.DialUpUseNewConnection);
            }
        }

        public string AvailableNetworks
        {
            get
            {
                // Picks the "select connection" prompt when a usable profile exists, and the "use
                // new connection" prompt otherwise.
                return AvailableProfiles ? StringsResolverProxy.GetString(Resources.Strings.DialUpSelectConnection) : NoAvailableNetworks;
            }
        }

        public bool AvailableProfiles
        {
            get
            {
                var dialUpPhonebookFilename = EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename;
                var entryNames = rasapi.GetEntryNames(dialUpPhonebookFilename);
                // True only if an entry name is set and the phonebook returns a non-null list with
                // at least one name.
                return !(string.IsNullOrEmpty(rasapi.GetEntryName) || entryNames == null || entryNames.Count < 1);
            }
        }

        internal DialUpService(ServiceManager serviceManager, IL2CoreGuiSeparation coreGuiSeparation, 
            IL1DialUpHandler rasApi, IL2MobileCore mobileCore) 
            : base(serviceManager,coreGuiSeparation)
        {
            // Registers this instance with the DialUpUi singleton before the events below are
            // wired.
            Galrotro.BusinessLogic.DialUpUi.GetObject().DialUpService = this;
            ServiceType = ServiceType.DialUp;
            bearerType = Galrotro.Data.RankModuleType.DialUp;
            cThread = null;
            rasapi = rasApi;
            this.mobileCore = mobileCore;
            connection = new ConnectionData { ConnectionState = State.RatDetected };
            dialUpConnected = false;
            rasapi.ConnectionChangingToConnect += OnConnecting;
            rasapi.ConnectionChangingToDisconnect += OnDisconnecting;
            rasapi.ConnectionFinished += OnConnectionFinished;

            ServiceManager.Progressbar.ProgressBarWindowCanceled += OnProgressBarFinished;

            /* Initial state */
            if(string.IsNullOrEmpty(rasapi.GetEntryName)) rasapi.GetDefaultEntry();
            UpdateState();
        }

        private void UpdateState()
        {
            var connectionData = new ConnectionData();

            // Builds a fixed-line record when none exists: its state is Error when the phonebook
            // has no entries, and FixedLine otherwise.
            if (connection == null)
            {
                var dialUpPhonebookFilename = EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename;
                connectionData.Network = StringsResolverProxy.GetString(Resources.Strings.DialUpFixedLineConnection);
                connectionData.NetworkString = StringsResolverProxy.GetString(Resources.Strings.DialUpFixedLineConnection);
                connectionData.ConnectionState = rasapi.GetEntryNames(dialUpPhonebookFilename).Count < 1 ? State.Error : State.FixedLine;
                connection = connectionData;
            }

            connection.Roaming = false;
            // Refreshes the record from the handler before the base class compares its state with
            // the current one.
            SetData(connection);
            base.UpdateState(connection);
        }

        private void SetData(ConnectionData connectionData)
        {
            if (connectionData == null) return;

            // Without a usable profile, only the state changes to FixedLine; the counters and
            // names keep their previous values.
            if (!AvailableProfiles)
            {
                connectionData.ConnectionState = State.FixedLine;
                return;
            }
            connectionData.Network = StringsResolverProxy.GetString(Resources.Strings.DialUpFixedLineConnection);
            connectionData.NetworkString = rasapi.GetEntryName;
            // The status is re-read only when an entry name exists; otherwise dialUpConnected
            // keeps its last value.
            if (!string.IsNullOrEmpty(rasapi.GetEntryName)) dialUpConnected = rasapi.IsConnectedEntry(rasapi.GetEntryName);
            connectionData.NetworkString = rasapi.GetEntryName;

            if (!dialUpConnected)
            {
                connectionData.ConnectionState = State.RatDetected;
                // Resets the handler's counters, and the record's counters are zeroed to match, so
                // a later connection starts from zero.
                rasapi.InitConnectionData();

                connectionData.UplinkSpeed = 0;
                connectionData.DownlinkSpeed = 0;
                connectionData.DataDownload = 0;
                connectionData.DataUpload = 0;
                connectionData.Duration = 0;
                connectionData.SignalStrength = 0;
                return;
            }
            var data = rasapi.GetConnectionData;
            connectionData.ConnectionState = State.Connected;
            connectionData.Bearer = ConnectionType.Normal;
            connectionData.Duration = data.Duration;
            connectionData.UplinkSpeed = data.UploadSpeed;
            connectionData.DownlinkSpeed = data.DownloadSpeed;
            // The handler gives one transfer total, which is reported as download. Upload and
            // signal strength stay at 0.
            connectionData.DataDownload = data.DataTransfer;
            connectionData.DataUpload = 0;
            connectionData.SignalStrength = 0;
        }

        protected override void SetResetUsageDataInProfile()
        {
            //do nothing
        }

        protected override void SetBearerDisplayName()
        {
            BearerTypeDisplayName = OpcoSettings.Profile.DisplayNames.DialUp;
        }

        protected override void DoConnect()
        {
            // Captures the entry name before the state change, because the worker thread dials
            // networkName.
            if (!string.IsNullOrEmpty(rasapi.GetEntryName)) networkName = rasapi.GetEntryName;
            Data.ConnectionState = State.Connecting;
            UpdateState();
            // Any VPN is dropped before dialling. After a successful dial, WaitForDialUpConnection
            // reconnects it only for auto-VPN entries.
            vpnHandler.DisconnectVpn();
            ConnectCallPending = false;
            ServiceManager.Progressbar.ShowProgressbar(ProgressbarType.Connecting, ServiceType.DialUp, networkName);
            StartConnectionThread();
        }

        protected override void Do_Disconnect()
        {
            // Routes the base Do_Disconnect to this override, so the base's unconditional VPN
            // disconnect is bypassed.
            Disconnect();
        }

        internal override void Disconnect()
        {
            Data.ConnectionState = State.Disconnecting;
            UpdateState();
            if (!string.IsNullOrEmpty(rasapi.GetEntryName)) networkName = rasapi.GetEntryName;
            // The VPN is dropped only for entries marked auto-VPN, which is the case where the
            // connect path started it.
            if (rasapi.IsAutoVpnEntry(networkName)) vpnHandler.DisconnectVpn();
            // The progress bar and the worker start only when the entry is actually connected;
            // otherwise only the Disconnecting state set above is published.
            if (rasapi.IsConnectedEntry(networkName))
            {
                ConnectCallPending = false;
                dialUpConnected = false;
                ServiceManager.Progressbar.ShowProgressbar(
                    ProgressbarType.Disconnecting, ServiceType.DialUp, networkName);
                StartDisconnectionThread();
            }
        }

        public override void DisconnectStandby()
        {
        }

        public override void DoManualConnect()
        {
            // Lets the service manager end a manual connection of this service type before
            // dialling again.
            ServiceManager.DisconnectIfManual(ServiceType);
            DoConnect();
        }

        /// <summary>
        /// Worker body for hang-up. The Set releases StartDisconnectionThread, and the spin keeps
        /// the thread alive until OnConnectionFinished sets cEndThread and aborts it.
        /// </summary>
        private void WaitForDialUpDisconnection()
        {
            try
            {
                cThreadSync.Set();
                if (!cEndThread)
                {
                    rasapi.Disconnect(networkName);
                    SpinWait.SpinUntil(() =>
                    {
                        return cEndThread;
                    });
                }
            }
            finally
            {
                // Runs whether the thread ends normally or by Abort, leaving RatDetected with
                // zeroed counters through SetData.
                cEndThread = true;
                Data.ConnectionState = State.RatDetected;
                dialUpConnected = false;
                SetData(Data);
            }
        }

        /// <summary>
        /// Worker body for dialling, with the same handshake and end as WaitForDialUpDisconnection.
        /// </summary>
        private void WaitForDialUpConnection()
        {
            try
            {
                cThreadSync.Set();
                if (!cEndThread)
                {
                    dialUpConnected = ConnectDialUp(networkName);
                    Data.ConnectionState = dialUpConnected ? State.Connected : State.RatDetected;
                    // The VPN is started over the dial-up link only after a successful dial of an
                    // auto-VPN entry.
                    if (dialUpConnected && rasapi.IsAutoVpnEntry(networkName))
                        vpnHandler.DialUpConnectVpn();
                    SpinWait.SpinUntil(() =>
                    {
                        return cEndThread;
                    });
                }
            }
            finally
            {
                cEndThread = true;
                // The final state comes from the handler's view, not from ConnectDialUp's return
                // value, because the link may have changed while the worker spun.
                dialUpConnected = rasapi.IsConnectedEntry();
                Data.ConnectionState = dialUpConnected ? State.Connected : State.RatDetected;
            }
        }

        /// <summary>
        /// Tries an authenticated dial first. It needs a configured login, SIM info, a national
        /// MSISDN and an IMSI, and the plugin must return a non-empty one-time password. Every
        /// other path, including a failed authenticated dial, ends in a plain dial of the entry.
        /// </summary>
        public bool ConnectDialUp(string entryName)
        {
            var result = false;
            var connection = OpcoSettings.Profile.DialUpSettings.DialUpConns[entryName];
            if (connection != null && !string.IsNullOrEmpty(connection.Login))
            {
                var simInfo = mobileCore.CurrentSimInfo;
                if (simInfo != null)
                {
                    var msisdn = string.Empty;
                    var imsi = string.Empty;
                    var otp = string.Empty;
                    msisdn = Tools.GetNationalPhoneNumber(simInfo.Msisdn,
                        OpcoSettings.Profile.OpcoData.SmscPhonePrefix,
                        OpcoSettings.Profile.OpcoData.SmscTrunkPrefix);
                    imsi = simInfo.Imsi;
                    if (!string.IsNullOrEmpty(msisdn) && !string.IsNullOrEmpty(imsi))
                    {
                        string[] parameters = { msisdn, imsi };
                        var plugin = OpcoSettings.Profile.OpcoPlugins["EvrebexAuth"];
                        // An on-demand plugin that is still only Created is activated before its
                        // first Execute.
                        if (plugin != null
                            && plugin.StartMode == Galrotro.Base.Contracts.L0StartPlugin.OnDemand
                            && plugin.State == Galrotro.Base.Contracts.L0PluginState.Created)
                        {
                            plugin.Activate();
                        }
                        // Any exception from the plugin is traced, otp stays empty, and the code
                        // falls through to the plain dial.
                        try
                        {
                            otp = (string)plugin.Execute(parameters, MisaliaSettings.Profile);
                        }
                        catch (Exception e)
                        {
                            using (var tracer = new Tracer())
                            {
                                tracer.WriteTraceLine(e.Message);
                            }
                        }
                    }
                    else
                    {
                        using (var tracer = new Tracer())
                        {
                            tracer.WriteTraceLine("ConnectDialUp: IMSI or MSISDN is null or empty.");
                        }
                    }
                    if (!string.IsNullOrEmpty(otp))
                    {
                        // The login template, with special variables replaced from the profile,
                        // goes as the second Connect argument, and the one-time password as the
                        // third.
                        var formattedPwd = Utilities.ReplaceSpecialVars(connection.Login, MisaliaSettings.Profile);
                        result = rasapi.Connect(entryName, formattedPwd, otp, string.Empty, false);
                        if (result) return result;
                    }
                }
            }
            result = rasapi.Connect(entryName);
            return result;
        }

        internal void UpdateService()
        {
            try
            {
                // Skips refreshing during transitional states so that the periodic refresh does
                // not overwrite Connecting, Disconnecting or Suspending.
                if (Data.ConnectionState == State.Disconnecting
                    || Data.ConnectionState == State.Connecting
                    || Data.ConnectionState == State.Suspending)
                    return;
                SetData(Data);
                UpdateViews();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "UpdateService()");
            }
        }

        protected override void StateChanged2Connected(ConnectionData serviceData)
        {
            //do nothing
        }

        private void StartConnectionThread()
        {
            // Checked before taking the lock: a request made while a worker exists is dropped. The
            // connect path then stays in Connecting until an event ends the worker.
            if (cThread != null)
                return;
            lock (lockThis)
            {
                cThreadSync = new AutoResetEvent(false);
                cEndThread = false;
                cThread = new Thread(WaitForDialUpConnection)
                {
                    Name = "DialUpConnect",
                    IsBackground = true,
                    Priority = ThreadPriority.AboveNormal,
                    CurrentCulture = Thread.CurrentThread.CurrentCulture,
                    CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                };
                cThread.Start();
                // Waits at most 100 ms for the worker to start, then returns either way.
                cThreadSync.WaitOne(100, false);
            }
        }

        private void StartDisconnectionThread()
        {
            if (cThread != null)
                return;
            lock (lockThis)
            {
                cThreadSync = new AutoResetEvent(false);
                cEndThread = false;
                cThread = new Thread(WaitForDialUpDisconnection)
                {
                    Name = "DialUpDisconnect",
                    IsBackground = true,
                    Priority = ThreadPriority.AboveNormal,
                    CurrentCulture = Thread.CurrentThread.CurrentCulture,
                    CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                };
                cThread.Start();
                cThreadSync.WaitOne(100, false);
            }
        }

        private void OnConnecting()
        {
            // Removal of the progress bar is posted to the service manager's synchronisation
            // context rather than done on the raising thread.
            ServiceManager.SyncContext.Post(_ => ServiceManager.Progressbar.RemoveProgressbar());
        }

        private void OnDisconnecting()
        {
            // Reuses the progress bar removal and also clears the cached connected flag.
            OnConnecting();
            dialUpConnected = false;
        }

        private void OnConnectionFinished()
        {
            try
            {
                // Returning here still runs the finally block, so the state is re-derived even
                // when no worker exists.
                if (cThread == null)
                    return;
                // Set before Abort so that a worker not yet in its spin loop skips it.
                cEndThread = true;
                dialUpConnected = rasapi.IsConnectedEntry();
                if (cThread != null)
                    cThread.Abort();
            }
            finally
            {
                // Clearing the thread allows the next StartConnectionThread or
                // StartDisconnectionThread to create a worker.
                cThread = null;
                cThreadSync = null;
                dialUpConnected = rasapi.IsConnectedEntry();
                Data.ConnectionState = dialUpConnected ? State.Connected : State.RatDetected;
            }
        }

        private void OnProgressBarFinished(ProgressbarType type)
        {
            // Cancelling the progress bar ends the worker in the same way as the handler's finish
            // event, then re-reads the link state.
            OnConnectionFinished();
            dialUpConnected = rasapi.IsConnectedEntry();
            Data.ConnectionState = dialUpConnected ? State.Connected : State.RatDetected;
        }
    }
}
