/*
 * Keeps a list of sessions, one for each LAN, WLAN or WWAN connection object, and keeps that list
 * in step with LAN and WLAN manager changes, WWAN callbacks and adapter byte-count changes.
 * LinkToObjects must supply every collaborator before Initialize runs, and the WWAN callbacks and
 * setting updates return at once until Initialize has set the initialized flag. Each new session
 * gets an action list from PrepareSession. PerformActions starts a background thread for every
 * action whose session conditions and manager-wide filters match, and it runs again after each
 * action finishes and after several session changes. The sessions list is also the lock for nearly
 * all shared state, and session changes are turned into manager changes that subscribers receive
 * through the delegate handler. Further code adjusts route metrics and binding order when the
 * current library is the quickstart one, derives disconnect reasons from the selected connection,
 * and checks the current SIM for WISPr roaming.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Internals.ServiceManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;
    using Galrotro.Platform;
    using static Galrotro.Platform.OPCO;
    using AbcMethodType = Galrotro.Core.Interfaces.AbcMethodType;
    using IWlanInterface = Galrotro.Core.Interfaces.IWlanInterface;
    using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
    using IConnection = Galrotro.Core.Interfaces.IConnection;
    using ILanConnection = Galrotro.Core.Interfaces.ILanConnection;
    using ILanManager = Galrotro.Core.Interfaces.ILanManager;
    using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;
    using IWlanManager = Galrotro.Core.Interfaces.IWlanManager;
    using IWwanConnection = Galrotro.Core.Interfaces.IWwanConnection;
    using LanManagerChange = Galrotro.Core.Interfaces.LanManagerChange;

    internal class SessionManager : ISessionManager, IL2SessionManager
    {
        #region Fields

        /// <summary>
        /// Only arrivals and removals of LAN connections matter; HandleLanManagerChanged tests the
        /// incoming flags against this mask and ignores a change that shares no bit with it.
        /// </summary>
        private const LanManagerChange RelevantLanChange = LanManagerChange.LanConnectionArrival | LanManagerChange.LanConnectionRemoval;
        /// <summary>
        /// Mask for HandleWlanManagerChanged: interface and connection arrivals and removals, plus
        /// connection status changes, cause WLAN sessions to be rebuilt from the manager's current
        /// connection list.
        /// </summary>
        private const L2WlanManagerChange RelevantWlanManagerChange = L2WlanManagerChange.WlanInterfaceArrival | L2WlanManagerChange.WlanInterfaceRemoval | L2WlanManagerChange.WlanConnectionArrival | L2WlanManagerChange.WlanConnectionRemoval | L2WlanManagerChange.WlanConnectionStatusChange;
        /// <summary>
        /// Mask for HandleNetworkAdaptersChanged: only changes to received or sent byte counts
        /// cause a new throughput sample to be stored on WLAN connections.
        /// </summary>
        private const L1WlanDeviceAccessChange RelevantWlanDeviceAccessChange = L1WlanDeviceAccessChange.AdapterReceivedBytesChange | L1WlanDeviceAccessChange.AdapterSentBytesChange;
        /// <summary>
        /// Session changes that HandleSessionChanged reacts to; a change with none of these bits is
        /// dropped before any of its branches is tested.
        /// </summary>
        private const SessionChange RELEVANT_SESSION_CHANGE = SessionChange.RoutingTableChange | SessionChange.QosWlanConnectionChange | SessionChange.WISPrLoggedIn | SessionChange.WISPrWLanConnectAllowed | SessionChange.QosTimerInvoked | SessionChange.WisprRetryTimerInvoked | SessionChange.GotIdle | SessionChange.SimChangeProcessed | SessionChange.ConnectivityChange;
        /// <summary>
        /// The collaborator fields from here down to mobileCore are null after the constructor and
        /// are filled only by LinkToObjects, which rejects any null argument.
        /// </summary>
        internal IL0DelegateHandler delegateHandler;
        internal IWin32IphlpapiDll ipHelperApi;
        internal IL0ProcessToServiceCommunicator serviceCommunicator;
        internal IL0GlobalSettings globalSettings;
        internal IL1WlanDeviceAccess wlanDeviceAccess;
        internal IAlwaysBestConnected alwaysBestConnected;
        internal IVpnHandlerEx vpnHandler;
        internal IWlanManager wlanManager;
        internal ILanManager lanManager;
        internal IMobileCore mobileCore;
        /// <summary>
        /// Created in the constructor with a back reference to this manager; it serves metric
        /// changes, default-interface queries and the routed check in NetworkConnected.
        /// </summary>
        internal readonly RoutingTableManager routingTableManager;
        private readonly Logger logger;
        /// <summary>
        /// Scratch buffer that the LAN manager refills on each relevant LAN change; it is used only
        /// inside the lock on sessions, and entries left after matching are the newly arrived
        /// connections.
        /// </summary>
        private readonly List<ILanConnection> lanConnections;
        /// <summary>
        /// Scratch buffer refilled from the device access layer on each byte-count change and read
        /// only inside the lock on sessions.
        /// </summary>
        private readonly List<IL1NetworkAdapter> wlanAdapters;
        /// <summary>
        /// One session per connection object. The list also serves as the lock for almost every
        /// read and write of sessions and of both scratch buffers; C# monitors are re-entrant, so
        /// methods that take this lock can call each other on the same thread.
        /// </summary>
        private readonly List<Session> sessions;
        /// <summary>
        /// Backing delegate of the SessionManagerChanged event; only AsyncUpdate passes it on,
        /// through the delegate handler, together with the change value.
        /// </summary>
        private event Action<SessionManagerChange> sessionManagerChanged;
        /// <summary>
        /// Inverted flag, true meaning inactive. While it is true, PerformActions starts nothing
        /// and GetDefaultSessionEx reports no default session.
        /// </summary>
        private bool notActive;
        /// <summary>
        /// Last connection passed to SelectedConnectionUpdated; ConnectionBreaking treats it as the
        /// new connection when it has to derive a disconnect reason.
        /// </summary>
        private IConnection selectedConnection;
        /// <summary>
        /// Manager-wide value that IsAppropriateAction compares with an action's optional
        /// switchingMode filter; it is copied in LinkToObjects and replaced by UpdateSwitchingMode.
        /// </summary>
        private SwitchingBehaviourMode switchingMode;
        /// <summary>
        /// True when more than one session is in the Established state. It is recomputed after
        /// sessions are added, updated or removed, and matched against an action's optional filter.
        /// </summary>
        private bool multipleConnectionsEstablished;
        /// <summary>
        /// Copy of alwaysBestConnected.SpecialQosHandling, refreshed by UpdateSpecialQosHandling.
        /// The QoS check and recheck actions require true; ResetQosCheck requires false.
        /// </summary>
        private bool qosCheckEnabled;
        /// <summary>
        /// Starts true. UpdateSimChange sets it true again, and a session reporting
        /// SimChangeProcessed clears it; actions can filter on its value.
        /// </summary>
        private bool simChangeSeen;
        /// <summary>
        /// Set at the end of Initialize and cleared by Deinitialize. While it is false, GetSession
        /// returns null, so AddSession also reports that no session was added.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Both events are created signaled. WaitUntilFinished waits on wisprLogoffFinished and
        /// returns at once for as long as that event stays set.
        /// </summary>
        internal readonly EventWaitHandle wisprLogoffWaitHandle;
        internal readonly ManualResetEvent wisprLogoffFinished;
        /// <summary>
        /// Static, so one instance is shared by every manager. Each LinkToObjects call replaces it
        /// with a session bound to the manager just linked and to a null connection.
        /// </summary>
        public static Session nullSession;
        /// <summary>
        /// Serializes the public IsSimValid, so the first-call flag and the loaded SIM are changed
        /// by one caller at a time.
        /// </summary>
        private readonly object wispRoamingLock;
        /// <summary>
        /// True until the first IsSimValid call, which then runs one long check with retries before
        /// the normal short check.
        /// </summary>
        private bool wispRoamingFirstSimValidCall;
        /// <summary>
        /// Holds whatever LoadCurrentSim last read, possibly null. WisprLogin passes it on, so it
        /// reflects the most recent IsSimValid call.
        /// </summary>
        private IL2CoreSimInfo wispRoamingCurrentSim;

        #endregion

        #region Properties

        /// <summary>
        /// True when the default session is Established. Otherwise the first VPN session is looked
        /// up, and the routing table manager decides whether that session's adapter index and IPv4
        /// address are routed; with no VPN session the answer is false. Reading it can block for
        /// about 2.5 seconds, because GetDefaultSessionEx retries while sessions exist but none is
        /// default.
        /// </summary>
        [SuppressMessage("ReSharper", "WeakerAccessModifier")]
        public bool NetworkConnected
        {
            get
            {
                var session = GetDefaultSessionEx();
                if (session != null && session.State == SessionState.Established)
                {
                    return true;
                }

                session = GetSessionVPN();
                if (session == null)
                {
                    return false;
                }

                return this.routingTableManager.IsRouted(
                    session.AdapterIndex, session.IPv4Address);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resynchronizes LAN sessions with the LAN manager's current list. Each LAN session is
        /// matched by reference against the fresh list, and matched entries are taken out of that
        /// list. Unmatched sessions are dropped through ConnectionRemoved, and whatever remains in
        /// the list is treated as new. Example: sessions [LanA, Wlan, LanB] and current list [LanA,
        /// LanC] keep LanA, skip Wlan, remove LanB and pass LanC to ConnectionAdded. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        internal void HandleLanManagerChanged(LanManagerChange change)
        {
            if ((change & RelevantLanChange) == 0)
            {
                return;
            }

            try
            {
                lock (sessions)
                {
                    this.lanManager.GetConnections(this.lanConnections);

                    // i advances only for kept sessions and non-LAN sessions. ConnectionRemoved
                    // deletes the current entry from sessions, so the next session moves into
                    // index i and must not be skipped.
                    var i = 0;
                    while (i < this.sessions.Count)
                    {
                        var lanConnection = this.sessions[i].Connection as ILanConnection;
                        if (lanConnection == null)
                        {
                            i++;
                            continue;
                        }

                        var found = false;
                        var j = 0;
                        // j is not advanced after RemoveAt, so every duplicate reference to the
                        // same connection is removed from the buffer, not just the first one.
                        while (j < this.lanConnections.Count)
                        {
                            if (lanConnection == this.lanConnections[j])
                            {
                                found = true;
                                this.lanConnections.RemoveAt(j);
                            }
                            else
                            {
                                j++;
                            }
                        }

                        if (!found)
                        {
                            this.ConnectionRemoved(lanConnection);
                        }
                        else
                        {
                            i++;
                        }
                    }

                    // Leftover connections had no session. ConnectionAdded creates a session only
                    // when the connection is valid and Established, so any other connection is
                    // left without a session until a later change.
                    foreach (var connection in this.lanConnections)
                    {
                        this.ConnectionAdded(connection);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Creates or reuses the session and marks it Establishing before the WLAN manager is asked
        /// to connect. The connect reason is stored and the previous disconnect reason is reset to
        /// NotSpecified before the attempt. If Connect returns false, the method returns and the
        /// session keeps the Establishing state set here. On success, the session's post-connect
        /// step runs.
        /// </summary>
        internal void InternalConnect(IWlanConnection connection, ConnectReason reason)
        {
            this.logger.Log(TraceLevel.Info, "WLan-Connect(1): enter;");
            if (connection == null)
            {
                this.logger.Log(TraceLevel.Warning, "WLan-Connect(2): exit => error; connection == null");
                return;
            }

            // Must come before wlanManager.Connect: it adds the session and runs PerformActions,
            // so the GetSession lookup after the connect call can find the session.
            this.ConnectionEstablishing(connection);
            connection.SetConnectReason(reason);
            this.wlanManager.SetDisconnectReason(connection, L0DisconnectReason.NotSpecified);
            bool callConnectOK = this.wlanManager.Connect(connection);
            this.logger.Log(TraceLevel.Info, "WLan-Connect(3): callConnectOK = {0}; ", callConnectOK.ToString());

            if (!callConnectOK)
            {
               this.logger.Log(TraceLevel.Info, "WLan-Connect(4): exit => error;");
               return;
            }

            // The lookup follows a successful Connect only, so the post-connect step never runs
            // for a failed call.
            Session session = this.GetSession(connection); 
            if (session != null)
            {
                this.logger.Log(TraceLevel.Info, "WLan-Connect(5): session.State = {0}; connection.Status = {1}", session.State, connection.Status);
                session.RunPostConnect();
            }

            this.logger.Log(TraceLevel.Info, "WLan-Connect(6): exit => success;"); 
        }

        /// <summary>
        /// Order matters. ConnectionBreaking records the disconnect reason and moves the session to
        /// Release, with its pre-disconnect step, before the connect reason is reset to
        /// UnknownCause, an established VPN is disconnected and the WLAN manager disconnects. A
        /// null connection is ignored.
        /// </summary>
        internal void InternalDisconnect(IWlanConnection connection,  L0DisconnectReason reason)
        {
            if (connection == null)
            {
                return;
            }

            ConnectionBreaking(connection,  reason);
            connection.SetConnectReason(ConnectReason.UnknownCause);

            if(this.vpnHandler.VpnConnectionIsEstablished)
            {
                this.vpnHandler.DisconnectVpn();
            }

            this.wlanManager.Disconnect(connection);
        }

        /// <summary>
        /// Looks only at the first WLAN session in the list. That session stays when its connection
        /// object is still reported and is Established or Connecting. It is removed and
        /// deinitialized when its connection is reported with any other status or is not reported
        /// at all. Returns true when there was nothing to remove, otherwise the result of
        /// RemoveSession.
        /// </summary>
        private bool RemoveObsoleteWLanSessions(List<IWlanConnection> listWlanCon)
        {
            WlanSession oldWlanSession = this.GetWlanSession();
            if (oldWlanSession == null)
            {
                this.logger.Log(TraceLevel.Info, "RemoveObsoleteWLanSessions(): return => no WLanSession exists");
                return true;
            }

            foreach (IWlanConnection wlCon in listWlanCon)
            {
                if (oldWlanSession.WLanConnection == wlCon)
                {
                    if ((wlCon.Status == ConnectionStatus.Established) || (wlCon.Status == ConnectionStatus.Connecting))
                    {
                        this.logger.Log(TraceLevel.Info, "RemoveObsoleteWLanSessions(): return => no obsolete session found");
                        return true;
                    }
                    else
                    {
                        this.logger.Log(TraceLevel.Info, "RemoveObsoleteWLanSessions(): return => wrong connection.state; Session will be removed");
                        return RemoveSession(oldWlanSession);
                    }
                }
            }

            this.logger.Log(TraceLevel.Info, "RemoveObsoleteWLanSessions(): return => connection does not exist; Session will be removed");
            return RemoveSession(oldWlanSession);
        }

        /// <summary>
        /// Runs ConnectionUpdated for every reported WLAN connection. That call creates sessions
        /// for new established connections and promotes, drops or leaves existing ones. The method
        /// always returns true.
        /// </summary>
        private bool UpdateWLanSessions(List<IWlanConnection> listWlanCon)
        {
            foreach (IWlanConnection wlCon in listWlanCon)
            {
                this.ConnectionUpdated(wlCon);    // maybe new WLanSession
            }

            logger.Log(TraceLevel.Info, "UpdateWLanSessions(): return => ");
            return true;
        }

        /// <summary>
        /// ChangeRndisInterfaceTraits runs first on every relevant change. The removal pass runs
        /// before the update pass, so an obsolete session is gone before ConnectionUpdated looks
        /// connections up. Initialize and SetActiveState call this method with WlanInterfaceArrival
        /// to force a full pass.
        /// </summary>
        internal void HandleWlanManagerChanged(L2WlanManagerChange change)
        {
            // The text is built before the mask test so that the same prefix serves both the
            // success log and the error log.
            string info = "HandleWlanManagerChanged(" + change.ToString() + "): return => ";
            if ((change & RelevantWlanManagerChange) == 0)
            {
                return;
            }

            try
            {
                this.ChangeRndisInterfaceTraits("HandleWlanManagerChanged");

                List<IWlanConnection> listWlanCon = new List<IWlanConnection>();
                this.wlanManager.GetConnections(listWlanCon);

                this.RemoveObsoleteWLanSessions(listWlanCon);
                this.UpdateWLanSessions(listWlanCon);

                logger.Log(TraceLevel.Info, info);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, info + ex.ToString());
            }
        }

        /// <summary>
        /// For each WLAN session, finds the adapter whose Index equals the session's AdapterIndex
        /// and stores a new throughput sample on the session's connection: the adapter's byte
        /// counters, a sample number one above the connection's previous one, and the current tick
        /// count. Example: a previous sample numbered 4, with new counters of 1500 received and 260
        /// sent, yields sample 5 holding 1500 and 260. Sessions whose adapter is not in the list
        /// are left unchanged.
        /// </summary>
        internal void HandleNetworkAdaptersChanged(L1WlanDeviceAccessChange change)
        {
            if ((change & RelevantWlanDeviceAccessChange) == 0)
            {
                return;
            }

            try
            {
                lock (sessions)
                {
                    this.wlanDeviceAccess.GetAdapters(this.wlanAdapters);

                    for (int i = 0; i < this.sessions.Count; i++)
                    {
                        var wlanSession = this.sessions[i] as WlanSession;
                        if (wlanSession == null)
                        {
                            continue;
                        }

                        var adapterIndex = wlanSession.AdapterIndex;

                        for (var j = 0; j < this.wlanAdapters.Count; j++)
                        {
                            var adapter = this.wlanAdapters[j];
                            if (adapter.Index != adapterIndex)
                            {
                                continue;
                            }

                            // Only the first adapter with a matching index is used; both the null
                            // branch and the store end the inner loop with break.
                            var connection = wlanSession.Connection as IWlanConnection;
                            if (connection == null)
                            {
                                break; /*for*/
                            }

                            ThroughputSample throughput;
                            throughput.BytesReceived = (ulong)adapter.ReceivedBytes;
                            throughput.BytesTransmitted = (ulong)adapter.SentBytes;
                            // UpdateSessionWhenEstablished seeds Number with 0 when a WLAN session
                            // becomes Established, so the first sample taken here is numbered 1.
                            throughput.Number = connection.Throughput.Number + 1;
                            throughput.Timestamp = TickProvider.GetTickCount();
                            connection.SetThroughput(throughput);
                            break/*for*/;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Add and remove forward to the private delegate. Subscribers are reached only through
        /// AsyncUpdate, which hands the delegate to the delegate handler.
        /// </summary>
        internal event Action<SessionManagerChange> SessionManagerChanged
        {
            add
            {
                this.sessionManagerChanged += (value);
            }

            remove
            {
                this.sessionManagerChanged -= (value);
            }
        }

        /// <summary>
        /// Both connectivity getters run a connectivity check on the first session of the requested
        /// kind and then read the IP version support from its connection; Unknown is returned when
        /// no such session exists.
        /// </summary>
        public IPVersionSupport GetWwanConnectivity()
        {
            return this.CheckConnectivity(this.GetWwanSession());
        }

        public IPVersionSupport GetWlanConnectivity()
        {
            return this.CheckConnectivity(this.GetWlanSession());
        }

        private IPVersionSupport CheckConnectivity(Session session)
        {
            IPVersionSupport value = IPVersionSupport.Unknown;
            if (session != null)
            {
                session.ConnectivityCheck();
                value = session.Connection.IPVersionSupport;
            }

            return value;
        }

        /// <summary>
        /// Disconnects at most one session: the loop stops at the first session for which
        /// IsDisconnectedOnSignal called Disconnect. The sessions lock is held while that
        /// disconnect runs. Deinitialize uses this with the Shutdown reason.
        /// </summary>
        private void DisconnectOnSignal(L0DisconnectReason discReason)
        {
            this.logger.Log(TraceLevel.Info, "DisconnectOnSignal(): enter => DisconnectReason = {0}", discReason);
            lock (this.sessions)
            {
                foreach (var session in this.sessions)
                {
                    if (IsDisconnectedOnSignal(session, discReason))
                    {
                        this.logger.Log(TraceLevel.Info, "DisconnectOnSignal(): exit => Disconnect called");
                        return;
                    }
                }
            }

            logger.Log(TraceLevel.Info, "DisconnectOnSignal(): exit => no Disconnect called");
        }

        /// <summary>
        /// Only an Established WWAN session whose connect reason is not NotByMisalia is
        /// disconnected, with the given reason. LAN and WLAN sessions, sessions not yet
        /// established, and connections opened with reason NotByMisalia are left alone.
        /// </summary>
        private bool IsDisconnectedOnSignal(Session ses, L0DisconnectReason discReason)
        {
            if (!(ses is WwanSession))
            {
                this.logger.Log(TraceLevel.Info, "IsDisconnectedOnSignal(): return => false: not WwanSession");
                return false;
            }

            if (ses.Connection.Status != ConnectionStatus.Established)
            {
                this.logger.Log(TraceLevel.Info, "IsDisconnectedOnSignal(): return => false: not Established");
                return false;
            }

            if (ses.Connection.ConnectReason == ConnectReason.NotByMisalia)
            {
                this.logger.Log(TraceLevel.Info, "IsDisconnectedOnSignal(): return => false: Established outside MISALIA");
                return false;
            }

            ses.Disconnect(discReason);
            this.logger.Log(TraceLevel.Info, "IsDisconnectedOnSignal(): return => yes: Disconnect called");
            return true;
        }


        #endregion

        #region Start/Init/Deinit/Stop
        
        /// <summary>
        /// Builds empty lists and the routing table manager and leaves every collaborator null, so
        /// LinkToObjects and then Initialize must follow before any event is handled. Both wait
        /// handles start signaled, simChangeSeen starts true, and the first IsSimValid call is
        /// marked as still pending.
        /// </summary>
        internal SessionManager()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SESSION_MANAGER, "*Ses Mgr*");
            this.isInitialized = false;

            this.routingTableManager = new RoutingTableManager(this);

            this.lanConnections = new List<ILanConnection>();
            this.wlanAdapters = new List<IL1NetworkAdapter>();
            this.sessions = new List<Session>();

            this.multipleConnectionsEstablished = false;
            this.simChangeSeen = true;
            this.wisprLogoffWaitHandle = new ManualResetEvent(true);
            this.wisprLogoffFinished = new ManualResetEvent(true);

            this.alwaysBestConnected = null;
            this.delegateHandler = null;
            this.ipHelperApi = null;
            this.wlanDeviceAccess = null;
            this.wlanManager = null;
            this.serviceCommunicator = null;
            this.vpnHandler = null;
            this.lanManager = null;
            this.mobileCore = null;
            this.globalSettings = null; 

            this.wispRoamingLock = new object();
            this.wispRoamingFirstSimValidCall = true;
            this.wispRoamingCurrentSim = null;
        }

        /// <summary>
        /// Link to the Objects.
        /// </summary>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler, IWin32IphlpapiDll ipHelperApi, IL0ProcessToServiceCommunicator communicator, IL0GlobalSettings globalSettings, IL1WlanDeviceAccess wlanDeviceAccess, IWlanManager wlanManager, IAlwaysBestConnected alwaysBestConnected, IVpnHandlerEx vpnHandler, ILanManager lanManager, IMobileCore mobileCore)
        {
            // Every argument is checked before any field is assigned. A null argument therefore
            // throws ArgumentNullException and leaves all collaborator fields as they were.
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            if (ipHelperApi == null)
            {
                throw new ArgumentNullException("ipHelperApi");
            }

            if (communicator == null)
            {
                throw new ArgumentNullException("communicator");
            }

            if (globalSettings == null)
            {
                throw new ArgumentNullException("globalSettings");
            }

            if (wlanDeviceAccess == null)
            {
                throw new ArgumentNullException("wlanDeviceAccess");
            }

            if (wlanManager == null)
            {
                throw new ArgumentNullException("wlanManager");
            }

            if (alwaysBestConnected == null)
            {
                throw new ArgumentNullException("alwaysBestConnected");
            }

            if (vpnHandler == null)
            {
                throw new ArgumentNullException("vpnHandler");
            }

            if (lanManager == null)
            {
                throw new ArgumentNullException("lanManager");
            }

            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            this.delegateHandler = delegateHandler;
            this.ipHelperApi = ipHelperApi;
            this.serviceCommunicator = communicator;
            this.globalSettings = globalSettings;
            this.wlanDeviceAccess = wlanDeviceAccess;
            this.wlanManager = wlanManager;
            this.alwaysBestConnected = alwaysBestConnected;
            this.vpnHandler = vpnHandler;
            this.lanManager = lanManager;
            this.mobileCore = mobileCore;
            // Snapshot values. Later changes reach this manager only through UpdateSwitchingMode
            // and UpdateSpecialQosHandling.
            this.switchingMode = this.alwaysBestConnected.SwitchingMode;
            this.qosCheckEnabled = this.alwaysBestConnected.SpecialQosHandling;
            // nullSession is static, so each call replaces the instance seen by every user of the
            // field.
            nullSession = new Session(this, "NULL", "NULL", null);
        }

        /// <summary>
        /// Logs the change and lets the delegate handler invoke the current subscribers with it;
        /// delegateHandler must already be linked.
        /// </summary>
        private void AsyncUpdate(SessionManagerChange change)
        {
            this.logger.Log(TraceLevel.Info, string.Concat("Session manager is changed: ", change));
            this.delegateHandler.AsyncInvoke(this.sessionManagerChanged, change);
        }

        /// <summary>
        /// Turns a session's change flags into manager work. Several branches can fire for one
        /// value, in this order: the QoS notice, one PerformActions run for routing, WISPr or idle
        /// changes, clearing simChangeSeen, then the idle, WISPr and connectivity notices. Example:
        /// GotIdle | WISPrLoggedIn runs PerformActions once, then sends SessionActivityChange, then
        /// WISPrLoggedIn.
        /// </summary>
        private void HandleSessionChanged(SessionChange change)
        {
            if ((change & RELEVANT_SESSION_CHANGE) == 0)
            {
                return;
            }

            if ((change & SessionChange.QosWlanConnectionChange) != 0)
            {
                this.AsyncUpdate(SessionManagerChange.QosWlanConnectionChange);
            }

            if ((change & (SessionChange.RoutingTableChange | SessionChange.WISPrLoggedIn | SessionChange.WISPrWLanConnectAllowed | SessionChange.GotIdle)) != 0)
            {
                this.PerformActions();
            }

            if ((change & SessionChange.SimChangeProcessed) != 0)
            {
                // Cleared after the PerformActions branch above, so actions that filter on this
                // flag see the new value only on the next PerformActions run; UpdateSimChange sets
                // it again.
                this.simChangeSeen = false;
            }

            if ((change & SessionChange.GotIdle) != 0)
            {
                this.AsyncUpdate(SessionManagerChange.SessionActivityChange);
            }

            if ((change & SessionChange.WISPrWLanConnectAllowed) != 0)
            {
                this.AsyncUpdate(SessionManagerChange.WISPrWLanConnectAllowed);
            }

            if ((change & SessionChange.WISPrLoggedIn) != 0)
            {
                this.AsyncUpdate(SessionManagerChange.WISPrLoggedIn);
            }

            if ((change & SessionChange.ConnectivityChange) != 0)
            {
                this.AsyncUpdate(SessionManagerChange.ConnectivityChange);
            }
        }

        /// <summary>
        /// Sets the active state first, then clears any sessions, subscribes to SIM property
        /// changes and library changes, and runs one WLAN pass. isInitialized becomes true only at
        /// the end, so during these calls GetSession returns null and AddSession reports that no
        /// session was added. An exception is logged and leaves the flag false if it occurs before
        /// the assignment.
        /// </summary>
        internal void Initialize(bool notActive)
        {
            try
            {
                // The parameter is the inverse of active, so Initialize(false) asks for the active
                // state.
                SetActiveState(!notActive);

                sessions.Clear();
                mobileCore.UserProfileSimsPropertyChanged += UpdateSimChange;
                RegisterToCurrentLibraryInfoChanged();
                HandleWlanManagerChanged(L2WlanManagerChange.WlanInterfaceArrival);// update wwanMetric at start

                this.isInitialized = true;
                logger.Log(TraceLevel.Info, "Initialize(): return => OK; notActive: {0}", notActive);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "Initialize(): return => " + ex.ToString());
            }
        }

        /// <summary>
        /// Logs a warning that names the caller when the manager is not initialized, and returns
        /// the flag in either case.
        /// </summary>
        private bool IsInitialized(string functionName)
        {
            if (!this.isInitialized)
            {
                logger.Log(TraceLevel.Warning, functionName + "(): SessionManager is not initialized");
            }
            return this.isInitialized;
        }

        /// <summary>
        /// Does nothing unless the manager is initialized. It first disconnects at most one
        /// qualifying WWAN session with the Shutdown reason, then unsubscribes from SIM changes and
        /// deinitializes all sessions, and clears the flag last.
        /// </summary>
        internal void Deinitialize()
        {
            if (!this.IsInitialized("Deinitialize"))
            {
                return;
            }

            try
            {
                this.logger.Log(TraceLevel.Info, "Signal(): enter => Shutdown");
                DisconnectOnSignal(L0DisconnectReason.Shutdown);
 
                mobileCore.UserProfileSimsPropertyChanged -= UpdateSimChange;
                DeinitializeSessions();
                this.isInitialized = false;
                logger.Log(TraceLevel.Info, "Deinitialize(): done");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Deinitialize()");
            }
        }

        private void DeinitializeSessions()
        {
            // foreach instead of for-loop because all sessions will be removed
            var oldsessions = new List<Session>(sessions);

            // Enumerating the copy keeps the loop valid even if the list itself changes while a
            // session is deinitialized; Clear empties the list afterwards in any case.
            foreach (var session in oldsessions)
                session.Deinitialize();

            this.sessions.Clear();
        }

        /// <summary>
        /// notActive is the inverse of active, so notActive differing from active means the
        /// requested state already holds. Example: while active (notActive false),
        /// SetActiveState(true) returns at once. SetActiveState(false) flips to inactive and
        /// returns without touching routing. A later SetActiveState(true) flips back, runs a WLAN
        /// pass and restarts the matching actions.
        /// </summary>
        internal void SetActiveState(bool active)
        {
            if (notActive != active)
            {
                logger.Log(TraceLevel.Info, "SetActiveState(): return => OK; not changed; notActive: {0}", notActive);
                return;
            }

            notActive = !notActive;

            if (notActive)
            {
                //do not try to set routing table
                logger.Log(TraceLevel.Info, "SetActiveState(): return => OK; nothing to do; notActive: {0}", notActive);
                return;
            }

            logger.Log(TraceLevel.Info, "SetActiveState(): return => OK; notActive: {0}", notActive);
            HandleWlanManagerChanged(L2WlanManagerChange.WlanInterfaceArrival);
            PerformActions();
        }

        /// <summary>
        /// Returns the first session flagged as a VPN session, or null.
        /// </summary>
        private Session GetSessionVPN()
        {
            lock (this.sessions)
            {
                foreach (var session in this.sessions)
                {
                    if (session.IsVpnSession)
                    {
                        return session;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Public wrapper that returns the same lookup typed as the session interface.
        /// </summary>
        public ISession GetDefaultSession()
        {
               return GetDefaultSessionEx();
        }

        /// <summary>
        /// Returns the first session whose IsDefault holds. When sessions exist but none is
        /// default, it checks up to five times with 500 ms pauses, about 2.5 seconds in total, then
        /// logs a warning and returns null. An empty list returns null at once, and so does an
        /// inactive manager.
        /// </summary>
        private Session GetDefaultSessionEx()
        {
            using (new Tracer())
            {
                if (this.notActive)
                {
                    return null;
                }

                for (int i = 0; i < 5; ++i)
                {
                    if (this.sessions.Count <= 0)
                    {
                        break;
                    }

                    lock (this.sessions)
                    {
                        foreach (Session session in this.sessions)
                        {
                            if (session.IsDefault())
                            {
                                return session;
                            }
                        }
                    }

                    // The pause happens outside the lock, so other threads can change the sessions
                    // between the checks.
                    Thread.Sleep(500);
                }

                if (this.sessions.Count > 0)
                {
                    this.logger.Log(TraceLevel.Warning, "no Default-Session detected!!!");
                }

                return null;
            }
        }

        /// <summary>
        /// Applies the caller's predicate to each session and stops at the first match. The
        /// predicate runs while the sessions lock is held.
        /// </summary>
        public bool DoesSessionExist(SessionCriterion criterion)
        {
            lock (this.sessions)
            {
                foreach (var session in this.sessions)
                {
                    if (criterion(session))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Adds or reuses the session for the connection and marks it Establishing, with the
        /// current time and unknown routing, then lets PerformActions choose actions for that
        /// state. A null result from AddSession, which occurs before Initialize finishes or for an
        /// unknown connection type, only logs a warning.
        /// </summary>
        private void ConnectionEstablishing(IConnection connection)
        {
            this.logger.Log(TraceLevel.Verbose, "ConnectionEstablishing(): enter");
            Session session = AddSession(connection);
            if (session == null)
            {
                this.logger.Log(TraceLevel.Warning, "ConnectionEstablishing(): exit => warning: newSession == null");
                return;
            }
            session.State = SessionState.Establishing;
            session.Establishing = DateTime.Now;
            session.Routing = SessionRouting.Unknown;
            PerformActions();
            this.logger.Log(TraceLevel.Verbose, "ConnectionEstablishing(): exit");
        }

        /// <summary>
        /// Like the other WWAN callbacks here, it returns silently before Initialize and logs
        /// exceptions instead of throwing them.
        /// </summary>
        internal void WwanConnectionEstablishing(IWwanConnection wwanConnection, bool requestedExternally)
        {
            try
            {
                if (!this.isInitialized)
                {
                    return; // nothing to do 
                }

                using (new Tracer())
                {
                    this.ConnectionEstablishing(wwanConnection);
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Ensures that a session exists for the WWAN connection even when no establishing call
        /// came first. It then marks the session Established with unknown routing, runs its
        /// post-connect step and PerformActions, all under the lock. The route and binding
        /// adjustment runs before the null check.
        /// </summary>
        internal void WwanConnectionEstablished(IWwanConnection wwanConnection)
        {
            try
            {
                if (!this.isInitialized)
                {
                    return; // nothing to do 
                }

                this.ChangeRndisInterfaceTraits("WwanConnectionEstablished");

                this.logger.Log(TraceLevel.Verbose, "WwanConnectionEstablished(): enter");
                if (wwanConnection == null)
                {
                    this.logger.Log(TraceLevel.Warning, "WwanConnectionEstablished(): exit => error: wwanConnection == null");
                    return;
                }

                Session session = GetSession(wwanConnection);
                if (session == null)
                {
                    session = AddSession(wwanConnection);
                    if (session == null)
                    {
                        logger.Log(TraceLevel.Error, "WwanConnectionEstablished(): exit => error: session == null");
                        return;
                    }
                }

                lock (this.sessions)
                {
                    session.State = SessionState.Established;
                    session.Routing = SessionRouting.Unknown;
                    session.RunPostConnect();
                    this.PerformActions();
                }

                logger.Log(TraceLevel.Verbose, "WwanConnectionEstablished(): exit");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Records the disconnect reason; when the given reason is NotSpecified, the reason is
        /// derived from the selected connection instead. It then moves the session to Release,
        /// stamps the time, runs the pre-disconnect step and PerformActions. A connection without a
        /// session only gets its reason set.
        /// </summary>
        private void ConnectionBreaking(IConnection connection, L0DisconnectReason reason)
        {
            using (new Tracer())
            {
                if (reason != L0DisconnectReason.NotSpecified)
                {
                    this.SetDisconnectReason(connection, reason);
                }
                else
                {
                    this.SetDisconnectReason(connection);
                }

                lock (this.sessions)
                {
                    var session = GetSession(connection);
                    if (session == null)
                    {
                        return;
                    }

                    session.State = SessionState.Release;
                    //after the session is on release it may be possible that a new seesion with the same connectionname is created
                    session.Breaking = DateTime.Now;
                    session.RunPreDisconnect();
                    this.PerformActions();
                }
            }
        }

        /// <summary>
        /// WLAN reasons go through the WLAN manager and WWAN reasons go onto the connection itself;
        /// LAN and other connections get no reason.
        /// </summary>
        private void SetDisconnectReason(IConnection connection, L0DisconnectReason reason)
        {
            IWlanConnection wlanCon = connection as IWlanConnection;
            if (wlanCon != null)
            {
                this.wlanManager.SetDisconnectReason(wlanCon, reason);
            }
            else
            {
                var wwan = connection as IWwanConnection;
                if (wwan != null)
                {
                    wwan.SetDisconnectReason(reason);
                }
            }
        }

        /// <summary>
        /// Passing NotSpecified makes ConnectionBreaking derive the reason from the connection last
        /// passed to SelectedConnectionUpdated.
        /// </summary>
        internal void WwanConnectionBreaking(IWwanConnection wwanConnection, bool requestedExternally)
        {
            try
            {
                if (!this.isInitialized)
                {
                    return; // nothing to do 
                }

                L0DisconnectReason reason = L0DisconnectReason.NotSpecified;
                ConnectionBreaking(wwanConnection, reason);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Creates the session when the connection is already Established, then adjusts route
        /// metrics and binding order for the quickstart library.
        /// </summary>
        internal void WwanConnectionAdded(IWwanConnection wwanConnection)
        {
            try
            {
                if (!this.isInitialized)
                {
                    logger.Log(TraceLevel.Info, "WwanConnectionAdded(): return => not initialized; nothing done");
                    return; // nothing to do 
                }

                this.ConnectionAdded(wwanConnection);
                ChangeRndisInterfaceTraits("WwanConnectionAdded");                
                logger.Log(TraceLevel.Info, "WwanConnectionAdded(): return => OK");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }


        /// <summary>
        /// Acts only when mobile core reports the current library as the quickstart one. It raises
        /// the WWAN metric, makes WLAN the default interface when a WLAN session exists, and moves
        /// the RNDIS binding path behind the WLAN interface. The three steps run in this order
        /// whatever the earlier ones returned; their results appear only in the log.
        /// </summary>
        internal  void ChangeRndisInterfaceTraits(string callingFunctionName)
        {
            if (!IsQuickstartSdkCurrentSdk())
            {
                logger.Log(TraceLevel.Info, "ChangeRndisInterfaceTraits(): return => not QUICKSTART SDK; nothing to do.");
                return;
            }
            logger.Log(TraceLevel.Info, "lock: ChangeRndisInterfaceTraits()");
            SetWwanMetricArbitraryHigh();
            SetWlanMetricBelowWwan();
            SetUpInterfaceBindingOrder();

            logger.Log(TraceLevel.Info, "ChangeRndisInterfaceTraits(): return => OK; triggered by => " + callingFunctionName);
        }

        /// <summary>
        /// Resolves the current WWAN device's adapter GUID to a network interface and its IPv4
        /// index, asks the routing table manager to set metric 200 on that index, and then applies
        /// the routing table. A false return from ChangeMetric is treated as no change needed, so
        /// nothing is applied. Each missing step returns false with a log entry.
        /// </summary>
        private bool SetWwanMetricArbitraryHigh()
        {
            var guid = GetGuidCurrentWwan();
            if (guid == Guid.Empty)
            {
                logger.Log(TraceLevel.Info, "SetWwanMetricArbitraryHigh(): return => guid == Guid.Empty");
                return false;
            }

            var nic = GetNic(guid);
            if (nic == null)
            {
                logger.Log(TraceLevel.Info, "SetWwanMetricArbitraryHigh(): return => nic == null");
                return false;
            }

            var index = GetNicIndex(nic);
            // GetNicIndex returns 0 when the interface has no IP or IPv4 properties, so 0 means no
            // usable index here.
            if (index == 0)
            {
                logger.Log(TraceLevel.Info, "SetWwanMetricArbitraryHigh(): return => NicIndex == 0");
                return false;
            }

            if (!this.routingTableManager.ChangeMetric(index, 200)) // nothing to do
            {
                logger.Log(TraceLevel.Info, "SetWwanMetricArbitraryHigh(): return => routing metric not changed.");
                return false;
            }
             
            bool callOK = this.routingTableManager.CallChangeRoutingTable();
            
            if (!callOK)
            {
                logger.Log(TraceLevel.Warning, "SetWwanMetricArbitraryHigh(): return => error: routingTableManager.CallService()");
                return false;
            }

            logger.Log(TraceLevel.Info, "SetWwanMetricArbitraryHigh(): return => OK");
            return true;
        }

        /// <summary>
        /// Needs a positive WLAN interface index and an existing WLAN session. Unless WLAN is
        /// already the default interface, it sets the WLAN adapter index on the routing table
        /// manager, calls SetWLanMetricToBest with 10 and applies the table. It then checks up to
        /// ten times, 500 ms apart (about five seconds), whether WLAN has become the default
        /// interface.
        /// </summary>
        private bool SetWlanMetricBelowWwan()
        {
            long wlanAdapterIndex = 0;
            if (!LoadWlanInterfaceIndex(ref wlanAdapterIndex))
            {
                logger.Log(TraceLevel.Warning, "SetWlanMetricBelowWwan(): return => warrning: WLAN adapter index couldn't be determined");
                return false;
            }

            if (GetWlanSession() == null)
            {
                logger.Log(TraceLevel.Warning, "SetWlanMetricBelowWwan(): return => true: Wlan-Sesson doesn't exist");
                return false;
            }

            // If WLAN is already the default interface, nothing is changed and the method reports
            // success. Otherwise the metric is set.
            if (this.routingTableManager.IsDefInterface((uint)wlanAdapterIndex))
            {
                this.logger.Log(TraceLevel.Info, "SetWlanMetricBelowWwan(): return => true: success;");
                return true;
            }

            this.routingTableManager.WlanAdapterIndex = (uint)wlanAdapterIndex;
            this.routingTableManager.SetWLanMetricToBest( 10 );
            bool callOK = this.routingTableManager.CallChangeRoutingTable();
            
            if (!callOK)
            {
                logger.Log(TraceLevel.Warning, "SetWlanMetricBelowWwan(): return => error: routingTableManager.CallService()");
                return false;
            }

            // check new metric was successfully applied
            for (int i = 0; i < 10; i++)
            {
                if (this.routingTableManager.IsDefInterface((uint)wlanAdapterIndex))
                {
                    this.logger.Log(TraceLevel.Info, "SetWlanMetricBelowWwan(): return => true: success;");
                    return true;
                }
                Thread.Sleep(500);
            }

            logger.Log(TraceLevel.Warning, "SetWlanMetricBelowWwan(): return => false: WLAN not default connection");
            return false;
        }

        /// <summary>
        /// Reads the flag from mobile core on every call, so a library switch takes effect on the
        /// next adjustment; OnCurrentLibraryInfoChanged triggers such an adjustment.
        /// </summary>
        private bool IsQuickstartSdkCurrentSdk()
        {
            var val = mobileCore.CurrentLibraryIsQuickstart;
            if (val)
            {
                this.logger.Log(TraceLevel.Info, "IsQuickstartSdkCurrentSdk(): return => true: QUICKSTART SDK");
                return true;
            }

            this.logger.Log(TraceLevel.Info, "IsQuickstartSdkCurrentSdk(): return => false: no QUICKSTART SDK");
            return false;
        }

        /// <summary>
        /// Without a non-empty WLAN GUID nothing changes; otherwise MoveRndisBindingPathAfter is
        /// called on the service communicator with that GUID.
        /// </summary>
        private void SetUpInterfaceBindingOrder()
        {
            Guid wlanGuid = System.Guid.Empty;
            if (!LoadWlanInterfaceGUID(ref wlanGuid))
            {
                logger.Log(TraceLevel.Warning, "SetUpInterfaceBindingOrder(): return => warrning: no Wlan GUID determined");
                return;
            }

            this.serviceCommunicator.MoveRndisBindingPathAfter(wlanGuid);
            logger.Log(TraceLevel.Info, "SetUpInterfaceBindingOrder(): return => success: binding-order adjusted");
        }

        /// <summary>
        /// Takes the GUID from the WLAN manager's current interface. Returns false when there is no
        /// interface or its UniqueId is Guid.Empty; in the second case guid has already been
        /// overwritten with the empty value.
        /// </summary>
        private bool LoadWlanInterfaceGUID(ref Guid guid)
        {
            IWlanInterface wlanInterface = this.wlanManager.GetCurrentInterface();
            if (wlanInterface == null)
            {
                this.logger.Log(TraceLevel.Warning, "GetWlanInterfaceGUID(): return => warning: wlanInterface == null");
                return false;
            }

            guid = wlanInterface.UniqueId;
            if (guid.Equals(Guid.Empty))
            {
                logger.Log(TraceLevel.Warning, "GetWlanInterfaceGUID(): return => warning: guid == Guid.Empty");
                return false;
            }

            this.logger.Log(TraceLevel.Info, "GetWlanInterfaceGUID(): return => success: Guid = " + guid.ToString("B"));
            return true;
        }

        /// <summary>
        /// An index of 0 or below counts as no index; wlanIndex is still overwritten with that
        /// value before false is returned.
        /// </summary>
        private bool LoadWlanInterfaceIndex(ref long wlanIndex)
        {
            IWlanInterface wlanInterface = wlanManager.GetCurrentInterface();
            if (wlanInterface == null)
            {
                logger.Log(TraceLevel.Warning, "LoadWlanInterfaceIndex(): return => warning: wlanInterface == null");
                return false;
            }

            wlanIndex = wlanInterface.Index;
            if (wlanIndex <= 0)
            {
                logger.Log(TraceLevel.Warning, "LoadWlanInterfaceIndex(): return => warning: wlanIndex = " + wlanIndex.ToString());
                return false;
            }

            logger.Log(TraceLevel.Info, "LoadWlanInterfaceIndex(): return => success: wlanIndex = " + wlanIndex.ToString());
            return true;
        }

        /// <summary>
        /// Returns the adapter's IPv4 interface index, or 0 when either property object is missing;
        /// callers treat 0 as failure.
        /// </summary>
        private uint GetNicIndex(NetworkInterface nic)
        {
            // GetIPProperties: conversion from Id (guid) to index
            IPInterfaceProperties ipProp = nic.GetIPProperties();
            if (ipProp == null)
            {
                return 0;
            }

            IPv4InterfaceProperties v4Prop = ipProp.GetIPv4Properties();
            if (v4Prop == null)
            {
                return 0;
            }

            uint index = (uint)v4Prop.Index;
            logger.Log(TraceLevel.Info, "NetworkAdapterIndex =  {0}", index.ToString());
            return index;
        }

        private NetworkInterface GetNic(Guid guid)
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            if (nics == null)
            {
                return null;
            }

            for (int i = 0; i < nics.Length; i++)
            {
                // Each Id is parsed as a Guid for the comparison; the Guid constructor throws
                // FormatException for text that is not in a GUID format.
                Guid nicGuid = new Guid(nics[i].Id);

                if (nicGuid.Equals(guid))
                {
                    return nics[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the adapter id of mobile core's current device. Guid.Empty stands for no device or
        /// no id, and SetWwanMetricArbitraryHigh stops on that value.
        /// </summary>
        internal Guid GetGuidCurrentWwan()
        {

            IL2CoreDeviceInfo coreDevInfo = this.mobileCore.CurrentDeviceInfo;
            if (coreDevInfo == null)
            {
                logger.Log(TraceLevel.Warning, "GetGuidCurrentWwan(): return => warning: guid can not be determined; Wans.Current == null");
                return Guid.Empty;
            }

            Guid guid = coreDevInfo.NetAdapterId;
            if (guid == System.Guid.Empty)
            {
                logger.Log(TraceLevel.Warning, "GetGuidCurrentWwan(): return => warning: guid is empty");
                return Guid.Empty;
            }

            logger.Log(TraceLevel.Info, "GetGuidCurrentWwan(): return => success: Guid = " + guid);
            return guid;
        }

        /// <summary>
        /// Reruns ChangeRndisInterfaceTraits, which reads the quickstart flag from mobile core
        /// rather than from this callback's arguments.
        /// </summary>
        private void OnCurrentLibraryInfoChanged(string libraryName, bool libraryIsQuickstart)
        {
            this.logger.Log(TraceLevel.Info, "{0}: current library changed to {1}",
                nameof(OnCurrentLibraryInfoChanged),
                libraryName);
            
            ChangeRndisInterfaceTraits("OnCurrentLibraryInfoChanged");
        }

        /// <summary>
        /// Subscribed from Initialize, which makes library switches re-run the metric and binding
        /// adjustment.
        /// </summary>
        private void RegisterToCurrentLibraryInfoChanged()
        {
            this.mobileCore.CurrentLibraryInfoChanged += this.OnCurrentLibraryInfoChanged;
            this.logger.Log(TraceLevel.Info, "{0}: return => OK",
                nameof(RegisterToCurrentLibraryInfoChanged));
        }

        /// <summary>
        /// Each of these three lookups returns the first session of its type in list order, or
        /// null. With two sessions of one type, only the earlier one is ever returned.
        /// </summary>
        internal WwanSession GetWwanSession()
        {
            lock (this.sessions)
            {
                foreach (var session in this.sessions)
                {
                    var wwanSession = session as WwanSession;
                    if (wwanSession != null)
                    {
                        return wwanSession;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// RemoveObsoleteWLanSessions, SetWlanMetricBelowWwan and GetWlanConnectivity all use this
        /// lookup, so they all act on the same first WLAN session.
        /// </summary>
        internal WlanSession GetWlanSession()
        {
            lock (this.sessions)
            {
                foreach (var session in this.sessions)
                {
                    var wlanSession = session as WlanSession;
                    if (wlanSession != null)
                    {
                        return wlanSession;
                    }
                }
            }

            return null;
        }

        internal LanSession GetLanSession()
        {
            lock (this.sessions)
            {
                foreach (var session in this.sessions)
                {
                    var lanSession = session as LanSession;
                    if (lanSession != null)
                    {
                        return lanSession;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a session only for a valid, Established connection; if a session already exists,
        /// AddSession returns it and it is stamped again. The session becomes Established with
        /// unknown routing. When this leaves more than one session Established, every session's
        /// routing is reset to Unknown so it is determined again. Example: one Established WWAN
        /// session plus a new LAN connection gives a count of 2, all routings become Unknown, and
        /// PerformActions runs. Invalid WWAN connection or profile exceptions are logged at Info
        /// level, others at Error.
        /// </summary>
        internal void ConnectionAdded(IConnection connection)
        {
            string connectionName = string.Empty;
            try
            {
                // Name can be null; the empty default keeps the log text valid.
                if (connection.Name != null)
                {
                    connectionName = connection.Name;
                }

                string logInfo = "ConnectionAdded('" + connectionName + "'): return => ";

                if (!connection.IsValidObject)
                {
                    this.logger.Log(TraceLevel.Warning, logInfo + "error: connection not valid");
                    return;
                }

                if (connection.Status != ConnectionStatus.Established)
                {
                    logger.Log(TraceLevel.Verbose, logInfo + "session not added: connect not established!");
                    return;
                }

                var newSession = this.AddSession(connection);
                if (newSession == null)
                {
                    this.logger.Log(TraceLevel.Error, logInfo + "error: newSession = null");
                    return;
                }

                lock (this.sessions)
                {
                    this.UpdateSessionWhenEstablished(newSession);
                    newSession.Routing = SessionRouting.Unknown;

                    // The flag is recomputed before the reset here, so routing is reset whenever
                    // two or more sessions are Established after this addition.
                    this.multipleConnectionsEstablished = this.AreMultipleConnectionsEstablished();
                    if (this.multipleConnectionsEstablished)
                    {
                        this.ResetRoutingInformation();
                    }

                    this.PerformActions();
                    this.logger.Log(TraceLevel.Verbose, logInfo + "success: session added");
                }
            }
            catch (InvalidWwanConnection)
            {
                this.logger.Log(
                    TraceLevel.Info, "ConnectionAdded('{0}'): exit => wwan-connection is invalid", connectionName);
            }
            catch (InvalidWwanConnectionProfile)
            {
                this.logger.Log(
                    TraceLevel.Info, "ConnectionAdded('{0}'): exit => wwan-connection profile is invalid", connectionName);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex, "ConnectionAdded('" + connectionName + "'): exit)");
            }
        }

        /// <summary>
        /// Guarded like the other WWAN callbacks; the status-driven update runs in
        /// ConnectionUpdated.
        /// </summary>
        internal void WwanConnectionUpdated(IWwanConnection wwanConnection)
        {
            try
            {
                if (!this.isInitialized)
                {
                    return; // nothing to do 
                }
                ConnectionUpdated(wwanConnection);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Takes the session out of the list under the lock, and deinitializes it after that lock
        /// block, only if it was actually present. A null session counts as success and a session
        /// not in the list as failure.
        /// </summary>
        private bool RemoveSession(Session session)
        {
            if (session == null)
            {
                return true;
            }

            bool found;
            lock (this.sessions)
            {
                found = this.sessions.Remove(session);
            }

            if (found)
            {
                session.Deinitialize();
                session = null;
            }

            return found;
        }

        /// <summary>
        /// Decides by connection status. With no session yet, ConnectionAdded runs. Connecting
        /// changes nothing. Any status other than Established marks the session Broken, removes it
        /// and reruns actions. Established with a session already Established changes nothing;
        /// otherwise the session is promoted. Example: a session in Establishing whose connection
        /// now reports Established is promoted, the Established count is recomputed and
        /// PerformActions runs.
        /// </summary>
        private void ConnectionUpdated(IConnection connection)
        {
            lock (this.sessions)
            {
                if (!connection.IsValidObject)
                {
                    this.logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => no action: connection object not valid");
                    return;
                }

                var oldSession = this.GetSession(connection);
                if (oldSession == null)
                {
                    this.logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => no session found: ConnectionAdded() called");
                    this.ConnectionAdded(connection);
                    return;
                }

                if (connection.Status == ConnectionStatus.Connecting)
                {
                    this.logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => no action: connection.Status == Connecting");
                    return;
                }

                if (connection.Status != ConnectionStatus.Established)
                {
                    oldSession.State = SessionState.Broken;
                    oldSession.Broken = DateTime.Now;
                    oldSession.Routing = SessionRouting.Unknown;
                    this.RemoveSession(oldSession);

                    // Routing is reset when the flag was set before the removal, that is when
                    // several sessions were established; the flag is recomputed afterwards.
                    // ConnectionAdded uses the reverse order and resets when the new count is
                    // above one.
                    if (this.multipleConnectionsEstablished)
                    {
                        this.ResetRoutingInformation();
                    }

                    this.multipleConnectionsEstablished = this.AreMultipleConnectionsEstablished();
                    this.PerformActions();
                    this.logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => connection.Status != Established; session removed");
                    return;
                }

                if (oldSession.State == SessionState.Established)
                {
                    this.logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => no action: oldSession.State == Established");
                    return;
                }

                this.UpdateSessionWhenEstablished(oldSession);
                oldSession.Routing = SessionRouting.Unknown;
                this.multipleConnectionsEstablished = this.AreMultipleConnectionsEstablished();
                if (this.multipleConnectionsEstablished)
                {
                    this.ResetRoutingInformation();
                }

                logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => UpdateSession performed");
                this.PerformActions();
            }
        }

        /// <summary>
        /// Guarded like the other WWAN callbacks; the removal itself runs in ConnectionRemoved.
        /// </summary>
        internal void WwanConnectionRemoved(IWwanConnection wwanConnection)
        {
            try
            {
                if (!this.isInitialized)
                {
                    return; // nothing to do 
                }
                ConnectionRemoved(wwanConnection);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Marks the connection's session Broken and removes and deinitializes it. If several
        /// sessions were established beforehand, routing is reset; then the flag is recomputed and
        /// actions run again. An unknown connection only logs a warning. A failed removal is
        /// logged, but the remaining steps still run.
        /// </summary>
        private void ConnectionRemoved(IConnection connection)
        {
            try
            {
                lock (this.sessions)
                {
                    this.logger.Log(TraceLevel.Verbose, "ConnectionRemoved(): enter");
                    Session oldSession = this.GetSession(connection);
                    if (oldSession == null)
                    {
                        this.logger.Log(TraceLevel.Warning, "ConnectionRemoved(): exit => oldSession == null");
                        return;
                    }
                    oldSession.State = SessionState.Broken;
                    oldSession.Broken = DateTime.Now;
                    oldSession.Routing = SessionRouting.Unknown;

                    this.logger.Log(TraceLevel.Verbose, "ConnectionRemoved(): {0}", oldSession);

                    if (!RemoveSession(oldSession))
                    {
                        this.logger.Log(TraceLevel.Error, "ConnectionRemoved(): exit => sessions.Remove: error");
                    }

                    if (multipleConnectionsEstablished)
                    {
                        this.ResetRoutingInformation();
                    }
                    multipleConnectionsEstablished = this.AreMultipleConnectionsEstablished();
                    this.PerformActions();
                    this.logger.Log(TraceLevel.Verbose, "ConnectionRemoved(): exit => success");
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Replaces the mode that IsAppropriateAction compares against and reruns PerformActions,
        /// so actions filtered on the new mode can start; ignored before Initialize.
        /// </summary>
        internal void UpdateSwitchingMode(SwitchingBehaviourMode mode)
        {
            try
            {
                if (!this.isInitialized)
                {
                    return; // nothing to do 
                }
                using (new Tracer())
                {
                    switchingMode = mode;
                    PerformActions();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Rereads the QoS flag from alwaysBestConnected and reruns PerformActions, which switches
        /// between the QoS check actions and ResetQosCheck; ignored before Initialize.
        /// </summary>
        internal void UpdateSpecialQosHandling()
        {
            try
            {
                if (!this.isInitialized)
                {
                    return; // nothing to do 
                }

                this.qosCheckEnabled = alwaysBestConnected.SpecialQosHandling;
                PerformActions();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        // callback registered at the mobile core, called when a SIM setting of the user profile changed
        private void UpdateSimChange(object notUsed, PropertyChangedEventArgs e)
        {
            try
            {
                // A missing event argument or an empty property name ends the handler without any
                // log entry.
                if (e == null || string.IsNullOrEmpty(e.PropertyName))
                    return;

                string propName = e.PropertyName;
                logger.Log(TraceLevel.Info, "UpdateSimChange: PropertyName={0} enter", propName);
                // Three property changes count as a SIM change: IsCurrent when no current SIM
                // remains, and CurrentIsVerified or OwnNumber while the current SIM is verified.
                // Each of them sets simChangeSeen and reruns actions; every other property is only
                // logged.
                if ((propName == "IsCurrent" && mobileCore.CurrentSimInfo == null) || // property changed when remvoed no current sim left
                     (propName == "CurrentIsVerified" && MisaliaSettings.Profile.Sims.CurrentIsVerified) || // property changed from !sim.isverified to isverified
                     (propName == "OwnNumber" && MisaliaSettings.Profile.Sims.CurrentIsVerified)) // property msisdn changed of the user profile
                {
                    logger.Log(TraceLevel.Info, "UpdateSimChange: PerformActions()");
                    this.simChangeSeen = true;
                    PerformActions(); 
                }
                logger.Log(TraceLevel.Info, "UpdateSimChange: PropertyName={0} exit", propName);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex.ToString());
            }
        }


        /// <summary>
        /// Returns the existing session for the connection if there is one. Otherwise it creates
        /// the session, lets PrepareSession build its actions before the session enters the list,
        /// appends it and subscribes HandleSessionChanged. The final lookup returns null while the
        /// manager is not initialized, because GetSession then finds nothing; the new session still
        /// stays in the list and stays subscribed.
        /// </summary>
        private Session AddSession(IConnection connection)
        {
            lock (this.sessions)
            {
                Session session = this.GetSession(connection);
                if (session != null)
                {
                    this.logger.Log(TraceLevel.Info, "AddSession(): return => old session: {0}", session);
                    return session;
                }
                session = CreateSession(connection);
                if (session == null)
                {
                    this.logger.Log(TraceLevel.Info, "AddSession(): return => new session = null");
                    return null;
                }
                this.PrepareSession(session);
                this.sessions.Add(session);
                session.SessionChanged += this.HandleSessionChanged;
                if (this.GetSession(connection) == null)
                {
                    this.logger.Log(TraceLevel.Warning, "AddSession(): return => new session not added");
                    return null;
                }

                this.logger.Log(TraceLevel.Info, "AddSession(): return => new session({0}): {1}", this.sessions.Count, session);
                return session;
            }
        }

        /// <summary>
        /// The type tests run in the order LAN, WLAN, WWAN, so an object that implements several
        /// connection interfaces gets the first matching session type. Any other type yields null
        /// and an error log entry.
        /// </summary>
        private Session CreateSession(IConnection connection)
        {
            var lanConnection = connection as ILanConnection;
            if (lanConnection != null)
            {
                this.logger.Log(TraceLevel.Info, "CreateSession(): return => LanSession() called");
                return new LanSession(this, lanConnection.Name, lanConnection);
            }

            var wlanConnection = connection as IWlanConnection;
            if (wlanConnection != null)
            {
                this.logger.Log(TraceLevel.Info, "CreateSession(): return => WlanSession() called");
                return new WlanSession(this, wlanConnection.Name, wlanConnection);
            }

            var wwanConnection = connection as IWwanConnection;
            if (wwanConnection != null)
            {
                this.logger.Log(TraceLevel.Info, "CreateSession(): return => WwanSession() called");
                return new WwanSession(this, wwanConnection.Name, wwanConnection);
            }

            var connectionType = connection.GetType();
            this.logger.Log(TraceLevel.Error, "CreateSession(): return => error: wrong connection type => {0}", connectionType);
            return null;
        }

        /// <summary>
        /// Builds the action list once per session. All result slots start as Performable. Flags
        /// decide which actions exist: with performABC, LAN and WLAN get the anchor check,
        /// QoS-capable WLAN adds the QoS chain, WISPr WLAN adds intranet detection and
        /// SetRoutingTable, and other WLAN gets a browser action. VPN or corporate settings can
        /// then remove anchor and browser steps. DetermineRouting is always added.
        /// </summary>
        private void PrepareSession(Session session)
        {
            using (new Tracer())
            {
                SessionActionResults results;
                results.determineRoutingResult = ExtremelySimpleActionResult.Performable;
                results.checkAnchorPoint1Result = CheckAnchorPointResult.Performable;
                results.checkAnchorPoint2Result = CheckAnchorPointResult.Performable;
                results.skipAnchorPoint2Result = SimpleActionResult.Performable;
                results.openBrowserResult = SimpleActionResult.Performable;
                results.checkIntranetResult = CheckIntranetResult.Performable;
                results.setRoutingTableResult = SetRoutingTableResult.Performable;
                results.resetRoutingTableResult = ExtremelySimpleActionResult.Performable;
                results.checkQosHighResult = CheckQosResult.Performable;
                results.checkQosLowResult = CheckQosResult.Performable;
                results.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
                results.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;
                results.resetQosCheckResult = ExtremelySimpleActionResult.Performable;

                session.SetActionResults(results);

                List<SessionAction> actions = new List<SessionAction>();

                bool anchor1Present = false;
                bool anchor2Present = false;
                bool qosPresent = false;
                bool openBrowserPresent = false;
                bool detectIntranet = false;
                bool additionalVpn = false;

                // performABC holds when the configured method is AlwaysBestConnected. Without it,
                // no anchor, QoS or browser flag is ever set, so every session gets
                // DetermineRouting only.
                bool performABC = alwaysBestConnected.AbcMethod == AbcMethodType.AlwaysBestConnected;

                ILanConnection lanConnecion = session.Connection as ILanConnection;
                IWlanConnection wlanConnection = session.Connection as IWlanConnection;
                IWwanConnection wwanConnection = session.Connection as IWwanConnection;

                if (lanConnecion != null)
                {
                    if (performABC)
                    {
                        anchor1Present = true;
                        additionalVpn = false;
                    }
                }
                else if (wlanConnection != null)
                {
                    if (performABC)
                    {
                        anchor1Present = true;

                        // A QoS-capable WLAN connection enables both the QoS check chain and
                        // SetRoutingTable, and the session takes its QoS settings from the ABC
                        // profile.
                        if (wlanConnection is IQosWlanConnection)
                        {
                            anchor2Present = true;
                            qosPresent = true;

                            session.MainQosInfo = OpcoSettings.Profile.AlwaysBestConnected.Qos;
                        }

                        IL2WlanConnectionProfile wlanProfile = wlanConnection.Profile;
                        if (wlanProfile != null)
                        {
                            // A WISPr connection turns on intranet detection, which removes the
                            // browser action just below and keeps the anchor check in the VPN case
                            // further down.
                            bool isWispr = wlanConnection.IsWisprConnection();
                            if (isWispr)
                            {
                                detectIntranet = true;
                                qosPresent = true;

                                session.MainWisprInfo = OpcoSettings.Profile.AlwaysBestConnected.Wispr;
                            }

                            additionalVpn = wlanProfile.AutoVpn;
                        }

                        openBrowserPresent = !detectIntranet;
                        if (openBrowserPresent)
                        {
                            session.OpenBrowserUrl = OpcoSettings.Profile.AlwaysBestConnected.WLanOpenBrowserUrl;
                        }
                    }
                }
                else if (wwanConnection != null)
                {
                    // For WWAN only the profile's AutoVpn is read; WWAN sessions get no anchor,
                    // QoS or browser flag.
                    var wwanProfile = wwanConnection.Profile;
                    additionalVpn = wwanProfile.AutoVpn;
                }

                if (performABC)
                {
                    // National is true when the method is Advanced and the connection is not
                    // roaming. The national settings are therefore used at home, and the
                    // international ones while roaming.
                    bool national = alwaysBestConnected.AbcMethod == AbcMethodType.AlwaysBestConnected
                        && (alwaysBestConnected.IsRoaming != true) ? true : false;

                    RoamingSpecificDef specific = national
                        ? OpcoSettings.Profile.AlwaysBestConnected.National
                        : OpcoSettings.Profile.AlwaysBestConnected.International;

                    // An empty anchor server in the chosen settings turns off both the anchor
                    // check and the browser. Otherwise a planned browser action forces the anchor
                    // check on, and OpenBrowser below then carries a NoAccess result for the
                    // second anchor point.
                    if (string.IsNullOrEmpty(specific.AnchorPoint1.Server))
                    {
                        anchor1Present = false;
                        openBrowserPresent = false;
                    }
                    else if (openBrowserPresent)
                    {
                        anchor1Present = true;
                    }
                }

                bool corporate = MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint;
                // With performABC and a corporate anchor point, additionalVpn follows the
                // corporate-scenario setting. Otherwise an AutoVpn profile drops the browser and,
                // unless intranet detection is on, the anchor check too. Example: a non-WISPr WLAN
                // with AutoVpn and a configured anchor server ends with neither, so only
                // DetermineRouting, plus SetRoutingTable and the QoS chain when the connection is
                // QoS-capable, is added.
                if (performABC && corporate)
                {
                    bool corporateScenario = MisaliaSettings.Profile.ABC.InCorporateScenario;

                    additionalVpn = corporateScenario;
                }
                else if (additionalVpn)
                {
                    openBrowserPresent = false;
                    if (!detectIntranet)
                    {
                        anchor1Present = false;
                    }
                }

                SessionAction action;

                // Added for every session; it applies to Established sessions with Unknown
                // routing, which is the routing that every add, update and reset sets.
                action = new SessionAction(SessionActionType.DetermineRouting, SessionState.Established, SessionRouting.Unknown);
                action.determineRoutingResult = ExtremelySimpleActionResult.Performable;
                actions.Add(action);

                if (qosPresent)
                {
                    // SetRoutingTable applies to Established sessions with routing Nothing or
                    // Default, and through its filter only while more than one session is
                    // Established.
                    action = new SessionAction(SessionActionType.SetRoutingTable, SessionState.Established, SessionRouting.Nothing | SessionRouting.Default);
                    action.setRoutingTableResult = SetRoutingTableResult.Performable;
                    action.multipleConnectionsEstablished = true;
                    actions.Add(action);
                }

                // The anchor trio starts with CheckAnchorPoint1. The two later actions differ only
                // in the first-check result they carry: Error for CheckAnchorPoint2, and Access or
                // NoAccess for SkipAnchorPoint2.
                if (anchor1Present)
                {
                    action = new SessionAction(SessionActionType.CheckAnchorPoint1,
                        SessionState.Established, SessionRouting.Default);
                    action.checkAnchorPoint1Result = CheckAnchorPointResult.Performable;
                    actions.Add(action);

                    action = new SessionAction(SessionActionType.CheckAnchorPoint2,
                        SessionState.Established, SessionRouting.Default);
                    action.checkAnchorPoint2Result = CheckAnchorPointResult.Performable;
                    action.checkAnchorPoint1Result = CheckAnchorPointResult.Error;
                    actions.Add(action);

                    action = new SessionAction(SessionActionType.SkipAnchorPoint2,
                        SessionState.Established, SessionRouting.Default);
                    action.skipAnchorPoint2Result = SimpleActionResult.Performable;
                    action.checkAnchorPoint1Result = CheckAnchorPointResult.Access | CheckAnchorPointResult.NoAccess;
                    actions.Add(action);
                }

                // In the QoS chain, the check and recheck actions require qosCheckEnabled true;
                // the High pair needs Qos routing, and the Low pair Default or Either routing.
                // Each recheck carries the ReCheck result of its check. ResetQosCheck requires
                // qosCheckEnabled false and Default or Qos routing, and carries every QoS result
                // slot with NoneOf and AtLeast added.
                if (anchor2Present)
                {
                    action = new SessionAction(
                        SessionActionType.CheckQosHigh, SessionState.Established, SessionRouting.Qos);
                    action.checkQosHighResult = CheckQosResult.Performable;
                    action.qosCheckEnabled = true;
                    actions.Add(action);

                    action = new SessionAction(
                        SessionActionType.ReCheckQosHigh, SessionState.Established, SessionRouting.Qos);
                    action.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
                    action.checkQosHighResult = CheckQosResult.ReCheck;
                    action.qosCheckEnabled = true;
                    actions.Add(action);

                    action = new SessionAction(
                        SessionActionType.CheckQosLow, SessionState.Established, SessionRouting.Default);
                    action.checkQosLowResult = CheckQosResult.Performable;
                    action.qosCheckEnabled = true;
                    actions.Add(action);

                    action = new SessionAction(
                        SessionActionType.ReCheckQosLow, SessionState.Established, SessionRouting.Either);
                    action.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;
                    action.checkQosLowResult = CheckQosResult.ReCheck;
                    action.qosCheckEnabled = true;
                    actions.Add(action);

                    action = new SessionAction(
                        SessionActionType.ResetQosCheck, SessionState.Established, SessionRouting.Default | SessionRouting.Qos);
                    action.resetQosCheckResult = ExtremelySimpleActionResult.Performable;
                    action.checkQosHighResult = CheckQosResult.Performable | CheckQosResult.NoneOf | CheckQosResult.AtLeast;
                    action.reCheckQosHighResult = ExtremelySimpleActionResult.Performable | ExtremelySimpleActionResult.NoneOf | ExtremelySimpleActionResult.AtLeast;
                    action.checkQosLowResult = CheckQosResult.Performable | CheckQosResult.NoneOf | CheckQosResult.AtLeast;
                    action.reCheckQosLowResult = ExtremelySimpleActionResult.Performable | ExtremelySimpleActionResult.NoneOf | ExtremelySimpleActionResult.AtLeast;
                    action.qosCheckEnabled = false;
                    actions.Add(action);
                }

                // OpenBrowser needs Default routing. When the anchor check exists, it also carries
                // NoAccess as the result for the second anchor point.
                if (openBrowserPresent)
                {
                    action = new SessionAction(SessionActionType.OpenBrowser,
                        SessionState.Established, SessionRouting.Default);
                    action.openBrowserResult = SimpleActionResult.Performable;
                    if (anchor1Present)
                    {
                        action.checkAnchorPoint2Result = CheckAnchorPointResult.NoAccess;
                    }
                    actions.Add(action);
                }

                session.Actions = actions;
            }

            this.logger.Log(TraceLevel.Info, "PrepareSession() return => ");
        }

        /// <summary>
        /// Starts one background thread for each action that passes IsAppropriateAction and whose
        /// startable AutoResetEvent can be taken without waiting. Taking the event resets it, so
        /// the same action cannot start again until the event is signaled. Nothing starts while the
        /// manager is inactive. Callers often already hold the sessions lock, which the re-entrant
        /// monitor permits.
        /// </summary>
        private void PerformActions()
        {
            if (notActive)
            {
                return;
            }

            lock (this.sessions)
            {
                foreach (Session session in this.sessions)
                {
                    foreach (var sessionAction in session.Actions)
                    {
                        if (!this.IsAppropriateAction(session, sessionAction))
                        {
                            continue;
                        }
                        // A timeout of 0 only tests the event and takes it if it is set; the call
                        // never blocks.
                        if (!sessionAction.startable.WaitOne(0, false))
                        {
                            logger.Log(TraceLevel.Info, "PerformActions() => no by WaitOne; actionType: {0}", sessionAction.actionType);
                            continue;
                        }

                        Thread thread = new Thread(PerformingAction);
                        thread.IsBackground = true;
                        thread.Name = "ACT_" + session.Type + "_" + sessionAction.actionType;
                        // The array order of session, action type and event must match the
                        // unpacking in PerformingAction.
                        thread.Start(new object[3] { session, sessionAction.actionType, sessionAction.startable });
                    }
                }
            }
        }

        /// <summary>
        /// Lists the switching mode and the three flags that drive action filtering; sessions and
        /// collaborators are not included.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder(128);
            sb.Append("type:").Append(this.GetType());
            sb.Append("; switchingMode:").Append(this.switchingMode);
            sb.Append("; multipleConnectionsEstablished:").Append(this.multipleConnectionsEstablished);
            sb.Append("; qosCheckEnabled:").Append(this.qosCheckEnabled);
            sb.Append("; simChangeSeen:").Append(this.simChangeSeen);
            sb.Append(";");
            return sb.ToString();
        }

        /// <summary>
        /// The session's own check runs first. Each of the four optional filters on the action is
        /// then compared with the manager's value only when it has a value, so a null filter never
        /// rejects. Example: CheckQosHigh has qosCheckEnabled true and is rejected while the
        /// manager's flag is false; ResetQosCheck, filtered on false, is accepted in that case.
        /// </summary>
        private bool IsAppropriateAction(Session session, SessionAction action)
        {
            var logInfo = "IsAppropriateAction(): actionType: " + action.actionType + ": return => ";

            if (!session.IsAppropriateAction(action))
            {
                return false;
            }

            if (action.switchingMode.HasValue)
            {
                if (action.switchingMode != switchingMode)
                {
                    this.logger.Log(TraceLevel.Info, logInfo + "no by switchingMode");
                    return false;
                }
            }

            if (action.multipleConnectionsEstablished.HasValue)
            {
                if (action.multipleConnectionsEstablished != multipleConnectionsEstablished)
                {
                    this.logger.Log(TraceLevel.Info, logInfo + "no by multipleConnectionsEstablished");
                    return false;
                }
            }

            if (action.qosCheckEnabled.HasValue)
            {
                if (action.qosCheckEnabled != qosCheckEnabled)
                {
                    this.logger.Log(TraceLevel.Info, logInfo + "no by qosCheckEnabled");
                    return false;
                }
            }

            if (action.simChangeSeen.HasValue)
            {
                if (action.simChangeSeen != simChangeSeen)
                {
                    this.logger.Log(TraceLevel.Info, logInfo + "no by simChangeSeen");
                    return false;
                }
            }

            this.logger.Log(TraceLevel.Info, logInfo + "yes");
            return true;
        }

        /// <summary>
        /// Thread body started by PerformActions. It unpacks its arguments, lets the session run
        /// the action with its startable event, then rescans all sessions so that one finished
        /// action can start the next. An exception is logged and ends the thread without that
        /// rescan.
        /// </summary>
        private void PerformingAction(Object parameter)
        {
            object[] args = (object[])parameter;
            Session session = (Session)args[0];
            SessionActionType actionType = (SessionActionType)args[1];
            AutoResetEvent startable = (AutoResetEvent)args[2];

            try
            {
                session.PerformingAction(actionType, startable);
                PerformActions();
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, "PerformingAction() => {0}, actionType: {1}, restartable: {2}", session, actionType, startable);
                this.logger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Matches by reference, since == on interface-typed values compares object identity;
        /// sessions with a null connection are skipped. Returns null before Initialize and for a
        /// null connection.
        /// </summary>
        private Session GetSession(IConnection connection)
        {
            if (!this.IsInitialized("GetSession"))
            {
                return null;
            }

            if (connection == null)
            {
                return null;
            }

            lock (this.sessions)
            {
                foreach (Session session in this.sessions)
                {
                    if (session.Connection != null && session.Connection == connection)
                    {
                        return session;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Counts only Established sessions; Establishing, Release and Broken ones do not count.
        /// Example: Established, Establishing, Established gives 2, so the result is true.
        /// </summary>
        private bool AreMultipleConnectionsEstablished()
        {
            uint connectionNr = 0;

            lock (this.sessions)
            {
                foreach (var session in this.sessions)
                {
                    if (session.State == SessionState.Established)
                    {
                        connectionNr++;
                    }
                }
            }

            return connectionNr > 1;
        }

        /// <summary>
        /// Sets routing to Unknown on every session so that DetermineRouting can run again; each
        /// caller already holds the sessions lock.
        /// </summary>
        private void ResetRoutingInformation()
        {
            foreach (var session in this.sessions)
            {
                session.Routing = SessionRouting.Unknown;
            }
        }

        /// <summary>
        /// Marks the session Established with the current time. For a WLAN session it also reads
        /// the current WLAN adapter's byte counters and stores them as sample number 0, the
        /// baseline that HandleNetworkAdaptersChanged counts up from. A missing connection,
        /// interface or adapter leaves the throughput unchanged.
        /// </summary>
        private void UpdateSessionWhenEstablished(Session session)
        {
            string logInfo = "UpdateSessionWhenEstablished(" + session.Name + "): return => ";

            session.State = SessionState.Established;
            session.Established = DateTime.Now;

            WlanSession wlSession = session as WlanSession;
            if (wlSession == null)
            {
                logger.Log(TraceLevel.Info, logInfo + "not WLanSession");
                return;
            }
            IWlanConnection wlanCon = wlSession.Connection as IWlanConnection;

            IWlanInterface wlint = wlanManager.GetCurrentInterface();

            if ((wlanCon == null) || (wlint == null))
            {
                logger.Log(TraceLevel.Warning, logInfo + "wrong WLAN");
                return;
            }

            var adapter = this.wlanDeviceAccess.GetAdapter(wlint.UniqueId);
            if (adapter == null)
            {
                logger.Log(TraceLevel.Warning, logInfo + "wrong adapter");
                return;
            }

            var recv = adapter.ReceivedBytes;
            var sent = adapter.SentBytes;
            ThroughputSample throughput;
            throughput.BytesReceived = (ulong)recv;
            throughput.BytesTransmitted = (ulong)sent;
            throughput.Number = 0;
            throughput.Timestamp = TickProvider.GetTickCount();
            wlanCon.SetThroughput(throughput);

            logger.Log(TraceLevel.Info, logInfo + "success");
        }

        /// <summary>
        /// Stores the connection that ConnectionBreaking later uses as the new connection when it
        /// derives a reason; null is stored too and then yields the Manager reason.
        /// </summary>
        internal void SelectedConnectionUpdated(IConnection connection)
        {
            try
            {
                if (!this.isInitialized)
                {
                    return; // nothing to do 
                }
                using (new Tracer())
                {
                    selectedConnection = connection;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Derives the reason against the connection last given to SelectedConnectionUpdated.
        /// </summary>
        private void SetDisconnectReason(IConnection connection)
        {
            SetReasonForDisconnecting(connection, selectedConnection);
        }

        // Callback as ConnectionManager WhenEstablishing [ define Disconnect Reason ]
        public void SetReasonForDisconnecting(IConnection oldConnection, IConnection newConnection)
        {
            using (new Tracer())
            {
                // Only WLAN and WWAN connections get a reason. For an old WLAN connection: no new
                // connection gives Manager, LAN gives TakeLanConnections, and WWAN gives
                // TakeRemoteConnections. A WLAN with the same profile name gives Manager, and one
                // with another name gives PreferredWlanPresent or NewPublicWlanDetected, chosen by
                // the new profile's Preferred flag. A missing profile or any other type gives
                // NotSpecified.
                IWlanConnection oldWlanCon = oldConnection as IWlanConnection;
                IWwanConnection oldWwanCon = oldConnection as IWwanConnection;
                if ((oldWlanCon == null) && (oldWwanCon == null))
                {
                    return;
                }

                ILanConnection newLanCon = newConnection as ILanConnection;
                IWlanConnection newWlanCon = newConnection as IWlanConnection;
                IWwanConnection newWwanCon = newConnection as IWwanConnection;

                if (oldWlanCon != null)
                {
                    if (newConnection == null)
                    {
                        this.wlanManager.SetDisconnectReason(oldWlanCon, L0DisconnectReason.Manager);
                        return;
                    }

                    L0DisconnectReason reason;
                    if (newLanCon != null)
                    {
                        reason = L0DisconnectReason.TakeLanConnections;
                    }
                    else if (newWwanCon != null)
                    {
                        reason = L0DisconnectReason.TakeRemoteConnections;
                    }
                    else if (newWlanCon == null)
                    {
                        reason = L0DisconnectReason.NotSpecified;
                    }
                    else
                    {
                        var oldProfile = oldWlanCon.Profile;
                        var newProfile = newWlanCon.Profile;
                        if (newProfile == null)
                        {
                            reason = L0DisconnectReason.NotSpecified;
                        }
                        else
                        {
                            if (oldProfile != null)
                            {
                                if (oldProfile.Name == newProfile.Name)
                                {
                                    reason = L0DisconnectReason.Manager;
                                }
                                else
                                {
                                    reason = newProfile.Preferred ? L0DisconnectReason.PreferredWlanPresent : L0DisconnectReason.NewPublicWlanDetected;
                                }
                            }
                            else
                            {
                                reason = L0DisconnectReason.NotSpecified;
                            }
                        }
                    }

                    this.wlanManager.SetDisconnectReason(oldWlanCon, reason);
                    return;
                }

                // Old WWAN connection: no new connection or another WWAN gives Manager, and LAN
                // gives TakeLanConnections. A WLAN gives PreferredWlanPresent when the
                // connection's own Preferred is true and NewPublicWlanDetected otherwise, with a
                // null Preferred counting as false.
                if (newConnection == null)
                {
                    oldWwanCon.SetDisconnectReason(L0DisconnectReason.Manager);
                    return;
                }

                {
                    L0DisconnectReason reason;
                    if (newLanCon != null)
                    {
                        reason = L0DisconnectReason.TakeLanConnections;
                    }
                    else if (newWwanCon != null)
                    {
                        reason = L0DisconnectReason.Manager;
                    }
                    else if (newWlanCon == null)
                    {
                        reason = L0DisconnectReason.NotSpecified;
                    }
                    else if (newWlanCon.Preferred ?? false)
                    {
                        reason = L0DisconnectReason.PreferredWlanPresent;
                    }
                    else
                    {
                        reason = L0DisconnectReason.NewPublicWlanDetected;
                    }
                    oldWwanCon.SetDisconnectReason(reason);
                }
            }
        }

        #endregion

        #region WISPr roaming

        /// <summary>
        /// The very first call runs the long check before the short one and discards its answer;
        /// the long check allows up to nine one-second pauses each for the SIM and for its own
        /// number. Every call then returns the result of a short check without pauses. The lock
        /// keeps concurrent callers from interleaving these steps.
        /// </summary>
        public bool IsSimValid()
        {
            lock (this.wispRoamingLock)
            {
                if (this.wispRoamingFirstSimValidCall)
                {
                    this.wispRoamingFirstSimValidCall = false;
                    this.IsSimValid(10, 10);
                }

                return this.IsSimValid(1, 1);
            }
        }

        /// <summary>
        /// The WLAN manager's preparation hook runs before InternalConnect.
        /// </summary>
        public void Connect(IWlanConnection wlanConnection, ConnectReason reason)
        {
            this.wlanManager.BeforeConnect(wlanConnection, reason);
            this.InternalConnect(wlanConnection, reason);
        }

        /// <summary>
        /// The WLAN manager's before and after hooks bracket InternalDisconnect.
        /// </summary>
        public void Disconnect(IWlanConnection wlanConnection, L0DisconnectReason reason)
        {
            this.wlanManager.BeforeDisconnect(wlanConnection, reason);
            this.InternalDisconnect(wlanConnection, reason);
            this.wlanManager.AfterDisconnect(wlanConnection);
        }

        /// <summary>
        /// Blocks until wisprLogoffFinished is set or the timeout in milliseconds elapses. Because
        /// the event starts set, the call returns at once unless the event has been reset.
        /// </summary>
        internal void WaitUntilFinished(int millisecondsTimeout)
        {
            using (new Tracer(millisecondsTimeout))
            {
                this.wisprLogoffFinished.WaitOne(millisecondsTimeout, false);
            }
        }

        // simLoops >= ownNumberLoops
        private bool IsSimValid(int simLoops, int ownNumberLoops)
        {
            // LastResult starts at Succeeded and is overwritten by the first failing check, in
            // this order: no SIM, empty IMSI, empty own number.
            WispRoaming.LastResult = WlanSessionResult.Succeeded;

            if (!this.LoadCurrentSim(simLoops))
            {
                WispRoaming.LastResult = WlanSessionResult.SimIsEmpty;
                return false;
            }

            if (string.IsNullOrEmpty(this.wispRoamingCurrentSim.Imsi))
            {
                logger.Log(TraceLevel.Warning, "IsSimValid(): SIM.IMSI is empty!");
                WispRoaming.LastResult = WlanSessionResult.SimImsiIsEmpty;
                return false;
            }

            if (!this.LoadOwnNumber(ownNumberLoops))
            {
                WispRoaming.LastResult = WlanSessionResult.SimOwnNumberIsEmpty;
                return false;
            }

            logger.Log(TraceLevel.Info, "IsSimValid(): SIM is valid. {0}", this.wispRoamingCurrentSim);
            return true;
        }

        /// <summary>
        /// Reads the current SIM and, while it is null, reads it again after a one-second pause
        /// until loops reads have been made: loops 10 allows up to nine pauses, loops 1 none. If
        /// the SIM is still null, mobile core's last known SIM is used. The result stays in
        /// wispRoamingCurrentSim for WisprLogin.
        /// </summary>
        private bool LoadCurrentSim(int loops)
        {
            int sleep = 1;
            this.wispRoamingCurrentSim = mobileCore.CurrentSimInfo;
            while ((this.wispRoamingCurrentSim == null) && (sleep < loops))
            {
                logger.Log(TraceLevel.Verbose, "LoadCurrentSim(): SIM is empty! {0}", sleep);
                Thread.Sleep(1000);
                sleep++;
                this.wispRoamingCurrentSim = mobileCore.CurrentSimInfo;
            }

            if (this.wispRoamingCurrentSim == null)
            {
                this.wispRoamingCurrentSim = this.mobileCore.GetLastSimInfo();
            }

            if (this.wispRoamingCurrentSim == null)
            {
                logger.Log(TraceLevel.Warning, "LoadCurrentSim(): return => false: SIM is empty!");
                return false;
            }

            logger.Log(TraceLevel.Info, "LoadCurrentSim(): return => true: SIM is not empty.");
            return true;
        }

        /// <summary>
        /// Needs wispRoamingCurrentSim to be loaded. It checks that SIM's Msisdn, with a one-second
        /// pause between checks, allowing up to ownNumberLoops minus one pauses.
        /// </summary>
        private bool LoadOwnNumber(int ownNumberLoops)
        {
            int sleep = 1;
            while (String.IsNullOrEmpty(wispRoamingCurrentSim.Msisdn) && (sleep < ownNumberLoops))
            {
                logger.Log(TraceLevel.Info, "LoadOwnNumber(): SIM.MSISDN(OwnNumber) is empty! {0}", sleep);
                Thread.Sleep(1000);
                sleep++; 
            }

            if (String.IsNullOrEmpty(wispRoamingCurrentSim.Msisdn))
            {
                logger.Log(TraceLevel.Warning, "LoadOwnNumber(): SIM.MSISDN(OwnNumber) is empty!");
                return false;
            }

            logger.Log(TraceLevel.Info, "LoadOwnNumber(): SIM.MSISDN(OwnNumber) is not empty.");
            return true;
        }

        /// <summary>
        /// Passes the SIM loaded by the latest IsSimValid call; before any such call the field is
        /// still null from the constructor.
        /// </summary>
        internal bool WisprLogin(Galrotro.Base.Contracts.IL0OpcoWlanWispr myData)
        {
            return WispRoaming.WisprLogin(myData, this.wispRoamingCurrentSim);
        }
  
        #endregion
    }
}
