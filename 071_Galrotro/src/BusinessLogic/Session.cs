/*
 * Runs one network session as a set of small steps chosen by an outside scheduler, the parent
 * SessionManager. The scheduler first asks IsAppropriateAction whether a SessionAction fits. It
 * checks the session state, the routing flags and a shared SessionActionResults record. If the
 * action fits, it calls PerformingAction, which dispatches to a private step. Each step sets its
 * own result field to Performing, signals the restartable event so the scheduler can go on, does
 * its work and writes the outcome back, and that outcome decides which actions can run next.
 * Timers and outside callbacks (WISPr retry, QoS recheck, routing-table completion) put result
 * fields back to Performable and raise SessionChanged through the parent's delegate handler, so
 * the scheduler looks at the session again. Routing checks use the parent's routing table manager
 * and the virtual AdapterIndex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Net = System.Net;
using System.Text;

using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LanWlanManager;
using Galrotro.Vpn;
using Galrotro.Platform;
using Galrotro.Base.Factory;
using Galrotro.Data.OPCO;

namespace Galrotro.BusinessLogic
{
    using LogEngine;

    using Galrotro.DataAccessor;

    /// <summary>
    /// Base session. AdapterIndex, IP4Address, the pre/post connect hooks, Deinitialize, Disconnect
    /// and CleanUpSession are virtual, and here they only log, return fixed values or do nothing.
    /// </summary>
    internal class Session : ISession
    {
        /// <summary>
        /// Raised through parent.delegateHandler. Timer, QoS and routing-table changes use
        /// AsyncInvoke. SIM change, connect-allowed, logged-in and idle notices use SyncInvoke, so
        /// those handlers finish before the raising step goes on.
        /// </summary>
        internal event EventHandler<SessionChangeEventArgs> SessionChanged;

        protected readonly SessionManager parent;

        private readonly Bearer type;

        private readonly string name;

        #region State_Routing_Reason_Connection
        /// <summary>
        /// Starts as Unknown. IsAppropriateAction writes this field directly, not through the
        /// setter, so that change to Established is not logged.
        /// </summary>
        private SessionState state;
        public Bearer Type { get { return type; } }

        public string Name { get { return name; } }

        public SessionState State
        {
            get { return state; }
            set
            {
                // Assigning the value it already holds is ignored, so the log records only real
                // transitions.
                if (state == value) return;
                logger.Log(TraceLevel.Info, "State.set({2}): {0} -> {1} ", state, value, Name);
                state = value;
            }
        }

        public SessionActivity Activity
        {
            get
            {
                // Until a ThroughputWatcher is injected through the write-only property, activity
                // cannot be judged and Unknown is returned.
                if (throughputWatcher == null) return SessionActivity.UnknownActivity;

                if (!throughputWatcher.IsConnectionIdle(true))
                {
                    return SessionActivity.ConnectionActive;
                }
                return SessionActivity.ConnectionIdle;
            }
        }

        /// <summary>
        /// Bit flags built up with |= and cleared with &amp;= ~. An action only fits when its own
        /// routing mask shares at least one bit with this value.
        /// </summary>
        private SessionRouting routing;
        public SessionRouting Routing
        {
            get { return routing; }
            set { routing = value; }
        }

        protected readonly IConnection connection;
        public IConnection Connection { get { return connection; } }

        /// <summary>
        /// The four timestamps are set from outside. Until then they read DateTime.MinValue,
        /// because that is also the default of DateTime.
        /// </summary>
        private DateTime establishing;
        public DateTime Establishing
        {
            get { return establishing; }
            set { establishing = value; }
        }

        private DateTime established;
        public DateTime Established
        {
            get { return established; }
            set { established = value; }
        }

        private DateTime breaking;
        public DateTime Breaking
        {
            get { return breaking; }
            set { breaking = value; }
        }

        private DateTime broken;
        public DateTime Broken
        {
            get { return broken; }
            set { broken = value; }
        }
        #endregion State_Routing_Reason_Connection

        #region Actions
        /// <summary>
        /// Shared record of every step's progress, read by IsAppropriateAction and written by the
        /// steps and timer callbacks. SetActionResults must supply it before any action is checked
        /// or run, because those paths dereference it.
        /// </summary>
        private SessionActionResults actionResults;           // feedback loop
        internal void SetActionResults(SessionActionResults actionResults)
        {
            this.actionResults = actionResults;
        }

        private List<SessionAction> actions;
        internal List<SessionAction> Actions
        {
            get { return actions; }
            set { actions = value; }
        }

        /// <summary>
        /// Write-only. It is read only by Activity.
        /// </summary>
        private ThroughputWatcher throughputWatcher;
        internal ThroughputWatcher ThroughputWatcher
        {
            set { throughputWatcher = value; }
        }
        #endregion

        /// <summary>
        /// Starts as an empty WisprDef from the constructor and is replaced through MainWisprInfo.
        /// Its KeepAlive, Arbitrary and LogoffUrl values feed routing, keep-alive and logoff.
        /// </summary>
        protected WisprDef mainWisprInfo;
        /// <summary>
        /// Filled together with wisprMsisdn through the out parameters of
        /// WispRoaming.LoadImsiAndNormMsisdn in GetWisprImsiAndMsisdn.
        /// </summary>
        private string wisprImsi;
        protected string wisprMsisdn;
        /// <summary>
        /// Manual-reset, so once set by a device/SIM or shutdown event it stays signalled until
        /// RunWisprKeepAlive resets it at its next start.
        /// </summary>
        private EventWaitHandle wisprLogoffNeeded;      // Fired if a condition is satisfied, to perform logoff in any cases, regardless of connection status 
        /// <summary>
        /// A copy of mainWisprInfo.LogoffUrl, taken when the WISPr login is skipped.
        /// </summary>
        private List<string> wisprLogoffUrls;

        private readonly ShutdownNotifier shutdownNotifier;
        private IMobileDeviceAccessExtras mobileDeviceAccessExtras;

        private QosDef mainQosInfo;

        /// <summary>
        /// These timers are built with only a callback, which gives infinite due time and period,
        /// so they fire only after a step arms them with Change.
        /// </summary>
        private Timer wisprRetryTimer;

        private Timer qosHighTimer;
        private Timer qosLowTimer;

        // Non-Corporate Scenario: if no corporate network is detected, the browser will be opened with the default start page (AnchorPoint1.Server).
        private string noAccessAnchorPointUrl;

        // LFArenasBusinessAndroidUserInteractionRequirements-1.2: if BTS does not allow to start browser with 'anchorPoint1', start it with 'noAccessAnchorPointUrl' link.
        private string openBrowserUrl;
        /// <summary>
        /// Write-only. It is read only by OpenBrowser, which may also overwrite it with the
        /// fallback URL.
        /// </summary>
        internal string OpenBrowserUrl
        {
            set { openBrowserUrl = value; }
        }

        internal WisprDef MainWisprInfo
        {
            set { mainWisprInfo = value; }
        }

        internal QosDef MainQosInfo
        {
            set { mainQosInfo = value; }
        }

        /// <summary>
        /// Static wrappers forward to BusinessLogicLogger. The instance code also uses the static
        /// logger field at the end of the class.
        /// </summary>
        private static void LogMessage(TraceLevel level, string message)
        {
            BusinessLogicLogger.LogMessage(level, message);
        }
        private static void LogMessage(TraceLevel level, string format, params object[] args)
        {
            BusinessLogicLogger.LogMessage(level, format, args);
        }
        private static void LogException(Exception ex)
        {
            BusinessLogicLogger.LogException(ex);
        }

        /// <summary>
        /// Sets up the identity, a connection that cannot change, empty WISPr/QoS settings, an
        /// empty action list and three idle timers. actionResults stays null until SetActionResults
        /// is called.
        /// </summary>
        internal Session(SessionManager parent, Bearer type, string name, IConnection connection)
        {
            this.parent = parent;
            this.type = type;
            this.name = name;

            this.state = SessionState.Unknown;
            this.routing = SessionRouting.Unknown;
            this.connection = connection;
            this.actions = new List<SessionAction>();

            // Created unsignalled, so the first keep-alive wait can only end by timeout or by a
            // real device/SIM or shutdown event.
            wisprLogoffNeeded = new EventWaitHandle(false, EventResetMode.ManualReset);
            mainWisprInfo = new WisprDef();
            mainQosInfo = new QosDef();

            wisprRetryTimer = new Timer(new TimerCallback(WisprRetryTimerCallback));
            qosHighTimer = new Timer(new TimerCallback(QosHighTimerCallback));
            qosLowTimer = new Timer(new TimerCallback(QosLowTimerCallback));

            throughputWatcher = null;
            // The shutdown notifier is fetched once here. RunWisprKeepAlive subscribes to it only
            // while it waits.
            shutdownNotifier = ShutdownNotifier.GetObject();

            established = DateTime.MinValue;
        }

        /// <summary>
        /// Makes the default-route query and the change to routing that follows it happen as one
        /// step when several threads call IsDefault.
        /// </summary>
        private object lockerObj = new object();

        /// <summary>
        /// Returns false without taking the lock when the connection is missing, not Established or
        /// AdapterIndex is 0. Otherwise it asks the routing table manager whether this adapter
        /// carries the default route. On yes it also adds the Default flag, which clears Different
        /// and RoutingTableFailure. Because of this side effect, DetermineRouting and
        /// CheckAnchorPoint call it partly to update routing.
        /// </summary>
        internal bool IsDefault()
        {
            if ( ! AreRoutingConditionsValid())
            {
                return false;
            }

            // Used only to log how long the lookup took, including the wait for the lock.
            DateTime start = DateTime.Now;
            lock (lockerObj)
            {
                bool isDef = parent.routingTableManager.IsDefInterface(AdapterIndex);
                if (isDef)  AddRouting(SessionRouting.Default);

                TimeSpan span = DateTime.Now - start;

                logger.Log(TraceLevel.Info, "IsDefault(): {0}; needed => {1}", isDef.ToString(), span.ToString());

                return isDef;
            }
        }

        // DetermineRouting for #2377
        private void DetermineRouting(AutoResetEvent restartable)
        {
            // Performing is set before restartable is signalled, so the scheduler cannot pick this
            // action again while it runs.
            actionResults.determineRoutingResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();

            logger.Log(TraceLevel.Info, "DetermineRouting(): enter => AdapterIndex = " + AdapterIndex.ToString());

            if (!AreRoutingConditionsValid())
            {
                logger.Log(TraceLevel.Warning, "DetermineRouting(): exit => Routing Conditions not Valid");
                // Without a valid connection and adapter, the routing is marked Unknown so that
                // only actions whose routing mask includes Unknown still fit.
                this.routing = SessionRouting.Unknown;
                return;
            }

            // Restarts from Nothing so Wispr or Qos bits from an earlier run are dropped and
            // rebuilt only from the current routing table.
            this.routing = SessionRouting.Nothing;

            // Called for its side effect: adds Default when this adapter holds the default route.
            // The bool it returns is not needed here.
            IsDefault();

            // Wispr (Keep Alive // Arbitrary/InstaLogin):
            if (parent.routingTableManager.IsRoutedTo(AdapterIndex, mainWisprInfo.KeepAlive.Server) && parent.routingTableManager.IsRoutedTo(AdapterIndex, mainWisprInfo.Arbitrary.Server))
            {
                // Wispr is set only when both the keep-alive server and the arbitrary-login server
                // are routed through this adapter. One route alone is not enough.
                AddRouting(SessionRouting.Wispr);
            }

            // Qos (Main // Backup):
            if (parent.routingTableManager.IsRoutedTo(AdapterIndex, mainQosInfo.MainServer.Server) && parent.routingTableManager.IsRoutedTo(AdapterIndex, mainQosInfo.BackupServer.Server))
            {
                // The same rule as for Wispr: both the main and the backup QoS server must go
                // through this adapter.
                AddRouting(SessionRouting.Qos);
            }

            logger.Log(TraceLevel.Info, "DetermineRouting(): exit => Result = " + this.routing.ToString());

            // Back to Performable, so the scheduler may run DetermineRouting again later.
            actionResults.determineRoutingResult = ExtremelySimpleActionResult.Performable;
        }

        /// <summary>
        /// Sets the given bits, then always clears Different and RoutingTableFailure. Any positive
        /// classification therefore overrides those two markers, whatever else is already set.
        /// </summary>
        private void AddRouting(SessionRouting sesRoute)
        {
            routing |= sesRoute;
            routing &= ~SessionRouting.Different;
            routing &= ~SessionRouting.RoutingTableFailure;      // LFAND-363: if there's a Default route, then this connection is alright.
        }

        /// <summary>
        /// Tries anchor point 1 first. Access returns true and NoAccess returns false at once. Any
        /// other outcome, such as Error from a missing server or a session that is not default,
        /// falls through to anchor point 2, which must return Access for true.
        /// </summary>
        protected bool CheckAnchorPoint()
        {
            CheckAnchorPointResult result = CheckAnchorPointResult.NoneOf;

            CheckAnchorPoint(GetAnchorPoint1(), ref result);
            if (result == CheckAnchorPointResult.Access) return true;
            if (result == CheckAnchorPointResult.NoAccess) return false;

            CheckAnchorPoint(GetAnchorPoint2(), ref result);
            return (result == CheckAnchorPointResult.Access);
        }

        private void CheckAnchorPoint1(AutoResetEvent restartable)
        {
            // The result is written by ref straight into the shared record, so Performing is
            // visible while the check runs. restartable is signalled only after the check ends,
            // unlike most steps, which signal it first.
            CheckAnchorPoint(GetAnchorPoint1(), ref actionResults.checkAnchorPoint1Result);
            restartable.Set();
        }

        private void CheckAnchorPoint2(AutoResetEvent restartable)
        {
            // Same pattern as CheckAnchorPoint1, with its own field in the shared record.
            CheckAnchorPoint(GetAnchorPoint2(), ref actionResults.checkAnchorPoint2Result);
            restartable.Set();
        }

        /// <summary>
        /// RoamingAbc with IsRoaming true selects the International settings. Any other method, or
        /// a roaming state that is not known (null), selects National.
        /// </summary>
        private RoamingSpecificDef GetRoamingSpecificDef()
        {
            // IsRoaming is nullable, and an unknown value counts as not roaming through ?? false.
            bool isRoaming = (parent.alwaysBestConnected.AbcMethod == AbcMethodType.RoamingAbc) && (parent.alwaysBestConnected.IsRoaming ?? false);

            return (isRoaming) ? OpcoSettings.Profile.AlwaysBestConnected.International : OpcoSettings.Profile.AlwaysBestConnected.National;
        }

        // VLFQATAND-224
        private AnchorPointDef GetAnchorPoint1()
        {
            // May return null when the chosen profile has no first anchor point.
            // GetAnchorPointServer turns that into a null server.
            RoamingSpecificDef spec = GetRoamingSpecificDef();
            if (spec.AnchorPoint1 == null)
            {
                LogMessage(TraceLevel.Info, "*Ses* GetAnchorPoint1() = null");
                return null;
            }

            LogMessage(TraceLevel.Info, "*Ses* GetAnchorPoint1(): " + spec.AnchorPoint1.ToString());
            return spec.AnchorPoint1;
        }

        // VLFQATAND-224
        private AnchorPointDef GetAnchorPoint2()
        {
            // Same as GetAnchorPoint1 but for the second anchor point of the same National or
            // International profile.
            RoamingSpecificDef spec = GetRoamingSpecificDef();
            if (spec.AnchorPoint2 == null)
            {
                LogMessage(TraceLevel.Info, "*Ses* GetAnchorPoint2() = null");
                return null;
            }

            LogMessage(TraceLevel.Info, "*Ses* GetAnchorPoint2(): " + spec.AnchorPoint2.ToString());
            return spec.AnchorPoint2;
        }

        /// <summary>
        /// Returns null for a missing anchor point or an empty server string, and otherwise returns
        /// the server unchanged. SetRoutingTable passes this value straight to AddRoute.
        /// </summary>
        private string GetAnchorPointServer(AnchorPointDef anchorPoint)
        {
            if (anchorPoint == null)
            {
                LogMessage(TraceLevel.Warning, "*Ses* GetAnchorPointServer: anchorPoint == null");
                return null;
            }

            if (string.IsNullOrEmpty(anchorPoint.Server))
            {
                LogMessage(TraceLevel.Warning, "*Ses* GetAnchorPointServer: anchorPoint.Server == null");
                return null;
            }

            return anchorPoint.Server;
        }

        /// <summary>
        /// Sets the result to Performing first. It gives Error unless the session is Established,
        /// holds the default route and the anchor point has a server. Only then is the anchor point
        /// probed. The probe's yes/unsure/no answer becomes Access, NoAccess or Error.
        /// </summary>
        private void CheckAnchorPoint(AnchorPointDef anchorPoint, ref CheckAnchorPointResult apResult)
        {
            logger.Log(TraceLevel.Info, "CheckAnchorPoint: enter =>");

            apResult = CheckAnchorPointResult.Performing;

            // Uses the session's own State, which IsAppropriateAction syncs to Established once
            // the connection reports Established.
            if (State != SessionState.Established)
            {
                logger.Log(TraceLevel.Info, "CheckAnchorPoint: exit => not Established");
                apResult = CheckAnchorPointResult.Error;
                return;
            }

            if (!IsDefault())   // to avoid response of Radio-Tower-Redirect (no routing to specific server is set for any kind of connection).
            {
                logger.Log(TraceLevel.Info, "CheckAnchorPoint: exit => not default connection");
                apResult = CheckAnchorPointResult.Error;
                return;
            }

            // 5881280: in the same way as in the Wispr connection:
            string server = GetAnchorPointServer(anchorPoint);
            if (server == null)
            {
                logger.Log(TraceLevel.Info, "CheckAnchorPoint: exit => AnchorPointServer() == null");
                apResult = CheckAnchorPointResult.Error;
                return;
            }

            #region Anchor point check

            // The probe is done by the anchor point object. This method only maps its three-valued
            // answer.
            TFU anchorPointAccess = anchorPoint.CheckAnchorPoint();

            switch (anchorPointAccess)
            {
                case TFU.Yes:
                    apResult = CheckAnchorPointResult.Access;
                    break;
                case TFU.Unsure:
                    apResult = CheckAnchorPointResult.NoAccess;
                    // The Unsure case also stores the server as the fallback browser URL. When
                    // both anchor points answer Unsure, the later check wins.
                    this.noAccessAnchorPointUrl = anchorPoint.Server;
                    break;
                case TFU.No:
                default:
                    apResult = CheckAnchorPointResult.Error;
                    break;
            }

            logger.Log(TraceLevel.Info, "CheckAnchorPoint: exit => " + apResult.ToString());

            #endregion          
        }

        // #2270: Logic for skipping the second anchor point
        private void SkipAnchorPoint2(AutoResetEvent restartable)
        {
            // Copies anchor point 1's outcome into anchor point 2's field, so actions gated on the
            // second check see the first check's result. For example, Access from AP1 makes AP2
            // read Access.
            actionResults.skipAnchorPoint2Result = SimpleActionResult.Performing;
            restartable.Set();

            actionResults.checkAnchorPoint2Result = actionResults.checkAnchorPoint1Result;
            actionResults.skipAnchorPoint2Result = SimpleActionResult.Performed;
        }

        private void OpenBrowser(AutoResetEvent restartable)
        {
            actionResults.openBrowserResult = SimpleActionResult.Performing;
            restartable.Set();

            OpenBrowser();
            actionResults.openBrowserResult = SimpleActionResult.Performed;
        }

        /// <summary>
        /// Called from the action wrapper and also directly from outside. If no URL was set, the
        /// last Unsure anchor point server is used. It is stored into openBrowserUrl, so later
        /// calls reuse it even after the fallback changes.
        /// </summary>
        internal void OpenBrowser()
        {
            if (string.IsNullOrEmpty(openBrowserUrl))
            {
                openBrowserUrl = noAccessAnchorPointUrl;
            }

            LogMessage(TraceLevel.Info, "*Ses* OpenBrowser: url=" + openBrowserUrl);
            QualaliaProcess.StartBrowser(openBrowserUrl);
        }

        /// <summary>
        /// Yes means accessible. Unsure counts as accessible only when the corporate anchor point
        /// has no response pattern, so Unsure with a pattern set gives false. No gives false.
        /// </summary>
        protected bool IsIntranetAccessible()
        {
            TFU intranetAccessible = MisaliaSettings.Profile.ABC.CorporateAnchorPoint.CheckAnchorPoint();
            if (intranetAccessible == TFU.Yes) return true;
            if (intranetAccessible == TFU.Unsure)
            {
                bool isVpnAccessible = !string.IsNullOrEmpty(MisaliaSettings.Profile.ABC.CorporateAnchorPoint.ResponsePattern);

                // LFAND-2857: No Galrotro gateway found on Wispr Login => No VPN required
                if ( ! isVpnAccessible) return true;

                return false;
            }

            return false;
        }

        private void CheckIntranet(AutoResetEvent restartable)
        {
            actionResults.checkIntranetResult = CheckIntranetResult.Performing;
            restartable.Set();

            // SshRadius
            bool isVpnAccessible = !string.IsNullOrEmpty(MisaliaSettings.Profile.ABC.CorporateAnchorPoint.ResponsePattern);

            // Intranet:	// #1915
            TFU intranetAccessible = MisaliaSettings.Profile.ABC.CorporateAnchorPoint.CheckAnchorPoint();

            switch (intranetAccessible)
            {
                case TFU.Yes:
                    actionResults.checkIntranetResult = CheckIntranetResult.Access;
                    break;
                case TFU.Unsure:
                    // Unsure becomes OnlyNoAccess when a response pattern is configured and
                    // OnlyError when it is not. This differs from IsIntranetAccessible, which
                    // returns true for Unsure without a pattern.
                    actionResults.checkIntranetResult = (isVpnAccessible) ? CheckIntranetResult.OnlyNoAccess : CheckIntranetResult.OnlyError;
                    break;
                case TFU.No:
                default:
                    actionResults.checkIntranetResult = CheckIntranetResult.NoAccess;
                    break;
            }

            // LFARENASBUSINESSANDROIDUSERINTERACTIONREQUIREMENTS-1.2, EXT01
            // If Intranet is available, VPN connection cannot be achieved: status change before VPN is connected, cause User should possibly see "Your connected via VF-Net" status
            if (actionResults.checkIntranetResult == CheckIntranetResult.Access)
            {
                // Only a plain Access result sets the VPN indicator. NoAccess and the Only results
                // leave the VPN status as it was.
                parent.vpnHandler.SetVpnStatus(VpnIndicator.VpnNotUsed);
            }

            LogMessage(TraceLevel.Info, "*Ses* CheckIntranet: " + actionResults.checkIntranetResult.ToString());
        }

        private void StartVpnClient(AutoResetEvent restartable)
        {
            actionResults.startVpnClientResult = SimpleActionResult.Performing;
            restartable.Set();

            // Any exception from ConnectVpn is caught and dropped, so the step always ends
            // Performed. The VPN outcome is not recorded in the action results.
            try
            {
                parent.vpnHandler.ConnectVpn();
            }
            catch (Exception)
            {
            }

            actionResults.startVpnClientResult = SimpleActionResult.Performed;
        }

        private void ProcessSimChange(AutoResetEvent restartable)
        {
            actionResults.processSimChangeResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();

            // Re-arms the IMSI/MSISDN fetch and the pre-WISPr failure notice, so they can run
            // again for the new SIM.
            actionResults.getWisprImsiAndMsisdnResult = GetWisprImsiAndMsisdnResult.Performable;
            actionResults.notifyAboutPreWisprFailureResult = SimpleActionResult.Performable;
            // Raised synchronously, so handlers see the re-armed flags and finish before this step
            // reports Performable.
            OnSimChangeProcessed();     // Clear notifiaction flags before WISPr login

            actionResults.processSimChangeResult = ExtremelySimpleActionResult.Performable;
            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* ProcessSimChange");
        }

        // Make sure to have all the correct settings defined as above for the WISPr part:
        // Read user’s IMSI from the UMTS card (CFG update?) - quick process hoping that the 
        // SMSHandler will pick it up later: send/control/pickup a Optin SMS to register it with the VCP.
        private void GetWisprImsiAndMsisdn(AutoResetEvent restartable)
        {
            // The result is a flags value. These two lines drop the Performable bit and add
            // Performing while keeping the other bits. The outcome below then replaces the whole
            // value.
            actionResults.getWisprImsiAndMsisdnResult &= ~GetWisprImsiAndMsisdnResult.Performable;
            actionResults.getWisprImsiAndMsisdnResult |= GetWisprImsiAndMsisdnResult.Performing;

            WlanSessionResult limamResult = WispRoaming.LoadImsiAndNormMsisdn(out wisprImsi, out wisprMsisdn);

            if (limamResult != WlanSessionResult.Success)
            {
                LogMessage(TraceLevel.Warning, "*Ses* GetWisprImsiAndMsisdn() Error! {0}", limamResult.ToString());
                actionResults.getWisprImsiAndMsisdnResult = GetWisprImsiAndMsisdnResult.Error;

                ((IWlanConnection)this.connection).IsConnectAllowed = false;  // BUG-WIFI-644: => LogSession(WLan), GetLastWifiSessionInfo (WifiManager.WifiSession) => Ui.UpdateConnectionStatus 
                OnIsConnectAllowedChange(false);
            }
            else
            {
                actionResults.getWisprImsiAndMsisdnResult = GetWisprImsiAndMsisdnResult.Success;
                LogMessage(TraceLevel.Info, "*Ses* GetWisprImsiAndMsisdn() success");
            }

            // Signalled only after the load has finished, so the scheduler waits for the
            // IMSI/MSISDN outcome before it goes on.
            restartable.Set();      // Give it a time:
        }

        // #3115: Logic for skipping the WISP login
        private void SkipWisprLogin(AutoResetEvent restartable)
        {
            actionResults.skipWisprLoginResult = SimpleActionResult.Performing;
            restartable.Set();

            // The List constructor copies the URLs, so later changes to mainWisprInfo do not alter
            // the logoff list kept for this session.
            wisprLogoffUrls = new List<string>(mainWisprInfo.LogoffUrl);

            // The login is marked Success without any network exchange, so actions gated on a
            // successful login become eligible.
            actionResults.runWisprLoginResult = RunWisprLoginResult.Success;
            LogMessage(TraceLevel.Info, "*Ses* SkipWisprLogin");

            actionResults.skipWisprLoginResult = SimpleActionResult.Performed;
        }

        private void NotifyAboutPreWisprFailure(AutoResetEvent restartable)
        {
            actionResults.notifyAboutPreWisprFailureResult = SimpleActionResult.Performing;
            restartable.Set();

            // Shows the unlicensed-MSISDN message through the parent, with "Msisdn" as its single
            // parameter.
            ShowException(new OneParamException("PreWisprFailure", MessageID.TxtWispRlogonUnlicensedMsisdn, "Msisdn"));

            LogMessage(TraceLevel.Info, "*Ses* NotifyAboutPreWisprFailure");
            actionResults.notifyAboutPreWisprFailureResult = SimpleActionResult.Performed;
        }

        private void RetryWisprLogin(AutoResetEvent restartable)
        {
            actionResults.retryWisprLoginResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();

            // One-shot timer: FailureTimeout is in seconds. For example, 30 arms 30000 ms with an
            // infinite period. retryWisprLoginResult stays Performing until the callback fires.
            wisprRetryTimer.Change(mainWisprInfo.FailureTimeout * 1000, Timeout.Infinite);  // WisprFailureTimeout

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* RetryWisprLogin");
        }

        private void WisprRetryTimerCallback(object state)
        {
            // Acts only if the retry is still Performing. If RunWisprLogoff has meanwhile set it
            // to Performable, a late timer tick changes nothing.
            if (actionResults.retryWisprLoginResult == ExtremelySimpleActionResult.Performing)
            {
                // Re-arms the login, then tells the scheduler asynchronously to look at the
                // session again.
                actionResults.runWisprLoginResult = RunWisprLoginResult.Performable;
                actionResults.retryWisprLoginResult = ExtremelySimpleActionResult.Performable;

                OnWisprRetryTimerInvoked();
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* WisprRetryTimerCallback");
            }
        }

        // WISPr Log Off
        private void RunWisprKeepAlive(AutoResetEvent restartable)
        {
            // Blocks the calling worker for up to KeepAlive.Latency seconds after signalling
            // restartable, so the scheduler can go on meanwhile.
            actionResults.runWisprKeepAliveResult = RunWisprKeepAliveResult.Performing;
            restartable.Set();

            // Cleared first so a signal left from an earlier run does not end this wait at once.
            wisprLogoffNeeded.Reset();
            mobileDeviceAccessExtras.DeviceOrSimGone += OnDeviceOrSimGone;
            shutdownNotifier.ShutdownOrSystemShutdown += OnShutdownOrSystemShutdown;

            // Event handlers are attached only for the wait. For example, Latency 60 waits 60000
            // ms unless a device/SIM loss or a shutdown sets the handle sooner.
            bool wisprLogoffNeededHappened = wisprLogoffNeeded.WaitOne(1000 * mainWisprInfo.KeepAlive.Latency, false);

            mobileDeviceAccessExtras.DeviceOrSimGone -= OnDeviceOrSimGone;
            shutdownNotifier.ShutdownOrSystemShutdown -= OnShutdownOrSystemShutdown;

            if (wisprLogoffNeededHappened)
            {
                LogMessage(TraceLevel.Warning, "*Ses* RunWisprKeepAlive: error");
                actionResults.runWisprKeepAliveResult = RunWisprKeepAliveResult.Error;

                // On an early wake, the finished handle is reset so anything waiting on it blocks
                // until RunWisprLogoff sets it again.
                parent.wisprLogoffFinished.Reset();
                return;
            }

            // TimeOut:
            LogMessage(TraceLevel.Info, "*Ses* RunWisprKeepAlive: timeout");
            // On timeout, a plain GET to the keep-alive server refreshes the login. Its errors are
            // ignored inside SendHttpRequest, so the result is always Timeout.
            SendHttpRequest(mainWisprInfo.KeepAlive.Server);   // ReLogin by Wisp
            
            actionResults.runWisprKeepAliveResult = RunWisprKeepAliveResult.Timeout;
        }

        /// <summary>
        /// Called once before the session is connected.
        /// </summary>
        internal virtual void RunPostConnect()
        {
            // The base implementation only logs.
            logger.Log(TraceLevel.Info, "RunPreConnect(): no actions;");
        }

        /// <summary>
        /// Called once before the session is disconnected.
        /// </summary>
        internal virtual void RunPreDisconnect()
        {
            logger.Log(TraceLevel.Info, "RunPreDisconnect(): no actions;");
        }

        /// <summary>
        /// Called once to notice Session instance that session manager query the SIM state
        /// </summary>
        internal virtual void Deinitialize()
        {
            logger.Log(TraceLevel.Info, "Deinitialize(): no actions;");
        }

        /// <summary>
        /// Both outcomes keep the Performable bit next to Error or Success, so a logoff can be
        /// attempted again.
        /// </summary>
        private void RunWisprLogoff(AutoResetEvent restartable)    
        {
            actionResults.runWisprLogoffResult = RunWisprLogoffResult.Performing;
            LogMessage(TraceLevel.Info, "*Ses* RunWisprLogoff(): started");

            if (!WispRoaming.WisprLogoff())
            {
                actionResults.runWisprLogoffResult = RunWisprLogoffResult.Error;
                actionResults.runWisprLogoffResult |= RunWisprLogoffResult.Performable;
                LogMessage(TraceLevel.Error, "*Ses* RunWisprLogoff() Error!");

                restartable.Set();
            }
            else
            { 
                actionResults.runWisprLogoffResult = RunWisprLogoffResult.Success;
                actionResults.runWisprLogoffResult |= RunWisprLogoffResult.Performable;

                // LFAND-1596
                actionResults.runWisprLoginResult = RunWisprLoginResult.Performable;
                actionResults.retryWisprLoginResult = ExtremelySimpleActionResult.Performable;  // T #1698?

                ((IWlanConnection)connection).IsLoggedIn = false;       // BUG-WIFI-644: => LogSession(WLan), GetLastWifiSessionInfo (WifiManager.WifiSession) => Ui.UpdateConnectionStatus 
                LogMessage(TraceLevel.Info, "*Ses* RunWisprLogoff() success!");
            }

            // Both parent handles are set whatever the outcome, so waiters for the logoff wake
            // even when it failed.
            parent.wisprLogoffWaitHandle.Set();
            parent.wisprLogoffFinished.Set();   // T: #1698: Session.Dispose wait for this before return for BL cleanup        // LFAND-554
        }

        // #3115: Now ABC only:
        private void CheckLicence(AutoResetEvent restartable)
        {
            actionResults.checkLicenceResult = CheckLicenceResult.Performing;
            restartable.Set();

            try
            {
                logger.Log(TraceLevel.Info, "CheckLicence(1): enter;");
                // A missing current SIM is only logged. The licence check still runs with a null
                // SIM.
                if (MisaliaSettings.Profile.Sims.Current == null)
                {
                    logger.Log(TraceLevel.Info, "CheckLicence(2): sim = null");
                }

                // LFAND-752, LFAND-1162
                MisaliaSettings.Profile.ABC.CheckLicence(OpcoSettings.Profile, MisaliaSettings.Profile.Sims.Current);
                // After the licence check, the ABC method is recomputed, and GetRoamingSpecificDef
                // depends on it to pick the National or International anchor points.
                parent.alwaysBestConnected.SetAbcMethod();
                actionResults.checkLicenceResult = CheckLicenceResult.Performed;
                logger.Log(TraceLevel.Info, "CheckLicence(3): exit => performd");
            }
            catch (Exception ex)
            {
                // Any exception from the licence check or from SetAbcMethod ends as Error rather
                // than leaving the result Performing.
                actionResults.checkLicenceResult = CheckLicenceResult.Error;
                logger.Log(TraceLevel.Warning, "CheckLicence(4): exit => error;" + ex.ToString());
            }
        }

        private void SkipLicence(AutoResetEvent restartable)
        {
            actionResults.skipLicenceResult = SimpleActionResult.Performing;
            restartable.Set();

            // Skipping records the licence as Error, so actions requiring a performed licence
            // check do not fit afterwards.
            actionResults.checkLicenceResult = CheckLicenceResult.Error;
            actionResults.skipLicenceResult = SimpleActionResult.Performed;
        }

        // Wifi Session:
        // #2355 * 2:
        // Post-Wispr:
        private void SetRoutingTable(AutoResetEvent restartable)
        {
            // template: #2355 (set), #2355 *2 (reset), #2378
            actionResults.setRoutingTableResult = SetRoutingTableResult.Performing;
            restartable.Set();

            // The manager is told which adapter the routes belong to before any route is queued.
            parent.routingTableManager.WlanAdapterIndex = AdapterIndex;
            // Queues routes for the WISPr, QoS and anchor point servers. Anchor point servers may
            // be null when a profile lacks them.
            parent.routingTableManager.AddRoute(mainWisprInfo.KeepAlive.Server);
            parent.routingTableManager.AddRoute(mainWisprInfo.Arbitrary.Server);
            parent.routingTableManager.AddRoute(mainQosInfo.MainServer.Server);
            parent.routingTableManager.AddRoute(mainQosInfo.BackupServer.Server);
            parent.routingTableManager.AddRoute(mainQosInfo.BackupServer.Server);
            parent.routingTableManager.AddRoute(GetAnchorPointServer(GetAnchorPoint1()));
            parent.routingTableManager.AddRoute(GetAnchorPointServer(GetAnchorPoint2()));

            // Subscribed before CallService so a completion raised during or right after the call
            // is not missed.
            parent.serviceCommunicator.ChangingRoutingTableFinished += OnChangingRoutingTableFinished;

            // On true, the result stays Performing. OnChangingRoutingTableFinished later decides
            // Error or Performable.
            bool changeTableResult = parent.routingTableManager.CallService();

            if (!changeTableResult)     // LFAND-364: OnChangingRoutingTable(false) will not be called and changeRoutingTableResult will stuck
            {
                // On false, no completion callback will come, so the handler is removed here and
                // the step ends as Error with routing Unknown.
                parent.serviceCommunicator.ChangingRoutingTableFinished -= OnChangingRoutingTableFinished;       // callback is okay at stop

                this.routing = SessionRouting.Unknown;	// #2355
                actionResults.setRoutingTableResult = SetRoutingTableResult.Error;

                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* SetRoutingTable error");
                return;
            }

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* SetRoutingTable success");
        }

        #region Set-Get-Routing
        /// <summary>
        /// Adds a single route for the given URL and applies it synchronously, so the caller's
        /// thread blocks while it waits.
        /// </summary>
        internal bool SetRouting(String url)
        {
            // 6893872 VDFWIN-9027
            parent.routingTableManager.WlanAdapterIndex = AdapterIndex;
            if (!parent.routingTableManager.AddRoute(url))
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Warning, "*Ses* SetRouting: AddRoute({0}) error => ", url);
                return false;
            }

            bool changeTableResult = parent.routingTableManager.CallService();
            if (!changeTableResult)
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Warning, "*Ses* SetRouting: CallService() error");
                return false;
            }

            // LFAND-1759
            int numRetries = 0;
            bool isRouted = parent.routingTableManager.IsRoutedTo(AdapterIndex, url);
            // Polls at most 10 times, 2000 ms apart, so the wait can reach about 20 s when the
            // route never shows up.
            while (!isRouted && (numRetries < 10))
            {
                System.Threading.Thread.Sleep(2000);
                ++numRetries;
                isRouted = parent.routingTableManager.IsRoutedTo(AdapterIndex, url);
            }

            // The value returned comes from IsRouted for this adapter's IPv4 address, checked
            // after the polling ends.
            isRouted = parent.routingTableManager.IsRouted(AdapterIndex, IP4Address);

            return isRouted;
        }
        #endregion Set-Gest-Routing
        #region OnHold
        // 5890912: for #2489:
        // BLL4-OMTS-10-0042
        private void OnChangingRoutingTableFinished(bool isSuccessful)
        {
            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* OnChangingRoutingTableFinished enter");

            // Unsubscribed first, so one SetRoutingTable subscription gets at most one completion.
            parent.serviceCommunicator.ChangingRoutingTableFinished -= OnChangingRoutingTableFinished;

            // A completion that arrives after ResetRoutingTable, or after any other change away
            // from Performing, is ignored.
            if (this.actionResults.setRoutingTableResult != SetRoutingTableResult.Performing)
            {
                return;
            }

            // 5881280: Check error code
            if (!isSuccessful)
            {
                /* BUG-WIFI-1017: Other sessions get broken if it fails.
				    * BUG-WIFI-11: (1) if routing table updating fails (tunnel broke) then route ownership should switch back to the default route being deleted above
				*/
                parent.routingTableManager.RollBack();

                this.routing = SessionRouting.Unknown;
                this.actionResults.setRoutingTableResult = SetRoutingTableResult.Error;

                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* OnChangingRoutingTableFinished error");
                return;
            }

            // On success, Different and Unknown are cleared and Wispr and Qos are added, because
            // all their servers were just routed through this adapter.
            this.routing &= ~SessionRouting.Different;
            this.routing &= ~SessionRouting.Unknown;

            this.routing |= SessionRouting.Wispr;
            this.routing |= SessionRouting.Qos;
            this.actionResults.setRoutingTableResult = SetRoutingTableResult.Performable;// Now we call ActionDone

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* OnChangingRoutingTableFinished success");

            // The scheduler is notified asynchronously so it can pick the next action with the new
            // routing.
            OnRoutingTableChanged();
        }
        #endregion OnHold

        // #3115: Now ABC only:
        private void ResetRoutingTable(AutoResetEvent restartable)
        {
            // template: #2355 (set), #2355 *2 (reset), #2378
            actionResults.resetRoutingTableResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();

            // Drops any pending completion handler, so a late result cannot overwrite the state
            // reset below.
            parent.serviceCommunicator.ChangingRoutingTableFinished -= OnChangingRoutingTableFinished;

            // Puts setRoutingTableResult back to Performable so SetRoutingTable can run again.
            actionResults.setRoutingTableResult = SetRoutingTableResult.Performable;

            actionResults.resetRoutingTableResult = ExtremelySimpleActionResult.Performable;
        }

        private void CheckQosHigh(AutoResetEvent restartable)
        {
            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosHigh => enter");

            actionResults.checkQosHighResult = CheckQosResult.Performing;
            restartable.Set();

            // A new QualityOfService is built on each check from the current QoS settings and this
            // adapter.
            QualityOfService qos = new QualityOfService(mainQosInfo, AdapterIndex);

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosHigh => qos.Check4High() 1");

            if (qos.Check4High())
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosHigh => qos.Check4High() 2");
                // On a high result the quality is published, high is marked Success and low is set
                // to ReCheck. A later low check then watches for the drop.
                OnWlanQualityChanged(QosCheckResult.High);

                actionResults.checkQosHighResult = CheckQosResult.Success;
                actionResults.checkQosLowResult = CheckQosResult.ReCheck;

                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosHigh => true");
            }
            else
            {
                // No high quality yet: ReCheck lets ReCheckQosHigh arm the retry timer.
                actionResults.checkQosHighResult = CheckQosResult.ReCheck;
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosHigh => false");
            }
        }

        private void ReCheckQosHigh(AutoResetEvent restartable)
        {
            actionResults.reCheckQosHighResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();

            // Waits FailureTimeout seconds once. For example, 10 gives 10000 ms before the high
            // check is allowed again.
            qosHighTimer.Change(mainQosInfo.FailureTimeout * 1000, Timeout.Infinite);       // WLanQosFailureRecheck

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* ReCheckQosHigh");
        }

        private void QosHighTimerCallback(object state)
        {
            // Acts only while the recheck is still Performing. After ResetQosCheck has set it to
            // Performable, a pending tick does nothing.
            if (actionResults.reCheckQosHighResult == ExtremelySimpleActionResult.Performing)
            {
                actionResults.checkQosHighResult = CheckQosResult.Performable;
                actionResults.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;

                OnQoSTimerInvoked();
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* QosHighTimerCallback");
            }
        }

        private void CheckQosLow(AutoResetEvent restartable)
        {
            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosLow => enter");

            actionResults.checkQosLowResult = CheckQosResult.Performing;
            restartable.Set();

            // Mirrors CheckQosHigh: a low result publishes Low, marks low Success and sets high to
            // ReCheck, so the two checks take turns.
            QualityOfService qos = new QualityOfService(mainQosInfo, AdapterIndex);

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosLow => qos.Check4Low() 1");

            if (qos.Check4Low())
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosLow => qos.Check4Low() 2");
                OnWlanQualityChanged(QosCheckResult.Low);
 
                actionResults.checkQosLowResult = CheckQosResult.Success;
                actionResults.checkQosHighResult = CheckQosResult.ReCheck;

                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosLow => true");
            }
            else
            {
                actionResults.checkQosLowResult = CheckQosResult.ReCheck;
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* CheckQosLow => false");
            }
        }

        private void ReCheckQosLow(AutoResetEvent restartable)
        {
            actionResults.reCheckQosLowResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();

            // The low recheck waits SuccessTimeout seconds, not FailureTimeout. For example, 20
            // gives 20000 ms.
            qosLowTimer.Change(mainQosInfo.SuccessTimeout * 1000, Timeout.Infinite);

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* ReCheckQosLow");
        }

        private void QosLowTimerCallback(object state)
        {
            if (actionResults.reCheckQosLowResult == ExtremelySimpleActionResult.Performing)
            {
                actionResults.checkQosLowResult = CheckQosResult.Performable;
                actionResults.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;

                // Unlike the high callback, this one also resets routing to Unknown, so
                // routing-gated actions are chosen afresh.
                this.routing = SessionRouting.Unknown;

                OnQoSTimerInvoked();
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "*Ses* QosLowTimerCallback");
            }
        }

        private void ResetQosCheck(AutoResetEvent restartable)
        {
            actionResults.resetQosCheckResult = ExtremelySimpleActionResult.Performing;

            // Publishes NoChange first, then sets all four QoS fields back to Performable so the
            // checks start over.
            OnWlanQualityChanged(QosCheckResult.NoChange);

            actionResults.checkQosHighResult = CheckQosResult.Performable;
            actionResults.checkQosLowResult = CheckQosResult.Performable;
            actionResults.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
            actionResults.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;

            actionResults.resetQosCheckResult = ExtremelySimpleActionResult.Performable;
        }

        /// <summary>
        /// Returns 0 here and ignores writes. Because AreRoutingConditionsValid rejects adapter 0,
        /// a session that does not override this never passes routing checks.
        /// </summary>
        internal virtual uint AdapterIndex
        {
            get { return 0; }       // => MobileDataSession is overriden
            set {}                  // =>
        }
        internal virtual Net.IPAddress IP4Address
        {
            // IPAddress.Any here. SetRouting passes it to IsRouted.
            get { return Net.IPAddress.Any;} // => MobileDataSession is overriden
        }

        #region Helpers
        /// <summary>
        /// Builds a log text from the failure type and type-specific details. For types without a
        /// case, such as LoginFailed, the details are null, and string.Format writes nothing after
        /// the newline.
        /// </summary>
        private static string ConvertFailureToLogString(WisprFailure failure)
        {
            string failureDetails = null;

            switch (failure.type)
            {
                case WisprFailureType.ParameterException:
                case WisprFailureType.HttpException:
                case WisprFailureType.MessageBodyException:
                case WisprFailureType.BusinessLogicException:
                    failureDetails = failure.exception.ToString();
                    break;
                case WisprFailureType.XmlException:
                    failureDetails = string.Format("{0}{1}{2}", failure.exception, Environment.NewLine, failure.messageBody);
                    break;
                case WisprFailureType.MissingXml:
                case WisprFailureType.MalformedXml:
                    failureDetails = failure.messageBody;
                    break;
                case WisprFailureType.UnknownResponseCode:
                    failureDetails = failure.responseCode.ToString();
                    break;
            }

            // Format: type name, newline, details. For example, MissingXml gives the type followed
            // by the raw message body.
            return string.Format("{0}{1}{2}", failure.type, Environment.NewLine, failureDetails);
        }

        /// <summary>
        /// Maps a failure to a short code for display. UnknownResponseCode includes the number, so
        /// a response code of 201 gives "Wispr 201". Types without a case give their enum name.
        /// </summary>
        private static string ConvertFailureToProblemString(WisprFailure failure)
        {
            switch (failure.type)
            {
                case WisprFailureType.ParameterException:
                    return "Param";
                case WisprFailureType.HttpException:
                    return "Http";
                case WisprFailureType.MessageBodyException:
                    return "Message";
                case WisprFailureType.XmlException:
                    return "Xml 1";
                case WisprFailureType.MissingXml:
                    return "Xml 2";
                case WisprFailureType.MalformedXml:
                    return "Xml 3";
                case WisprFailureType.LoginFailed:
                    return "Wispr 100";
                case WisprFailureType.RadiusServerErrorOrTimeout:
                    return "Wispr 102";
                case WisprFailureType.NetworkAdministratorError:
                    return "Wispr 105";
                case WisprFailureType.AccessGatewayInternalError:
                    return "Wispr 255";
                case WisprFailureType.UnknownResponseCode:
                    return string.Format("Wispr {0}", failure.responseCode);
                case WisprFailureType.BusinessLogicException:
                    return "Alg";
            }

            return failure.type.ToString();
        }
        #endregion Helpers

        /// <summary>
        /// Ends the keep-alive wait early, which makes RunWisprKeepAlive report Error.
        /// </summary>
        private void OnDeviceOrSimGone()
        {
            LogMessage(TraceLevel.Info, "Perform Wispr log-off (if needed)");
            wisprLogoffNeeded.Set();
        }

        /// <summary>
        /// Same effect as OnDeviceOrSimGone, for application or system shutdown.
        /// </summary>
        private void OnShutdownOrSystemShutdown(object sender, EventArgs args)
        {
            LogMessage(TraceLevel.Info, "Perform Wispr log-off (if needed)");
            wisprLogoffNeeded.Set();
        }

        // Send empty Http request to the specific server to KeepAlive it (Wispr KeepAlive/Log On)
        private void SendHttpRequest(string requestUrl)
        {
            // The cast to HttpWebRequest holds for http and https URLs created by
            // WebRequest.Create.
            Net.HttpWebRequest req = (Net.HttpWebRequest)(Net.WebRequest.Create(requestUrl));
            req.Method = "GET";
            // The request timeout uses the same Latency seconds as the keep-alive wait, in
            // milliseconds.
            req.Timeout = 1000 * mainWisprInfo.KeepAlive.Latency;
            try
            {
                // Only the status exchange matters. Every exception, timeouts and HTTP errors
                // included, is ignored so the keep-alive step cannot fail.
                req.GetResponse();
            }
            catch
            {
                // Ignore the exceptions
            }
        }

        private void ShowException(Exception ex)
        {
            parent.ShowMessageWithException(ex);
        }

        private void OnWisprRetryTimerInvoked()
        {
            parent.delegateHandler.AsyncInvoke(SessionChanged, this, new SessionChangeEventArgs(SessionChange.WisprRetryTimerInvoked));
        }

        private void OnWlanQualityChanged(QosCheckResult quality)
        {
            // Only connections that are QosWlanConnection store a quality and raise the event.
            // Other connection types ignore QoS results.
            if (this.connection is QosWlanConnection)
            {
                /* #2390 */
                (this.connection as QosWlanConnection).Quality = quality;
                parent.delegateHandler.AsyncInvoke(SessionChanged, this, new SessionChangeEventArgs(SessionChange.QosWlanConnectionChange));
            }
        }

        private void OnRoutingTableChanged()
        {
            parent.delegateHandler.AsyncInvoke(SessionChanged, this, new SessionChangeEventArgs(SessionChange.RoutingTableChange));
        }

        private void OnQoSTimerInvoked()
        {
            parent.delegateHandler.AsyncInvoke(SessionChanged, this, new SessionChangeEventArgs(SessionChange.QosTimerInvoked));
        }

        // for #2284
        private void OnSimChangeProcessed()
        {
            // Synchronous on purpose, so handlers run before ProcessSimChange marks itself
            // Performable.
            parent.delegateHandler.SyncInvoke(SessionChanged, this, new SessionChangeEventArgs(SessionChange.SimChangeProcessed));
        }

        private void OnIsConnectAllowedChange(bool isAllowed)
        {
            logger.Log(TraceLevel.Info, "OnIsConnectAllowedChange(1): isAllowed = " + isAllowed.ToString());

            // Acts only for a WlanConnection that reports a WISPr connection. Other connections
            // return without raising anything.
            WlanConnection wlcon = this.connection as WlanConnection;
            if (wlcon == null)
            {
                logger.Log(TraceLevel.Info, "OnIsConnectAllowedChange(2): connection = null");
                return;
            }
            if (!wlcon.IsWISPrConnection())      // only for WISPr connection
            {
                logger.Log(TraceLevel.Info, "OnIsConnectAllowedChange(3): IsWISPrConnection = false");
                return;
            }
            // When the flag already has the requested value, nothing is raised, so listeners get
            // one event per real change.
            if (wlcon.IsConnectAllowed == isAllowed)        // to eliminate duplication
            {
                logger.Log(TraceLevel.Info, "OnIsConnectAllowedChange(4): IsConnectAllowed => no change");
                return;
            }

            wlcon.IsConnectAllowed = isAllowed;
            OnSessionChanged(SessionChange.WISPrWLanConnectAllowed);
        }

        /// <summary>
        /// For use by derived sessions after a WISPr login. It marks the connection logged in and
        /// raises WISPrLoggedIn synchronously, with no duplicate check.
        /// </summary>
        protected void OnWISPrIsLoggedIn()
        {
            logger.Log(TraceLevel.Info, "OnWISPrIsLoggedIn(): enter;");

            WlanConnection wlcon = this.connection as WlanConnection;
            if (wlcon != null && wlcon.IsWISPrConnection())
            {
                wlcon.IsLoggedIn = true;
                OnSessionChanged(SessionChange.WISPrLoggedIn);
            }
        }

        private void OnSessionChanged(SessionChange sessionChange)
        {
            logger.Log(TraceLevel.Info, "OnSessionChanged(): change = " + sessionChange.ToString());
            parent.delegateHandler.SyncInvoke(SessionChanged, this, new SessionChangeEventArgs(sessionChange));
        }

        public bool IsCorporate
        {
            get
            {   // T#4785 => ABC.InCorporateWLANScenario:
                // With no corporate anchor point configured, being corporate depends only on
                // whether the VPN is in use. Otherwise the profile's corporate-scenario flag
                // decides.
                if ( ! MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint) return IsVpnSession;
                return MisaliaSettings.Profile.ABC.InCorporateScenario;
            }
        }

        public bool IsVpnSession 
        {
            get { return parent.vpnHandler.VpnStatus == VpnIndicator.VpnInUse; }
        }

        /// <summary>
        /// All three conditions must hold: a connection exists, it is Established, and the adapter
        /// index is non-zero. The first failing check is logged.
        /// </summary>
        private bool AreRoutingConditionsValid()
        {
            if (this.connection == null)
            {
                logger.Log(TraceLevel.Info, "AreRoutingConditionsValid(): no => connection = null");
                return false;
            }
            if (this.connection.Status != ConnectionStatus.Established)
            {
                logger.Log(TraceLevel.Info, "AreRoutingConditionsValid(): no => connection not established");
                return false;
            }
            if (AdapterIndex == 0)
            {
                logger.Log(TraceLevel.Info, "AreRoutingConditionsValid(): no => .AdapterIndex = 0");
                return false;
            }

            logger.Log(TraceLevel.Verbose, "AreRoutingConditionsValid(): yes");
            return true;
        }

        public override string ToString()
        {
            // Output looks like "session:<name>; type:<bearer>; state:Established;
            // routing:<flags>", with the routing flags in enum ToString form.
            StringBuilder sB = new StringBuilder();
            sB.AppendFormat("session:{0};", name);
            sB.AppendFormat(" type:{0};", type);
            sB.AppendFormat(" state:{0};", state);
            sB.AppendFormat(" routing:{0}", routing);

            return sB.ToString();
        }

        public virtual void CleanUpSession()
        {
        }

        void LogActionRefusal(SessionAction action, string by, string cause)
        {
        }

        #region IsAppropriateAction

        /// <summary>
        /// Decides whether an action fits the session now. State must match exactly and the routing
        /// masks must overlap. Then each result condition the action sets is compared through
        /// ResultMismatch. Plain conditions reject at once. Conditions marked with the top bit are
        /// collected and decide only at the end.
        /// </summary>
        internal bool IsAppropriateAction(SessionAction action)
        {
            bool? mismatch = null;

            // Upgrades the session state from the connection before comparing. It never
            // downgrades, so a session marked Established stays so here even if the connection
            // drops.
            if (connection.Status == ConnectionStatus.Established)
            {
                state = SessionState.Established;
            }

            // STATE:
            if (action.state != this.state)
            {
                #region log
                LogActionRefusal(action, "state", this.state.ToString());
                #endregion log
                return false;
            }

            // ROUTING:
            if ((action.routing & this.routing) == 0)
            {
                #region log
                LogActionRefusal(action, "routing", this.routing.ToString());
                #endregion log
                return false;
            }

            // ACTIONRESULTS:
            if (action.determineRoutingResult.HasValue && ResultMismatch((uint)action.determineRoutingResult.Value, (uint)actionResults.determineRoutingResult, ref mismatch))
			{
                LogActionRefusal(action, "determineRoutingResult", actionResults.determineRoutingResult.ToString());
                return false;
			}
            if(action.checkAnchorPoint1Result.HasValue && ResultMismatch((uint)action.checkAnchorPoint1Result.Value, (uint)actionResults.checkAnchorPoint1Result, ref mismatch))
            {
                LogActionRefusal(action, "checkAnchorPoint1Result", actionResults.checkAnchorPoint1Result.ToString());
                return false;
            }
            if (action.checkAnchorPoint2Result.HasValue && ResultMismatch((uint)action.checkAnchorPoint2Result.Value, (uint)actionResults.checkAnchorPoint2Result, ref mismatch))
            {
                LogActionRefusal(action, "checkAnchorPoint2Result", actionResults.checkAnchorPoint2Result.ToString());
                return false;
            }
			if (action.skipAnchorPoint2Result.HasValue && ResultMismatch((uint)action.skipAnchorPoint2Result.Value, (uint)actionResults.skipAnchorPoint2Result, ref mismatch))
            {
                LogActionRefusal(action, "skipAnchorPoint2Result", actionResults.skipAnchorPoint2Result.ToString());
                return false;
            }
            if (action.openBrowserResult.HasValue && ResultMismatch((uint)action.openBrowserResult.Value, (uint)actionResults.openBrowserResult, ref mismatch))
            {
                LogActionRefusal(action, "openBrowserResult", actionResults.openBrowserResult.ToString());
                return false;
            }
            if (action.checkIntranetResult.HasValue && ResultMismatch((uint)action.checkIntranetResult.Value, (uint)actionResults.checkIntranetResult, ref mismatch))
            {
                LogActionRefusal(action, "checkIntranetResult", actionResults.checkIntranetResult.ToString());
                return false;
            }
            if (action.startVpnClientResult.HasValue && ResultMismatch((uint)action.startVpnClientResult.Value, (uint)actionResults.startVpnClientResult, ref mismatch))
            {
                LogActionRefusal(action, "startVpnClientResult", actionResults.startVpnClientResult.ToString());
                return false;
            }
            if (action.processSimChangeResult.HasValue && ResultMismatch((uint)action.processSimChangeResult.Value, (uint)actionResults.processSimChangeResult, ref mismatch))
            {
                LogActionRefusal(action, "processSimChangeResult", actionResults.processSimChangeResult.ToString());
                return false;
            }
            if (action.getWisprImsiAndMsisdnResult.HasValue && ResultMismatch((uint)action.getWisprImsiAndMsisdnResult.Value, (uint)actionResults.getWisprImsiAndMsisdnResult, ref mismatch))
            {
                LogActionRefusal(action, "getWisprImsiAndMsisdnResult", actionResults.getWisprImsiAndMsisdnResult.ToString());
                return false;
            }
            if (action.runWisprLoginResult.HasValue && ResultMismatch((uint)action.runWisprLoginResult.Value, (uint)actionResults.runWisprLoginResult, ref mismatch))
            {
                LogActionRefusal(action, "runWisprLoginResult", actionResults.runWisprLoginResult.ToString());
                return false;
            }
            if (action.skipWisprLoginResult.HasValue && ResultMismatch((uint)action.skipWisprLoginResult.Value, (uint)actionResults.skipWisprLoginResult, ref mismatch))
            {
                LogActionRefusal(action, "skipWisprLoginResult", actionResults.skipWisprLoginResult.ToString());
                return false;
            }
            if (action.notifyAboutPreWisprFailureResult.HasValue && ResultMismatch((uint)action.notifyAboutPreWisprFailureResult.Value, (uint)actionResults.notifyAboutPreWisprFailureResult, ref mismatch))
            {
                LogActionRefusal(action, "notifyAboutPreWisprFailureResult", actionResults.notifyAboutPreWisprFailureResult.ToString());
                return false;
            }
            if (action.notifyAboutWisprFailureResult.HasValue && ResultMismatch((uint)action.notifyAboutWisprFailureResult.Value, (uint)actionResults.notifyAboutWisprFailureResult, ref mismatch))
            {
                LogActionRefusal(action, "notifyAboutWisprFailureResult", actionResults.notifyAboutWisprFailureResult.ToString());
                return false;
            }
            if (action.retryWisprLoginResult.HasValue && ResultMismatch((uint)action.retryWisprLoginResult.Value, (uint)actionResults.retryWisprLoginResult, ref mismatch))
            {
                LogActionRefusal(action, "retryWisprLoginResult", actionResults.retryWisprLoginResult.ToString());
                return false;
            }
            if (action.runWisprKeepAliveResult.HasValue && ResultMismatch((uint)action.runWisprKeepAliveResult.Value, (uint)actionResults.runWisprKeepAliveResult, ref mismatch))
            {
                LogActionRefusal(action, "runWisprKeepAliveResult", actionResults.runWisprKeepAliveResult.ToString());
                return false;
            }
            if (action.runWisprLogoffResult.HasValue && ResultMismatch((uint)action.runWisprLogoffResult.Value, (uint)actionResults.runWisprLogoffResult, ref mismatch))
            {
                LogActionRefusal(action, "runWisprLogoffResult", actionResults.runWisprLogoffResult.ToString());
                return false;
            }
            if (action.checkLicenceResult.HasValue && ResultMismatch((uint)action.checkLicenceResult.Value, (uint)actionResults.checkLicenceResult, ref mismatch))
            {
                LogActionRefusal(action, "checkLicenceResult", actionResults.checkLicenceResult.ToString());
                return false;
            }
            if (action.skipLicenceResult.HasValue && ResultMismatch((uint)action.skipLicenceResult.Value, (uint)actionResults.skipLicenceResult, ref mismatch))
            {
                LogActionRefusal(action, "skipLicenceResult", actionResults.skipLicenceResult.ToString());
                return false;
            }
            if (action.setRoutingTableResult.HasValue && ResultMismatch((uint)action.setRoutingTableResult.Value, (uint)actionResults.setRoutingTableResult, ref mismatch))
            {
                LogActionRefusal(action, "setRoutingTableResult", actionResults.setRoutingTableResult.ToString());
                return false;
            }
            if (action.resetRoutingTableResult.HasValue && ResultMismatch((uint)action.resetRoutingTableResult.Value, (uint)actionResults.resetRoutingTableResult, ref mismatch))
            {
                LogActionRefusal(action, "resetRoutingTableResult", actionResults.resetRoutingTableResult.ToString());
                return false;
            }
            if (action.checkQosHighResult.HasValue && ResultMismatch((uint)action.checkQosHighResult.Value, (uint)actionResults.checkQosHighResult, ref mismatch))
            {
                LogActionRefusal(action, "checkQosHighResult", actionResults.checkQosHighResult.ToString());
                return false;
            }
            if (action.checkQosLowResult.HasValue && ResultMismatch((uint)action.checkQosLowResult.Value, (uint)actionResults.checkQosLowResult, ref mismatch))
            {
                LogActionRefusal(action, "checkQosLowResult", actionResults.checkQosLowResult.ToString());
                return false;
            }
            if (action.reCheckQosHighResult.HasValue && ResultMismatch((uint)action.reCheckQosHighResult.Value, (uint)actionResults.reCheckQosHighResult, ref mismatch))
            {
                LogActionRefusal(action, "reCheckQosHighResult", actionResults.reCheckQosHighResult.ToString());
                return false;
            }
            if (action.reCheckQosLowResult.HasValue && ResultMismatch((uint)action.reCheckQosLowResult.Value, (uint)actionResults.reCheckQosLowResult, ref mismatch))
            {
                LogActionRefusal(action, "reCheckQosLowResult", actionResults.reCheckQosLowResult.ToString());
                return false;
            }
            if (action.resetQosCheckResult.HasValue && ResultMismatch((uint)action.resetQosCheckResult.Value, (uint)actionResults.resetQosCheckResult, ref mismatch))
            {
                LogActionRefusal(action, "resetQosCheckResult", actionResults.resetQosCheckResult.ToString());
                return false;
            }

            // Set only if at least one condition carried the top bit. The action then fits only if
            // one of those conditions overlapped. For example, a first marked condition that
            // misses and a second that hits leave mismatch false, and the action is accepted.
            if (mismatch.HasValue)
            { // AT#228:
                LogActionRefusal(action, "mismatch.HasValue", "true");
                return !(bool)mismatch;   // mismatch = TRUE: No; mismatch = false: Yes 
            }

            return true;
        }

        // AT#228: mismatch:
        // action.Result.Value & Flags <> 0 =>
        // ongoing null;
        private bool ResultMismatch(uint flags, uint result, ref bool? collectedMismatch)
        {
            // A condition misses when the expected and current values share no bit. For example,
            // flags 0x6 against result 0x2 overlap and match.
            bool thisMismatch = ((flags & result) == 0);
            bool isCollected = thisMismatch;

            // The top bit marks a collected condition: it never rejects by itself. The first one
            // seeds true, and any one that overlaps turns the collected value false for good.
            if ((flags & 0x80000000) != 0)
            {
                if (collectedMismatch == null)
                {
                    collectedMismatch = true;
                }
                if (!isCollected)
                {
                    collectedMismatch = false;
                }

                // AND never mismatch
                return false;
            }
            else
            {
                // OR
                return isCollected;
            }
        }
        #endregion IsAppropriateAction

        #region PerformingAction
        /// <summary>
        /// Runs the step for the given type on the scheduler's thread. The step signals restartable
        /// when the scheduler may continue. Types with no case here do nothing.
        /// </summary>
        internal void PerformingAction(SessionActionType actionType, AutoResetEvent restartable)
        {
            switch (actionType)
            {
                    // MobileDataOrWlanSession
                case SessionActionType.DetermineRouting:
                    DetermineRouting(restartable);
                    break;
                case SessionActionType.CheckAnchorPoint1:
                    CheckAnchorPoint1(restartable);
                    break;
                case SessionActionType.CheckAnchorPoint2:
                    CheckAnchorPoint2(restartable);
                    break;
                case SessionActionType.SkipAnchorPoint2:
                    SkipAnchorPoint2(restartable);
                    break;
                case SessionActionType.OpenBrowser:
                    OpenBrowser(restartable);
                    break;
                case SessionActionType.CheckIntranet:
                    CheckIntranet(restartable);
                    break;
                case SessionActionType.StartVpnClient:
                    StartVpnClient(restartable);
                    break;

                    // WlanSession
                case SessionActionType.ProcessSimChange:
                    ProcessSimChange(restartable);
                    break;
                case SessionActionType.GetWisprImsiAndMsisdn:
                    GetWisprImsiAndMsisdn(restartable);
                    break;
                case SessionActionType.SkipWisprLogin:
                    SkipWisprLogin(restartable);
                    break;
                case SessionActionType.RetryWisprLogin:
                    RetryWisprLogin(restartable);
                    break;
                case SessionActionType.RunWisprKeepAlive:
                    RunWisprKeepAlive(restartable);
                    break;
                case SessionActionType.SetRoutingTable:
                    SetRoutingTable(restartable);
                    break;
                case SessionActionType.ResetRoutingTable:
                    ResetRoutingTable(restartable);
                    break;
                case SessionActionType.CheckQosHigh:
                    CheckQosHigh(restartable);
                    break;
                case SessionActionType.CheckQosLow:
                    CheckQosLow(restartable);
                    break;
                case SessionActionType.ReCheckQosHigh:
                    ReCheckQosHigh(restartable);
                    break;
                case SessionActionType.ReCheckQosLow:
                    ReCheckQosLow(restartable);
                    break;
                case SessionActionType.ResetQosCheck:
                    ResetQosCheck(restartable);
                    break;
            }
        }
        #endregion PerformingAction

        #region Helper Props

        internal void OnGotIdle()
        {
            // Synchronous, so idle handlers finish before the caller goes on.
            parent.delegateHandler.SyncInvoke(SessionChanged, this, new SessionChangeEventArgs(SessionChange.GotIdle));
        }

        internal void SetalvoZoDeviceAccessExtras()
        {
            // Must run before RunWisprKeepAlive, which subscribes to this object's DeviceOrSimGone
            // event.
            mobileDeviceAccessExtras = DeviceAccessFactory.GetInstanceOf<IMobileDeviceAccessExtras>();
        }
        internal virtual void Disconnect(DisconnectReason reason)
        {
            // The base implementation only logs.
            logger.Log(TraceLevel.Warning, "Disconnect(): return => warning: not implemented");
        }

        /// <summary>
        /// One static logger with the "*Ses*" tag, shared by every session instance.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Session, "*Ses*");

        #endregion Helper Props
    }
}
