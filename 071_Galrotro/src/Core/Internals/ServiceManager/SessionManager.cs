/*
 * Keeps the list of network sessions, at most one per LAN, WLAN or WWAN connection object, and
 * drives each session's table of actions as connections appear, change and vanish. Change
 * notifications from the LAN manager, WLAN manager, WLAN device access and WWAN callbacks feed
 * ConnectionAdded, ConnectionUpdated, ConnectionBreaking and ConnectionRemoved. These change
 * sessions under a lock on the sessions list and then call PerformActions. PerformActions starts
 * each suitable, free session action on its own background thread, and each finished action calls
 * PerformActions again, so actions chain into one another. LinkToObjects has to run before
 * Initialize, because nearly every path uses the linked managers, and many entry points do nothing
 * until Initialize sets isInitialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Net.NetworkInformation;

using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Platform.OPCO;

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// Keeps all sessions.
    /// </summary>
    internal class SessionManager : ISessionManager, IL2SessionManager
    {
        /// <summary>
        /// Changes of the LAN manager the session manager is interested in.
        /// </summary>
        private const LanManagerChange RelevantLanChange = LanManagerChange.ConnectionsAdded | LanManagerChange.ConnectionsRemoved;
        /// <summary>
        /// Changes of the WLAN manager the session manager is interested in.
        /// </summary>
        private const L2WlanManagerChange RelevantWlanManagerChange = L2WlanManagerChange.ConnectionsAdded | L2WlanManagerChange.ConnectionsRemoved | L2WlanManagerChange.ConnectionsUpdated;
        /// <summary>
        /// Changes of the WLAN device the session manager is interested in.
        /// </summary>
        private const L1WlanDeviceAccessChange RelevantWlanDeviceAccessChange = L1WlanDeviceAccessChange.AdaptersAdded | L1WlanDeviceAccessChange.AdaptersRemoved;
        /// <summary>
        /// Changes of the session the session manager is interested in.
        /// </summary>
        private const SessionChange RELEVANT_SESSION_CHANGE = SessionChange.QosWlanConnectionChange 
                | SessionChange.RoutingTableChange 
                | SessionChange.QosTimerInvoked 
                | SessionChange.SimChangeProcessed
                | SessionChange.GotIdle
                | SessionChange.WISPrWLanConnectAllowed
                | SessionChange.WISPrLoggedIn
                | SessionChange.ConnectivityChange
                | SessionChange.WisprRetryTimerInvoked;

        /// <summary>
        /// Collaborators assigned by LinkToObjects. The constructor sets them to null and they stay
        /// null until linking, so code paths that reach them, such as HandleWlanManagerChanged with
        /// wlanManager, need linking to have happened first.
        /// </summary>
        internal IL0DelegateHandler delegateHandler;
        internal IWin32IphlpapiDll ipHelperApi;
        internal IL0ProcessToServiceCommunicator serviceCommunicator;
        internal IL1WlanDeviceAccess wlanDeviceAccess;
        internal IAlwaysBestConnected alwaysBestConnected;
        internal IVpnHandlerEx vpnHandler;
        internal IWlanManager wlanManager;
        internal ILanManager lanManager;
        internal IGlobalWifi globalWifi;
        internal IMobileCore mobileCore;

        /// <summary>
        /// Handles the routing-table work for this manager. It is constructed with this instance,
        /// answers IsRouted and IsDefInterface, and applies metric changes through
        /// CallChangeRoutingTable.
        /// </summary>
        internal readonly RoutingTableManager routingTableManager;
        /// <summary>
        /// Created as a ManualResetEvent in the signaled state, so a wait on it passes at once
        /// until something resets it.
        /// </summary>
        internal readonly EventWaitHandle wisprLogoffWaitHandle;
        /// <summary>
        /// WaitUntilFinished blocks on this event. It starts signaled, so that wait returns
        /// immediately until the event is reset.
        /// </summary>
        internal readonly ManualResetEvent wisprLogoffFinished;

        /// <summary>
        /// Backing delegate for SessionManagerChanged. It is raised only through AsyncUpdate, which
        /// hands it to the delegate handler for asynchronous invocation.
        /// </summary>
        private event Action<SessionManagerChange> sessionManagerChanged;
        private readonly Logger logger;
        /// <summary>
        /// Scratch list reused by HandleLanManagerChanged. It is filled from the LAN manager, and
        /// then every connection that already has a session is struck from it, so what remains is
        /// the set of LAN connections that are new.
        /// </summary>
        private readonly List<ILanConnection> lanConnections;
        /// <summary>
        /// Adapter list refreshed from the WLAN device access on each relevant adapter change and
        /// searched by adapter index to build throughput samples.
        /// </summary>
        private readonly List<IL1NetworkAdapter> wlanAdapters;
        /// <summary>
        /// All live sessions, at most one per connection object, because AddSession returns the
        /// existing session for a known connection. The list is also the lock object. The lock is
        /// re-entrant, so helpers that lock it can be called from code that already holds it.
        /// </summary>
        private readonly List<Session> sessions;
        /// <summary>
        /// When true, PerformActions starts nothing and GetDefaultSessionEx returns null. It is
        /// toggled only through SetActiveState.
        /// </summary>
        private bool notActive;
        /// <summary>
        /// Last connection reported by SelectedConnectionUpdated. SetDisconnectReason compares a
        /// breaking connection against it to derive a disconnect reason.
        /// </summary>
        private IConnection selectedConnection;
        /// <summary>
        /// Current switching mode, copied from alwaysBestConnected at linking and replaced by
        /// UpdateSwitchingMode. An action that names a switching mode is admitted only when it
        /// matches this value.
        /// </summary>
        private SwitchingBehaviourMode switchingMode;
        /// <summary>
        /// True while more than one session is Established. It is recomputed after each add, update
        /// and removal, and SetRoutingTable actions require it to be true.
        /// </summary>
        private bool multipleConnectionsEstablished;
        /// <summary>
        /// Mirror of alwaysBestConnected.SpecialQosHandling. The QoS check actions require it to be
        /// true, and the ResetQosCheck action requires it to be false.
        /// </summary>
        private bool qosCheckEnabled;
        /// <summary>
        /// Starts true. UpdateSimChange sets it on a relevant SIM property change, and
        /// HandleSessionChanged clears it when a session reports SimChangeProcessed. Actions that
        /// carry a simChangeSeen value are filtered against it.
        /// </summary>
        private bool simChangeSeen;
        /// <summary>
        /// Set at the end of a successful Initialize and cleared by Deinitialize. GetSession and
        /// GetGlobalWiFiSession return null while it is false.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Shared placeholder session named NULL with no connection, created anew on every
        /// LinkToObjects call. Because the field is static, all instances see the most recently
        /// created one.
        /// </summary>
        public static Session nullSession;
        /// <summary>
        /// True when the default session is Established. Otherwise it falls back to the VPN session
        /// and asks the routing table manager whether that session's adapter index and IPv4 address
        /// are routed. With neither session it is false. GetDefaultSessionEx can wait about 2.5 s,
        /// so reading this property can block for that long too.
        /// </summary>
        public bool NetworkConnected
        {
            get
            {
                Session session = GetDefaultSessionEx();
                if (session != null && session.State == SessionState.Established)
                {
                    return true;
                }       
                session = GetSessionVPN();
                if (session == null)
                {
                    return false;
                }
                return routingTableManager.IsRouted(session.AdapterIndex, session.IPv4Address);
            }
        }
        /// <summary>
        /// ShowProgressbar and HideProgressbar raise these events synchronously on the calling
        /// thread, after checking for subscribers.
        /// </summary>
        private event MisaliaAction<bool, Il2SessionManagerChange> onShowProgressbar;
        private event Action<Il2SessionManagerChange> onHideProgressbar;
        /// <summary>
        /// IsGlobalWiFiRegistationNeeded polls for a subscriber to this event for up to about 10 s
        /// before raising it.
        /// </summary>
        private event MisaliaAction onGlobalWiFiRegistrationNeeded;

        #region handle changed events (from process to service communicator)
        /// <summary>
        /// Handles changes of the LAN manager.
        /// </summary>
        /// <param name="change">Change of the LAN manager.</param>
        internal void HandleLanManagerChanged(LanManagerChange change)
        {
            // Bitwise filter so that only additions or removals pass. For example,
            // ConnectionsAdded shares a bit with the mask and goes on, while a change carrying
            // neither bit gives 0 and returns at once.
            if ((change & RelevantLanChange) == (LanManagerChange)0)
            {
                return;
            }

            try
            {
                // The whole reconciliation runs under the sessions lock, so other threads cannot
                // add or remove sessions between the comparison and the add and remove calls.
                // Matching is by reference: each LAN session's connection is looked up in the
                // fresh list and struck from it when present. Example: with sessions for A and C
                // and a manager report of A and B, A is struck, C's session is removed, and B is
                // left over and added.
                lock (sessions)
                {
                    // Update LAN connection list.
                    lanManager.GetConnections(lanConnections);

                    // Remove obsolete connections.
                    for (int i = 0; i < sessions.Count; )
                    {
                        ILanConnection connection; 

                        connection = sessions[i].Connection as ILanConnection;
                        if (connection == null)
                        {
                            ++i;
                            continue;
                        }

                        bool found;

                        found = false;
                        // Every occurrence of the connection is removed, not just the first, so a
                        // connection listed twice cannot reach the new-connection pass.
                        for (int j = 0; j < lanConnections.Count; )
                        {
                            if (connection == lanConnections[j])
                            {
                                found = true;
                                lanConnections.RemoveAt(j);
                            }
                            else
                            {
                                ++j;
                            }
                        }
                        // The index i advances only on a match. When ConnectionRemoved drops
                        // sessions[i], the next session moves into that slot and is examined on
                        // the next pass.
                        if (!found)
                        {
                            ConnectionRemoved(connection);
                        }
                        else
                        {
                            ++i;
                        }
                    }

                    // Handle new connections.
                    foreach (ILanConnection newConnection in lanConnections)
                    {
                        // ConnectionAdded ignores connections that are invalid or not yet
                        // Established, so a new LAN connection gets a session here only once it
                        // reports Established.
                        ConnectionAdded(newConnection);
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed, so the sessions may be only partly reconciled
                // until the next LAN change.
                logger.Log(TraceLevel.Error, exc.ToString());
            }
        }
        /// <summary>
        /// Connects to the given connection.
        /// </summary>
        /// <param name="connection">The connection to connect to.</param>
        /// <param name="reason">The reason why the connection shall be gone.</param>
        internal void InternalConnect(IWlanConnection connection, ConnectReason reason)
        {
            // Connection-first sequence: the session is added or reused and put into Establishing
            // before the WLAN manager is asked to connect. The connect reason is stamped on the
            // connection and the disconnect reason is reset to 0.
            logger.Log(TraceLevel.Info, "WLan-Connect(1): enter;");
            if (connection == null)
            {
                logger.Log(TraceLevel.Warning, "WLan-Connect(2): exit => error; connection == null");
                return;
            }
            ConnectionEstablishing(connection);
            connection.ConnectReason = reason;
            connection.DisconnectReason = 0;
            bool callConnectOK;
            callConnectOK = wlanManager.Connect(connection);
            logger.Log(TraceLevel.Info, "WLan-Connect(3): callConnectOK = {0}; ", callConnectOK.ToString());
            // A refused connect request returns here, and the session added by
            // ConnectionEstablishing stays in the list in Establishing state.
            if (!callConnectOK)
            {
                logger.Log(TraceLevel.Info, "WLan-Connect(4): exit => error;");
                return;
            }
            Session session;
            // After an accepted request, the session's post-connect step runs right away.
            // GetSession returns null before initialization, and in that case the step is skipped.
            session = GetSession(connection);
            if (session != null)
            {
                logger.Log(TraceLevel.Info, "WLan-Connect(5): session.State = {0}; connection.Status = {1}", session.State, ((IL2WlanConnection)connection).Status);
                session.RunPostConnect();
            }
            logger.Log(TraceLevel.Info, "WLan-Connect(6): exit => success;");
        }
        /// <summary>
        /// Disonnects from the given connection.
        /// </summary>
        /// <param name="connection">The connection to disconnect from.</param>
        /// <param name="reason">The reason for disconnection.</param>
        internal void InternalDisconnect(IWlanConnection connection, L0DisconnectReason reason)
        {
            // A null connection is ignored without any side effect.
            if (connection == null)
            {
                return;
            }

            // Order of teardown: ConnectionBreaking records the reason and moves the session to
            // Breaking, running its pre-disconnect step, while the connection still exists. The
            // connect reason is cleared, and an established VPN is torn down before the WLAN link
            // beneath it is dropped.
            ConnectionBreaking(connection, reason);
            connection.ConnectReason = 0;

            if (vpnHandler.VpnConnectionIsEstablished)
            {
                vpnHandler.DisconnectVpn();
            }
            wlanManager.Disconnect(connection);
        }
        /// <summary>
        /// Actualize SessionManager.sessions list by using wlanConnections list.
        /// </summary>
        /// <param name="listWlanCon">List of all WLanConnections.</param>
        private bool RemoveObsoleteWLanSessions(List<IWlanConnection> listWlanCon)
        {
            // Only the first WLAN session in the list is checked. It is kept when its connection
            // object appears in the reported list with status Connecting or Established. If it is
            // listed with any other status, or not listed at all, it is removed and deinitialized.
            // The result is true when there is no WLAN session or nothing to remove; otherwise it
            // is RemoveSession's result.
            WlanSession wlanSession = GetWlanSession();
            if (wlanSession == null)
            {
                logger.Log(TraceLevel.Info, "RemoveObsoleteWLanSessions(): return => no WLanSession exists");
                return true;
            }
            foreach (IWlanConnection wlanConnection in listWlanCon)
            {
                if (wlanSession.WLanConnection == wlanConnection)
                {
                    if (((IL2WlanConnection)wlanConnection).Status == ConnectionStatus.Connecting || ((IL2WlanConnection)wlanConnection).Status == ConnectionStatus.Established)
                    {
                        logger.Log(TraceLevel.Info, "RemoveObsoleteWLanSessions(): return => no obsolete session found");
                        return true;
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "RemoveObsoleteWLanSessions(): return => wrong connection.state; Session will be removed");
                        return RemoveSession(wlanSession);
                    }
                }
            }
            logger.Log(TraceLevel.Info, "RemoveObsoleteWLanSessions(): return => connection does not exist; Session will be removed");
            return RemoveSession(wlanSession);
        }
        /// <summary>
        /// Actualize SessionManager.sessions list by using wlanConnections list.
        /// </summary>
        /// <param name="listWlanCon">List of all WLanConnections.</param>
        private bool UpdateWLanSessions(List<IWlanConnection> listWlanCon)
        { 
            // Each reported connection goes through ConnectionUpdated. That call adds a session
            // for a newly Established connection, removes one whose connection dropped, or
            // promotes one that has just become Established. The method always returns true.
            foreach (IWlanConnection wlanConnection in listWlanCon)
            {
                ConnectionUpdated(wlanConnection);
            }
            logger.Log(TraceLevel.Info, "UpdateWLanSessions(): return => ");
            return true;
        }
        /// <summary>
        /// Handles changes of the WLAN manager.
        /// </summary>
        /// <param name="change">Change of the WLAN manager.</param>
        internal void HandleWlanManagerChanged(L2WlanManagerChange change)
        {
            string txt = "HandleWlanManagerChanged(" + change.ToString() + "): return => ";
            // The mask includes ConnectionsUpdated because Initialize and SetActiveState call this
            // method with that value to force a full WLAN resync.
            if ((change & RelevantWlanManagerChange) == (L2WlanManagerChange)0)
            {
                return;
            }
            try
            {
                // The interface trait adjustment runs before the session resync. It does nothing
                // unless the product is the IsQuickStart variant.
                ChangeRndisInterfaceTraits("HandleWlanManagerChanged");

                // Update WLAN-Connection list.
                List<IWlanConnection> listWlanCon = new List<IWlanConnection>();
                // A fresh list is built on each call. Obsolete sessions are removed first because
                // ConnectionUpdated visits only connections that are still reported, so a vanished
                // connection's session would otherwise stay.
                wlanManager.GetConnections(listWlanCon);

                RemoveObsoleteWLanSessions(listWlanCon);
                UpdateWLanSessions(listWlanCon);
                logger.Log(TraceLevel.Info, txt);
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, txt + exc.ToString());
            }
        }
        /// <summary>
        /// Determines whether the global WiFi registration is needed.
        /// </summary>
        /// <returns><c>true</c> if the registration was requested.</returns>
        internal bool IsGlobalWiFiRegistationNeeded()
        {
            // Three gates, checked in order: registration must be allowed, must not be done yet,
            // and an internet connection must exist. The first gate that fails returns false
            // without raising anything, and the failure reason from HasInternetConnection is only
            // logged.
            if (!((IL2GlobalWifi)globalWifi).IsAllowed())
            {
                logger.Log(TraceLevel.Info, "IsGlobalWiFiRegistationNeeded(): return => IsAllowed() = false");
                return false;
            }
            if (((IL2GlobalWifi)globalWifi).IsRegistered())
            {
                logger.Log(TraceLevel.Info, "IsGlobalWiFiRegistationNeeded(): return => IsRegistered()");
                return false;
            }
            L2GlobalWifiFunctionResult reason;
            if (!globalWifi.HasInternetConnection(out reason))
            {
                logger.Log(TraceLevel.Info, "IsGlobalWiFiRegistationNeeded(): return => HasInternetConnection() = false({0}", reason.ToString());
                return false;
            }
            // Waits for a subscriber in up to 20 passes with 500 ms sleeps, about 10 s in all,
            // blocking the calling thread. The event is raised once, on the first pass that finds
            // a subscriber, and true is returned. If no one has subscribed by the end, the result
            // is false.
            for (int loop = 1; loop <= 20; loop++)
            {
                logger.Log(TraceLevel.Info, "IsGlobalWiFiRegistationNeeded(): OnGlobalWiFiRegistrationNeeded => loop = {0}", loop.ToString());
                if (onGlobalWiFiRegistrationNeeded != null)
                {
                    logger.Log(TraceLevel.Info, "IsGlobalWiFiRegistationNeeded(): return => true; OnGlobalWiFiRegistrationNeeded raised");
                    onGlobalWiFiRegistrationNeeded();
                    return true;
                }
                Thread.Sleep(500); 
            }
            logger.Log(TraceLevel.Info, "IsGlobalWiFiRegistationNeeded(): return => false; OnGlobalWiFiRegistrationNeeded = null");
            return false;
        }


        /// <summary>
        /// Shows progressbar.
        /// </summary>
        internal void ShowProgressbar(bool isSpecial, Il2SessionManagerChange arg)
        {
            // Subscribers run synchronously on the caller's thread, and isSpecial and arg are
            // passed through unchanged.
            if (onShowProgressbar != null)
            {
                logger.Log(TraceLevel.Info, "ShowProgressbar(): called => OnShowProgressbar <> null");
                onShowProgressbar(isSpecial, arg);
            }
            else
            {
                logger.Log(TraceLevel.Info, "ShowProgressbar(): not called => OnShowProgressbar == null");
            }
        }
        /// <summary>
        /// Hides progressbar.
        /// </summary>
        internal void HideProgressbar(Il2SessionManagerChange arg)
        {
            // Same pattern without logging; nothing happens when no one has subscribed.
            if (this.onHideProgressbar != null)
            {
                this.onHideProgressbar(arg);
            }
        }
        /// <summary>
        /// Returns the global WiFi session.
        /// </summary>
        /// <returns></returns>
        internal WlanSession GetGlobalWiFiSession()
        {
            // The not-initialized warning is logged under the name GetSession. The method returns
            // the first WLAN session flagged IsGlobalWiFi, or null. CanceledProgressbar uses it to
            // find the session whose login it cancels.
            if (!IsInitialized("GetSession"))
            {
                return null;
            }
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    WlanSession wlanSession;

                    wlanSession = session as WlanSession;
                    if (wlanSession != null && wlanSession.IsGlobalWiFi)
                    {
                        return wlanSession;
                    }
                }
            }
            return null;
        }
        internal IGlobalWifi GlobalWiFi
        {
            get
            {
                // Returns the linked global WiFi object, which is null before LinkToObjects.
                return this.globalWifi;
            }
        }

        #endregion
        #region constructors
        /// <summary>
        /// Handles changes of the network adapters the WLAN device access.
        /// </summary>
        /// <param name="change">Change of the network adapters of the WLAN device access.</param>
        internal void HandleNetworkAdaptersChanged(L1WlanDeviceAccessChange change)
        {
            // Only adapter additions and removals pass the mask.
            if ((change & RelevantWlanDeviceAccessChange) == (L1WlanDeviceAccessChange)0)
            {
                return;
            }

            try
            {
                ThroughputSample sample;
                // For each WLAN session, the adapter whose Index equals the session's AdapterIndex
                // is found, and its byte counters become a new throughput sample on the session's
                // connection. A session with no matching adapter, or whose connection is not a
                // WLAN connection, gets no sample.
                lock (sessions)
                {
                    // Updates adapter list.
                    wlanDeviceAccess.GetAdapters(wlanAdapters);

                    for (int i = 0; i < sessions.Count; ++i)
                    {
                        WlanSession session; 

                        session = sessions[i] as WlanSession;
                        if (session != null)
                        {
                            uint index; 

                            // Updates throughput samples.
                            index = session.AdapterIndex;
                            for (int j = 0; j < wlanAdapters.Count; ++j)
                            {
                                IL1NetworkAdapter adapter = wlanAdapters[j];
                                if (adapter.Index == index)
                                {
                                    IWlanConnection connection; 

                                    connection = session.Connection as IWlanConnection;
                                    if (connection == null)
                                    {
                                        break;
                                    }

                                    sample = new ThroughputSample();
                                    sample.BytesReceived = adapter.ReceivedBytes;
                                    sample.BytesTransmitted = adapter.SentBytes;
                                    // The sample number is one above the connection's current
                                    // sample. After the baseline sample 0 set by
                                    // UpdateSessionWhenEstablished, the next adapter change
                                    // records 1 and the one after that records 2.
                                    sample.Number = connection.Throughput.Number + 1;
                                    // The timestamp comes from TickProvider and is taken right
                                    // after the counters are copied, so bytes and time describe
                                    // the same moment.
                                    sample.Timestamp = TickProvider.GetTickCount();
                                    connection.SetThroughput(sample);

                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc.ToString());
            }
        }
        /// <summary>
        /// Event that indicates that the session manager is changed.
        /// </summary>
        internal event Action<SessionManagerChange> SessionManagerChanged
        {
            // Plain pass-through to the private event. Subscribers get changes asynchronously
            // through AsyncUpdate, not on the thread that caused them.
            add { this.sessionManagerChanged += value; }
            remove { this.sessionManagerChanged -= value; }
        }
        /// <summary>
        /// Raised to show the progressbar.
        /// </summary>
        public event MisaliaAction<bool, Il2SessionManagerChange> OnShowProgressbar
        {
            add
            {
                this.onShowProgressbar += value;
            }
            remove
            {
                this.onShowProgressbar -= value;
            }
        }
        /// <summary>
        /// Called to hide progressbar. 
        /// </summary>
        public event Action<Il2SessionManagerChange> OnHideProgressbar
        {
            add
            {
                this.onHideProgressbar += value;
            }
            remove
            {
                this.onHideProgressbar -= value;
            }
        }
        /// <summary>
        /// Cancels the global WiFi login when the progressbar is cancelled.
        /// </summary>
        public void CanceledProgressbar()
        {
            // Without a global WiFi session, for example before Initialize, the cancel request is
            // only logged.
            WlanSession globalWiFiSession = GetGlobalWiFiSession();
            if (globalWiFiSession == null)
            {
                logger.Log(TraceLevel.Info, "CanceledProgressbar(): return => GlobalWiFi-Session == null");
                return;
            }
            logger.Log(TraceLevel.Info, "CanceledProgressbar(): return => CancelLogIn called");
            globalWiFiSession.CancelLogIn();
        }
        /// <summary>
        /// Gets the IP version support of the WWAN session.
        /// </summary>
        /// <returns>The supported IP versions.</returns>
        public IPVersionSupport GetWwanConnectivity()
        {
            // Runs a fresh connectivity check on the first WWAN session before reading its IP
            // version support. With no WWAN session the result is 0.
            return CheckConnectivity(GetWwanSession());
        }
        /// <summary>
        /// Gets the IP version support of the WLAN session.
        /// </summary>
        /// <returns>The supported IP versions.</returns>
        public IPVersionSupport GetWlanConnectivity()
        {
            // Same as the WWAN variant, using the first WLAN session in the list.
            return CheckConnectivity(GetWlanSession());
        }
        /// <summary>
        /// Checks the connectivity of the given session.
        /// </summary>
        /// <param name="session">The session to check.</param>
        /// <returns>The supported IP versions.</returns>
        private IPVersionSupport CheckConnectivity(Session session)
        {
            // 0 means no IP version is reported. The check runs first so that the value read
            // afterwards reflects it, and session.Connection is dereferenced, so it must be set.
            IPVersionSupport support = 0;
            if (session != null)
            {
                session.ConnectivityCheck();
                support = session.Connection.IPVersionSupport;
            }
            return support;
        }
        /// <summary>
        /// Event that indicates that the global WiFi registration is needed.
        /// </summary>
        public event MisaliaAction OnGlobalWiFiRegistrationNeeded
        {
            add
            {
                this.onGlobalWiFiRegistrationNeeded += value;
            }
            remove
            {
                this.onGlobalWiFiRegistrationNeeded -= value;
            }
        }
        #endregion    
        /// <summary>
        /// Disconnects the first session that has to be disconnected on the given signal.
        /// </summary>
        /// <param name="discReason">Disconnect reason.</param>
        private void DisconnectOnSignal(L0DisconnectReason discReason)
        {
            // Walks the list without taking the lock and stops after the first session that
            // IsDisconnectedOnSignal actually disconnects, so at most one session is disconnected
            // per signal. Deinitialize calls this with Shutdown before the sessions are
            // deinitialized.
            logger.Log(TraceLevel.Info, "DisconnectOnSignal(): enter => DisconnectReason = {0}", discReason);
            foreach (Session session in sessions)
            {
                if (IsDisconnectedOnSignal(session, discReason))
                {
                    logger.Log(TraceLevel.Info, "DisconnectOnSignal(): exit => Disconnect called");
                    return;
                }
            }
            logger.Log(TraceLevel.Info, "DisconnectOnSignal(): exit => no Disconnect called");
        }
        /// <summary>
        /// Disconnects the given session if it is an established WWAN session.
        /// </summary>
        /// <param name="ses">The session.</param>
        /// <param name="discReason">Disconnect reason.</param>
        /// <returns><c>true</c> if the session was disconnected.</returns>
        private bool IsDisconnectedOnSignal(Session ses, L0DisconnectReason discReason)
        {
            // Only an Established WWAN session whose connect reason is not External qualifies, so
            // connections brought up from outside are left alone. Example: an established WWAN
            // with ConnectReason External returns false and stays up.
            if (!(ses is WwanSession))
            {
                logger.Log(TraceLevel.Info, "IsDisconnectedOnSignal(): return => false: not WwanSession");
                return false;
            }
            if (ses.Connection.Status != ConnectionStatus.Established)
            {
                logger.Log(TraceLevel.Info, "IsDisconnectedOnSignal(): return => false: not Established");
                return false;
            }
            if (ses.Connection.ConnectReason == ConnectReason.External)
            {
                logger.Log(TraceLevel.Info, "IsDisconnectedOnSignal(): return => false: Established outside MISALIA");
                return false;
            }
            ses.Disconnect(discReason);
            logger.Log(TraceLevel.Info, "IsDisconnectedOnSignal(): return => yes: Disconnect called");
            return true;
        }
        /// <summary>
        /// Initializes a new instance of the SessionManager class.
        /// </summary>
        internal SessionManager()
            : base()
        {
            // Only local state is built here. The collaborators stay null until LinkToObjects, and
            // isInitialized stays false until Initialize.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SessionManager, "*Ses Mgr*");

            isInitialized = false;
            routingTableManager = new RoutingTableManager(this);
            lanConnections = new List<ILanConnection>();
            wlanAdapters = new List<IL1NetworkAdapter>();
            sessions = new List<Session>();
            multipleConnectionsEstablished = false;
            // simChangeSeen starts true, so actions keyed to a pending SIM change can run until a
            // session reports SimChangeProcessed.
            simChangeSeen = true;
            // Both events start signaled, so a wait on either returns at once until it is reset.
            wisprLogoffWaitHandle = new ManualResetEvent(true);
            wisprLogoffFinished = new ManualResetEvent(true);

            // Links to objects.
            alwaysBestConnected = null;
            delegateHandler = null;
            ipHelperApi = null;
            wlanDeviceAccess = null;
            wlanManager = null;
            serviceCommunicator = null;
            vpnHandler = null;
            lanManager = null;
            globalWifi = null;
            mobileCore = null;
        }
        #region linking
        /// <summary>
        /// Links to other objects.
        /// </summary>
        /// <param name="delegateHandler">Delagate handler.</param>
        /// <param name="ipHelperApi">IP helper API.</param>
        /// <param name="communicator">Process to service communicator.</param>
        /// <param name="wlanDeviceAccess">Wlan device access.</param>
        /// <param name="wlanManager">Wlan manager.</param>
        /// <param name="alwaysBestConnected">Always best connected.</param>
        /// <param name="vpnHandler">VPN handler.</param>
        /// <param name="lanManager">LAN manager.</param>
        /// <param name="globalWifi">Global WiFi.</param>
        /// <param name="mobileCore">Mobile core.</param>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler
            , IWin32IphlpapiDll ipHelperApi
            , IL0ProcessToServiceCommunicator communicator
            , IL1WlanDeviceAccess wlanDeviceAccess
            , IWlanManager wlanManager
            , IAlwaysBestConnected alwaysBestConnected
            , IVpnHandlerEx vpnHandler
            , ILanManager lanManager
            , IGlobalWifi globalWifi
            , IMobileCore mobileCore)
        {
            // Every argument is checked before any field is assigned. A null argument therefore
            // throws ArgumentNullException and leaves all existing links as they were.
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
            if (globalWifi == null)
            {
                throw new ArgumentNullException("globalWifi");
            }
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }
             
            this.delegateHandler = delegateHandler;
            this.ipHelperApi = ipHelperApi;
            this.serviceCommunicator = communicator;
            this.wlanDeviceAccess = wlanDeviceAccess;
            this.wlanManager = wlanManager;
            this.alwaysBestConnected = alwaysBestConnected;
            this.vpnHandler = vpnHandler;
            this.lanManager = lanManager;
            this.globalWifi = globalWifi;
            this.mobileCore = mobileCore;

            // Switching mode and special QoS handling are copied once here. Inside this class they
            // are changed afterwards only by UpdateSwitchingMode and UpdateSpecialQosHandling.
            this.switchingMode = this.alwaysBestConnected.SwitchingMode;
            this.qosCheckEnabled = this.alwaysBestConnected.SpecialQosHandling;
            ((IL2GlobalWifi)this.globalWifi).RegisteringFinished += new Action<L2GlobalWifiFunctionResult>(OnRegisteringFinished);

            // Registration-finished events are routed to OnRegisteringFinished. The placeholder
            // session is created last, after all links are in place, since it receives this
            // instance.
            nullSession = new Session(this, "NULL", "NULL", null);
        }

        private void OnRegisteringFinished(L2GlobalWifiFunctionResult result)
        {
            try
            {
                // Only a Success result triggers a global WiFi Update(false). Exceptions are
                // logged at Verbose level and not rethrown, so they do not reach the code that
                // raised RegisteringFinished.
                if (result == L2GlobalWifiFunctionResult.Success)
                {
                    logger.Log(TraceLevel.Info, "OnRegisteringFinished(): call globalWifi.Update(false)");

                    ((IL2GlobalWifi)globalWifi).Update(false);
                }
            }
            catch(Exception exc)
            {
                logger.Log(TraceLevel.Verbose, "OnRegisteringFinished(): " + exc);
            }
        }
        #endregion linking
        #region (private) supplementary stuff
        /// <summary>
        /// Asynchronously updates.
        /// </summary>
        /// <param name="change">Updates.</param>
        void AsyncUpdate(SessionManagerChange change)
        {
            // Logs the change and hands the event to the delegate handler's AsyncInvoke, so
            // subscribers do not run on the thread that reported the change.
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "Session manager is changed: " + change);
            delegateHandler.AsyncInvoke<SessionManagerChange>(this.sessionManagerChanged, change);
        }
        /// <summary>
        /// Handles changes of a session.
        /// </summary>
        /// <param name="change">Change of the session.</param>
        private void HandleSessionChanged(SessionChange change)
        {
            // Every session raises this through the subscription made in AddSession. Changes
            // outside RELEVANT_SESSION_CHANGE are dropped before any work is done.
            if ((change & RELEVANT_SESSION_CHANGE) == (SessionChange)0)
            {
                return;
            }
            // A QoS WLAN change is published as QosReportChange before actions are re-evaluated.
            if ((change & SessionChange.QosWlanConnectionChange) != 0)
            {
                AsyncUpdate(SessionManagerChange.QosReportChange);
            }
            // Every relevant change re-runs PerformActions. Routing-table, QoS-timer and
            // WISPr-retry-timer changes have no other effect here.
            PerformActions();
            // simChangeSeen is cleared after PerformActions, so actions admitted in this pass
            // still see the SIM change as pending, and later passes do not.
            if ((change & SessionChange.SimChangeProcessed) != 0)
            {
                simChangeSeen = false;
            }
            // The remaining flags map one-to-one onto manager changes: GotIdle to Idle,
            // WISPrWLanConnectAllowed to WisprAllowed, WISPrLoggedIn to WisprConnected and
            // ConnectivityChange to ConnectivityCheckChanged. Several can be set in one change,
            // and each one is published.
            if ((change & SessionChange.GotIdle) != 0)
            {
                AsyncUpdate(SessionManagerChange.Idle);
            }
            if ((change & SessionChange.WISPrWLanConnectAllowed) != 0)
            {
                AsyncUpdate(SessionManagerChange.WisprAllowed);
            }
            if ((change & SessionChange.WISPrLoggedIn) != 0)
            {
                AsyncUpdate(SessionManagerChange.WisprConnected);
            }
            if ((change & SessionChange.ConnectivityChange) != 0)
            {
                AsyncUpdate(SessionManagerChange.ConnectivityCheckChanged);
            }
        }
        /// <summary>
        /// Initializes the session manager.
        /// </summary>
        /// <param name="notActive">Session manager is not active?</param>
        internal void Initialize(bool notActive)
        {
            try
            {
                // Steps in order: apply the active state, drop any old sessions, subscribe to SIM
                // property changes and library changes, resync WLAN sessions, then mark the
                // manager initialized. An exception anywhere is logged and leaves isInitialized
                // false.
                SetActiveState(!notActive);
                sessions.Clear();
                MisaliaSettings.Profile.Sims.PropertyChanged += new PropertyChangedEventHandler(UpdateSimChange);
                RegisterToCurrentLibraryChanged();
                HandleWlanManagerChanged(L2WlanManagerChange.ConnectionsUpdated);
                this.isInitialized = true;
                logger.Log(TraceLevel.Info, "Initialize(): return => OK; notActive: {0}", notActive);
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, "Initialize(): return => " + exc.ToString());
            }
        }
        /// <summary>
        /// Is initialized.
        /// </summary>
        /// <returns></returns>
        bool IsInitialized(string functionName)
        {
            // The caller's name goes into the warning, so logs show which entry point was reached
            // before initialization.
            if (!isInitialized)
            {
                logger.Log(TraceLevel.Warning, functionName + "(): SessionManager is not initialized");
                return false;
            }
            return isInitialized;
        }
        /// <summary>
        /// Deinitializes the session manager.
        /// </summary>
        internal void Deinitialize()
        {
            // Does nothing unless the manager is initialized.
            if (!IsInitialized("Deinitialize"))
            {
                return;
            }
            try
            {
                logger.Log(TraceLevel.Info, "Signal(): enter => Shutdown");
                // A shutdown disconnect of one eligible WWAN session comes first, while the
                // sessions still exist. The SIM subscription is then removed; a new delegate for
                // the same method and target matches the one added. All sessions are deinitialized
                // before the flag is cleared.
                DisconnectOnSignal(L0DisconnectReason.Shutdown);
                MisaliaSettings.Profile.Sims.PropertyChanged -= new PropertyChangedEventHandler(UpdateSimChange);
                DeinitializeSessions();
                this.isInitialized = false;
                logger.Log(TraceLevel.Info, "Deinitialize(): done");
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc, "Deinitialize()");
            }
        }
        /// <summary>
        /// Deinitializes sessions.
        /// </summary>
        private void DeinitializeSessions()
        {
            // Iterates over a copy so the loop keeps working even if a session's Deinitialize
            // changes the list, and clears the list afterwards.
            List<Session> sessionsCopy = new List<Session>(sessions);
            foreach (Session session in sessionsCopy)
            {
                session.Deinitialize();
            }
            sessions.Clear();
        }
        /// <summary>
        /// Sets the active state of the session manager.
        /// </summary>
        /// <param name="active">Currently active?</param>
        internal void SetActiveState(bool active)
        {
            // The state is already right when notActive equals !active. Example: with active true
            // and notActive false, false != true, so the method returns. With active true and
            // notActive true, the values are equal, notActive flips to false, and a WLAN resync
            // plus PerformActions catch up on work held back while inactive. Going inactive only
            // flips the flag.
            if (notActive != active)
            {
                logger.Log(TraceLevel.Info, "SetActiveState(): return => OK; not changed; notActive: {0}", notActive);
                return;
            }
            notActive = !notActive;
            if (notActive)
            {
                logger.Log(TraceLevel.Info, "SetActiveState(): return => OK; nothing to do; notActive: {0}", notActive);
            }
            else
            {
                logger.Log(TraceLevel.Info, "SetActiveState(): return => OK; notActive: {0}", notActive);
                HandleWlanManagerChanged(L2WlanManagerChange.ConnectionsUpdated);
                PerformActions();
            }
        }
        /// <summary>
        /// Gets the VPN session.
        /// </summary>
        /// <returns>The default session.</returns>
        private Session GetSessionVPN()
        {
            // Returns the first session flagged as a VPN session, or null. NetworkConnected falls
            // back to it when there is no established default session.
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    if (session.IsVpnSession)
                    {
                        return session;
                    }
                }
            }
            return null;
        }
        #endregion

        #region show in API
        /// <summary>
        /// Gets the default session.
        /// </summary>
        /// <returns>The default session.</returns>
        public ISession GetDefaultSession()
        {
            // Public wrapper. The result is null when the manager is inactive, when there are no
            // sessions, or when no session claims to be the default within the retry window.
            return GetDefaultSessionEx();
        }
        /// <summary>
        /// Gets the default session.
        /// </summary>
        /// <returns>The default session.</returns>
        private Session GetDefaultSessionEx()
        {
            using (new Tracer())
            {
                if (notActive)
                {
                    return null;
                }
                // Up to 5 scans of the list, each followed by a 500 ms sleep when no session
                // reports IsDefault, so a caller can wait about 2.5 s. The lock is not held during
                // the sleep, so other threads can update sessions meanwhile. With an empty list
                // the loop does not run and null is returned without a warning.
                for (int i = 0; i < 5 && sessions.Count > 0; ++i)
                {
                    lock (sessions)
                    {
                        foreach (Session session in sessions)
                        {
                            if (session.IsDefault())
                            {
                                return session;
                            }
                        }
                    }
                    Thread.Sleep(500);
                }
                if (sessions.Count > 0)
                {
                    logger.Log(TraceLevel.Warning, "no Default-Session detected!!!");
                }
                return null;
            }
        }
        /// <summary>
        /// Checks whether a specific session exists.
        /// </summary>
        /// <param name="criterion">Some evaluation criterion.</param>
        /// <returns>True if and only if there is at least one session that 
        /// satifies the evaluation criterion.</returns>
        public bool DoesSessionExist(SessionCriterion criterion)
        {
            // Runs the caller's criterion on each session in list order without taking the lock
            // and stops at the first true. An empty list gives false.
            foreach(Session session in sessions)
            {
                if (criterion(session))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region handle session integration events (from network stack to session manager)
        /// <summary>
        /// Handles an establishing connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        private void ConnectionEstablishing(IConnection connection)
        {
            logger.Log(TraceLevel.Verbose, "ConnectionEstablishing(): enter");
            // AddSession returns the existing session for a known connection. A repeated call
            // therefore just resets that session to Establishing, with a new timestamp and unknown
            // routing, before actions are re-evaluated.
            Session newSession = AddSession(connection); 
            if (newSession == null)
            {
                logger.Log(TraceLevel.Warning, "ConnectionEstablishing(): exit => warning: newSession == null");
                return;
            }
            newSession.State = SessionState.Establishing;
            newSession.Establishing = DateTime.Now;
            newSession.Routing = SessionRouting.Unknown;
            PerformActions();
            logger.Log(TraceLevel.Verbose, "ConnectionEstablishing(): exit");
        }
        /// <summary>
        /// Handles the establishment of a wwan connection.
        /// </summary>
        /// <param name="wwanConnection">The wwan connection.</param>
        internal void WwanConnectionEstablishing(IWwanConnection wwanConnection, bool requestedExternally)
        {
            try
            {
                // Ignored before initialization. Exceptions are logged here and not passed back to
                // the WWAN caller.
                if (!isInitialized)
                {
                    return;
                }
                using (new Tracer())
                {
                    ConnectionEstablishing(wwanConnection);
                }
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }
        /// <summary>
        /// Handles an established connection.
        /// </summary>
        /// <param name="wwanConnection">The established connection.</param>
        internal void WwanConnectionEstablished(IWwanConnection wwanConnection)
        {
            try
            {
                if (!isInitialized)
                {
                    return;
                }
                // The RNDIS adjustment runs before the null check, so it also happens when a null
                // connection is passed.
                ChangeRndisInterfaceTraits("WwanConnectionEstablished");

                logger.Log(TraceLevel.Verbose, "WwanConnectionEstablished(): enter");
                if (wwanConnection == null)
                {
                    logger.Log(TraceLevel.Warning, "WwanConnectionEstablished(): exit => error: wwanConnection == null");
                    return;
                }
                Session session;
                // A connection reported as Established without an earlier Establishing call still
                // gets a session here.
                session = GetSession(wwanConnection);
                if (session == null)
                {
                    session = AddSession(wwanConnection);
                    if (session == null)
                    {
                        logger.Log(TraceLevel.Error, "WwanConnectionEstablished(): exit => error: session == null");
                        return;
                    }
                }
                // State change, routing reset, post-connect step and action start all happen under
                // the lock, so no other code holding the lock sees the session half-updated.
                lock (sessions)
                {
                    session.State = SessionState.Established;
                    session.Routing = SessionRouting.Unknown;
                    session.RunPostConnect();
                    PerformActions();
                }
                logger.Log(TraceLevel.Verbose, "WwanConnectionEstablished(): exit");
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }
        /// <summary>
        /// Handles an breaking connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="reason">The reason why.</param>
        private void ConnectionBreaking(IConnection connection, L0DisconnectReason reason)
        {
            using (new Tracer())
            {
                // An explicit reason wins. Unknown means the reason is derived from the currently
                // selected connection by SetDisconnectReason.
                if (reason != L0DisconnectReason.Unknown)
                {
                    connection.DisconnectReason = reason;
                }
                else
                {
                    SetDisconnectReason(connection);
                }

                // A connection without a session keeps its new reason, but nothing else happens.
                // Otherwise the session moves to Breaking, records the time, runs its
                // pre-disconnect step, and actions are re-evaluated.
                lock (sessions)
                {
                    Session session;

                    session = GetSession(connection);
                    if (session == null)
                    {
                        return;
                    }
                    session.State = SessionState.Breaking;
                    session.Breaking = DateTime.Now;
                    session.RunPreDisconnect();
                    PerformActions();
                }
            }
        }
        /// <summary>
        /// Handles the breaking of a wwan connection.
        /// </summary>
        /// <param name="wwanConnection">The breaking connection.</param>
        internal void WwanConnectionBreaking(IWwanConnection wwanConnection, bool requestedExternally)
        {
            try
            {
                if (!isInitialized)
                {
                    return;
                }
                L0DisconnectReason reason;

                // WWAN breaks always pass Unknown, so their reason comes from comparing the
                // connection with the selected one.
                reason = L0DisconnectReason.Unknown;
                ConnectionBreaking(wwanConnection, reason);
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }
        /// <summary>
        /// Handles an added connection.
        /// </summary>
        /// <param name="wwanConnection">The connection.</param>
        internal void WwanConnectionAdded(IWwanConnection wwanConnection)
        {
            try
            {
                if (!isInitialized)
                {
                    logger.Log(TraceLevel.Info, "WwanConnectionAdded(): return => not initialized; nothing done");
                    return;
                }
                // Session bookkeeping comes before the RNDIS trait adjustment, and both are
                // skipped before initialization.
                ConnectionAdded(wwanConnection);
                
                ChangeRndisInterfaceTraits("WwanConnectionAdded");
                logger.Log(TraceLevel.Info, "WwanConnectionAdded(): return => OK");
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }

        internal void ChangeRndisInterfaceTraits(string cmn)
        {
            // Everything in this method is limited to the IsQuickStart product.
            if (!IsQuickstartSdkCurrentSdk())
            {
                logger.Log(TraceLevel.Info, "ChangeRndisInterfaceTraits(): return => not QUICKSTART SDK; nothing to do.");
                return;
            }
            logger.Log(TraceLevel.Info, "lock: ChangeRndisInterfaceTraits()");

            // Three steps in order. First the WWAN route metric is pushed to 200. Then the WLAN
            // metric is brought to 10 and the code waits for WLAN to become the default interface.
            // Last, the RNDIS binding path is moved after the WLAN interface. Their boolean
            // results are not checked, so a failed step does not stop the next one, and cmn only
            // names the trigger in the log.
            SetWwanMetricArbitraryHigh();
            SetWlanMetricBelowWwan();
            SetUpInterfaceBindingOrder();

            logger.Log(TraceLevel.Info, "ChangeRndisInterfaceTraits(): return => OK; triggered by => " + cmn);
        }
        private bool SetWwanMetricArbitraryHigh()
        {
            // The chain runs from the WWAN adapter GUID in the profile settings to the matching
            // NetworkInterface, then to its IPv4 index, then to the metric change and the
            // routing-table call. Each missing link returns false, and an index of 0 counts as
            // missing, since GetNicIndex returns 0 when it cannot read one.
            Guid guid = GetGuidCurrentWwan();
            if (guid == Guid.Empty)
            {
                logger.Log(TraceLevel.Info, "SetWwanMetricArbitraryHigh(): return => guid == Guid.Empty");
                return false;
            }
            NetworkInterface nic = GetNic(guid);
            if (nic == null)
            {
                logger.Log(TraceLevel.Info, "SetWwanMetricArbitraryHigh(): return => nic == null");
                return false;
            }
            uint nicIndex = GetNicIndex(nic);
            if (nicIndex == 0)
            {
                logger.Log(TraceLevel.Info, "SetWwanMetricArbitraryHigh(): return => NicIndex == 0");
                return false;
            }
            // A false from ChangeMetric returns before CallChangeRoutingTable is called.
            if (!this.routingTableManager.ChangeMetric(nicIndex, 200))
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
        private bool SetWlanMetricBelowWwan()
        {
            // Needs a WLAN interface with a positive index and an existing WLAN session. If WLAN
            // is already the default interface, nothing is changed and the result is true.
            long wlanIndex = 0;
            if (!LoadWlanInterfaceIndex(ref wlanIndex))
            {
                logger.Log(TraceLevel.Warning, "SetWlanMetricBelowWwan(): return => warrning: WLAN adapter index couldn't be determined");
                return false;
            }
            WlanSession wlanSession = GetWlanSession();
            if (wlanSession == null)
            {
                logger.Log(TraceLevel.Warning, "SetWlanMetricBelowWwan(): return => true: Wlan-Sesson doesn't exist");
                return false;
            }
            if (routingTableManager.IsDefInterface((uint)wlanIndex))
            {
                logger.Log(TraceLevel.Info, "SetWlanMetricBelowWwan(): return => true: success;");
                return true;
            }
            // The index is stored on the routing table manager before SetWLanMetricToBest is
            // called with metric 10, below the 200 given to WWAN.
            routingTableManager.WlanAdapterIndex = (uint)wlanIndex;
            routingTableManager.SetWLanMetricToBest((uint)(10));
            bool callOK = this.routingTableManager.CallChangeRoutingTable();
            if (!callOK)
            {
                logger.Log(TraceLevel.Warning, "SetWlanMetricBelowWwan(): return => error: routingTableManager.CallService()");
                return false;
            }
            // after calling set routing table wait for maximal 5 seconds until WLAN interface is standard interface:
            for (int loop = 0; loop < 10; loop++)
            {
                // The check runs before each sleep, so a WLAN that is already default on the first
                // poll returns without delay. After ten misses the result is false, and WWAN may
                // still be the default route.
                if (routingTableManager.IsDefInterface((uint)wlanIndex))
                {
                    logger.Log(TraceLevel.Info, "SetWlanMetricBelowWwan(): return => true: success;");
                    return true;
                }
                System.Threading.Thread.Sleep(500);
            }
            logger.Log(TraceLevel.Warning, "SetWlanMetricBelowWwan(): return => false: WLAN not default connection");
            return false;
        }
        private bool IsQuickstartSdkCurrentSdk()
        {
            // The decision comes from the environment's IsQuickStart product flag. The mobile
            // core's current library name is read only for the log message.
            string currentSdk = ((IL2MobileCore)this.mobileCore).CurrentLibraryName;

            if (EnvironmentData.GetInstance().Product.IsQuickStart)
            {
                logger.Log(TraceLevel.Info, "IsQuickstartSdkCurrentSdk(): return => true: QUICKSTART SDK");
                return true;
            }
            logger.Log(TraceLevel.Info, "IsQuickstartSdkCurrentSdk(): return => false: no QUICKSTART SDK; current SDK = " + currentSdk);
            return false;
        }
        /// <summary>
        /// move wlan binding path after rndis binding path
        /// </summary>
        private void SetUpInterfaceBindingOrder()
        {
            // Passes the WLAN interface GUID to the service communicator so the RNDIS binding path
            // is placed after it. Without a usable GUID the method only logs.
            Guid guid = Guid.Empty;
            if (!LoadWlanInterfaceGUID(ref guid))
            {
                logger.Log(TraceLevel.Warning, "SetUpInterfaceBindingOrder(): return => warrning: no Wlan GUID determined");
                return;
            }
            this.serviceCommunicator.MoveRndisBindingPathAfter(guid);
            logger.Log(TraceLevel.Info, "SetUpInterfaceBindingOrder(): return => success: binding-order adjusted");
        }
        private bool LoadWlanInterfaceGUID(ref Guid guid)
        {
            // Reads the WLAN manager's current interface. The guid parameter is assigned even when
            // it is empty, so callers must go by the return value rather than by guid.
            IWlanInterface wlanInterface = this.wlanManager.GetCurrentInterface();
            if (wlanInterface == null)
            {
                logger.Log(TraceLevel.Warning, "GetWlanInterfaceGUID(): return => warning: wlanInterface == null");
                return false;
            }

            guid = wlanInterface.UniqueId;
            if (guid.Equals(Guid.Empty))
            {
                logger.Log(TraceLevel.Warning, "GetWlanInterfaceGUID(): return => warning: guid == Guid.Empty");
                return false;
            }

            logger.Log(TraceLevel.Info, "GetWlanInterfaceGUID(): return => success: Guid = " + guid.ToString("B"));
            return true;
        }
        private bool LoadWlanInterfaceIndex(ref long wlanIndex)
        {
            IWlanInterface wlanInterface = this.wlanManager.GetCurrentInterface();
            if (wlanInterface == null)
            {
                logger.Log(TraceLevel.Warning, "LoadWlanInterfaceIndex(): return => warning: wlanInterface == null");
                return false;
            }

            // Index values of 0 or below count as unusable. wlanIndex still holds the value read
            // when false is returned.
            wlanIndex = wlanInterface.Index;
            if (wlanIndex <= 0)
            {
                logger.Log(TraceLevel.Warning, "LoadWlanInterfaceIndex(): return => warning: wlanIndex = " + wlanIndex.ToString());
                return false;
            }

            logger.Log(TraceLevel.Info, "LoadWlanInterfaceIndex(): return => success: wlanIndex = " + wlanIndex.ToString());
            return true;
        }
        private uint GetNicIndex(NetworkInterface nic)
        {
            // Returns 0 when the interface has no IP or IPv4 properties, and
            // SetWwanMetricArbitraryHigh treats 0 as failure.
            IPInterfaceProperties ipProps = nic.GetIPProperties();
            if (ipProps == null)
            {
                return 0;
            }
            IPv4InterfaceProperties ipv4Props = ipProps.GetIPv4Properties();
            if (ipv4Props == null)
            {
                return 0;
            }
            uint nicIndex = (uint)ipv4Props.Index;

            logger.Log(TraceLevel.Info, "NetworkAdapterIndex =  {0}", nicIndex.ToString());
            return nicIndex;
        }
        private NetworkInterface GetNic(Guid guid)
        {
            // Parses each interface Id as a GUID and compares it with the target. The first match
            // is returned; no match, or no interface list, gives null.
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            if (nics == null)
            {
                return null;
            }
            // identify currently used wwan NIC with guid
            for (int loop = 0; loop < nics.Length; loop++)
            {
                Guid guidNic = new Guid(nics[loop].Id);
                if (guidNic.Equals(guid))
                {
                    return nics[loop];
                }
            }
            return null;
        }

        internal Guid GetGuidCurrentWwan()
        {
            // Reads the current WWAN entry from the profile settings. A missing entry and an empty
            // adapter id both yield Guid.Empty, which SetWwanMetricArbitraryHigh treats as not
            // found.
            if (MisaliaSettings.Profile.Wans.Current == null)
            {
                logger.Log(TraceLevel.Warning, "GetGuidCurrentWwan(): return => warning: guid can not be determined; Wans.Current == null");
                return Guid.Empty;
            }

            Guid guid = MisaliaSettings.Profile.Wans.Current.NetworkAdapterId;
            if (guid == Guid.Empty)
            {
                logger.Log(TraceLevel.Warning, "GetGuidCurrentWwan(): return => warning: guid is empty");
                return Guid.Empty;
            }

            logger.Log(TraceLevel.Info, "GetGuidCurrentWwan(): return => success: Guid = " + guid);
            logger.Log(TraceLevel.Info, "GetGuidCurrentWwan(): return => success: Index = " + MisaliaSettings.Profile.Wans.Current.Index);
            return guid;
        }
        private void CurrentSdkChanged(string sdkName)
        {
            // Re-applies the RNDIS traits whenever the mobile core switches library, and the
            // product check inside decides whether anything is done.
            logger.Log(TraceLevel.Info, "CurrentSdkChanged():  => current SDK changed: " + sdkName);
            ChangeRndisInterfaceTraits("CurrentSdkChanged");
        }
        private void RegisterToCurrentLibraryChanged()
        {
            this.mobileCore.CurrentLibraryChanged += CurrentSdkChanged;
            logger.Log(TraceLevel.Info, "RegisterToCurrentLibraryChanged(): return => OK");
        }

        /// <summary>
        /// Gets the WWAN session.
        /// </summary>
        /// <returns>The WWAN session.</returns>
        internal WwanSession GetWwanSession()
        {
            // Returns the first WWAN session in list order, or null. Unlike GetSession, this
            // lookup works regardless of isInitialized.
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    WwanSession wwanSession;

                    wwanSession = session as WwanSession;
                    if (wwanSession != null)
                    {
                        return wwanSession;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the WLAN session.
        /// </summary>
        /// <returns>The WLAN session.</returns>
        internal WlanSession GetWlanSession()
        {
            // Returns the first WLAN session or null. Obsolete-session removal, the WLAN metric
            // setup and the WLAN connectivity check all work only with this one session.
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    WlanSession wlanSession;

                    wlanSession = session as WlanSession;
                    if (wlanSession != null)
                    {
                        return wlanSession;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the LAN session.
        /// </summary>
        /// <returns>The LAN session.</returns>
        internal LanSession GetLanSession()
        {
            // Same pattern for the first LAN session.
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    LanSession lanSession;

                    lanSession = session as LanSession;
                    if (lanSession != null)
                    {
                        return lanSession;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Handles an added connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        internal void ConnectionAdded(IConnection connection)
        {
            // connName stays empty when the connection has no name and is used only in log
            // messages. The connection must also implement IL2Connection, because it is cast
            // without a check.
            string connName = string.Empty;

            try
            {
                if (((IL2Connection)connection).Name != null)
                {
                    connName = ((IL2Connection)connection).Name;
                }

                // Invalid connections and those not yet Established are ignored. A later
                // ConnectionUpdated with Established status comes back here while no session
                // exists.
                if (!((IL2Connection)connection).IsValidObject)
                {
                    logger.Log(TraceLevel.Warning, "ConnectionAdded(): return => error: connection not valid", connName);
                    return;
                }
                if (connection.Status != ConnectionStatus.Established)
                {
                    logger.Log(TraceLevel.Verbose, "ConnectionAdded(): return => session not added: connect not established!", connName);
                    return;
                }

                Session newSession = AddSession(connection);
                if (newSession == null)
                {
                    logger.Log(TraceLevel.Error, "ConnectionAdded(): return => error: newSession = null", connName);
                    return;
                }

                // Under the lock, the session is marked established, with a WLAN throughput
                // baseline, and its routing is cleared. The code then recomputes whether several
                // sessions are established; if so, every session's routing is set back to Unknown.
                // Example: a LAN session is established and a WLAN one arrives, the count becomes
                // 2, and both routings become Unknown.
                lock (sessions)
                {
                    UpdateSessionWhenEstablished(newSession);
                    newSession.Routing = SessionRouting.Unknown;
                    multipleConnectionsEstablished = AreMultipleConnectionsEstablished();
                    if (multipleConnectionsEstablished)
                    {
                        ResetRoutingInformation();
                    }
                    PerformActions();

                    logger.Log(TraceLevel.Verbose, "ConnectionAdded(): return => success: session added", connName);
                }
            }
            catch (InvalidWwanConnection)
            {
                // WWAN connection or profile validity exceptions end the call at Info level rather
                // than Error, and all other exceptions are logged as errors; none is rethrown.
                logger.Log(TraceLevel.Info, "ConnectionAdded({0}): exit => wwan-connection is invalid", connName);
            }
            catch (InvalidWwanConnectionProfile)
            {
                logger.Log(TraceLevel.Info, "ConnectionAdded({0}): exit => wwan-connection profile is invalid", connName);
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc, "ConnectionAdded(" + connName + "): exit)");
            }
        }
        /// <summary>
        /// Handles an updated wwan connection.
        /// </summary>
        /// <param name="wwanConnection">The updated connection.</param>
        internal void WwanConnectionUpdated(IWwanConnection wwanConnection)
        {
            try
            {
                // Ignored before initialization, and exceptions are logged rather than thrown.
                if (!isInitialized)
                {
                    return;
                }
                ConnectionUpdated(wwanConnection);
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }
        /// <summary>
        /// remove a session if existing in sessions list
        /// </summary>
        /// <param name="session">the session object to be removed in sessions list</param>
        /// <returns>true, if the session was existing in the sessions list and has successfully benn removed</returns>
        private bool RemoveSession(Session session)
        {
            // Null counts as success. Deinitialize runs only when the session was actually in the
            // list, so removing the same session twice deinitializes it once.
            if (session == null)
            {
                return true;
            }
            bool result = false;
            lock (sessions)
            {
                result = sessions.Remove(session);
            }
            if (result)
            {
                session.Deinitialize();
            }
            return result;
        }
        /// <summary>
        /// Handles an updated connection.
        /// </summary>
        /// <param name="connection">The updated connection.</param>
        private void ConnectionUpdated(IConnection connection)
        {
            lock (sessions)
            {
                // Decision order, all under the lock: invalid object, no session yet, still
                // connecting, dropped, already established, newly established. Once a session
                // exists, any status other than Connecting or Established counts as lost.
                if (!((IL2Connection)connection).IsValidObject)
                {
                    logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => no action: connection object not valid"); 
                    return;
                }
                Session oldSession = GetSession(connection);
                if (oldSession == null)
                {
                    logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => no session found: ConnectionAdded() called");
                    // ConnectionAdded creates a session only for an Established connection, so a
                    // Connecting connection without a session gets none here.
                    ConnectionAdded(connection); 
                    return;
                }

                // WLAN-connecting => wait till connection is setup.
                if (connection.Status == ConnectionStatus.Connecting)
                {
                    logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => no action: connection.Status == Connecting");
                    return;
                }
                // connect lost => remove session.
                if (connection.Status != ConnectionStatus.Established)
                {
                    // The lost session is marked Lost with a time and unknown routing before
                    // removal. The routing reset uses the flag from before the removal. Example:
                    // with two established sessions and one lost, the survivor's routing becomes
                    // Unknown, and the flag is then recomputed to false.
                    oldSession.State = SessionState.Lost;
                    oldSession.Broken = DateTime.Now;
                    oldSession.Routing = SessionRouting.Unknown;
                    RemoveSession(oldSession);
                    if (multipleConnectionsEstablished)
                    {
                        ResetRoutingInformation();
                    }
                    multipleConnectionsEstablished = AreMultipleConnectionsEstablished();
                    PerformActions();
                    logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => connection.Status != Established; session removed"); 
                    return;
                }
                // nothing to do if session is already established.
                if (oldSession.State == SessionState.Established)
                {
                    logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => no action: oldSession.State == Established"); 
                    return;
                }
                // A session in any other state, such as Establishing, is promoted the same way
                // ConnectionAdded promotes a new one.
                UpdateSessionWhenEstablished(oldSession);
                oldSession.Routing = SessionRouting.Unknown;
                multipleConnectionsEstablished = AreMultipleConnectionsEstablished();
                if (multipleConnectionsEstablished)
                {
                    ResetRoutingInformation();
                }
                logger.Log(TraceLevel.Info, "ConnectionUpdated(): return => UpdateSession performed");
                PerformActions(); 
            }
        }
        /// <summary>
        /// Handles wwan connectin removal.
        /// </summary>
        /// <param name="wwanConnection">Removed wwan connection.</param>
        internal void WwanConnectionRemoved(IWwanConnection wwanConnection)
        {
            try
            {
                // Ignored before initialization, and exceptions are logged rather than thrown.
                if (!isInitialized)
                {
                    return;
                }
                ConnectionRemoved(wwanConnection);
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }
        /// <summary>
        /// Handles a removed connection.
        /// </summary>
        /// <param name="connection">The removed connection.</param>
        private void ConnectionRemoved(IConnection connection)
        {
            try
            {
                lock (sessions)
                {
                    logger.Log(TraceLevel.Verbose, "ConnectionRemoved(): enter");
                    // Same path as a lost connection in ConnectionUpdated: mark Lost, remove and
                    // deinitialize, reset routing if several sessions were established, recompute
                    // the flag and re-run actions. A failed removal is logged, but the routing
                    // bookkeeping still runs.
                    Session oldSession = GetSession(connection);
                    if (oldSession == null)
                    {
                        logger.Log(TraceLevel.Warning, "ConnectionRemoved(): exit => oldSession == null");
                        return;
                    }

                    oldSession.State = SessionState.Lost;
                    oldSession.Broken = DateTime.Now;
                    oldSession.Routing = SessionRouting.Unknown;
                    logger.Log(TraceLevel.Verbose, "ConnectionRemoved(): {0}", oldSession);

                    if (!RemoveSession(oldSession))
                    {
                        logger.Log(TraceLevel.Error, "ConnectionRemoved(): exit => sessions.Remove: error");
                    }
                    if (multipleConnectionsEstablished)
                    {
                        ResetRoutingInformation();
                    }
                    multipleConnectionsEstablished = AreMultipleConnectionsEstablished();
                    PerformActions();

                    logger.Log(TraceLevel.Verbose, "ConnectionRemoved(): exit => success");
                }
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc.ToString());
            }
        }
        /// <summary>
        /// Updates the switching mode.
        /// </summary>
        /// <param name="mode">New switching mode.</param>
        internal void UpdateSwitchingMode(SwitchingBehaviourMode mode)
        {
            try
            {
                if (!isInitialized)
                {
                    return;
                }
                using (new Tracer())
                {
                    // The mode decides which actions IsAppropriateAction admits, so PerformActions
                    // runs right after the change.
                    switchingMode = mode;
                    PerformActions(); 
                }
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }
        /// <summary>
        /// Updates the special qos handling.
        /// </summary>
        internal void UpdateSpecialQosHandling()
        {
            try
            {
                if (!isInitialized)
                {
                    return;
                }
                // Re-reads the flag instead of taking a parameter. Turning it on admits the QoS
                // check actions, and turning it off admits ResetQosCheck.
                qosCheckEnabled = alwaysBestConnected.SpecialQosHandling;
                PerformActions();
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }
        #endregion

        #region internal supplementary stuff
        /// <summary>
        /// Updates SIM change.
        /// </summary>
        /// <param name="notUsed">Not used.</param>
        /// <param name="e">Event arguments.</param>
        private void UpdateSimChange(object notUsed, PropertyChangedEventArgs e)
        {
            try
            {
                // Events with no property name are ignored.
                if(e==null || string.IsNullOrEmpty(e.PropertyName))
                {
                    return;
                }
                string propertyName = e.PropertyName;
                logger.Log(TraceLevel.Info, "UpdateSimChange: PropertyName={0} enter", propertyName);
                // Three triggers: IsCurrent while the mobile core has no current SIM,
                // CurrentIsVerified becoming true, and OwnNumber while the current SIM is
                // verified. && binds tighter than ||, so each name pairs with its own condition. A
                // match marks the SIM change as seen and re-runs actions.
                if ((propertyName == "IsCurrent" && ((IL2MobileCore)this.mobileCore).CurrentSim == null)
                    || propertyName == "CurrentIsVerified" && MisaliaSettings.Profile.Sims.CurrentIsVerified
                    ||  propertyName == "OwnNumber" && MisaliaSettings.Profile.Sims.CurrentIsVerified)
                {
                    logger.Log(TraceLevel.Info, "UpdateSimChange: PerformActions()");
                    simChangeSeen = true;
                    PerformActions();
                }
                logger.Log(TraceLevel.Info, "UpdateSimChange: PropertyName={0} exit", propertyName);
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc.ToString());
            }
        }
        /// <summary>
        /// Adds a session.
        /// </summary>
        /// <param name="connection">The connection of the session.</param>
        /// <returns>The new (or the existing) session or .<c>null</c> in case
        /// of an error.</returns>
        private Session AddSession(IConnection connection)
        {
            lock (sessions)
            {
                Session newSession;

                // For a known connection the existing session is returned unchanged, so repeated
                // calls for one connection object never create a second session.
                newSession = GetSession(connection);
                if (newSession != null)
                {
                    logger.Log(TraceLevel.Info, "AddSession(): return => old session: {0}", newSession);
                    return newSession;
                }

                newSession = CreateSession(connection);
                if (newSession == null)
                {
                    logger.Log(TraceLevel.Info, "AddSession(): return => new session = null");
                    return null;
                }

                // The action table is built before the session joins the list, so PerformActions
                // never sees the session without actions. The change handler is attached only to
                // new sessions, once each.
                PrepareSession(newSession);
                sessions.Add(newSession);
                newSession.SessionChanged += HandleSessionChanged;
                // The new session is looked up again through GetSession, and a null result is
                // reported as failure.
                if (GetSession(connection) == null)
                {
                    logger.Log(TraceLevel.Warning, "AddSession(): return => new session not added");
                    return null;
                }
                logger.Log(TraceLevel.Info, "AddSession(): return => new session({0}): {1}", sessions.Count, newSession.ToString());
                return newSession;
            }
        }
        /// <summary>
        /// Creates a new session for a connection.
        /// </summary>
        /// <param name="connection">The connection for the session, must not be .<c>null</c>.</param>
        /// <returns>The session.</returns>
        private Session CreateSession(IConnection connection)
        {
            // Type tests run LAN, then WLAN, then WWAN, so a connection that implements several
            // interfaces gets the first matching session type. Any other type is logged as an
            // error and yields null.
            ILanConnection lanConnection = connection as ILanConnection;
            if (lanConnection != null)
            {
                logger.Log(TraceLevel.Info, "CreateSession(): return => LanSession() called");
                return new LanSession(this, ((IL2Connection)lanConnection).Name, lanConnection);
            }
            IWlanConnection wlanConnection = connection as IWlanConnection;
            if (wlanConnection != null)
            {
                logger.Log(TraceLevel.Info, "CreateSession(): return => WlanSession() called");
                return new WlanSession(this, ((IL2Connection)wlanConnection).Name, wlanConnection);
            }
            IWwanConnection wwanConnection = connection as IWwanConnection;
            if (wwanConnection != null)
            {
                logger.Log(TraceLevel.Info, "CreateSession(): return => WwanSession() called");
                return new WwanSession(this, ((IL2Connection)wwanConnection).Name, wwanConnection);
            }

            Type connectionType;

            connectionType = connection.GetType();
            logger.Log(TraceLevel.Error, "CreateSession(): return => error: wrong connection type => {0}", connectionType);
            return null;
        }
        /// <summary>
        /// Builds up the table with the session actions.
        /// </summary>
        /// <param name="session">The session.</param>
        private void PrepareSession(Session session)
        {
            using (new Tracer())
            {
                SessionActionResults actionResults;

                // All precalculated action results on the session start as Performable, no matter
                // which actions are added below.
                actionResults = new SessionActionResults();
                // Resets precalculated action results.
                actionResults.determineRoutingResult = ExtremelySimpleActionResult.Performable;
                actionResults.checkAnchorPoint1Result = CheckAnchorPointResult.Performable;
                actionResults.checkAnchorPoint2Result = CheckAnchorPointResult.Performable;
                actionResults.skipAnchorPoint2Result = SimpleActionResult.Performable;
                actionResults.openBrowserResult = SimpleActionResult.Performable;
                actionResults.checkIntranetResult = CheckIntranetResult.Performable;
                actionResults.setRoutingTableResult = SetRoutingTableResult.Performable;
                actionResults.resetRoutingTableResult = ExtremelySimpleActionResult.Performable;
                actionResults.checkQosHighResult = CheckQosResult.Performable;
                actionResults.checkQosLowResult = CheckQosResult.Performable;
                actionResults.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
                actionResults.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;
                actionResults.resetQosCheckResult = ExtremelySimpleActionResult.Performable;
                session.SetActionResults(actionResults);

                List<SessionAction> actions;

                actions = new List<SessionAction>();

                // default false
                bool performAnchorPoint1Check = false;
                bool performIntranetCheck = false;
                bool performQosCheck = false;
                bool performOpenBrowser = false;
                bool performResetCconnections = false;
                bool performAutoVpn = false;

                // Only the corporate ABC method turns on checks for LAN and WLAN. Under any other
                // method those sessions get only DetermineRouting. WWAN sessions end up with only
                // DetermineRouting under every method, since nothing below turns on their checks.
                bool isAbcMethodCorporate = (alwaysBestConnected.AbcMethod == AbcMethodType.Corporate);

                // ILanConnection
                ILanConnection lanConnection = session.Connection as ILanConnection;
                if (lanConnection != null)
                {
                    // Corporate LAN gets the anchor point 1 check, with auto VPN off.
                    if (isAbcMethodCorporate)
                    {
                        performAnchorPoint1Check = true;
                        performAutoVpn = false;
                    }
                }
                // IWlanConnection
                else if (session.Connection as IWlanConnection != null)
                {
                    IWlanConnection wlanConnection = session.Connection as IWlanConnection;

                    // Corporate WLAN always gets the anchor point check. A QoS-capable connection
                    // adds QoS checks and a routing-table reset. A WISPr connection with a profile
                    // adds an intranet check and a routing-table reset. The profile's AutoVpn is
                    // taken over, and the browser is opened exactly when no intranet check is
                    // planned.
                    if (isAbcMethodCorporate)
                    {
                        performAnchorPoint1Check = true;
                        if (wlanConnection is IQosWlanConnection)
                        {
                            performQosCheck = true;
                            performResetCconnections = true;
                            session.MainQosInfo = OpcoSettings.Profile.AlwaysBestConnected.Qos;
                        }
                        IWlanConnectionProfile wifiProfile = wlanConnection.Profile;
                        if (wifiProfile != null)
                        {
                            bool isWisPr = ((IWlanConnection)wlanConnection).IsWisprConnection();
                            if (isWisPr)
                            {
                                performIntranetCheck = true;
                                performResetCconnections = true;
                                session.MainWisprInfo = OpcoSettings.Profile.AlwaysBestConnected.Wispr;
                            }
                            performAutoVpn = wifiProfile.AutoVpn;
                        }
                        performOpenBrowser = (!performIntranetCheck);
                        if (performOpenBrowser)
                        {
                            session.OpenBrowserUrl = OpcoSettings.Profile.AlwaysBestConnected.WLanOpenBrowserUrl;
                        }
                    }
                }
                else if (session.Connection as IWwanConnection != null)
                {
                    IWwanConnection wwanConnection = session.Connection as IWwanConnection;
                    IWwanConnectionProfile wwanProfile = wwanConnection.Profile;
                    // WWAN only reads AutoVpn from its profile, so the profile must be set.
                    performAutoVpn = wwanProfile.AutoVpn;
                }

                // Corporate ABC method adjusts actions of session.
                if (isAbcMethodCorporate)
                {
                    bool isRoaming;

                    // use corporate settings for national or for international
                    isRoaming = (alwaysBestConnected.AbcMethod == AbcMethodType.Corporate && alwaysBestConnected.IsRoaming == true);
                    RoamingSpecificDef roamingSpecific;

                    roamingSpecific = isRoaming ? OpcoSettings.Profile.AlwaysBestConnected.International : OpcoSettings.Profile.AlwaysBestConnected.National;
                    if (String.IsNullOrEmpty(roamingSpecific.AnchorPoint1.Server))
                    {
                        performAnchorPoint1Check = false;
                        performOpenBrowser = false;
                    }
                    else if (performOpenBrowser)
                    {
                        performAnchorPoint1Check = true;
                    }
                }

                // With a corporate anchor point, auto VPN follows InCorporateScenario. Otherwise,
                // planned auto VPN suppresses the browser, and also the anchor check unless an
                // intranet (WISPr) check is planned.
                bool hasCorporateAnchorPoint = MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint;
                if (isAbcMethodCorporate && hasCorporateAnchorPoint)
                {
                    bool inCorporateScenario;
                    inCorporateScenario = MisaliaSettings.Profile.ABC.InCorporateScenario;
                    performAutoVpn = inCorporateScenario;
                }
                else
                {
                    if (performAutoVpn)
                    {
                        performOpenBrowser = false;
                        if (!performIntranetCheck)
                        {
                            performAnchorPoint1Check = false;
                        }
                    }
                }


                SessionAction determineRoutingAction;

                // DetermineRouting is added for every session and is built with
                // SessionState.Established and SessionRouting.Unknown. The add, update and reset
                // paths in this class set routing back to Unknown.
                determineRoutingAction = new SessionAction(SessionActionType.DetermineRouting, SessionState.Established, SessionRouting.Unknown);
                determineRoutingAction.determineRoutingResult = ExtremelySimpleActionResult.Performable;
                actions.Add(determineRoutingAction);
                if (performResetCconnections)
                {
                    SessionAction setRoutingTableAction;

                    // SetRoutingTable carries multipleConnectionsEstablished = true, so
                    // IsAppropriateAction admits it only while more than one session is
                    // Established.
                    setRoutingTableAction = new SessionAction(SessionActionType.SetRoutingTable, SessionState.Established, SessionRouting.Nothing | SessionRouting.Default);
                    setRoutingTableAction.setRoutingTableResult = SetRoutingTableResult.Performable;
                    setRoutingTableAction.multipleConnectionsEstablished = true;
                    actions.Add(setRoutingTableAction);
                }
                if (performAnchorPoint1Check)
                {
                    SessionAction checkAnchorPoint1Action;

                    // Three anchor-point actions. CheckAnchorPoint2 is tagged with
                    // checkAnchorPoint1Result Error, and SkipAnchorPoint2 with Access | NoAccess,
                    // so the outcomes of the first check are split between them.
                    checkAnchorPoint1Action = new SessionAction(SessionActionType.CheckAnchorPoint1, SessionState.Established, SessionRouting.Default);
                    checkAnchorPoint1Action.checkAnchorPoint1Result = CheckAnchorPointResult.Performable;
                    actions.Add(checkAnchorPoint1Action);

                    SessionAction checkAnchorPoint2Action;

                    checkAnchorPoint2Action = new SessionAction(SessionActionType.CheckAnchorPoint2, SessionState.Established, SessionRouting.Default);
                    checkAnchorPoint2Action.checkAnchorPoint2Result = CheckAnchorPointResult.Performable;
                    checkAnchorPoint2Action.checkAnchorPoint1Result = CheckAnchorPointResult.Error;
                    actions.Add(checkAnchorPoint2Action);

                    SessionAction skipAnchorPoint2Action;

                    skipAnchorPoint2Action = new SessionAction(SessionActionType.SkipAnchorPoint2, SessionState.Established, SessionRouting.Default);
                    skipAnchorPoint2Action.skipAnchorPoint2Result = SimpleActionResult.Performable;
                    skipAnchorPoint2Action.checkAnchorPoint1Result = CheckAnchorPointResult.Access | CheckAnchorPointResult.NoAccess;
                    actions.Add(skipAnchorPoint2Action);
                }
                if (performQosCheck)
                {
                    SessionAction checkQosHighAction;

                    // Five QoS actions. The four checks carry qosCheckEnabled = true and
                    // ResetQosCheck carries false, so IsAppropriateAction admits the checks only
                    // while special QoS handling is on and the reset only while it is off.
                    checkQosHighAction = new SessionAction(SessionActionType.CheckQosHigh, SessionState.Established, SessionRouting.Qos);
                    checkQosHighAction.checkQosHighResult = CheckQosResult.Performable;
                    checkQosHighAction.qosCheckEnabled = true;
                    actions.Add(checkQosHighAction);

                    SessionAction reCheckQosHighAction;

                    reCheckQosHighAction = new SessionAction(SessionActionType.ReCheckQosHigh, SessionState.Established, SessionRouting.Qos);
                    reCheckQosHighAction.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
                    reCheckQosHighAction.checkQosHighResult = CheckQosResult.ReCheck;
                    reCheckQosHighAction.qosCheckEnabled = true;
                    actions.Add(reCheckQosHighAction);

                    SessionAction checkQosLowAction;

                    checkQosLowAction = new SessionAction(SessionActionType.CheckQosLow, SessionState.Established, SessionRouting.Default);
                    checkQosLowAction.checkQosLowResult = CheckQosResult.Performable;
                    checkQosLowAction.qosCheckEnabled = true;
                    actions.Add(checkQosLowAction);

                    SessionAction reCheckQosLowAction;

                    reCheckQosLowAction = new SessionAction(SessionActionType.ReCheckQosLow, SessionState.Established, SessionRouting.Either);
                    reCheckQosLowAction.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;
                    reCheckQosLowAction.checkQosLowResult = CheckQosResult.ReCheck;
                    reCheckQosLowAction.qosCheckEnabled = true;
                    actions.Add(reCheckQosLowAction);

                    SessionAction resetQosCheckAction;

                    resetQosCheckAction = new SessionAction(SessionActionType.ResetQosCheck, SessionState.Established, SessionRouting.Default | SessionRouting.Qos);
                    resetQosCheckAction.resetQosCheckResult = ExtremelySimpleActionResult.Performable;
                    resetQosCheckAction.checkQosHighResult = CheckQosResult.Performable | CheckQosResult.NoneOf | CheckQosResult.AtLeast;
                    resetQosCheckAction.reCheckQosHighResult = ExtremelySimpleActionResult.Performable | ExtremelySimpleActionResult.NoneOf | ExtremelySimpleActionResult.AtLeast;
                    resetQosCheckAction.checkQosLowResult = CheckQosResult.Performable | CheckQosResult.NoneOf | CheckQosResult.AtLeast;
                    resetQosCheckAction.reCheckQosLowResult = ExtremelySimpleActionResult.Performable | ExtremelySimpleActionResult.NoneOf | ExtremelySimpleActionResult.AtLeast;
                    resetQosCheckAction.qosCheckEnabled = false;
                    actions.Add(resetQosCheckAction);
                }
                if (performOpenBrowser)
                {
                    SessionAction openBrowserAction;

                    // The browser action gets checkAnchorPoint2Result NoAccess only when anchor
                    // checks are planned. Example: corporate method, national server set,
                    // QoS-capable non-WISPr WLAN, AutoVpn off and no corporate anchor point give
                    // 11 actions: DetermineRouting, SetRoutingTable, three anchor-point actions,
                    // five QoS actions and OpenBrowser.
                    openBrowserAction = new SessionAction(SessionActionType.OpenBrowser, SessionState.Established, SessionRouting.Default);
                    openBrowserAction.openBrowserResult = SimpleActionResult.Performable;
                    if (performAnchorPoint1Check)
                    {
                        openBrowserAction.checkAnchorPoint2Result = CheckAnchorPointResult.NoAccess;
                    }
                    actions.Add(openBrowserAction);
                }
                // The finished list replaces the session's actions, and PerformActions walks it on
                // each pass.
                session.Actions = actions;
            }
            this.logger.Log(TraceLevel.Info, "PrepareSession() return => ");
        }
        /// <summary>
        /// Starts every appropriate and startable action of all sessions in a background thread.
        /// </summary>
        private void PerformActions()
        {
            // An inactive manager starts nothing.
            if (notActive)
            {
                return;
            }
            // Under the lock, every action of every session is filtered by IsAppropriateAction,
            // and its startable event is then tried with a zero timeout. The event is an
            // AutoResetEvent, so a successful try also resets it, and the same action cannot start
            // again until the event is set once more. The event travels to the worker thread with
            // the session and action type.
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    foreach (SessionAction action in session.Actions)
                    {
                        if (!IsAppropriateAction(session, action))
                        {
                            continue;
                        }
                        if (!action.startable.WaitOne(0, false))
                        {
                            logger.Log(TraceLevel.Info, "PerformActions() => no by WaitOne; actionType: {0}", action.actionType.ToString());
                            continue;
                        }
                        // Each action gets its own background thread, which will not keep the
                        // process alive, named ACT_ plus the session type and action type. The
                        // array's order must match the unpacking in PerformingAction.
                        Thread actionThread = new Thread(new ParameterizedThreadStart(PerformingAction));
                        actionThread.IsBackground = true;
                        actionThread.Name = "ACT_" + session.Type + "_" + action.actionType.ToString();
                        actionThread.Start(new object[] { session, action.actionType, action.startable });
                    }
                }
            }
        }
        public override string ToString()
        {
            // Diagnostic summary of the manager state that IsAppropriateAction compares against.
            StringBuilder buffer = new StringBuilder(128);
            buffer.Append("type:").Append(GetType());
            buffer.Append("; switchingMode:").Append(switchingMode);
            buffer.Append("; multipleConnectionsEstablished:").Append(multipleConnectionsEstablished);
            buffer.Append("; qosCheckEnabled:").Append(qosCheckEnabled);
            buffer.Append("; simChangeSeen:").Append(simChangeSeen);
            buffer.Append(";");
            return buffer.ToString();
        }
        /// <summary>
        /// Determines whether the specified action can be performed.
        /// </summary>
        /// <param name="session">The session in which the action is performed.</param>
        /// <param name="action">The action.</param>
        /// <returns><c>true</c> if and only if the action can be performed.</returns>
        private bool IsAppropriateAction(Session session, SessionAction action)
        {
            string txt = "IsAppropriateAction(): actionType: " + action.actionType.ToString() + ": return => ";
            // The session's own check comes first. Then four optional conditions on the action are
            // compared with manager state, and a null condition accepts any value. Example:
            // SetRoutingTable has multipleConnectionsEstablished true, so with only one
            // established session it is rejected with the reason no by
            // multipleConnectionsEstablished.
            if (!session.IsAppropriateAction(action))
            {
                return false;
            }
            if (action.switchingMode != null
                && action.switchingMode != switchingMode)
            {
                logger.Log(TraceLevel.Info, txt + "no by switchingMode");
                return false;
            }
            if (action.multipleConnectionsEstablished != null
                && action.multipleConnectionsEstablished != multipleConnectionsEstablished)
            {
                logger.Log(TraceLevel.Info, txt + "no by multipleConnectionsEstablished");
                return false;
            }
            if (action.qosCheckEnabled != null
                && action.qosCheckEnabled != qosCheckEnabled)
            {
                logger.Log(TraceLevel.Info, txt + "no by qosCheckEnabled");
                return false;
            }
            if (action.simChangeSeen != null
                && action.simChangeSeen != simChangeSeen)
            {
                logger.Log(TraceLevel.Info, txt + "no by simChangeSeen");
                return false;
            }
            logger.Log(TraceLevel.Info, txt + "yes");
            return true;
        }
        /// <summary>
        /// Performs the given action in the given session.
        /// </summary>
        /// <param name="parameter">A three-element array with session, action type and 
        /// startable wait handle.</param>
        private void PerformingAction(object parameter)
        {
            object[] param;
            Session session;
            SessionActionType actionType;
            AutoResetEvent startable;

            // Unpacks the array built in PerformActions in the same order: session, action type,
            // startable event.
            param = (object[])parameter;
            session = (Session)param[0];
            actionType = (SessionActionType)param[1];
            startable = (AutoResetEvent)param[2];
            try
            {
                // After the session runs the action, PerformActions is called again so that
                // follow-up actions whose conditions are now met can start. A thrown exception
                // skips that re-run and is logged with the session and action.
                session.PerformingAction(actionType, startable);
                PerformActions();
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, "PerformingAction() => {0}, actionType: {1}, restartable: {2}", session, actionType, startable);
                logger.Log(TraceLevel.Error, exc.ToString());
            }
        }
        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>The session is there otherwise .<c>null</c>.</returns>
        private Session GetSession(IConnection connection)
        {
            // Before initialization every lookup returns null, with a warning.
            if (!IsInitialized("GetSession"))
            {
                return null;
            }
            if (connection == null)
            {
                return null;
            }
            lock (sessions)
            {
                // Matching is by reference, so a different object describing the same network
                // counts as a different connection.
                foreach (Session session in sessions)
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
        /// Determines whether multiple connections are established.
        /// </summary>
        /// <returns><c>true</c> if and only if multiple connections are established.</returns>
        private bool AreMultipleConnectionsEstablished()
        {
            // Counts only Established sessions; Establishing, Breaking or Lost ones do not count.
            // Example: one Established WLAN and one Establishing WWAN give a count of 1, so the
            // result is false.
            uint connectedCount = 0;
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    if (session.State == SessionState.Established)
                    {
                        ++connectedCount;
                    }
                }
            }
            return connectedCount > 1;
        }
        /// <summary>
        /// Resets the routing information.
        /// </summary>
        private void ResetRoutingInformation()
        {
            // Takes no lock itself. Its callers in this class all call it while holding the
            // sessions lock.
            foreach (Session session in sessions)
            {
                session.Routing = SessionRouting.Unknown;
            }
        }
        /// <summary>
        /// Updates session when a connection is established.
        /// </summary>
        /// <param name="session">The session that was established.</param>
        private void UpdateSessionWhenEstablished(Session session)
        {
            string message;

            message = "UpdateSessionWhenEstablished(" + session.Name + "): return => ";
            // Every session gets Established state and a timestamp, but only a WLAN session goes
            // on to a throughput baseline.
            session.State = SessionState.Established;
            session.Established = DateTime.Now;
            
            WlanSession wlanSession;

            wlanSession = session as WlanSession;
            if (wlanSession == null)
            {
                logger.Log(TraceLevel.Info, message + "not WLanSession");
                return;
            }
 
            IWlanConnection connection; 
            IWlanInterface wlanInterface;

            connection = wlanSession.Connection as IWlanConnection;
            // The adapter is found by the WLAN manager's current interface GUID, not by the
            // session's AdapterIndex as in HandleNetworkAdaptersChanged.
            wlanInterface = wlanManager.GetCurrentInterface();
            if (connection == null || wlanInterface == null)
            {
                logger.Log(TraceLevel.Warning, message + "wrong WLAN");
                return;
            }
            IL1NetworkAdapter adapter;

            adapter = wlanDeviceAccess.GetAdapter(wlanInterface.UniqueId);
            if (adapter == null)
            {
                logger.Log(TraceLevel.Warning, message + "wrong adapter");
                return;
            }
            long received;
            long sent;

            received = adapter.ReceivedBytes;
            sent = adapter.SentBytes;
            ThroughputSample sample;

            sample = new ThroughputSample();
            sample.BytesReceived = received;
            sample.BytesTransmitted = sent;
            // Number 0 marks the baseline, and HandleNetworkAdaptersChanged numbers later samples
            // upward from it.
            sample.Number = 0U;
            sample.Timestamp = TickProvider.GetTickCount();
            connection.SetThroughput(sample);
            logger.Log(TraceLevel.Info, message + "success");
        }
        /// <summary>
        /// Selected connection updated.
        /// </summary>
        /// <param name="connection"></param>
        internal void SelectedConnectionUpdated(IConnection connection)
        {
            try
            {
                // Only stores the connection for later disconnect-reason derivation; no actions
                // are re-run.
                if (!isInitialized)
                {
                    return;
                }
                using (new Tracer())
                {
                    selectedConnection = connection;
                }
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }
        /// <summary>
        /// Sets the reason for disconnecting.
        /// </summary>
        /// <param name="connection">The disconnecting connection.</param>
        private void SetDisconnectReason(IConnection connection)
        {
            // Treats the breaking connection as the old one and the selected connection as the new
            // one.
            SetReasonForDisconnecting(connection, selectedConnection);
        }
        /// <summary>
        /// Sets the reason for disconnecting.
        /// </summary>
        /// <param name="oldConnection">Old connection.</param>
        /// <param name="newConnection">New connection.</param>
        public void SetReasonForDisconnecting(IConnection oldConnection, IConnection newConnection)
        {
            using (new Tracer())
            {
                IWlanConnection oldWlanConnection;
                IWwanConnection oldWwanConnection;

                oldWlanConnection = oldConnection as IWlanConnection;
                oldWwanConnection = oldConnection as IWwanConnection;
                // Only WLAN and WWAN connections get a reason; any other old connection returns
                // untouched.
                if (oldWlanConnection == null && oldWwanConnection == null)
                {
                    return;
                }

                ILanConnection newLanConnection;
                IWlanConnection newWlanConnection;
                IWwanConnection newWwanConnection;

                newLanConnection = newConnection as ILanConnection;
                newWlanConnection = newConnection as IWlanConnection;
                newWwanConnection = newConnection as IWwanConnection;

                L0DisconnectReason reason;
                if (oldWlanConnection != null)
                {
                    // For an old WLAN connection, no new connection means Unplugged. A new LAN or
                    // WWAN connection gives the matching WlanBy reason. A new WLAN connection is
                    // judged by profiles: the same name means Unplugged, a preferred new profile
                    // means WlanByPreferredWlan, any other profile means WlanBySelectedWlan, and a
                    // missing profile gives Unknown. Example: old profile A with new preferred
                    // profile B gives WlanByPreferredWlan.
                    if (newConnection == null)
                    {
                        oldWlanConnection.DisconnectReason = L0DisconnectReason.Unplugged;
                        return;
                    }
                    if (newLanConnection != null)
                    {
                        reason = L0DisconnectReason.WlanBySelectedLan;
                    }
                    else if (newWwanConnection != null)
                    {
                        reason = L0DisconnectReason.WlanBySelectedWwan;
                    }
                    else if (newWlanConnection == null)
                    {
                        reason = L0DisconnectReason.Unknown;
                    }
                    else
                    {
                        IWlanConnectionProfile oldProfile;
                        IWlanConnectionProfile newProfile;

                        oldProfile = oldWlanConnection.Profile;
                        newProfile = newWlanConnection.Profile;
                        if (newProfile != null)
                        {
                            if (oldProfile != null)
                            {
                                if (oldProfile.Name == newProfile.Name)
                                {
                                    reason = L0DisconnectReason.Unplugged;
                                }
                                else if (newProfile.Preferred)
                                {
                                    reason = L0DisconnectReason.WlanByPreferredWlan;
                                }
                                else
                                {
                                    reason = L0DisconnectReason.WlanBySelectedWlan;
                                }
                            }
                            else
                            {
                                reason = L0DisconnectReason.Unknown;
                            }
                        }
                        else
                        {
                            reason = L0DisconnectReason.Unknown;
                        }
                    }
                    oldWlanConnection.DisconnectReason = reason;
                }
                else
                {
                    // For an old WWAN connection, no new connection also means Unplugged.
                    if (newConnection == null)
                    {
                        oldWwanConnection.DisconnectReason = L0DisconnectReason.Unplugged;
                        return;
                    }
                    if (newLanConnection != null)
                    {
                        reason = L0DisconnectReason.WlanBySelectedLan;
                    }
                    else if (newWwanConnection != null)
                    {
                        reason = L0DisconnectReason.Unplugged;
                    }
                    else if (newWlanConnection == null)
                    {
                        reason = L0DisconnectReason.Unknown;
                    }
                    else
                    {
                        bool? preferred;

                        // Preferred is nullable here, and null counts as not preferred, which
                        // gives WlanBySelectedWlan.
                        preferred = newWlanConnection.Preferred;
                        if (preferred != null && preferred == true)
                        {
                            reason = L0DisconnectReason.WlanByPreferredWlan;
                        }
                        else
                        {
                            reason = L0DisconnectReason.WlanBySelectedWlan;
                        }
                    }
                    oldWwanConnection.DisconnectReason = reason;
                }
            }
        }
        /// <summary>
        /// Determines whether the SIM-card is valid.
        /// </summary>
        /// <returns><c>true</c> if and only if the SIM-card is valid.</returns>
        public bool IsSimValid()
        {
            // Delegates the whole decision to WispRoaming.
            return WispRoaming.IsSimValid(); 
        }

        /// <summary>
        /// Connects to the given WLAN connection.
        /// 
        /// API function.
        /// </summary>
        /// <param name="wlanConnection">The connection to connect to.</param>
        /// <param name="reason">Connect reason.</param>
        public void Connect(IWlanConnection wlanConnection, ConnectReason reason)
        {
            // The connection's BeforeConnect hook runs first. wlanConnection must not be null,
            // because it is dereferenced before InternalConnect's null check.
            wlanConnection.BeforeConnect(reason);
            InternalConnect(wlanConnection, reason);
        }

        /// <summary>
        /// Disconnects from the given WLAN connection.
        /// </summary>
        /// <param name="wlanConnection">The connection to disconnect from.</param>
        /// <param name="reason">Disconnect reason.</param>
        public void Disconnect(IWlanConnection wlanConnection, L0DisconnectReason reason)
        {
            // Hooks bracket the internal disconnect: BeforeDisconnect, then InternalDisconnect
            // (reason, Breaking state, VPN teardown, WLAN disconnect), then AfterDisconnect.
            wlanConnection.BeforeDisconnect(reason);
            InternalDisconnect(wlanConnection, reason);
            wlanConnection.AfterDisconnect();
        }
        /// <summary>
        /// Waits until currently running action is finished.
        /// </summary>
        /// <param name="millisecondsTimeout">The maximal waiting time.</param>
        internal void WaitUntilFinished(int millisecondsTimeout)
        {
            using (new Tracer((object)millisecondsTimeout))
            {
                // Waits at most millisecondsTimeout on wisprLogoffFinished. The wait's result is
                // dropped, so the caller cannot tell a finish from a timeout.
                this.wisprLogoffFinished.WaitOne(millisecondsTimeout, false);
            }
        }
        #endregion
    }
}
