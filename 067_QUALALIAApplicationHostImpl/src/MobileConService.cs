/*
 * Tracks the mobile wide-area connection for the application host. It derives usage figures from
 * the profile's usage data and computes a network restriction from roaming and the account's
 * connection preference. Connects and disconnects go through ServiceManager.CoreLogic. Updates
 * enter through UpdateWithCheckTwinService: when a twin service is set, the twin first gets a
 * cloned and adjusted copy of the data, and then UpdateService substitutes router data, stores
 * restricted data without a state update, or runs the normal state update. Manual connect passes
 * through two event-chained handlers before BeginManualConnect marks a pending connect and calls
 * Do_Connect. The pending-connect flag is shared by the state handlers, the commands and the
 * twin-service check.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.ReportingManager;
using AccountType = Galrotro.Data.AccountType;


namespace QUALALIA.ApplicationHost.Impl
{
    internal class MobileConService : RadioService, IMobileService
    {
        /// <summary>
        /// Assigned only when the constructor receives a non-null core. It supplies the current SIM
        /// info and the request to send the own number.
        /// </summary>
        private readonly IL2MobileCore mobileCore;
        /// <summary>
        /// Optional callback, run by StateChangedToDisconnected after the base handling and the
        /// disconnect report.
        /// </summary>
        internal Action DoDisconnectConnect;
        /// <summary>
        /// Optional callback, run through UpdateViewAvailableTool after a connect and after an
        /// update that left the state unchanged and not connected.
        /// </summary>
        internal Action DoSetViewAvailableMenu;
        /// <summary>
        /// Paired service that receives adjusted copies of each update. It stays null until
        /// SetTwinService is called; while null, updates reach only this service.
        /// </summary>
        protected MobileConService twinService;
        /// <summary>
        /// Backing value for NetworkRestriction. Initialize writes it directly, which skips the
        /// setter's logging and service recalculation.
        /// </summary>
        protected Allowed networkRestriction;
        /// <summary>
        /// Created in Initialize. When it has data and the device reports NoDeviceDetected, its
        /// RcData replaces the incoming connection data.
        /// </summary>
        protected RouterData routerData;
        /// <summary>
        /// Last value computed by IsPacketSwitching, kept so that only a change is logged.
        /// </summary>
        private bool isPacketSwitching;

        
        
        public override bool IsVolumeBased {
            get { return MisaliaSettings.Profile.UsageData.WWAN.UseData; }
        }
        

        /// <summary>
        /// Uses the collected mobile total when the view type is None, or when it is All and the
        /// session-and-monthly selection is None (&amp;&amp; binds before ||). Otherwise it uses
        /// the last WWAN session's Duration minus DurationAtReset. For example, 500 and 200 give
        /// 300; with no session, or with DurationAtReset 600, the result is 0 rather than negative.
        /// </summary>
        public override long PreviousDuration
        {
            get
            {
                var profile = MisaliaSettings.Profile;
                // Stored values are optional: the defaults here (Null, and Monthly below) match
                // neither condition at the check, so a profile without them uses the last session.
                var viewType = profile.UsageData.ReadProperty("ViewType", L0UsageViewType.Null);
                var plusViewType = profile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.Monthly);
                if (viewType == L0UsageViewType.None ||
                    viewType == L0UsageViewType.All && plusViewType == L0UsageViewType.None)
                {
                    return CollectedDuration;
                }

                var lastWWANSession = profile.UsageData.LastWWANSession();
                if (lastWWANSession != null && lastWWANSession.Duration >= lastWWANSession.DurationAtReset)
                {
                    return lastWWANSession.Duration - lastWWANSession.DurationAtReset;
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses the same view-type selection as PreviousDuration, but works on volume. The last
        /// session's Down plus Up is scaled by ByteConvertionFactor, then VolumeAtReset is
        /// subtracted. For example, Down 30 and Up 10 give 40 times the factor. A volume below the
        /// reset value, or no session, yields 0.
        /// </summary>
        public override long PreviousDataTransfer
        {
            get
            {
                var profile = MisaliaSettings.Profile;
                var viewType = profile.UsageData.ReadProperty("ViewType", L0UsageViewType.Null);
                var plusViewType = profile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.Monthly);
                if (viewType == L0UsageViewType.None ||
                    viewType == L0UsageViewType.All && plusViewType == L0UsageViewType.None)
                {
                    return CollectedDataTransfer;
                }

                var lastWWANSession = profile.UsageData.LastWWANSession();
                if (lastWWANSession != null)
                {
                    var volume = (lastWWANSession.Down + lastWWANSession.Up) * Utilities.ByteConvertionFactor;
                    if (volume >= lastWWANSession.VolumeAtReset)
                    {
                        return volume - lastWWANSession.VolumeAtReset;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Both collected totals come from the same profile call; the flag passed is the only
        /// difference between them.
        /// </summary>
        public override long CollectedDuration
        {
            get { return MisaliaSettings.Profile.UsageData.GetUsageMobile(false); }
        }

        public override long CollectedDataTransfer
        {
            get { return MisaliaSettings.Profile.UsageData.GetUsageMobile(true); }
        }

        
        /// <summary>
        /// The setter ignores a value equal to the current one, so nothing is logged. Otherwise it
        /// stores and logs the value. Preferred and focused services are recomputed only when the
        /// restricted/unrestricted classification flips. For example, Yes to No triggers a
        /// recompute, while No to OnlyHomenetwork only logs, because both count as restricted.
        /// </summary>
        public virtual Allowed NetworkRestriction
        {
            get { return networkRestriction; }
            private set
            {
                if (networkRestriction==value) return;
                // Captured before the assignment because IsNetworkRestricted reads the field being
                // changed.
                bool wasRestricted = IsNetworkRestricted;
                networkRestriction=value;
                
                logger.Log(TraceLevel.Info, "For " + ServiceType + " - Network restriction: " + networkRestriction);
                if(IsNetworkRestricted != wasRestricted)
                    ServiceManager.SetPreferredAndFocusedServices();
            }
        }
        
        /// <summary>
        /// Reads the bearer of the current connection data on each access.
        /// </summary>
        public ConnectionType RadioAccessTechnology
        {
            get { return Data.Bearer; }
        }
        
        protected internal virtual AccountType Account
        {
            get { return MisaliaSettings.GetNormalizedAccountType(); }
        }

        /// <summary>
        /// Only OnlyHomenetwork and No count as restricted; Yes, or any other value, counts as
        /// unrestricted.
        /// </summary>
        internal bool IsNetworkRestricted
        {
            get { return networkRestriction == Allowed.OnlyHomenetwork || networkRestriction == Allowed.No; }
        }

        #region ctor, init, set

        /// <summary>
        /// Initialize is virtual, so a derived override runs here, before the derived constructor's
        /// own body.
        /// </summary>
        internal MobileConService(
            ServiceManager serviceManager,
            IL2CoreGuiSeparation coreGuiSeparation,
            IL2MobileCore mobileCore
            )
            : base(serviceManager, coreGuiSeparation)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Service, "*SRV Wan*");

            if (mobileCore!=null) 
                this.mobileCore = mobileCore;
            
            Initialize();
            
        }

        

        /// <summary>
        /// Resets the service to mobile defaults: no twin, unrestricted network and empty router
        /// data.
        /// </summary>
        protected virtual void Initialize()
        {
            bearerType = RankModuleType.Mobile;
            ServiceType = ServiceType.Mobile;
            networkRestriction = Allowed.Yes;
            twinService = null;
            routerData = new RouterData();
            
        }

        /// <summary>
        /// The web sessions service is stored in a MobileConService field, so it is itself a
        /// MobileConService and answers State, ConnectCallPending and UpdateService.
        /// </summary>
        internal void SetTwinService(WebSessionsService webSessionsService)
        {
            twinService = webSessionsService;
        }

        #endregion


        #region update ...

        /// <summary>
        /// Must run before the state update. UpdateService calls it before CallUpdateState, so
        /// State still holds the previous value, and the menu entry changes only when the incoming
        /// state differs.
        /// </summary>
        protected virtual void SetRoamI13yMenu(ConnectionData serviceData)
        {
            if (State != serviceData.ConnectionState)
            {
                ServiceManager.SetRoamI13yMenuEntry(serviceData.ConnectionState);
            }
        }

        /// <summary>
        /// Builds the data handed to the twin. If this service is active or has a pending connect,
        /// and the incoming data is not roaming-restricted, the clone is rewritten from this
        /// service's state. Otherwise, if the twin is active or pending, the original data is
        /// rewritten from the twin's state. The clone is returned in every branch.
        /// IsRestricted4Roaming runs only when the first check passes, because of &amp;&amp;, and
        /// it updates the restriction and views as a side effect. An exception yields null, which
        /// stops the whole update.
        /// </summary>
        protected virtual ConnectionData CloneAndCacheServiceData(ConnectionData serviceData, MobileConService twinService)
        {
            try
            {
                var clone = serviceData.Clone();

                // mobile 'looks at' web
                if (CheckForModifyData(State, connectCallPending) && !IsRestricted4Roaming(serviceData))
                {
                    // Example: with this service Connected, the twin receives ManualDisconnect
                    // (NoDeviceDetected for a router) with zero speeds, volumes and duration. In
                    // other states the clone takes the twin's own current state.
                    ModifyData(State, twinService.State, clone);
                }
                    // web 'looks at' mobile
                else if (CheckForModifyData(twinService.State, twinService.ConnectCallPending))
                {
                    // Changes the caller's object in place, so the following UpdateService on this
                    // service sees the twin-derived state.
                    ModifyData(twinService.State, State, serviceData);
                }
                return clone;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
                return null;
            }
        }


        /// <summary>
        /// Connected, RadioOff and ConnectCallFailed in the checked state mark the data as
        /// disconnected and clear its counters. Any other checked state copies setState and leaves
        /// the counters untouched.
        /// </summary>
        private void ModifyData(State checkState, State setState, ConnectionData data)
        {
            switch (checkState)
            {
                case State.Connected:
                case State.RadioOff:
                case State.ConnectCallFailed:
                    data.ConnectionState = IsRouter ? State.NoDeviceDetected : State.ManualDisconnect;
                    data.DownlinkSpeed = 0;
                    data.UplinkSpeed = 0;
                    data.DataDownload = 0;
                    data.DataUpload = 0;
                    data.Duration = 0;
                    break;
                default:
                    data.ConnectionState = setState;
                    break;
            }
        }

        /// <summary>
        /// A pending connect counts the same as an active state.
        /// </summary>
        private bool CheckForModifyData(State state, bool pendingConnect)
        {
            return IsActive(state) || pendingConnect;
        }

        #endregion



        #region Handling of restriction

        /// <summary>
        /// Called for its side effects only: the result is discarded, but the restriction and views
        /// are updated.
        /// </summary>
        internal virtual void GetNetworkRestriction()
        {
            var connectionData = Data;
            IsRestricted4Roaming(connectionData);
        }

        
        /// <summary>
        /// The result stays Yes unless a preference exists for the account and the state is not
        /// NoSim. Roaming with UseWebSession OnlyHomenetwork gives OnlyHomenetwork; not roaming
        /// with UseWebSession No gives No; every other pairing gives Yes. Each call also refreshes
        /// the views. On an exception it returns false and leaves the restriction as it was.
        /// </summary>
        protected virtual bool IsRestricted4Roaming(ConnectionData serviceData)
        {
            try
            {
                Allowed result = Allowed.Yes;
                var pref = ProfilesData.GetConnectionPreference(Account);
                if(pref != null && serviceData.ConnectionState != State.NoSim)
                {
                    if (serviceData.Roaming && pref.UseWebSession == Allowed.OnlyHomenetwork)
                        result = Allowed.OnlyHomenetwork;
                    else if (!serviceData.Roaming && pref.UseWebSession == Allowed.No)
                        result = Allowed.No;
                }
                NetworkRestriction = result;
                
                UpdateViews();

                return IsNetworkRestricted;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
                return false;
            }
        }

        #endregion

        protected override void SetBearerDisplayName()
        {
            BearerTypeDisplayName = OpcoSettings.Profile.DisplayNames.WWAN;
        }

        /// <summary>
        /// While connected, the running reset values are written with the flag false. Otherwise the
        /// last WWAN session's duration and scaled volume are written with the flag true. When
        /// there is no session, nothing is written.
        /// </summary>
        protected override void SetResetUsageDataInProfile()
        {
            var mcProfile = MisaliaSettings.Profile;
            
            if (State == State.Connected)
            {
                mcProfile.UsageData.ResetUsage(ServiceType.Mobile,false,DurationAtReset,DataTransferAtReset);
            }
            else
            {
                var connection = MisaliaSettings.Profile.UsageData.LastWWANSession();
                if (connection != null)
                {
                    var volume = (connection.Up + connection.Down) * Utilities.ByteConvertionFactor;
                    mcProfile.UsageData.ResetUsage(ServiceType.Mobile, true, connection.Duration, volume);
                }
            }
        }

        protected override void StateChangedOrConnected(ConnectionData newData, bool changed)
        {
            try
            {
                // The disconnecting bar is removed only on a real change in which neither the new
                // nor the current state is Disconnecting.
                if (changed && newData.ConnectionState != State.Disconnecting && State != State.Disconnecting)
                {
                    ServiceManager.Progressbar.RemoveProgressbar(ProgressbarType.Disconnecting, ServiceType);
                }

                if (newData.ConnectionState == State.DeviceDetected)
                {
                    StateChanged2DeviceDetected();
                }

                // Missing device or SIM, a credential failure and the radio-off variants all go
                // through the same pending and progress-bar reset.
                bool noDeviceOrSim = HasNoDeviceOrSim(newData.ConnectionState);
                if (noDeviceOrSim || DeviceDisabled(newData.ConnectionState))
                {
                    StateChanged2NoDevice();
                }
                // A failed call, radio off or a disconnect ends any pending connect.
                if (newData.ConnectionState == State.ConnectCallFailed || newData.ConnectionState == State.RadioOff ||
                    newData.ConnectionState == State.Disconnected)
                {
                    ConnectCallPending = false;
                }
                // A connect still pending at this point ends only on ManualConnected or
                // ConnectedWeakSignal, which also removes the connecting bar.
                if (connectCallPending)
                {
                    if (newData.ConnectionState == State.ManualConnected ||
                        newData.ConnectionState == State.ConnectedWeakSignal)
                    {
                        ConnectCallPending = false;
                        ServiceManager.Progressbar.RemoveProgressbar(ProgressbarType.Connecting, ServiceType);
                    }
                }

                // Runs on every state update unless an earlier step throws.
                SetHomeZone(newData);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "StateChangedOrConnectedAndMobile");
            }
        }

        private bool HasNoDeviceOrSim(State state)
        {
            return (state == State.NoDeviceDetected|| state == State.NoDeviceSelected|| state == State.NoSim|| state == State.DeviceDisconnected|| state == State.ConnectFailedNoCredentials);
        }

        private bool DeviceDisabled (State state)
        {
            return (state == State.RadioOffDevice || state == State.RadioOffGeneral || state == State.RadioOffSim);
        }

        private void StateChanged2NoDevice()
        {
            ResetPotentiallyPendingAndSignalDeviceDependencies();
        }

        private void StateChanged2DeviceDetected()
        {
            ResetPotentiallyPendingAndSignalDeviceDependencies();
        }

        /// <summary>
        /// Clears the pending connect, the connecting bar and the network-query flag, then lets the
        /// service manager recompute everything that depends on the device.
        /// </summary>
        private void ResetPotentiallyPendingAndSignalDeviceDependencies()
        {
            ConnectCallPending = false;
            ServiceManager.Progressbar.RemoveProgressbar(ProgressbarType.Connecting, ServiceType);
            ServiceManager.QueryAvailableNetworkInProgress = false;
            ServiceManager.UpdateDeviceDependencies();
        }

        /// <summary>
        /// The home zone comes from the operator profile only when the user's GUI profile enables
        /// it; otherwise it is None.
        /// </summary>
        protected void SetHomeZone(ConnectionData serviceData)
        {
            if (MisaliaSettings.Profile.Gui.HomeZone)
            {
                serviceData.HomeZone = OpcoSettings.Profile.HomeZone.State;
            }
            else
            {
                serviceData.HomeZone = HomeZoneState.None;
            }
        }
        
        
        /// <summary>
        /// After the base handling, this clears the connecting and clearing bars and recomputes the
        /// restriction for the new network. When SIM info exists but has no MSISDN, it asks the
        /// core to send the own number and marks the current SIM verified. The network detected
        /// event is published only when SIM info exists.
        /// </summary>
        protected override void NewNetworkDetected(ConnectionData serviceData)
        {
            base.NewNetworkDetected(serviceData);
            ServiceManager.Progressbar.RemoveProgressbar(ProgressbarType.Connecting, ServiceType);
            ServiceManager.Progressbar.RemoveProgressbar(ProgressbarType.Clearing);
            IsRestricted4Roaming(serviceData);

            var currentSimInfo = mobileCore.CurrentSimInfo;
            if (currentSimInfo != null)
            {
                if (string.IsNullOrEmpty(currentSimInfo.Msisdn))
                {
                    mobileCore.SendOwnNumber();

                    // weiche zwischen mc und wc!
                    MisaliaSettings.Profile.Sims.CurrentIsVerified = true;
                }
                Customization.Publisher.Publish(L0Hotspot.NetworkDetected, serviceData.Network, serviceData.Network);
            }
        }
        
        /// <summary>
        /// Clears the pending connect and the connecting bar and zeroes the reset counters for the
        /// new session. It reports the connect and starts an asynchronous home-zone check when
        /// enabled. If the SIM has no MSISDN, it requests the own number again.
        /// </summary>
        protected override void StateChanged2Connected(ConnectionData serviceData)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "Connected Module: " + ServiceType);
                ConnectCallPending = false;

                // see ticket #267564
                if (twinService != null && twinService.LastState == State.ConnectCallFailed)
                {
                    twinService.Data.ConnectionState = State.ManualDisconnect;
                    twinService.LastState = State.ManualDisconnect;
                }
                
                // Zeroed at connect so that a usage reset while connected uses values from this
                // session only.
                DataTransferAtReset = 0;
                DurationAtReset = 0;

                UpdateViewAvailableTool();

                ServiceManager.DeviceLogic.RemoveViewAvailableWindow();

                ServiceManager.Progressbar.RemoveProgressbar(ProgressbarType.Connecting, ServiceType);

                ReportingManager.UI_Connected();
                // The home-zone state is cleared before the check starts. The completion callback
                // only traces the result, with the check object passed as async state.
                OpcoSettings.Profile.HomeZone.State = HomeZoneState.None;

                if (MisaliaSettings.Profile.Gui.HomeZone)
                {
                    var checkHomeZone = new CheckHomeZone(ServiceManager, coreGuiSeparation);
                    checkHomeZone.BeginCheckHomeZoneState(CheckHomeZoneStateCompleted, checkHomeZone);
                }

                var currentSimInfo = mobileCore.CurrentSimInfo;
                if (currentSimInfo != null)
                {
                    if (string.IsNullOrEmpty(currentSimInfo.Msisdn))
                    {
                        // this is only tested for CMTD here:
                        // I cannot resend since, I am done. Rely on WC now!
                        mobileCore.SendOwnNumber();
                    }
                }
                
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "StateChanged2Connected");
            }
        }

        /// <summary>
        /// The base result is returned even if updating the menu fails afterwards; any exception is
        /// logged and the result stays false.
        /// </summary>
        protected override bool StateDidNotChangeIsNotConnected()
        {
            bool result = false;
            try
            {
                result = base.StateDidNotChangeIsNotConnected();
                UpdateViewAvailableTool();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "StateDidNotChangeIsNotConnected");
            }
            return result;
        }

        private void UpdateViewAvailableTool()
        {
            // Copied to a local before the null check, so the call uses the same delegate that was
            // checked.
            Action updateViewAvailableMenu = DoSetViewAvailableMenu;
            if (updateViewAvailableMenu != null) updateViewAvailableMenu();
        }

        protected override void StateChangedToDisconnected()
        {
            base.StateChangedToDisconnected();
            ReportingManager.UI_Disconnected();

            if (DoDisconnectConnect != null)
            {
                DoDisconnectConnect();
            }
        }

        /// <summary>
        /// A null update is ignored. With a twin, the twin is updated first from the adjusted
        /// clone, then this service. If the clone could not be built, neither service is updated.
        /// </summary>
        internal virtual void UpdateWithCheckTwinService(ConnectionData serviceData)
        {
            try
            {
                if(serviceData==null) return;
                
                if (twinService != null)
                {
                    ConnectionData cachedServiceData = CloneAndCacheServiceData(serviceData, twinService);
                    if (cachedServiceData == null)
                    {
                        logger.Log(TraceLevel.Error, "UpdateService: cachedServiceData == null");
                        return;
                    }
                    twinService.UpdateService(cachedServiceData);
                }
                UpdateService(serviceData);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Verbose, "UpdateWithCheckTwinService " + ServiceType);
                logger.Log(TraceLevel.Error, ex);
            }
            
        }

        /// <summary>
        /// Router path: when the device is missing but router data exists, the router's data
        /// replaces the update and the router flags are set. Otherwise the flags are cleared.
        /// Restricted data is stored with LastState set to the current state, without a state
        /// update, so no state handlers or notification run. Unrestricted data updates the menu and
        /// then the state.
        /// </summary>
        internal virtual void UpdateService(ConnectionData serviceData)
        {
            try
            {
                if (serviceData.ConnectionState == State.NoDeviceDetected && routerData != null && routerData.HasData)
                {
                    IsRouter = true;
                    UseDuImage4Router = routerData.IsAustralia;
                    serviceData = routerData.RcData;
                    CallUpdateState(serviceData);
                }
                else
                {
                    IsRouter = false;
                    UseDuImage4Router = false;

                    if (IsRestricted4Roaming(serviceData))
                    {
                        Data = serviceData;
                        NetworkRestriction = networkRestriction;
                        LastState = State;
                    }
                    else
                    {
                        SetRoamI13yMenu(serviceData);
                        CallUpdateState(serviceData);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Verbose, "UpdateService " + ServiceType);
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// The systray notification refreshes only when UpdateState reports a change.
        /// </summary>
        void CallUpdateState(ConnectionData serviceData)
        {
            //The state of the network connection has changed.
            bool isChanged = UpdateState(serviceData);
            if (isChanged)
            {
                ServiceManager.Userdialogs.SystrayNotification.UpdateNotification();
            }
        }

        #region commands ...

        /// <summary>
        /// Manual connect. No database check for roaming restictions.
        /// </summary>
        public override void DoManualConnect()
        {
            // The twin handler is checked first; if it allows, the roaming handler runs with the
            // network name; if that also allows, BeginManualConnect runs. A missing network name
            // is traced but does not stop the chain.
            using (Tracer myTracer = new Tracer(ServiceType))
            {
                try
                {
                    /*
                 Additionally, it needs to be checked whether the manual connection shall be actually established. 
                 This check needs to be performed by consulting HS:O&A and taking WebSessions as well as MobileConnect into account (both represent different services) 
                     * and depending on the main browser hotspot status one service will be blocked in order to ensure a common exclusive access to modem network specific services (e.g. ussd). 
                     * In detail, this status is given when the main browser has access to the internet or connecting (see respective view state) and shall not be disturbed by another service. 
                 This check is relevant for manual connections also in case of roaming conditions, see Roaming, where no "Folgefragen" (e.g. ALL_NETWORKS etc.) are performed.
                */
                    string networkName = string.IsNullOrEmpty(Network) ? Data.Network : Network;
                    if(string.IsNullOrEmpty(networkName))
                        myTracer.WriteErrorLine("no network name !!!");

                    var handler4TwinService = new TwinServiceManualConnectHandler(this, twinService);
                    var roamingAllowedHandler = new RoamingAllowedHandler(this);
                    handler4TwinService.OnConnectAllowed += () => roamingAllowedHandler.ProcessConnectAllowed(networkName, myTracer);
                    roamingAllowedHandler.OnConnectAllowed += BeginManualConnect;
                    handler4TwinService.ProcessConnectAllowed();
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        private void BeginManualConnect()
        {
            // Other manual connections are disconnected before this one starts. The pending flag
            // is set before Do_Connect, so state updates arriving during the connect see it.
            ServiceManager.DisconnectIfManual(ServiceType);
            ReportingManager.UI_ConnectingWWAN(DateTime.Now, TickProvider.GetTickCount(), true);
            ConnectCallPending = true;
            Do_Connect();
        }

        internal override void Disconnect()
        {
            logger.Log(TraceLevel.Verbose, "*MCS* Disconnect(0): enter;");

            using (Tracer myTracer = new Tracer(ServiceType))
            {
                try
                {
                    // When LastState is still Connected after the base call, neither the
                    // disconnecting report nor the progress bar is shown.
                    base.Disconnect();
                    if (LastState == State.Connected)
                        return;

                    ReportingManager.UI_Disconnecting(true);

                    logger.Log(TraceLevel.Verbose, "*MCS* Disconnect(1): ShowProgressbar;");
                    ServiceManager.Progressbar.ShowProgressbar(ProgressbarType.Disconnecting, ServiceType, Network);
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        internal override void Do_Connect()
        {
            try
            {
                // No connect is attempted until an operator is selected; the refusal is only
                // logged.
                if (!EnvironmentData.GetInstance().Opco.IsOpcoSelected())
                {
                    logger.Log(TraceLevel.Error, "Connect aborted - no OPCO!");
                    return;
                }
                base.Do_Connect();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Functional statemachine functions.
        /// </summary>
        protected override void DoConnect()
        {
            logger.Log(TraceLevel.Info, "{0}CurrentAccount=" + MisaliaSettings.Profile.Gui.CurrentAccount + ";UserAccount=" + MisaliaSettings.GetNormalizedAccountType() + ";Account=" + Account, "DoConnect(): ");
            this.ServiceManager.CoreLogic.ConnectToCurrentWwanConnection(this.ServiceType);
        }

        /// <summary>
        /// Clears the pending connect and requests the disconnect, then marks both LastState and
        /// Data as Disconnecting and logs that change.
        /// </summary>
        protected override void Do_Disconnect()
        {
            using (Tracer myTracer = new Tracer(ServiceType+";Caller="+StackHandler.GetCaller()))
            {
                try
                {
                    // clean up pending connections
                    ConnectCallPending = false;

                    DoDisconnect();

                    LastState = State.Disconnecting;
                    LogStateChanged(State.Disconnecting);
                    Data.ConnectionState = State.Disconnecting;
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        protected virtual void DoDisconnect()
        {
            logger.Log(TraceLevel.Info, "{0}CurrentAccount=" + MisaliaSettings.Profile.Gui.CurrentAccount + ";UserAccount=" + EnvironmentData.GetInstance().Opco.UserAccount + ";NormalizedAccount=" + Account, "DoDisconnect(): ");
            // The VPN is disconnected before the WWAN connection, with ManualDisconnect as the
            // reason.
            vpnHandler.DisconnectVpn();
            ServiceManager.CoreLogic.DisconnectToCurrentWwanConnection(ServiceType, L0DisconnectReason.ManualDisconnect);
        }

        /// <summary>
        /// Unlike Do_Disconnect, this sets Disconnecting before the core call and logs no state
        /// change. It goes straight to the core with the Standby reason, without the VPN step.
        /// </summary>
        public override void DisconnectStandby()
        {
            using (Tracer myTracer = new Tracer(ServiceType))
            {
                try
                {
                    ConnectCallPending = false;

                    LastState = State.Disconnecting;
                    Data.ConnectionState = State.Disconnecting;

                    ServiceManager.CoreLogic.DisconnectToCurrentWwanConnection(ServiceType,L0DisconnectReason.Standby);
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }
        #endregion


        static void CheckHomeZoneStateCompleted(IAsyncResult asyncResult)
        {
            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    myTracer.WriteTraceLine(CheckHomeZone.EndCheckHomeZoneState(asyncResult));
                }
                catch (Exception e)
                {
                    myTracer.WriteErrorLine(e);
                }
            }
        }
        
        /// <summary>
        /// True only when the operator profile enables home zone, the user GUI enables it, the
        /// operator state is InHomeZone and the last state is Connected.
        /// </summary>
        public bool HomeZoneIndicator
        {
            get
            {
                return
                    coreGuiSeparation.OpcoProfileHomeEnabled
                    && coreGuiSeparation.UserProfileGuiHomeZone
                    && coreGuiSeparation.OpcoProfileHomeZoneState == HomeZoneState.InHomeZone
                    && lastState == State.Connected;
            }
        }

        public bool Roaming
        {
            get { return Data.Roaming; }
        }

        public bool IsRouter { get; private set; }

        public bool UseDuImage4Router { get; private set; }

        /// <summary>
        /// True only while roaming on packet network switching. Each read recomputes the value and
        /// refreshes the cache; a change is logged once.
        /// </summary>
        public bool IsPacketSwitching
        {
            get
            {
                var isSwitching = Data.Roaming && Data.NetworkSwitching == NetworkSwitchingType.Packet;
                if (isPacketSwitching != isSwitching)
                {
                    isPacketSwitching = isSwitching;

                    logger.Log(TraceLevel.Info, "Roaming=" + Data.Roaming + 
                        " NetworkSwitching=" + Data.NetworkSwitching + 
                        " IsPacketSwitching = " + isSwitching);
                }
                return isPacketSwitching;
            }
        }
    
        /// <summary>
        /// Uses the same core call and reason as DoDisconnect, but skips the VPN disconnect and
        /// leaves the pending flag unchanged.
        /// </summary>
        internal override void CancelConnecting()
        {
            logger.Log(TraceLevel.Info, "CancelConnecting(): called");
            ServiceManager.CoreLogic.DisconnectToCurrentWwanConnection(ServiceType, L0DisconnectReason.ManualDisconnect);
        }
    }
}
