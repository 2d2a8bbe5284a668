/*
 * Models one connection session: its state, routing flags, timestamps and the outcomes of the
 * session's check-and-configure steps. IsAppropriateAction checks a configured SessionAction
 * against the current state, routing and recorded step results, and PerformingAction runs one step
 * type. Each step writes its outcome into the actionResults value supplied through
 * SetActionResults, and those outcomes in turn decide which actions match next. Routing is worked
 * out through the parent's routingTableManager, and SetRoutingTable finishes later through a
 * serviceCommunicator event. QoS re-checks run on one-shot timers, and subscribers hear of changes
 * through the parent's delegateHandler.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;

    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.DataAccessor;
    using Galrotro.Data;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;
    using Galrotro.Platform;
    using static Galrotro.Platform.OPCO;
    using Galrotro.Base.Contracts;
    using System.Diagnostics;
    using IConnection = Galrotro.Core.Interfaces.IConnection;
    using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
    using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;
    using IWwanConnection = Galrotro.Core.Interfaces.IWwanConnection;
    using AbcMethodType = Galrotro.Core.Interfaces.AbcMethodType;

    /// <summary>
    /// Reasons a session may be disconnected, stored as uint. Unknown is the first member, so it
    /// has the value 0.
    /// </summary>
    internal enum SessionDisconnectReason : uint
    {
        Unknown,
        UserRequest,
        Interface,
        Usb,
        LineQuality,
        Hotspot,
        LinkLost,
        Supplicant2,
        EasyLogin,
        No2G,
        ModemAuxPort,
        VpnError,
    }

    internal class Session : ISession
    {
        /// <summary>
        /// One logger shared by every Session instance; each message is tagged "*Ses*".
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ConnectivityManager_LocalService, "*Ses*");

        /// <summary>
        /// Shared fallback that the Connection property returns while no real connection is set, so
        /// readers of Connection never get null.
        /// </summary>
        internal static IConnection nullConnection =
            new BusinessLogic.NullConnection();

        /// <summary>
        /// A session with this name gets no networkInfo in Initialize and skips the networkInfo and
        /// watcher teardown in Deinitialize, so its networkInfo stays null.
        /// </summary>
        internal const string NullSessionName = "NULL";
        /// <summary>
        /// Serializes IsDefault's routing-table query and the Routing update that follows it.
        /// </summary>
        private readonly object lockerObj = new object();

        /// <summary>
        /// Backing delegate for SessionChanged. The event accessors change it without a lock, and
        /// Deinitialize drops every subscriber by setting it to null.
        /// </summary>
        private Action<SessionChange> sessionChanged;
        /// <summary>
        /// Step outcomes shared between the step methods, which write them, and
        /// IsAppropriateAction, which reads them.
        /// </summary>
        private SessionActionResults actionResults;
        protected SessionNetworkInfo networkInfo;
        protected SessionManager parent;
        protected IConnection connection;

        /// <summary>
        /// parent is required, but connection may be null because Connection falls back to
        /// nullConnection. The virtual Initialize runs here, so a derived override runs before the
        /// derived constructor body.
        /// </summary>
        internal Session(SessionManager parent, string type, string name, IConnection connection)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;
            Type = type;
            Name = name;
            this.connection = connection;
            Initialize();
        }

        internal string Type { get; private set; }

        public string Name { get; private set; }

        public SessionState State { get; internal set; }

        /// <summary>
        /// Unknown while no ThroughputWatcher is attached. Otherwise Active unless the watcher
        /// reports the connection idle.
        /// </summary>
        public SessionActivity Activity
        {
            get
            {
                if (ThroughputWatcher == null)
                {
                    return SessionActivity.Unknown;
                }

                if (!ThroughputWatcher.IsConnectionIdle(true))
                {
                    return SessionActivity.Active;
                }

                return SessionActivity.Idle;
            }
        }

        internal SessionRouting Routing { get; set; }

        /// <summary>
        /// Never returns null: a missing connection is replaced by the shared nullConnection.
        /// </summary>
        public IConnection Connection
        {
            get
            {
                if (connection != null)
                {
                    return connection;
                }

                return nullConnection;
            }
        }

        /// <summary>
        /// Established is stamped by IsEstablished and reset to DateTime.MinValue by Initialize and
        /// Deinitialize.
        /// </summary>
        public DateTime Establishing { get; internal set; }

        public DateTime Established { get; internal set; }

        public DateTime Breaking { get; internal set; }

        public DateTime Broken { get; internal set; }

        /// <summary>
        /// Puts the session into its starting state: Disconnected, Routing Unknown, an empty Guid,
        /// an empty action list and fresh WISPr and QoS definitions. ThroughputWatcher stays null,
        /// so Activity is Unknown until a subclass attaches one.
        /// </summary>
        internal virtual void Initialize()
        {
            State = SessionState.Disconnected;
            Routing = SessionRouting.Unknown;
            Established = DateTime.MinValue;
            Guid = System.Guid.Empty;
            Actions = new List<SessionAction>();
            MainWisprInfo = new WisprDef();
            MainQosInfo = new QosDef();
            // The single-argument System.Threading.Timer constructor creates timers that are not
            // yet started. ReCheckQosHigh and ReCheckQosLow start them later with Change.
            qosHighTimer = new Timer(QosHighTimerCallback);
            qosLowTimer = new Timer(QosLowTimerCallback);
            ThroughputWatcher = null;

            if (Name != NullSessionName)
            {
                networkInfo = new SessionNetworkInfo(this);                
            }

            logger.Log(TraceLevel.Info, "Initialize(): return;");
        }

        /// <summary>
        /// Undoes Initialize. Subscribers are dropped first, both timers are disposed, and the
        /// names, URL and connection are cleared. The Actions list is emptied but kept, while the
        /// WISPr and QoS definitions are set to null.
        /// </summary>
        internal virtual void Deinitialize()
        {
            sessionChanged = null;
            State = SessionState.Disconnected;
            Routing = SessionRouting.Unknown;
            Established = DateTime.MinValue;
            Guid = System.Guid.Empty;
            Actions.Clear();
            MainWisprInfo = null;
            MainQosInfo = null;

            if (qosHighTimer != null)
            {
                qosHighTimer.Dispose();
                qosHighTimer = null;
            }

            if (qosLowTimer != null)
            {
                qosLowTimer.Dispose();
                qosLowTimer = null;
            }

            // The NULL session never created networkInfo or a watcher, so there is nothing of
            // either to tear down.
            if (Name != NullSessionName)
            {
                if (ThroughputWatcher != null)
                {
                    ThroughputWatcher.Deinitialize();                    
                }

                ThroughputWatcher = null;

                if (networkInfo != null)
                {
                    networkInfo.Deinitialize();
                }

                networkInfo = null;
            }

            Type = string.Empty;
            Name = string.Empty;
            noAccessAnchorPointUrl = string.Empty;
            connection = null;            

            logger.Log(TraceLevel.Info, "Deinitialize(): return;");
        }

        /// <summary>
        /// Candidate actions for this session; each one is tested with IsAppropriateAction.
        /// </summary>
        internal List<SessionAction> Actions { get; set; }

        /// <summary>
        /// Can only be set from outside. If it is empty, OpenBrowser falls back to the last
        /// anchor-point server that reported no access.
        /// </summary>
        internal string OpenBrowserUrl { private get; set; }

        /// <summary>
        /// Supplies the KeepAlive and Arbitrary servers that DetermineRouting tests and
        /// SetRoutingTable routes.
        /// </summary>
        internal WisprDef MainWisprInfo { private get; set; }

        /// <summary>
        /// Supplies the main and backup QoS servers, plus the timeouts that the QoS re-check timers
        /// use.
        /// </summary>
        internal QosDef MainQosInfo { private get; set; }

        /// <summary>
        /// Set by subclasses and read by Activity. Deinitialize calls its Deinitialize before
        /// dropping it.
        /// </summary>
        protected ThroughputWatcher ThroughputWatcher { private get; set; }

        /// <summary>
        /// Lock-free subscribe: read the current delegate, build the combined one, and store it
        /// only if the field still holds what was read; otherwise retry. For example, if two
        /// threads both read A, the first swaps in A+B. The second's CompareExchange then returns
        /// A+B, which is not A, so it retries and combines with A+B, and no subscriber is lost.
        /// </summary>
        internal event Action<SessionChange> SessionChanged
        {
            add
            {
                Action<SessionChange> prev = sessionChanged;
                Action<SessionChange> orig;
                do
                {
                    orig = prev;
                    Action<SessionChange> comb = (Action<SessionChange>)Delegate.Combine(orig, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref sessionChanged, comb, orig);
                }
                while (prev != orig);
            }

            // Same compare-and-retry loop as add, using Delegate.Remove.
            remove
            {
                Action<SessionChange> prev = sessionChanged;
                Action<SessionChange> orig;
                do
                {
                    orig = prev;
                    Action<SessionChange> comb = (Action<SessionChange>)Delegate.Remove(orig, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref sessionChanged, comb, orig);
                }
                while (prev != orig);
            }
        }

        /// <summary>
        /// Three gates for any routing-table work: a real connection, a Sticky connection status
        /// and a non-zero adapter index. An AdapterIndex of 0 is treated as having no usable
        /// adapter.
        /// </summary>
        private bool AreRoutingConditionsValid()
        {
            if (connection == null)
            {
                logger.Log(TraceLevel.Info, "AreRoutingConditionsValid(): no => connection = null");
                return false;
            }

            if (connection.Status != ConnectionStatus.Sticky)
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

        /// <summary>
        /// Returns false without touching Routing when the routing conditions fail. Otherwise it
        /// asks the routing table whether AdapterIndex is the default interface and adds the
        /// Default flag on yes. A "no" never clears an existing Default flag.
        /// </summary>
        internal bool IsDefault()
        {
            if (!AreRoutingConditionsValid())
            {
                return false;                
            }

            DateTime start = DateTime.Now;

            lock (lockerObj)
            {
                bool rv = parent.routingTableManager.IsDefInterface(AdapterIndex);                

                if (rv)
                {
                    AddRouting(SessionRouting.Default);
                }

                TimeSpan needed = DateTime.Now - start;
                logger.Log(TraceLevel.Info, "IsDefault(): {0}; needed => {1}", rv.ToString(), needed);
                return rv;
            }
        }

        /// <summary>
        /// With no corporate anchor point configured, a session counts as corporate exactly when a
        /// VPN is connected. Otherwise only the profile's InCorporateScenario flag decides,
        /// whatever the VPN state.
        /// </summary>
        public bool IsCorporate
        {
            get
            {
                if (MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint == false)
                {
                    return IsVpnSession;
                }

                return MisaliaSettings.Profile.ABC.InCorporateScenario;
            }
        }

        /// <summary>
        /// Reads the VPN state of the parent's vpnHandler, which every session of the same parent
        /// shares.
        /// </summary>
        public bool IsVpnSession
        {
            get
            { 
                return parent.vpnHandler.VpnStatus == VpnIndicator.Connected; 
            }
        }        

        /// <summary>
        /// Must be called before IsAppropriateAction or any step runs, because they all read or
        /// write this value.
        /// </summary>
        internal void SetActionResults(SessionActionResults actionResults)
        {
            this.actionResults = actionResults;
        }

        /// <summary>
        /// Produces text such as "session:X; type:Y; state:Z; routing:R".
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(128);

            sb.AppendFormat("session:{0};", Name);
            sb.AppendFormat(" type:{0};", Type);
            sb.AppendFormat(" state:{0};", State);
            sb.AppendFormat(" routing:{0}", Routing);

            return sb.ToString();
        }

        /// <summary>
        /// First promotes State to Established when the connection is Sticky; it never demotes
        /// State. An action then matches only if its state equals State exactly, its routing mask
        /// shares at least one bit with Routing, and every expected result it sets passes
        /// ResultMismatch. Expected results left null are not checked.
        /// </summary>
        internal bool IsAppropriateAction(SessionAction action)
        {
            bool? mismatch = null;

            if (Connection.Status == ConnectionStatus.Sticky)
            {
                State = SessionState.Established;
            }

            if (action.state != State)
            {
                return false;
            }

            if ((action.routing & Routing) == 0)
            {
                return false;
            }

            // Each expected result is a bitmask of acceptable values and is compared with the
            // recorded result cast to uint. For example, flags 0x6 against result 0x2 match
            // because 0x6 & 0x2 is not zero.
            if (action.determineRoutingResult.HasValue &&
                ResultMismatch((uint)action.determineRoutingResult.Value, (uint)actionResults.determineRoutingResult, ref mismatch))
            {
                return false;
            }

            if (action.checkAnchorPoint1Result.HasValue &&
                ResultMismatch((uint)action.checkAnchorPoint1Result.Value, (uint)actionResults.checkAnchorPoint1Result, ref mismatch))
            {
                return false;
            }

            if (action.checkAnchorPoint2Result.HasValue &&
                ResultMismatch((uint)action.checkAnchorPoint2Result.Value, (uint)actionResults.checkAnchorPoint2Result, ref mismatch))
            {
                return false;
            }

            if (action.skipAnchorPoint2Result.HasValue &&
                ResultMismatch((uint)action.skipAnchorPoint2Result.Value, (uint)actionResults.skipAnchorPoint2Result, ref mismatch))
            {
                return false;
            }

            if (action.openBrowserResult.HasValue &&
                ResultMismatch((uint)action.openBrowserResult.Value, (uint)actionResults.openBrowserResult, ref mismatch))
            {
                return false;
            }

            if (action.checkIntranetResult.HasValue &&
                ResultMismatch((uint)action.checkIntranetResult.Value, (uint)actionResults.checkIntranetResult, ref mismatch))
            {
                return false;
            }

            if (action.setRoutingTableResult.HasValue &&
                ResultMismatch((uint)action.setRoutingTableResult.Value, (uint)actionResults.setRoutingTableResult, ref mismatch))
            {
                return false;
            }

            if (action.resetRoutingTableResult.HasValue &&
                ResultMismatch((uint)action.resetRoutingTableResult.Value, (uint)actionResults.resetRoutingTableResult, ref mismatch))
            {
                return false;
            }

            if (action.checkQosHighResult.HasValue &&
                ResultMismatch((uint)action.checkQosHighResult.Value, (uint)actionResults.checkQosHighResult, ref mismatch))
            {
                return false;
            }

            if (action.checkQosLowResult.HasValue &&
                ResultMismatch((uint)action.checkQosLowResult.Value, (uint)actionResults.checkQosLowResult, ref mismatch))
            {
                return false;
            }

            if (action.reCheckQosHighResult.HasValue &&
                ResultMismatch((uint)action.reCheckQosHighResult.Value, (uint)actionResults.reCheckQosHighResult, ref mismatch))
            {
                return false;
            }

            if (action.reCheckQosLowResult.HasValue &&
                ResultMismatch((uint)action.reCheckQosLowResult.Value, (uint)actionResults.reCheckQosLowResult, ref mismatch))
            {
                return false;
            }

            if (action.resetQosCheckResult.HasValue &&
                ResultMismatch((uint)action.resetQosCheckResult.Value, (uint)actionResults.resetQosCheckResult, ref mismatch))
            {
                return false;
            }

            // Passes when the action has no high-bit conditions (null), or when at least one of
            // them matched (false). For example, if the first high-bit condition misses it sets
            // true, and a later one that hits resets it to false, so the action passes. If both
            // miss, the value stays true and the action fails.
            return mismatch.HasValue == false || mismatch.Value == false;
        }

        /// <summary>
        /// Returns true to reject the action when flags and result share no bit. A condition with
        /// the high bit 0x80000000 set never rejects on its own. It records into collectedMismatch
        /// instead: the first such condition sets it to true, and any one that matches sets it to
        /// false.
        /// </summary>
        private bool ResultMismatch(uint flags, uint result, ref bool? collectedMismatch)
        {
            bool mismatch = (flags & result) == 0;
            // In the high-bit branch, invertedMatch being false means the flags did match the
            // result.
            bool invertedMatch = mismatch;

            if ((flags & 0x80000000u) != 0)
            {
                if (collectedMismatch.HasValue == false)
                {
                    collectedMismatch = true;
                }

                if (invertedMatch == false)
                {
                    collectedMismatch = false;
                }

                return false;
            }

            return mismatch;
        }

        /// <summary>
        /// Runs one step by type; a type not listed here is ignored. Most steps set their result to
        /// Performing and signal restartable before doing the work. The anchor-point checks signal
        /// only after the check has finished.
        /// </summary>
        internal void PerformingAction(SessionActionType actionType, AutoResetEvent restartable)
        {
            switch (actionType)
            {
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

        /// <summary>
        /// Notifies subscribers synchronously through the parent's delegateHandler; the sibling
        /// notifiers further down use AsyncInvoke.
        /// </summary>
        protected void OnGotIdle()
        {
            parent.delegateHandler.SyncInvoke(this.sessionChanged, SessionChange.GotIdle);
        }

        /// <summary>
        /// The base version only logs a warning; subclasses override it.
        /// </summary>
        internal virtual void Disconnect(L0DisconnectReason reason)
        {
            logger.Log(TraceLevel.Warning, "Disconnect(): return => warning: not implemented");
        }

        /// <summary>
        /// True only when both corporate flags are set and the intranet probe fails. Because
        /// &amp;&amp; short-circuits, the probe runs only when both flags are true.
        /// </summary>
        private bool IsStartVpnNeeded4CorporateScenario()
        {
            return MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint &&
                   MisaliaSettings.Profile.ABC.InCorporateScenario &&
                   IsIntranetAccessible() == false;
        }        

        /// <summary>
        /// Rebuilds Routing from the routing table. If the conditions fail, it returns with Routing
        /// Unknown and leaves determineRoutingResult at Performing. If an exception occurs, the
        /// result likewise stays Performing and Routing keeps whatever flags were added before the
        /// throw.
        /// </summary>
        private void DetermineRouting(AutoResetEvent restartable)
        {
            actionResults.determineRoutingResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();

            logger.Log(TraceLevel.Info, "DetermineRouting(): enter => AdapterIndex = " + AdapterIndex);

            if (!AreRoutingConditionsValid())
            {
                logger.Log(TraceLevel.Warning, "DetermineRouting(): exit => Routing Conditions not Valid");
                Routing = SessionRouting.Unknown;
                return;
            }

            // Nothing is the baseline. IsDefault may add Default, and each AddRouting call clears
            // the Nothing and Unknown markers again.
            Routing = SessionRouting.Nothing;
            IsDefault();

            try
            {
                // Wispr is set only if both the KeepAlive and the Arbitrary servers are routed
                // through this adapter.
                if (parent.routingTableManager.IsRoutedTo(AdapterIndex, MainWisprInfo.KeepAlive.Server) &&
                    parent.routingTableManager.IsRoutedTo(AdapterIndex, MainWisprInfo.Arbitrary.Server))
                {
                    AddRouting(SessionRouting.Wispr);
                }

                // Qos is set only if both the main and the backup QoS servers are routed through
                // this adapter.
                if (parent.routingTableManager.IsRoutedTo(AdapterIndex, MainQosInfo.MainServer.Server) &&
                    parent.routingTableManager.IsRoutedTo(AdapterIndex, MainQosInfo.BackupServer.Server))
                {
                    AddRouting(SessionRouting.Qos);
                }

                logger.Log(TraceLevel.Info, "DetermineRouting(): exit => Result = " + Routing);
                actionResults.determineRoutingResult = ExtremelySimpleActionResult.Performable;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, "DetermineRouting(): {0}", e.ToString());
            }
        }

        /// <summary>
        /// Adds one flag and clears the Nothing and Unknown markers. For example, Routing = Nothing
        /// followed by AddRouting(Wispr) leaves just Wispr.
        /// </summary>
        private void AddRouting(SessionRouting sesRoute)
        {
            Routing |= sesRoute;
            Routing &= ~SessionRouting.Nothing;
            Routing &= ~SessionRouting.Unknown;
        }

        /// <summary>
        /// Probes anchor point 1 first: Access gives true and NoAccess gives false. Any other
        /// outcome, such as Error, falls through to anchor point 2, where only Access gives true.
        /// This leaves actionResults untouched.
        /// </summary>
        protected bool CheckAnchorPoint()
        {
            CheckAnchorPointResult result = CheckAnchorPointResult.NoneOf;

            // *** first anchorPoint ***
            CheckAnchorPoint(GetAnchorPoint1(), ref result);

            if (result == CheckAnchorPointResult.Access)
            {
                return true;
            }

            if (result == CheckAnchorPointResult.NoAccess)
            {
                return false;
            }

            // *** second anchorPoint ***
            CheckAnchorPoint(GetAnchorPoint2(), ref result);

            if (result == CheckAnchorPointResult.Access)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes straight into actionResults through ref, then signals restartable once the check
        /// has finished.
        /// </summary>
        private void CheckAnchorPoint1(AutoResetEvent restartable)
        {
            CheckAnchorPoint(GetAnchorPoint1(), ref actionResults.checkAnchorPoint1Result);
            restartable.Set();
        }

        private void CheckAnchorPoint2(AutoResetEvent restartable)
        {
            CheckAnchorPoint(GetAnchorPoint2(), ref actionResults.checkAnchorPoint2Result);
            restartable.Set();
        }

        /// <summary>
        /// Chooses the roaming-specific anchor-point set. Only the ICMP ABC method with a known,
        /// true roaming flag leads to the International set; every other case returns National.
        /// </summary>
        private RoamingSpecificDef GetRoamingSpecificDef()
        {
            bool hasIntDataRoamingState = (parent.alwaysBestConnected.AbcMethod == AbcMethodType.IcmpAbc) 
                                            && (parent.alwaysBestConnected.IsRoaming.HasValue)
                                            && (parent.alwaysBestConnected.IsRoaming.Value);

            if (hasIntDataRoamingState == true)
            {
                return OpcoSettings.Profile.AlwaysBestConnected.International;
            }

            return OpcoSettings.Profile.AlwaysBestConnected.National;
        }

        /// <summary>
        /// Returns null when the chosen roaming set has no first anchor point; GetAnchorPointServer
        /// turns that into a null server.
        /// </summary>
        private AnchorPointDef GetAnchorPoint1()
        {
            RoamingSpecificDef rsd = GetRoamingSpecificDef();

            if (rsd.AnchorPoint1 == null)
            {
                logger.Log(TraceLevel.Info, "*Ses* GetAnchorPoint1() = null");
                return null;
            }

            logger.Log(TraceLevel.Info, "*Ses* GetAnchorPoint1(): " + rsd.AnchorPoint1);
            return rsd.AnchorPoint1;
        }

        /// <summary>
        /// Same as GetAnchorPoint1, but for the second anchor point of the chosen roaming set.
        /// </summary>
        private AnchorPointDef GetAnchorPoint2()
        {
            RoamingSpecificDef rsd = GetRoamingSpecificDef();

            if (rsd.AnchorPoint2 == null)
            {
                logger.Log(TraceLevel.Info, "*Ses* GetAnchorPoint2() = null");
                return null;
            }

            logger.Log(TraceLevel.Info, "*Ses* GetAnchorPoint2(): " + rsd.AnchorPoint2);
            return rsd.AnchorPoint2;
        }

        /// <summary>
        /// Returns null both for a missing definition and for an empty server. SetRoutingTable
        /// passes this value straight to AddRoute.
        /// </summary>
        private string GetAnchorPointServer(AnchorPointDef anchorPoint)
        {
            if (anchorPoint == null)
            {
                logger.Log(TraceLevel.Warning, "*Ses* GetAnchorPointServer: anchorPoint == null");
                return null;
            }

            if (string.IsNullOrEmpty(anchorPoint.Server))
            {
                logger.Log(TraceLevel.Warning, "*Ses* GetAnchorPointServer: anchorPoint.Server == null");
                return null;
            }

            return anchorPoint.Server;
        }

        /// <summary>
        /// Sets Performing first. It then reports Error if the session is not Established, is not
        /// on the default route, or has no server; the IsDefault call may add the Default flag as a
        /// side effect. Otherwise it maps the probe result: Success becomes Access, Failed becomes
        /// NoAccess and records the server, and Fault or any other value becomes Error.
        /// </summary>
        private void CheckAnchorPoint(AnchorPointDef anchorPoint, ref CheckAnchorPointResult apResult)
        {
            logger.Log(TraceLevel.Info, "CheckAnchorPoint(): enter =>");   
            apResult = CheckAnchorPointResult.Performing;     

            if (State != SessionState.Established)
            {
                logger.Log(TraceLevel.Info, "CheckAnchorPoint(): exit => not Established");
                apResult = CheckAnchorPointResult.Error;
                return;
            } 

            if (!IsDefault())
            {
                logger.Log(TraceLevel.Info, "CheckAnchorPoint(): exit => error: not default connection");
                apResult = CheckAnchorPointResult.Error;
                return;
            }

            if (GetAnchorPointServer(anchorPoint) == null)
            {
                logger.Log(TraceLevel.Info, "CheckAnchorPoint(): exit => error: AnchorPointServer() == null");
                apResult = CheckAnchorPointResult.Error;
                return;
            }

            switch (anchorPoint.CheckAnchorPoint())
            {
                case TFU.Success:
                    apResult = CheckAnchorPointResult.Access;
                    break;

                case TFU.Failed:
                    apResult = CheckAnchorPointResult.NoAccess;
                    noAccessAnchorPointUrl = anchorPoint.Server;
                    break;

                case TFU.Fault:
                default:
                    apResult = CheckAnchorPointResult.Error;
                    break;
            }

            logger.Log(TraceLevel.Info, "CheckAnchorPoint(): exit => {0}: ", apResult);   
        }

        /// <summary>
        /// Server of the last anchor point that reported Failed, used as OpenBrowser's fallback
        /// URL. Deinitialize clears it.
        /// </summary>
        private string noAccessAnchorPointUrl;

        /// <summary>
        /// Copies the point-1 outcome into the point-2 slot, so actions that depend on anchor point
        /// 2 see the same result without a second probe.
        /// </summary>
        private void SkipAnchorPoint2(AutoResetEvent restartable)
        {
            actionResults.skipAnchorPoint2Result = SimpleActionResult.Performing;
            restartable.Set();

            actionResults.checkAnchorPoint2Result = actionResults.checkAnchorPoint1Result;

            actionResults.skipAnchorPoint2Result = SimpleActionResult.Performed;
        }

        /// <summary>
        /// Unlike the anchor-point steps, this signals restartable before the browser is started.
        /// </summary>
        private void OpenBrowser(AutoResetEvent restartable)
        {
            actionResults.openBrowserResult = SimpleActionResult.Performing;
            restartable.Set();

            OpenBrowser();

            actionResults.openBrowserResult = SimpleActionResult.Performed;
        }

        /// <summary>
        /// The fallback is written back into OpenBrowserUrl, so later calls keep using that URL
        /// even after a different anchor point fails.
        /// </summary>
        protected void OpenBrowser()
        {
            if (string.IsNullOrEmpty(OpenBrowserUrl))
            {
                OpenBrowserUrl = noAccessAnchorPointUrl;
            }

            logger.Log(TraceLevel.Info, "*Ses* OpenBrowser: url=" + OpenBrowserUrl);
            QualaliaProcess.StartBrowser(OpenBrowserUrl);
        }

        /// <summary>
        /// Success counts as accessible. Failed counts as not accessible only when a response
        /// pattern is configured; without a pattern, Failed still counts as accessible. Fault or
        /// any other value counts as not accessible.
        /// </summary>
        private bool IsIntranetAccessible()
        {
            TFU tfu = MisaliaSettings.Profile.ABC.CorporateAnchorPoint.CheckAnchorPoint();

            if (tfu == TFU.Success)
            {
                logger.Log(TraceLevel.Info, "IsIntranetAccessible(): retrun => true");
                return true;
            }

            if (tfu == TFU.Failed)
            {
                bool responsePatternConfigured = !string.IsNullOrEmpty(MisaliaSettings.Profile.ABC.CorporateAnchorPoint.ResponsePattern);

                if (responsePatternConfigured == true)
                {
                    logger.Log(TraceLevel.Info, "IsIntranetAccessible(): retrun => false (responsePatternConfigured)");
                    return false;
                }

                logger.Log(TraceLevel.Info, "IsIntranetAccessible(): retrun => true (responsePattern not configured)");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same probe as IsIntranetAccessible but keeps the three Failed/Success outcomes
        /// apart in checkIntranetResult.
        /// </summary>
        private void CheckIntranet(AutoResetEvent restartable)
        {
            actionResults.checkIntranetResult = CheckIntranetResult.Performing;
            restartable.Set();

            bool responsePatternConfigured = !string.IsNullOrEmpty(MisaliaSettings.Profile.ABC.CorporateAnchorPoint.ResponsePattern);
            TFU tfu = MisaliaSettings.Profile.ABC.CorporateAnchorPoint.CheckAnchorPoint();

            switch (tfu)
            {
                case TFU.Success:
                    actionResults.checkIntranetResult = CheckIntranetResult.Access;
                    break;

                case TFU.Failed:
                    actionResults.checkIntranetResult = responsePatternConfigured
                                                             ? CheckIntranetResult.ResponsePatternMismatch // no!
                                                             : CheckIntranetResult.ResponsePatternNotConfigured; // ok!
                    break;

                case TFU.Fault:
                default:
                    actionResults.checkIntranetResult = CheckIntranetResult.NoAccess;
                    break;
            }

            // Only a plain Access result moves the shared VPN indicator to Interapp;
            // ResponsePatternNotConfigured does not.
            if (actionResults.checkIntranetResult == CheckIntranetResult.Access)
            {
                parent.vpnHandler.SetVpnStatus(VpnIndicator.Interapp); 
            }

            logger.Log(TraceLevel.Info, "*Ses* CheckIntranet: " + actionResults.checkIntranetResult);
        }
        
        /// <summary>
        /// Logs the text and passes rv through, so each decision branch below fits in one return
        /// statement.
        /// </summary>
        private bool ReturnLog(bool rv, TraceLevel tl, string logText)
        {
            logger.Log(tl, logText);
            return rv;
        }

        protected void StartVpnIfNeeded(IConnectionProfile profile)
        {
            if (IsStartVpnNeeded(profile))
            {
                StartVpnClient();
            }
        }

        /// <summary>
        /// Checks run in this order: an existing VPN session means no, a null profile means no, and
        /// AutoVpn means yes without probing. Only after that is the corporate scenario evaluated,
        /// which may run the intranet probe.
        /// </summary>
        private bool IsStartVpnNeeded(IConnectionProfile profile)
        {
            if (IsVpnSession)
            {
                return ReturnLog(false, TraceLevel.Info, "IsStartVpnNeeded(): return => false VPN connection already established");
            }

            if (profile == null)
            {
                return ReturnLog(false, TraceLevel.Info, "IsStartVpnNeeded(): return => false (Connection.Profile = null)");
            }

            if (profile.AutoVpn == true)
            {
                return ReturnLog(true, TraceLevel.Info, "IsStartVpnNeeded(): return => true  (Connection.Profile.AutoVpn = true)");
            }

            if (IsStartVpnNeeded4CorporateScenario())
            {
                return ReturnLog(true, TraceLevel.Info, "IsStartVpnNeeded(): return => true  (IsStartVpnNeeded4CorporateScenario = true)");
            }

            return ReturnLog(false, TraceLevel.Info, "IsStartVpnNeeded(): return => false (AutoVpn != true and not CorporateScenario)");
        }

        /// <summary>
        /// Starts only the programs whose mode is AutoStartToBeUserDefinedWhenDialup; an empty list
        /// returns at once.
        /// </summary>
        protected void StartAppsOnConnect()
        {
            if (MisaliaSettings.Profile.UserButtons.ProgramList.Count < 1)
            {
                logger.Log(TraceLevel.Info, "StartAppsOnConnect(): return => no apps to start");
                return;
            }

            foreach (QualaliaProgram qualaliaProgram in MisaliaSettings.Profile.UserButtons.ProgramList)
            {
                if (qualaliaProgram.Mode == L0StartModus.AutoStartToBeUserDefinedWhenDialup)
                {
                    logger.Log(TraceLevel.Info, "StartAppsOnConnect(): start app: " + qualaliaProgram.Path);
                    qualaliaProgram.Start(MisaliaSettings.Profile);
                }
            }
        }

        /// <summary>
        /// Disconnects only while the VPN is established. Any exception is logged and swallowed.
        /// </summary>
        protected void StopVpnClient()
        {
            try
            {
                if (parent.vpnHandler.VpnConnectionIsEstablished == false)
                {
                    logger.Log(TraceLevel.Info, "StopVpnClient(): retrun => Vpn already disconnected");
                    return;
                }

                logger.Log(TraceLevel.Info, "StopVpnClient(): retrun => DisconnectVpn()");
                parent.vpnHandler.DisconnectVpn();
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, "StopVpnClient(): retrun => {0}", e.ToString());
            }
        }

        /// <summary>
        /// Skips the call while a VPN connection is already in progress. Any exception is logged
        /// and swallowed.
        /// </summary>
        private void StartVpnClient()
        {
            try
            {
                if (parent.vpnHandler.VpnAlreadyConnecting == true)
                {
                    logger.Log(TraceLevel.Info, "StartVpnClient(): retrun => VpnAlreadyConnecting");
                    return;
                }

                logger.Log(TraceLevel.Info, "StartVpnClient(): retrun => ConnectVpn()");
                parent.vpnHandler.ConnectVpn();
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, "StartVpnClient(): retrun => {0}", e.ToString());
            }
        }

        /// <summary>
        /// Hook with no base behavior; subclasses override it.
        /// </summary>
        internal virtual void RunPostConnect()
        {
            logger.Log(TraceLevel.Info, "RunPostConnect(): no actions;");
        }

        internal virtual void RunPreDisconnect()
        {
            logger.Log(TraceLevel.Info, "RunPreDisconnect(): no actions;");
        }        

        /// <summary>
        /// Points the routing manager at this adapter and queues routes for the WISPr, QoS and
        /// anchor-point servers; the anchor-point servers may be null. The completion handler is
        /// subscribed before CallService, so it is in place when the service reports back. If
        /// CallService returns false, the handler is removed and the result is Error. Otherwise the
        /// result stays Performing until OnChangingRoutingTableFinished runs.
        /// </summary>
        private void SetRoutingTable(AutoResetEvent restartable)
        {
            actionResults.setRoutingTableResult = SetRoutingTableResult.Performing;
            restartable.Set();

            parent.routingTableManager.WlanAdapterIndex = AdapterIndex;
            parent.routingTableManager.AddRoute(MainWisprInfo.KeepAlive.Server);
            parent.routingTableManager.AddRoute(MainWisprInfo.Arbitrary.Server);
            parent.routingTableManager.AddRoute(MainQosInfo.MainServer.Server);
            parent.routingTableManager.AddRoute(MainQosInfo.BackupServer.Server);
            parent.routingTableManager.AddRoute(MainQosInfo.BackupServer.Server);
            parent.routingTableManager.AddRoute(GetAnchorPointServer(GetAnchorPoint1()));
            parent.routingTableManager.AddRoute(GetAnchorPointServer(GetAnchorPoint2()));
            parent.serviceCommunicator.ChangingRoutingTableFinished +=
                this.OnChangingRoutingTableFinished;
            bool result = parent.routingTableManager.CallService();

            if (!result)
            {
                parent.serviceCommunicator.ChangingRoutingTableFinished -=
                    this.OnChangingRoutingTableFinished;
                this.Routing = SessionRouting.Unknown;
                this.actionResults.setRoutingTableResult = SetRoutingTableResult.Error;
                logger.Log(TraceLevel.Info, "SetRoutingTable error");
                return;
            }
            logger.Log(TraceLevel.Info, "SetRoutingTable success");
        }
        /// <summary>
        /// One-shot handler that unsubscribes itself first. It does nothing if the step is no
        /// longer Performing, for example after ResetRoutingTable. On failure it rolls back and
        /// marks Routing Unknown and the result Error. On success it clears Nothing and Default,
        /// sets Wispr and Qos, and raises RoutingTableChange asynchronously.
        /// </summary>
        private void OnChangingRoutingTableFinished(bool isSuccessful)
        {
            logger.Log(TraceLevel.Info, "OnChangingRoutingTableFinished enter");
            parent.serviceCommunicator.ChangingRoutingTableFinished -=
                this.OnChangingRoutingTableFinished;

            if (actionResults.setRoutingTableResult != SetRoutingTableResult.Performing)
            {
                return;
            }

            if (!isSuccessful)
            {
                parent.routingTableManager.RollBack();
                Routing = SessionRouting.Unknown;
                actionResults.setRoutingTableResult = SetRoutingTableResult.Error;
                logger.Log(TraceLevel.Info, "OnChangingRoutingTableFinished error");
                return;
            }

            Routing &= ~SessionRouting.Nothing;
            Routing &= ~SessionRouting.Default;
            Routing |= SessionRouting.Wispr;
            Routing |= SessionRouting.Qos;
            actionResults.setRoutingTableResult = SetRoutingTableResult.Performable;
            logger.Log(TraceLevel.Info, "OnChangingRoutingTableFinished success");

            OnRoutingTableChanged();
        }

        /// <summary>
        /// Detaches the completion handler and marks both routing results Performable, so a later
        /// completion report is ignored. The routes already added are not rolled back here.
        /// </summary>
        private void ResetRoutingTable(AutoResetEvent restartable)
        {
            actionResults.resetRoutingTableResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();
            parent.serviceCommunicator.ChangingRoutingTableFinished -= this.OnChangingRoutingTableFinished;
            this.actionResults.setRoutingTableResult = SetRoutingTableResult.Performable;
            this.actionResults.resetRoutingTableResult = ExtremelySimpleActionResult.Performable;
        }

        /// <summary>
        /// Builds a new QualityOfService for this adapter on each call. If the high check succeeds,
        /// connection quality becomes Success, this result becomes Success and the low check is
        /// armed as ReCheck. If it fails, only the high result becomes ReCheck.
        /// </summary>
        private void CheckQosHigh(AutoResetEvent restartable)
        {
            logger.Log(TraceLevel.Info, "CheckQosHigh => enter");
            this.actionResults.checkQosHighResult = CheckQosResult.Performing;
            restartable.Set();
            QualityOfService qos = new QualityOfService(this.MainQosInfo, this.AdapterIndex);
            logger.Log(TraceLevel.Info, "CheckQosHigh => qos.Check4High() 1");

            if (qos.Check4High())
            {
                logger.Log(TraceLevel.Info, "CheckQosHigh => qos.Check4High() 2");
                OnWlanQualityChanged(QosCheckResult.Success);
                this.actionResults.checkQosHighResult = CheckQosResult.Success;
                this.actionResults.checkQosLowResult = CheckQosResult.ReCheck;
                logger.Log(TraceLevel.Info, "CheckQosHigh => true");
            }
            else
            {
                this.actionResults.checkQosHighResult = CheckQosResult.ReCheck;
                logger.Log(TraceLevel.Info, "CheckQosHigh => false");
            }
        }

        /// <summary>
        /// Starts a one-shot timer of FailureTimeout seconds; for example, 30 gives 30000 ms, and a
        /// period of Timeout.Infinite means it fires once. Calling it again restarts a pending
        /// timer.
        /// </summary>
        private void ReCheckQosHigh(AutoResetEvent restartable)
        {
            this.actionResults.reCheckQosHighResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();
            this.qosHighTimer.Change(
                this.MainQosInfo.FailureTimeout * 1000,
                Timeout.Infinite);
            logger.Log(TraceLevel.Info, "ReCheckQosHigh");
        }

        /// <summary>
        /// Runs on a thread-pool thread. It acts only while the re-check is still Performing, so
        /// after ResetQosCheck it does nothing. It sets both high results back to Performable so
        /// the check can be picked again, and the catch keeps exceptions from leaving the timer
        /// thread.
        /// </summary>
        private void QosHighTimerCallback(object state)
        {
            try
            {
                if (this.actionResults.reCheckQosHighResult == ExtremelySimpleActionResult.Performing)
                {
                    this.actionResults.checkQosHighResult = CheckQosResult.Performable;
                    this.actionResults.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
                    OnQoSTimerInvoked();
                    logger.Log(TraceLevel.Info, "QosHighTimerCallback");
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e.ToString());
            }
        }

        /// <summary>
        /// Mirror of CheckQosHigh. A successful low check sets connection quality to Failure and
        /// arms the high check as ReCheck.
        /// </summary>
        private void CheckQosLow(AutoResetEvent restartable)
        {
            logger.Log(TraceLevel.Info, "CheckQosLow => enter");
            this.actionResults.checkQosLowResult = CheckQosResult.Performing;
            restartable.Set();
            QualityOfService qos = new QualityOfService(this.MainQosInfo, this.AdapterIndex);
            logger.Log(TraceLevel.Info, "CheckQosLow => qos.Check4Low() 1");

            if (qos.Check4Low())
            {
                logger.Log(TraceLevel.Info, "CheckQosLow => qos.Check4Low() 2");
                OnWlanQualityChanged(QosCheckResult.Failure);
                this.actionResults.checkQosLowResult = CheckQosResult.Success;
                this.actionResults.checkQosHighResult = CheckQosResult.ReCheck;
                logger.Log(TraceLevel.Info, "CheckQosLow => true");
            }
            else
            {
                this.actionResults.checkQosLowResult = CheckQosResult.ReCheck;
                logger.Log(TraceLevel.Info, "CheckQosLow => false");
            }
        }

        /// <summary>
        /// Uses SuccessTimeout, unlike the high re-check, which uses FailureTimeout; the value is
        /// again seconds converted to milliseconds.
        /// </summary>
        private void ReCheckQosLow(AutoResetEvent restartable)
        {
            this.actionResults.reCheckQosLowResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();
            this.qosLowTimer.Change(
                this.MainQosInfo.SuccessTimeout * 1000,
                Timeout.Infinite);
            logger.Log(TraceLevel.Info, "ReCheckQosLow");
        }

        /// <summary>
        /// Like QosHighTimerCallback, but it also drops Routing to Unknown, so routing-dependent
        /// actions stop matching until routing is determined again.
        /// </summary>
        private void QosLowTimerCallback(object state)
        {
            try
            {
                if (this.actionResults.reCheckQosLowResult == ExtremelySimpleActionResult.Performing)
                {
                    this.actionResults.checkQosLowResult = CheckQosResult.Performable;
                    this.actionResults.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;
                    Routing = SessionRouting.Unknown;
                    OnQoSTimerInvoked();
                    logger.Log(TraceLevel.Info, "QosLowTimerCallback");
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e.ToString());
            }
        }

        /// <summary>
        /// Sets quality to Unknown with a notification and returns all four QoS results to
        /// Performable. Pending timers are not stopped, but their callbacks find the re-check no
        /// longer Performing and do nothing.
        /// </summary>
        private void ResetQosCheck(AutoResetEvent restartable)
        {
            this.actionResults.resetQosCheckResult = ExtremelySimpleActionResult.Performing;
            restartable.Set();
            OnWlanQualityChanged(QosCheckResult.Unknown);
            this.actionResults.checkQosHighResult = CheckQosResult.Performable;
            this.actionResults.checkQosLowResult = CheckQosResult.Performable;
            this.actionResults.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
            this.actionResults.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;

            this.actionResults.resetQosCheckResult = ExtremelySimpleActionResult.Performable;
        }

        /// <summary>
        /// Checks the status once, then re-polls every 500 ms, for at most loops checks in total.
        /// With 20 that is up to 19 sleeps, about 9.5 s, and loops of 1 or less means a single
        /// check. parent.ConnectionAdded runs only when State was not already Established, while
        /// the Established timestamp is refreshed on every success.
        /// </summary>
        private bool IsEstablished(int loops)
        {
            int count = 1;

            ConnectionStatus cstat = Connection.Status;
            while (cstat != ConnectionStatus.Sticky && count < loops)
            {
                Thread.Sleep(500);

                cstat = Connection.Status;
                count++;
            }

            if (cstat != ConnectionStatus.Sticky)
            {
                logger.Log(TraceLevel.Warning, "IsEstablished(): return => false: ConnectionStatus = {0}", cstat);
                return false;
            }

            if (State != SessionState.Established)
            {
                State = SessionState.Established;
                parent.ConnectionAdded(Connection);
            }

            Established = DateTime.Now;
            logger.Log(TraceLevel.Info, "IsEstablished(): return => true: ConnectionStatus = {0}/{1}", cstat, count.ToString());
            return true;
        }

        /// <summary>
        /// Delegates to networkInfo, which the NULL session does not have.
        /// </summary>
        internal void ConnectivityCheck()
        {
            networkInfo.CheckConnectivity();
        }        
        
        /// <summary>
        /// Blocks the calling thread in IsEstablished for up to about 9.5 s. It then updates the
        /// RNDIS interface traits and needs UpdateGuid to succeed; the base UpdateGuid always
        /// returns false, so success depends on an override. Only after both does
        /// networkInfo.PostConnect decide the result.
        /// </summary>
        protected bool PostConnectBase()
        {
            if (IsEstablished(20) == false)
            {
                LoggerProvider.LogStatus("Error: Connection not established!!!");
                return PostConnectFinal(false);
            }

            LoggerProvider.LogStatus("OK: Connection established");

            parent.ChangeRndisInterfaceTraits("PostConnectBase");

            if (UpdateGuid() == false)
            {
                LoggerProvider.LogStatus("Error: GUID unknown!!!");
                return PostConnectFinal(false);
            }

            LoggerProvider.LogStatus("OK: GUID determined");

            return PostConnectFinal(networkInfo.PostConnect());
        }

        /// <summary>
        /// On every exit, successful or not, a UserDialogForRestOrOffline_2 reason is rewritten to
        /// UserDialog on a WLAN or WWAN connection. exitValue is passed through unchanged.
        /// </summary>
        private bool PostConnectFinal(bool exitValue)
        {
            if (Connection.ConnectReason == ConnectReason.UserDialogForRestOrOffline_2)
            {
                (connection as IWlanConnection)?.SetConnectReason(ConnectReason.UserDialog);
                (connection as IWwanConnection)?.SetConnectReason(ConnectReason.UserDialog);
            }

            logger.Log(TraceLevel.Info, "PostConnectFinal(): return => " + exitValue);
            return exitValue;
        }

        /// <summary>
        /// Reset to Guid.Empty by Initialize and Deinitialize, and filled in by UpdateGuid
        /// overrides.
        /// </summary>
        internal Guid Guid { get; set; }
        protected virtual bool UpdateGuid()
        {
            logger.Log(TraceLevel.Warning, "UpdateGuid(sesssion): exit => warning: not implemented");
            return false;
        }

        /// <summary>
        /// Comes from networkInfo. The value 0 is treated as having no adapter by
        /// AreRoutingConditionsValid.
        /// </summary>
        internal virtual uint AdapterIndex
        {
            get
            {
                return networkInfo.NicIndex;
            }
        }	

        internal virtual IPAddress IPv4Address
        {
            get
            {
                return networkInfo.IPv4AdrUniCast;
            }
        }

        internal IPAddress IPv4AddressDNS
        {
            get
            {
                return networkInfo.IPv4AdrDNS;
            }
        }

        /// <summary>
        /// One-shot timers for the QoS re-checks, created in Initialize and disposed in
        /// Deinitialize.
        /// </summary>
        private Timer qosHighTimer;
        private Timer qosLowTimer;

        /// <summary>
        /// Only QoS-capable WLAN connections are updated and notified; for any other connection
        /// nothing happens.
        /// </summary>
        private void OnWlanQualityChanged(QosCheckResult quality)
        {
            IQosWlanConnection conn = this.connection as IQosWlanConnection;
            if (conn != null)
            {
                conn.Quality = quality;
                this.parent.delegateHandler.AsyncInvoke(this.sessionChanged, SessionChange.QosWlanConnectionChange);
            }
        }

        private void OnRoutingTableChanged()
        {
            this.parent.delegateHandler.AsyncInvoke(this.sessionChanged, SessionChange.RoutingTableChange);
        }

        private void OnQoSTimerInvoked()
        {
            this.parent.delegateHandler.AsyncInvoke(this.sessionChanged, SessionChange.QosTimerInvoked);
        }

        /// <summary>
        /// Acts only on a WLAN connection that is a WISPr connection: it marks it logged in and
        /// notifies synchronously.
        /// </summary>
        protected void OnWISPrIsLoggedIn()
        {
            logger.Log(TraceLevel.Info, "OnWISPrIsLoggedIn(): enter;");
            IWlanConnection conn = connection as IWlanConnection;
            if (conn != null && conn.IsWisprConnection())
            {
                conn.IsLoggedIn = true;
                OnSessionChanged(SessionChange.WISPrLoggedIn);
            }
        }

        /// <summary>
        /// Logs the change and notifies subscribers synchronously through the parent's
        /// delegateHandler.
        /// </summary>
        private void OnSessionChanged(SessionChange sessionChange)
        {
            logger.Log(TraceLevel.Info, "OnSessionChanged(): change = " + sessionChange);
            this.parent.delegateHandler.SyncInvoke(this.sessionChanged, sessionChange);
        }
    }
}
