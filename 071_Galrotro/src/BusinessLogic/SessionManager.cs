/*
 * Tracks sessions for LAN, WLAN and WWAN connections and, for each session, starts the follow-up
 * steps (routing, anchor-point, QoS, browser and VPN actions) that its state and the manager's
 * flags allow. Change notices from the LAN manager, the WLAN manager and WLAN device access are
 * reconciled against the session list, while connect, disconnect, establishing and breaking calls
 * set session states. Most of these paths end in PerformActions, which starts a background thread
 * for each matching action, and each finished thread calls PerformActions again. The session list
 * is both the shared state and the lock that guards it. LinkToObjects must supply the
 * collaborators, and Initialize must run before session lookups return anything.
 */
namespace Galrotro.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Text;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;

    using IWlanManagerEx = Galrotro.Core.Interfaces.IWlanManagerEx;
    using IAlwaysBestConnected = Galrotro.Core.Interfaces.IAlwaysBestConnected;
    using IVpnHandlerEx = Galrotro.Core.Interfaces.IVpnHandlerEx;
    using ILanManager = Galrotro.Core.Interfaces.ILanManager;
    using ILanInterface = Galrotro.Core.Interfaces.ILanInterface;
    using ILanConnectionProfile = Galrotro.Core.Interfaces.ILanConnectionProfile;
    using ILanConnection = Galrotro.Core.Interfaces.ILanConnection;
    using ILanBusinessLogic = Galrotro.Core.Interfaces.ILanBusinessLogic;
    using IWlanBusinessLogic = Galrotro.Core.Interfaces.IWlanBusinessLogic;
    using IWlanInterface = Galrotro.Core.Interfaces.IWlanInterface;
    using ISession = Galrotro.Core.Interfaces.ISession;
    using IWlanSession = Galrotro.Core.Interfaces.IWlanSession;
    using ISessionManager = Galrotro.Core.Interfaces.ISessionManager;
    using SessionState = Galrotro.Core.Interfaces.SessionState;
    using L2GlobalWifiFunctionResult = Galrotro.Core.Contracts.L2GlobalWifiFunctionResult;
    using IGlobalWifi = Galrotro.Core.Interfaces.IGlobalWifi;
    using IL2SessionManager = Galrotro.Core.Contracts.IL2SessionManager;
    using Action = Galrotro.Base.Contracts.Action;
    using L2WlanManagerChange = Galrotro.Core.Contracts.L2WlanManagerChange;
    using IL2WlanManager = Galrotro.Core.Contracts.IL2WlanManager;
    using Il2SessionManagerChange = Galrotro.Core.Contracts.Il2SessionManagerChange;
    using IConnection = Galrotro.Core.Contracts.IConnection;
    using IConnectionProfile = Galrotro.Core.Contracts.IConnectionProfile;
    using IWlanConnection = Galrotro.Core.Contracts.IWlanConnection;
    using IQosWlanConnection = Galrotro.Core.Interfaces.IQosWlanConnection;
    using IWlanConnectionProfile = Galrotro.Core.Contracts.IWlanConnectionProfile;
    using IWwanConnection = Galrotro.Core.Contracts.IWwanConnection;
    using L2WlanConnectionType = Galrotro.Core.Contracts.L2WlanConnectionType;
    using L2WlanAuthenticationType = Galrotro.Core.Contracts.L2WlanAuthenticationType;
    using L2WlanEncryptionType = Galrotro.Core.Contracts.L2WlanEncryptionType;
    using L2WlanConnectionProfileMode = Galrotro.Core.Contracts.L2WlanConnectionProfileMode;
    using AbcMethod = Galrotro.Core.Contracts.AbcMethodType;
    using ConnectReason = Galrotro.Core.Contracts.ConnectReason;
    using Bearer = Galrotro.Core.Contracts.Bearer;
    using DisconnectReason = Galrotro.Data.DisconnectReason;
    using ConnectionStatus = Galrotro.DeviceAccess.Contracts.ConnectionStatus;

    /// <summary>
    /// Besides the session interfaces, it serves as factory for the connection, profile and
    /// interface objects of the LAN and WLAN managers. The LanConnection and WLAN objects it
    /// creates get this manager as their first constructor argument, and the internal SetAsDefault
    /// and SetAutoVpn/SetPreferred methods take such WLAN objects back.
    /// </summary>
    internal class SessionManager : ISessionManager, IL2SessionManager, ILanBusinessLogic, IWlanBusinessLogic
    {
        /// <summary>
        /// Only connection additions and removals from the LAN manager cause a LAN reconciliation;
        /// HandleLanManagerChanged ignores any change without one of these flags.
        /// </summary>
        private const Galrotro.Core.Interfaces.LanManagerChange RelevantLanChange = Galrotro.Core.Interfaces.LanManagerChange.ConnectionsAdded | Galrotro.Core.Interfaces.LanManagerChange.ConnectionsRemoved;
        /// <summary>
        /// WLAN manager changes that trigger reconciliation. Unlike the LAN mask it includes
        /// ConnectionsUpdated, because the WLAN pass also sends each surviving connection through
        /// ConnectionUpdated.
        /// </summary>
        private const L2WlanManagerChange RelevantWlanManagerChange = L2WlanManagerChange.ConnectionsAdded | L2WlanManagerChange.ConnectionsRemoved | L2WlanManagerChange.ConnectionsUpdated;
        /// <summary>
        /// Only adapter arrivals and removals reported by WLAN device access refresh the
        /// per-session traffic counters in HandleNetworkAdaptersChanged.
        /// </summary>
        private const L1WlanDeviceAccessChange RelevantWlanDeviceAccessChange = L1WlanDeviceAccessChange.AdaptersAdded | L1WlanDeviceAccessChange.AdaptersRemoved;
        /// <summary>
        /// Session change flags HandleSessionChanged reacts to. A change carrying none of them is
        /// dropped without rerunning PerformActions; several of them are also forwarded as
        /// SessionManagerChange values.
        /// </summary>
        private const SessionChange RELEVANT_SESSION_CHANGE = SessionChange.WisprRetryTimerInvoked | SessionChange.QosWlanConnectionChange | SessionChange.RoutingTableChange | SessionChange.QosTimerInvoked | SessionChange.SimChangeProcessed | SessionChange.GotIdle | SessionChange.WISPrWLanConnectAllowed | SessionChange.WISPrLoggedIn;

        /// <summary>
        /// These collaborators stay null after the constructor and are filled by LinkToObjects,
        /// which refuses nulls. AsyncUpdate, PrepareSession, Connect and others use them without
        /// checks, so LinkToObjects has to run before those.
        /// </summary>
        internal IL0DelegateHandler delegateHandler = null;
        internal IWin32IphlpapiDll ipHelperApi = null;
        internal IL0ProcessToServiceCommunicator serviceCommunicator = null;
        internal IL0RoutingTableCommandHandlerInProcess routingHandler = null;
        internal IL1LanDeviceAccess lanDeviceAccess = null;
        internal IL1WlanDeviceAccess wlanDeviceAccess = null;
        internal IAlwaysBestConnected alwaysBestConnected = null;
        internal IVpnHandlerEx vpnHandler = null;
        /// <summary>
        /// Built in the constructor with a reference back to this manager. NetworkConnected asks it
        /// whether the VPN session's adapter index and IPv4 address are routed.
        /// </summary>
        internal readonly RoutingTableManager routingTableManager = null;
        /// <summary>
        /// Starts signalled. PerformActions resets it right before it starts a RunWisprLogoff
        /// thread.
        /// </summary>
        internal readonly EventWaitHandle wisprLogoffWaitHandle = null;
        /// <summary>
        /// Starts signalled, so WaitUntilFinished returns at once until something resets it.
        /// </summary>
        internal readonly ManualResetEvent wisprLogoffFinished = null;

        /// <summary>
        /// Used as IWlanManagerEx for connect, disconnect and interface calls, and cast to
        /// IL2WlanManager as the source of the WLAN connection list in HandleWlanManagerChanged.
        /// </summary>
        internal IWlanManagerEx wlanManager = null;
        private ILanManager lanManager = null;
        /// <summary>
        /// Source of the global WiFi checks and of the RegisteringFinished event hooked in
        /// LinkToObjects.
        /// </summary>
        internal IGlobalWifi globalWifi = null;

        private readonly Logger logger = null;
        /// <summary>
        /// Scratch list the LAN manager fills on each relevant LAN change. Matched entries are
        /// removed during reconciliation, so what remains are connections that have no session yet.
        /// </summary>
        private readonly List<IConnection> lanConnections = null;
        /// <summary>
        /// WLAN counterpart of lanConnections, filled and consumed the same way by
        /// HandleWlanManagerChanged.
        /// </summary>
        private readonly List<IConnection> wlanConnections = null;
        /// <summary>
        /// Scratch list of WLAN adapters, refreshed on adapter changes and searched by adapter
        /// index.
        /// </summary>
        private readonly List<IL1NetworkAdapter> wlanAdapters = null;
        /// <summary>
        /// All current sessions. The list is also the lock object for session state; C# lock is
        /// reentrant, so nested calls on one thread (ConnectionAdded into AddSession into
        /// GetSession) do not block each other.
        /// </summary>
        private readonly List<Session> sessions = null;

        /// <summary>
        /// While true, PerformActions starts nothing and GetDefaultSessionEx returns null.
        /// Initialize sets it and SetActiveState flips it.
        /// </summary>
        private Boolean notActive;
        /// <summary>
        /// Last connection reported through SelectedConnectionUpdated. When no explicit reason is
        /// given, SetDisconnectReason derives a disconnect reason from it.
        /// </summary>
        private IConnection selectedConnection;
        private SwitchingBehaviourMode switchingMode;
        /// <summary>
        /// True while more than one session is Established. It is recomputed after sessions are
        /// added, updated or removed, and compared against actions that set
        /// multipleConnectionsEstablished.
        /// </summary>
        private Boolean multipleConnectionsEstablished;
        /// <summary>
        /// Copy of alwaysBestConnected.SpecialQosHandling, compared against actions that set
        /// qosCheckEnabled.
        /// </summary>
        private Boolean qosCheckEnabled;
        /// <summary>
        /// Starts true, is set true again by UpdateSimChange and is cleared once a session reports
        /// SimChangeProcessed. Actions that set simChangeSeen match only while the two values
        /// agree.
        /// </summary>
        private Boolean simChangeSeen;
        /// <summary>
        /// Set by Initialize and cleared by Deinitialize. GetSession, GetSessionWithSameType and
        /// GetGlobalWiFiSession return null while it is false.
        /// </summary>
        private Boolean isInitialized;
        /// <summary>
        /// Last sample taken by GetCurrentWlanData: its time, the byte totals since the session
        /// baseline and the speeds derived from them. The next call computes its speeds against
        /// this sample.
        /// </summary>
        private DateTime lastDataUpdate;
        private Int64 lastDataDownload;
        private Int64 lastDataUpload;
        private Int64 lastSpeedUp;
        private Int64 lastSpeedDown;

        /// <summary>
        /// Backing delegate for SessionManagerChanged. AsyncUpdate passes it to the delegate
        /// handler for invocation.
        /// </summary>
        private event System.Action<Galrotro.Core.Interfaces.SessionManagerChange> sessionManagerChanged = null;

        /// <summary>
        /// True when the default session is Established. Otherwise it falls back to a VPN session
        /// and counts it as connected only if the routing table manager reports that session's
        /// adapter index and IPv4 address as routed. It goes through GetDefaultSessionEx, so a call
        /// can take about 2.5 seconds while sessions exist but none is default.
        /// </summary>
        public Boolean NetworkConnected
        {
            get
            {
                Session session = GetDefaultSessionEx();

                if (session != null)
                {
                    if (session.State == SessionState.Established)
                    {
                        return true;
                    }
                }
                session = GetSessionVPN();

                return (session == null ? false : this.routingTableManager.IsRouted(session.AdapterIndex, session.IP4Address));
            }
        }

        #region LAN

        #region L2LanManager

        /// <summary>
        /// Passes this manager into the new LanConnection. The speed given here can later be
        /// changed through SetLanConnectionSpeed.
        /// </summary>
        public ILanConnection CreateLanConnection(string name, ILanConnectionProfile profile, UInt32 speed)
        {
            return new LanConnection(this, name, profile, speed);
        }

        /// <summary>
        /// Accepts only LanConnection instances, such as those from CreateLanConnection. Any other
        /// ILanConnection, or null, fails the cast, is logged as a warning and is otherwise
        /// ignored.
        /// </summary>
        public void SetLanConnectionSpeed(ILanConnection connection, UInt32 speed)
        {
            LanConnection con = connection as LanConnection;
            if (con == null)
            {
                logger.Log(TraceLevel.Warning, "SetLanConnectionSpeed(): wrong connection");
                return;
            }
            con.SetSpeed(speed);
        }

        #endregion

        public ILanConnectionProfile CreateLanConnectionProfile(string name, ILanInterface @interface)
        {
            return new LanConnectionProfile(name, @interface);
        }

        public ILanInterface CreateLanInterface(string name, Guid uniqueId)
        {
            return new LanInterface(name, uniqueId);
        }

        /// <summary>
        /// Reconciles LAN sessions with the LAN manager's current list. Each session whose
        /// connection is an ILanConnection looks for equal entries in the list, and matches are
        /// taken out of the list. A session with no match goes to ConnectionRemoved. Whatever is
        /// left in the list afterwards has no session and goes to ConnectionAdded. Exceptions are
        /// logged and not rethrown.
        /// </summary>
        internal void HandleLanManagerChanged(Galrotro.Core.Interfaces.LanManagerChange change)
        {
            if ((change & RelevantLanChange) == 0) { return; }

            lock (this.sessions)
            {
                try
                {
                    this.lanManager.GetConnections(this.lanConnections);

                    // i advances only for non-LAN sessions and for kept ones. After
                    // ConnectionRemoved the next session has moved into slot i, because that call
                    // takes the session out of the list.
                    for (Int32 i = 0; i < this.sessions.Count; )
                    {
                        ILanConnection curConnection = this.sessions[i].Connection as ILanConnection;
                        if (curConnection == null)
                        {
                            i++;
                            continue;
                        }

                        Boolean remained = false;

                        // Every equal entry is removed, so a connection listed twice does not
                        // later look like a new connection.
                        for (Int32 j = 0; j < this.lanConnections.Count; )
                        {
                            if (curConnection.Equals(this.lanConnections[j]))
                            {
                                remained = true;
                                this.lanConnections.RemoveAt(j);
                            }
                            else
                            {
                                j++;
                            }
                        }

                        if (!remained)
                        {
                            ConnectionRemoved(curConnection);
                        }
                        else
                        {
                            i++;
                        }
                    }

                    // Example: sessions exist for A and B and the manager reports B and C. B is
                    // matched and dropped from the list, A's session is removed, and C is added
                    // here.
                    foreach (IConnection con in this.lanConnections)
                    {
                        ConnectionAdded(con);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.Log(TraceLevel.Error, "HandleLanManagerChanged(): => " + ex.ToString());
                }
            }
        }

        #endregion

        #region WLAN

        #region L2WlanManager

        /// <summary>
        /// Picks the connection class from the operator settings. With the Reactive QoS algorithm
        /// the result is a QosWlanConnection, which PrepareSession later recognises as
        /// IQosWlanConnection and gives QoS check actions; otherwise it is a plain WlanConnection.
        /// The log records only whether a profile was supplied, not the profile itself.
        /// </summary>
        public IWlanConnection CreateWlanConnection(string name, ConnectionStatus status, IWlanConnectionProfile profile, uint speed, uint signalQuality, bool securityEnabled, L2WlanConnectionType connectionType, L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType)
        {
            logger.Log(TraceLevel.Info, "WC: created (name={0};status={1};profile={2};speed={3};quality={4};security={5};type={6};auth={7};encr={8})",
                                                       name, status, (profile == null) ? false : true, speed, signalQuality, securityEnabled, connectionType, authenticationType, encryptionType);

            if (OpcoSettings.Profile.AlwaysBestConnected.Qos.Algorithm == QosAlgorithm.Reactive)
            {
                return new QosWlanConnection(this, name, status, profile, speed, signalQuality, securityEnabled, connectionType, authenticationType, encryptionType, delegateHandler);
            }
            return new WlanConnection(this, name, status, profile, speed, signalQuality, securityEnabled, connectionType, authenticationType, encryptionType, delegateHandler);
        }

        /// <summary>
        /// Once a connection is Disconnecting, only an incoming Established status replaces that
        /// state; any other status arriving then is dropped. From every other state the new status
        /// is applied. Example: current Disconnecting with new Established is applied, while
        /// current Disconnecting with any non-Established status is ignored.
        /// </summary>
        public void SetWlanConnectionStatus(IWlanConnection connection, ConnectionStatus status)
        {
            WlanConnection con = connection as WlanConnection;
            if (con == null)
            {
                logger.Log(TraceLevel.Warning, "SetWlanConnectionStatus(): wrong connection");
                return;
            }
            if (status == ConnectionStatus.Established || con.Status != ConnectionStatus.Disconnecting)
            {
                con.Status = status;
            }
        }

        /// <summary>
        /// Same type guard as the other setters: only WlanConnection instances get the new speed.
        /// </summary>
        public void SetWlanConnectionSpeed(IWlanConnection connection, UInt32 speed)
        {
            WlanConnection con = connection as WlanConnection;
            if (con == null)
            {
                logger.Log(TraceLevel.Warning, "SetWlanConnectionStatus(): wrong connection");
                return;
            }
            con.SetSpeed(speed);
        }

        public void SetWlanConnectionSignalQuality(IWlanConnection connection, UInt32 signalQuality)
        {
            WlanConnection con = connection as WlanConnection;
            if (con == null)
            {
                logger.Log(TraceLevel.Warning, "SetWlanConnectionSignalQuality(): wrong connection");
                return;
            }
            con.SetSignalQuality(signalQuality);
        }

        /// <summary>
        /// Only WlanConnection instances are changed; other implementations are logged and skipped.
        /// </summary>
        public void SetWlanConnectionSecurityEnabled(IWlanConnection connection, Boolean securityEnabled)
        {
            WlanConnection con = connection as WlanConnection;
            if (con == null)
            {
                logger.Log(TraceLevel.Warning, "SetWlanConnectionSecurityEnabled(): wrong connection");
                return;
            }
            con.SetSecurityEnabled(securityEnabled);
        }

        /// <summary>
        /// Reads the stored settings for this interface and profile name to seed autoVpn and
        /// preferred. AlwaysPreferred sets preferred, AlwaysPreferredAndLocked also sets locked,
        /// and any other value leaves both false. If the read throws, the error is logged and the
        /// defaults (false, false, no WISPr data) are used. Stored authentication of type WISPrData
        /// yields a WisprWlanConnectionProfile; anything else yields a plain WlanConnectionProfile.
        /// </summary>
        public IWlanConnectionProfile CreateWlanConnectionProfile(String name, IWlanInterface @interface, L2WlanConnectionProfileMode profileMode)
        {
            Boolean autoVpn = false;
            Boolean preferred = false;
            Boolean locked = false;
            WISPrData wisprData = null;

            try
            {
                WlanProfile profile = OpcoSettings.GetWlanProfile(@interface.UniqueId, name);

                autoVpn = profile.AutoVPN;
                switch (profile.Preferred)
                {
                    case NoYesLocked.AlwaysPreferred:   preferred = true;   break;
                    case NoYesLocked.AlwaysPreferredAndLocked:  preferred = locked = true;  break;
                }
                wisprData = profile.ReadAuthentication() as WISPrData;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "CreateWlanConnectionProfile(): => " + ex.ToString());
            }

            logger.Log(TraceLevel.Info, "WCP: created (name={0};vpn={1};preferred={2};mode={3})", name, autoVpn, preferred, profileMode);

            if (wisprData == null)
            {
                return new WlanConnectionProfile(this, name, @interface, autoVpn, preferred, locked, profileMode);
            }
            return new WisprWlanConnectionProfile(this, name, @interface, autoVpn, preferred, locked, profileMode, wisprData);
        }

        /// <summary>
        /// Only WlanConnectionProfile instances take the new mode; anything else is logged as a
        /// wrong profile.
        /// </summary>
        public void SetWlanConnectionProfileMode(IWlanConnectionProfile profile, L2WlanConnectionProfileMode profileMode)
        {
            WlanConnectionProfile prof = profile as WlanConnectionProfile;
            if (prof == null)
            {
                logger.Log(TraceLevel.Warning, "SetWlanConnectionProfileMode(): wrong profile");
                return;
            }
            prof.SetProfileMode(profileMode);
        }

        /// <summary>
        /// Writes the autoVpn flag straight to the operator settings for the interface id and
        /// profile name. It creates no profile object and raises no change event.
        /// </summary>
        public void AddWlanUserProfile(Guid uniqueId, String profileName, Boolean autoVpn)
        {
            OpcoSettings.SetWlanProfileAutoVpn(uniqueId, profileName, autoVpn);
        }

        /// <summary>
        /// Marks the interface as default when its id equals the stored default id. It registers an
        /// id the settings do not know yet, together with its name, so later profile writes find a
        /// device entry. Settings failures are logged, and the interface object is still created.
        /// </summary>
        public IWlanInterface CreateWlanInterface(String name, Guid uniqueId)
        {
            Boolean isDefault = false;

            try
            {
                Guid defaultId = MisaliaSettings.Profile.WLANs.DefaultId;

                if (uniqueId.Equals(defaultId))
                {
                    isDefault = true;
                }

                WlanDevice device = MisaliaSettings.Profile.WLANs[uniqueId];
                if (device == null)
                {
                    MisaliaSettings.Profile.WLANs.Add(uniqueId, name);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "CreateWlanInterface(): => " + ex.ToString());
            }

            logger.Log(TraceLevel.Info, "WI: created (name={0};id={1};default={2})", name, uniqueId, isDefault);

            return new WlanInterface(this, name, uniqueId, isDefault);
        }

        /// <summary>
        /// Creates or reuses the session and marks it Establishing before asking the WLAN manager
        /// to connect, so the session exists while the connect call runs. After a successful call,
        /// another session of the same bearer, if any, is removed and the session runs its
        /// post-connect steps. Null is returned in every case, so the result does not tell success
        /// from failure.
        /// </summary>
        public Object Connect(IWlanConnection connection, Object reason)
        {
            logger.Log(TraceLevel.Info, "WLan-Connect(1): enter;");
            if (connection == null)
            {
                logger.Log(TraceLevel.Warning, "WLan-Connect(2): exit => error; connection == null");
                return null;
            }
            ConnectionEstablishing(connection);

            // A reason of any other type is ignored, and the connection keeps its previous connect
            // reason; the disconnect reason, by contrast, is always cleared.
            if (reason != null && reason is ConnectReason)
            {
                connection.ConnectReason = (ConnectReason)reason;
            }
            connection.DisconnectReason = DisconnectReason.None;

            bool callConnectOK = this.wlanManager.Connect(connection);
            logger.Log(TraceLevel.Info, "WLan-Connect(3): callConnectOK = {0}; ", callConnectOK);

            if (!callConnectOK)
            {
                // during Connect() ConnectionEstablished() or ConnectionAdded() is called;
                logger.Log(TraceLevel.Info, "WLan-Connect(4): exit => error;");
                return null;
            }

            Session session = GetSession(connection);
            if (session != null)
            {
                // The finally block logs the state even when removing the old session throws. The
                // exception still propagates, and RunPostConnect is then skipped.
                try
                {
                    Session oldSession = GetSessionWithSameType(connection, connection.Type);
                    if (oldSession != null)
                    {
                        RemoveSession(oldSession);
                        logger.Log(TraceLevel.Info, "Old WLan-Connect(5): session.State = {0}", oldSession.State);
                    }
                }
                finally
                {
                    logger.Log(TraceLevel.Info, "WLan-Connect(5): session.State = {0}; connection.Status = {1}", session.State, connection.Status);
                }
                session.RunPostConnect();
            }

            logger.Log(TraceLevel.Info, "WLan-Connect(6): exit => success;");
            return null;
        }

        /// <summary>
        /// Marks the session Breaking before the WLAN manager disconnects. A null reason and a
        /// value that is not a DisconnectReason both become None, which makes ConnectionBreaking
        /// derive the reason from the selected connection. The connect reason is cleared before the
        /// disconnect call.
        /// </summary>
        public Object Disconnect(IWlanConnection connection, Object reason)
        {
            if (connection == null)
            {
                return null;
            }

            if (reason == null)
            {
                ConnectionBreaking(connection, DisconnectReason.None);
            }
            else if (!(reason is DisconnectReason))
            {
                ConnectionBreaking(connection, DisconnectReason.None);
            }
            else
            {
                ConnectionBreaking(connection, (DisconnectReason)reason);
            }
            connection.ConnectReason = ConnectReason.None;

            this.wlanManager.Disconnect(connection);

            return null;
        }

        /// <summary>
        /// Persists the interface id as default, tells the WLAN manager, then announces
        /// DefaultConnectionChanged through AsyncUpdate. If a step throws, the error is logged and
        /// the later steps are skipped.
        /// </summary>
        internal void SetAsDefault(WlanInterface interfaz)
        {
            if (interfaz == null)
            {
                logger.Log(TraceLevel.Warning, "SetAsDefault(): wrong WLAN interface");
                return;
            }
            try
            {
                Guid id = interfaz.UniqueId;
                logger.Log(TraceLevel.Info, "Default WLAN interface is being updated (id={0})", id);
                MisaliaSettings.Profile.WLANs.DefaultId = id;
                this.wlanManager.SetDefaultInterface(id);
                AsyncUpdate(Galrotro.Core.Interfaces.SessionManagerChange.DefaultConnectionChanged);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "SetAsDefault(): => " + ex.ToString());
            }
        }

        /// <summary>
        /// paramStatus 1 means only autoVpn changes. The preferred argument is ignored, and the
        /// profile's current value is used instead.
        /// </summary>
        internal void SetAutoVpn(WlanConnectionProfile profile, Boolean autoVpn)
        {
            SetAutoVpnAndPreferred(profile, autoVpn, false, 1);
        }

        /// <summary>
        /// paramStatus 2 means only preferred changes. The autoVpn argument is replaced by the
        /// profile's current value.
        /// </summary>
        internal void SetPreferred(WlanConnectionProfile profile, Boolean preferred)
        {
            SetAutoVpnAndPreferred(profile, false, preferred, 2);
        }

        /// <summary>
        /// paramStatus 0 applies both values and raises both change flags.
        /// </summary>
        internal void SetAutoVpnAndPreferred(WlanConnectionProfile profile, Boolean autoVpn, Boolean preferred)
        {
            SetAutoVpnAndPreferred(profile, autoVpn, preferred, 0);
        }

        /// <summary>
        /// Writes the flags both to the stored settings and to the live profile object, then raises
        /// ProfileAutoVpnChanged, ProfilePreferredChanged or both, according to paramStatus. Any
        /// paramStatus other than 1 or 2 acts like 0. Example: SetPreferred(profile, true) on a
        /// profile whose AutoVpn is true keeps autoVpn true, stores AlwaysPreferred and raises only
        /// ProfilePreferredChanged.
        /// </summary>
        internal void SetAutoVpnAndPreferred(WlanConnectionProfile profile, Boolean autoVpn, Boolean preferred, int paramStatus)
        {
            if (profile == null)
            {
                logger.Log(TraceLevel.Warning, "SetAutoVpnAndPreferred(): wrong WLAN profile");
                return;
            }
            try
            {
                Galrotro.Core.Interfaces.SessionManagerChange change = 0;
                IWlanInterface interfaz = profile.Interface as IWlanInterface;
                Guid id = interfaz.UniqueId;
                String name = profile.Name;

                if (paramStatus == 1)
                {
                    preferred = profile.Preferred;
                    change = change | Galrotro.Core.Interfaces.SessionManagerChange.ProfileAutoVpnChanged;
                }
                else if (paramStatus == 2)
                {
                    autoVpn = profile.AutoVpn;
                    change = change | Galrotro.Core.Interfaces.SessionManagerChange.ProfilePreferredChanged;
                }
                else
                {
                    change = change | Galrotro.Core.Interfaces.SessionManagerChange.ProfileAutoVpnChanged
                        | Galrotro.Core.Interfaces.SessionManagerChange.ProfilePreferredChanged;
                }

                // Expects a stored device entry for the interface id; CreateWlanInterface adds one
                // for ids that are not yet known.
                WlanDevice wlan = MisaliaSettings.Profile.WLANs[id];
                WlanProfile prof = wlan[name];

                // Writing preferred stores AlwaysPreferred or No; a change of autoVpn alone keeps
                // the stored preferred value of an existing profile.
                NoYesLocked nylVal = (preferred ? NoYesLocked.AlwaysPreferred : NoYesLocked.No);

                // A profile missing from the settings is added with both values. This includes the
                // preferred value, even when only autoVpn was requested.
                if (prof == null)
                {
                    wlan.ProfileList.Add(new WlanProfile(name, autoVpn, nylVal));
                }
                else
                {
                    prof.AutoVPN = autoVpn;
                    if (paramStatus != 1)
                    {
                        prof.Preferred = nylVal;
                    }
                }

                // The live object always gets both values; for paramStatus 1 or 2 this re-applies
                // the unchanged one.
                profile.SetAutoVpn(autoVpn);
                profile.SetPreferred(preferred);

                logger.Log(TraceLevel.Info, "WLAN connection profile (name={0}) is being updated (autoVpn={1}, preferred={2})", name, autoVpn, preferred);
                AsyncUpdate(change);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "SetAutoVpnAndPreferred(): => " + ex.ToString());
            }
        }

        /// <summary>
        /// Same reconciliation as the LAN handler, over sessions whose connection is an
        /// IWlanConnection. Each matched connection is also passed to ConnectionUpdated, so status
        /// changes of existing WLAN connections reach their session. Here the fetch and the whole
        /// pass run inside the try, and exceptions are logged.
        /// </summary>
        internal void HandleWlanManagerChanged(L2WlanManagerChange change)
        {
            if ((change & RelevantWlanManagerChange) == 0) { return; }
            try
            {
                lock (this.sessions)
                {
                    ((IL2WlanManager)this.wlanManager).GetConnections(this.wlanConnections);

                    for (Int32 i = 0; i < this.sessions.Count; )
                    {
                        IWlanConnection curConnection = this.sessions[i].Connection as IWlanConnection;
                        if (curConnection == null)
                        {
                            i++;
                            continue;
                        }

                        Boolean remained = false;

                        for (Int32 j = 0; j < this.wlanConnections.Count; )
                        {
                            if (curConnection.Equals(this.wlanConnections[j]))
                            {
                                remained = true;
                                ConnectionUpdated(curConnection);
                                this.wlanConnections.RemoveAt(j);
                            }
                            else
                            {
                                j++;
                            }
                        }

                        if (!remained)
                        {
                            ConnectionRemoved(curConnection);
                        }
                        else
                        {
                            i++;
                        }
                    }

                    foreach (IConnection con in this.wlanConnections)
                    {
                        ConnectionAdded(con);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "HandleWlanManagerChanged(): => " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns false when global WiFi is not allowed, is already registered or has no internet
        /// connection. Otherwise it waits for a subscriber to OnGlobalWiFiRegistrationNeeded,
        /// checking up to 20 times 500 ms apart (about 10 seconds in all). At the first check that
        /// finds one it raises the event synchronously and returns true; with no subscriber by then
        /// it returns false.
        /// </summary>
        internal Boolean IsGlobalWiFiRegistationNeeded()
        {
            string proc = "IsGlobalWiFiRegistationNeeded(): ";
            if (!globalWifi.IsAllowed())
            {
                logger.Log(TraceLevel.Info, proc + "return => IsAllowed() = false");
                return false;
            }
            if (globalWifi.IsRegistered())
            {
                logger.Log(TraceLevel.Info, proc + "return => IsRegistered()");
                return false;
            }

            L2GlobalWifiFunctionResult retVal;
            if (!globalWifi.HasInternetConnection(out retVal))
            {
                logger.Log(TraceLevel.Info, proc + "return => HasInternetConnection() = false({0}", retVal.ToString());
                return false;
            }

            for (int loop = 1; loop < 21; loop++)
            {
                logger.Log(TraceLevel.Info, proc + "OnGlobalWiFiRegistrationNeeded => loop = {0}", loop.ToString());

                if (OnGlobalWiFiRegistrationNeeded != null)
                {
                    logger.Log(TraceLevel.Info, proc + "return => true; OnGlobalWiFiRegistrationNeeded raised");
                    OnGlobalWiFiRegistrationNeeded.DynamicInvoke();
                    return true;
                }
                Thread.Sleep(500);
            }
            logger.Log(TraceLevel.Info, proc + "return => false; OnGlobalWiFiRegistrationNeeded = null");
            return false;
        }

        /// <summary>
        /// Raises OnShowProgressbar synchronously on the calling thread through DynamicInvoke; with
        /// no subscriber it only logs. DynamicInvoke wraps an exception thrown by a handler in a
        /// TargetInvocationException.
        /// </summary>
        internal void ShowProgressbar(bool isSpecial, Il2SessionManagerChange arg)
        {
            string proc = "ShowProgressbar(): ";
            if (OnShowProgressbar != null)
            {
                logger.Log(TraceLevel.Info, proc + "called => OnShowProgressbar <> null");
                OnShowProgressbar.DynamicInvoke(isSpecial, arg);
                return;
            }
            logger.Log(TraceLevel.Info, proc + "not called => OnShowProgressbar == null");
        }

        /// <summary>
        /// Raises OnHideProgressbar only when someone has subscribed; otherwise nothing happens.
        /// </summary>
        internal void HideProgressbar(Il2SessionManagerChange arg)
        {
            if (OnHideProgressbar != null)
            {
                OnHideProgressbar.DynamicInvoke(arg);
            }
        }

        /// <summary>
        /// Returns the first WlanSession flagged IsGlobalWiFi. It returns null when there is none
        /// or the manager is not initialized.
        /// </summary>
        internal WlanSession GetGlobalWiFiSession()
        {
            if (!IsInitialized("GetSession"))
            {
                return null;
            }
            lock (this.sessions)
            {
                foreach (Session curSession in this.sessions)
                {
                    WlanSession theSession = curSession as WlanSession;
                    if (theSession != null && theSession.IsGlobalWiFi)
                    {
                        return theSession;
                    }
                }
            }
            return null;
        }

        internal IGlobalWifi GlobalWiFi
        {
            get { return globalWifi; }
        }

        #endregion

        #endregion

        /// <summary>
        /// Refreshes traffic figures for WLAN sessions from the adapter list. A session is matched
        /// to an adapter by the AdapterIndex recorded in UpdateSessionWhenEstablished, and its
        /// current byte counters and update time are overwritten. For a WlanConnection, a new
        /// throughput sample is also stored, numbered one above the previous sample. Example: a
        /// previous sample numbered 4 becomes number 5, with the fresh byte counts and the current
        /// tick count.
        /// </summary>
        internal void HandleNetworkAdaptersChanged(L1WlanDeviceAccessChange change)
        {
            if ((change & RelevantWlanDeviceAccessChange) == 0)
            {
                return;
            }
            try
            {
                lock (this.sessions)
                {
                    this.wlanDeviceAccess.GetAdapters(this.wlanAdapters);

                    for (Int32 i = 0; i < this.sessions.Count; i++)
                    {
                        if (!(this.sessions[i] is WlanSession))
                        {
                            continue;
                        }
                        WlanSession curSession = this.sessions[i] as WlanSession;
                        UInt32 curAdapterIndex = curSession.AdapterIndex;

                        for (Int32 j = 0; j < this.wlanAdapters.Count; j++)
                        {
                            if (this.wlanAdapters[j].Index == curAdapterIndex)
                            {
                                curSession.CurrentReceivedBytes = (UInt32)this.wlanAdapters[j].ReceivedBytes;
                                curSession.CurrentSentBytes = (UInt32)this.wlanAdapters[j].SentBytes;
                                curSession.LastTrafficUpdate = DateTime.Now;

                                WlanConnection curConn = curSession.Connection as WlanConnection;
                                if (curConn == null)
                                {
                                    // Without a WlanConnection the counters are still updated, but
                                    // no throughput sample is made.
                                    break;
                                }
                                ThroughputSample currentThroughput = new ThroughputSample();
                                currentThroughput.BytesReceived = curSession.CurrentReceivedBytes;
                                currentThroughput.BytesTransmitted = curSession.CurrentSentBytes;
                                currentThroughput.Number = curConn.Throughput.Number + 1;
                                currentThroughput.Timestamp = TickProvider.GetTickCount();
                                curConn.Throughput = currentThroughput;

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "HandleNetworkAdaptersChanged(): => " + ex.ToString());
            }
        }

        /// <summary>
        /// Subscriptions go to the private delegate, which AsyncUpdate hands to the delegate
        /// handler's AsyncInvoke.
        /// </summary>
        internal event System.Action<Galrotro.Core.Interfaces.SessionManagerChange> SessionManagerChanged { add { sessionManagerChanged += value; } remove { sessionManagerChanged -= value; } }
        /// <summary>
        /// Raised through ShowMessageWithException, synchronously via DynamicInvoke.
        /// </summary>
        internal event System.Action<Exception> OnShowMessageWithException = null;
        /// <summary>
        /// IsGlobalWiFiRegistationNeeded polls for a subscriber to this event and raises it once
        /// one is found.
        /// </summary>
        public event Action OnGlobalWiFiRegistrationNeeded = null;
        public event Galrotro.Base.Contracts.Action<bool, Il2SessionManagerChange> OnShowProgressbar = null;
        public event System.Action<Il2SessionManagerChange> OnHideProgressbar = null;

        /// <summary>
        /// Cancels the login of the global WiFi session if one exists; otherwise it only logs.
        /// </summary>
        public void CanceledProgressbar()
        {
            string proc = "CanceledProgressbar(): ";
            WlanSession session = GetGlobalWiFiSession();
            if (session == null)
            {
                logger.Log(TraceLevel.Info, proc + "return => GlobalWiFi-Session == null");
                return;
            }
            logger.Log(TraceLevel.Info, proc + "return => CancelLogIn called");
            session.CancelLogIn();
        }

        /// <summary>
        /// Maps an operation code to a disconnect reason and uses it to disconnect at most one
        /// established WWAN session that was not connected manually. CheckBots and
        /// IsStartUpFinished map to Shutdown, UpdateMisc maps to DataConnectionsOff, and
        /// ReadMetadata and AutoLogOffDueToNoIntranetAccess map to UserSignOff. Every other code,
        /// including the two with empty cases, keeps None.
        /// </summary>
        public void Signal(Galrotro.Data.OpCode operation)
        {
            string proc = "Signal(): ";
            logger.Log(TraceLevel.Info, proc + "enter => {0}", operation.ToString());

            DisconnectReason discReason = DisconnectReason.None;

            switch (operation)
            {
                case OpCode.CheckBots:
                case OpCode.IsStartUpFinished:
                    discReason = DisconnectReason.Shutdown;
                    break;
                case OpCode.UpdateMisc:
                    discReason = DisconnectReason.DataConnectionsOff;
                    break;
                case OpCode.ReadMetadata:
                case OpCode.AutoLogOffDueToNoIntranetAccess:
                    discReason = DisconnectReason.UserSignOff;
                    break;
                case OpCode.AutoLogOffDueToCorporateNetwork:
                    break;
                case OpCode.AutoLogOffDueToFixedIpAddress:
                    break;
            }

            DisconnectOnSignal(discReason);
        }

        /// <summary>
        /// Stops at the first session that IsDisconnectedOnSignal disconnects, so each signal
        /// disconnects at most one session.
        /// </summary>
        private void DisconnectOnSignal(Galrotro.Data.DisconnectReason discReason)
        {
            string proc = "DisconnectOnSignal(): ";
            logger.Log(TraceLevel.Info, proc + "enter => DisconnectReason = {0}", discReason.ToString());
            foreach (Session ses in this.sessions)
            {
                if (IsDisconnectedOnSignal(ses, discReason))
                {
                    logger.Log(TraceLevel.Info, proc + "exit => Disconnect called");
                    return;
                }
            }
            logger.Log(TraceLevel.Info, proc + "exit => no Disconnect called");
        }

        /// <summary>
        /// Disconnects only a WwanSession whose connection is Established and whose connect reason
        /// is not Manual; LAN and WLAN sessions are never touched. Returns whether Disconnect was
        /// called.
        /// </summary>
        private Boolean IsDisconnectedOnSignal(Session ses, Galrotro.Data.DisconnectReason discReason)
        {
            string proc = "IsDisconnectedOnSignal(): ";
            if (!(ses is WwanSession))
            {
                logger.Log(TraceLevel.Info, proc + "return => false: not WwanSession");
                return false;
            }
            if (ses.Connection.Status != ConnectionStatus.Established)
            {
                logger.Log(TraceLevel.Info, proc + "return => false: not Established");
                return false;
            }
            if (ses.Connection.ConnectReason == ConnectReason.Manual)
            {
                logger.Log(TraceLevel.Info, proc + "return => false: Established outside MISALIA");
                return false;
            }
            ses.Connection.Disconnect(discReason);
            logger.Log(TraceLevel.Info, proc + "return => yes: Disconnect called");
            return true;
        }

        #region Initialization

        /// <summary>
        /// Creates the owned objects and empty lists, but the manager is not yet usable:
        /// LinkToObjects must supply the collaborators, and Initialize must enable session lookups.
        /// simChangeSeen starts true, so actions requiring it to be true can match before any SIM
        /// event. Both wait handles start signalled, so WaitUntilFinished does not block at first.
        /// </summary>
        internal SessionManager()
            : base()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SettingsLogger, "*Ses Mgr*");

            this.isInitialized = false;

            this.routingTableManager = new RoutingTableManager(this);
            this.lanConnections = new List<IConnection>();
            this.wlanConnections = new List<IConnection>();
            this.wlanAdapters = new List<IL1NetworkAdapter>();
            this.sessions = new List<Session>();
            this.multipleConnectionsEstablished = false;
            this.simChangeSeen = true;

            this.wisprLogoffWaitHandle = new ManualResetEvent(true);
            this.wisprLogoffFinished = new ManualResetEvent(true);

            this.alwaysBestConnected = null;
            this.delegateHandler = null;
            this.ipHelperApi = null;
            this.lanDeviceAccess = null;
            this.wlanDeviceAccess = null;
            this.wlanManager = null;
            this.serviceCommunicator = null;
            this.routingHandler = null;
            this.vpnHandler = null;
            this.lanManager = null;
            this.globalWifi = null;

            this.lastDataUpdate = DateTime.Now;
        }

        /// <summary>
        /// Checks every collaborator for null and throws ArgumentNullException with the parameter
        /// name before any field is assigned, so a failed call leaves the manager unchanged. It
        /// then copies the current switching mode and special-QoS flag from alwaysBestConnected and
        /// subscribes to global WiFi registration results.
        /// </summary>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler, IWin32IphlpapiDll ipHelperApi, IL0ProcessToServiceCommunicator communicator, IL0RoutingTableCommandHandlerInProcess routingHandler, IL1LanDeviceAccess lanDeviceAccess, IL1WlanDeviceAccess wlanDeviceAccess, Galrotro.Core.Interfaces.IWlanManagerEx wlanManager, Galrotro.Core.Interfaces.IAlwaysBestConnected alwaysBestConnected, Galrotro.Core.Interfaces.IVpnHandlerEx vpnHandler, Galrotro.Core.Interfaces.ILanManager lanManager, IGlobalWifi globalWifi)
        {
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
            if (routingHandler == null)
            {
                throw new ArgumentNullException("routingHandler");
            }
            if (lanDeviceAccess == null)
            {
                throw new ArgumentNullException("lanDeviceAccess");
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

            this.delegateHandler = delegateHandler;
            this.ipHelperApi = ipHelperApi;
            this.serviceCommunicator = communicator;
            this.routingHandler = routingHandler;
            this.lanDeviceAccess = lanDeviceAccess;
            this.wlanDeviceAccess = wlanDeviceAccess;
            this.wlanManager = wlanManager;
            this.alwaysBestConnected = alwaysBestConnected;
            this.vpnHandler = vpnHandler;
            this.lanManager = lanManager;
            this.globalWifi = globalWifi;
            this.switchingMode = this.alwaysBestConnected.SwitchingMode;
            this.qosCheckEnabled = this.alwaysBestConnected.SpecialQosHandling;
            this.globalWifi.RegisteringFinished += new System.Action<L2GlobalWifiFunctionResult>(OnRegisteringFinished);
        }

        /// <summary>
        /// Only a successful registration triggers a global WiFi update; all other results are
        /// ignored.
        /// </summary>
        void OnRegisteringFinished(Galrotro.Core.Contracts.L2GlobalWifiFunctionResult result)
        {
            if (result == L2GlobalWifiFunctionResult.RegisteringSuccess)
            {
                logger.Log(TraceLevel.Info, "OnRegisteringFinished(): call globalWifi.Update(true)");
                globalWifi.Update(false);
            }
        }

        /// <summary>
        /// Passes the subscriber delegate and the change to the delegate handler's AsyncInvoke. The
        /// log line follows that hand-off and does not by itself show that subscribers have run.
        /// </summary>
        private void AsyncUpdate(Galrotro.Core.Interfaces.SessionManagerChange change)
        {
            this.delegateHandler.AsyncInvoke<Galrotro.Core.Interfaces.SessionManagerChange>(this.sessionManagerChanged, change);
            logger.Log(TraceLevel.Info, "AsyncUpdate(): Session manager is changed: " + change);
        }

        /// <summary>
        /// Hooked to each session in AddSession. Changes outside RELEVANT_SESSION_CHANGE are
        /// ignored. A relevant change reruns PerformActions, so pending actions are checked again
        /// against the new state, and some flags are forwarded as SessionManagerChange values. The
        /// QoS change is forwarded before PerformActions, the others after it.
        /// </summary>
        private void HandleSessionChanged(object sender, SessionChangeEventArgs args)
        {
            Session session = sender as Session;
            if (session == null)
            {
                logger.Log(TraceLevel.Warning, "HandleSessionChanged(): not session");
                return;
            }
            if ((args.Change & RELEVANT_SESSION_CHANGE) == 0) { return; }

            if ((args.Change & SessionChange.QosWlanConnectionChange) != 0)
            {
                AsyncUpdate(Galrotro.Core.Interfaces.SessionManagerChange.QosWlanConnectionChanged);
            }
            PerformActions();
            // simChangeSeen is cleared only after PerformActions, so that pass still matches
            // actions that require it to be true.
            if ((args.Change & SessionChange.SimChangeProcessed) != 0)
            {
                this.simChangeSeen = false;
            }
            if ((args.Change & SessionChange.GotIdle) != 0)
            {
                AsyncUpdate(Galrotro.Core.Interfaces.SessionManagerChange.GotIdle);
            }
            if ((args.Change & SessionChange.WISPrWLanConnectAllowed) != 0)
            {
                AsyncUpdate(Galrotro.Core.Interfaces.SessionManagerChange.WISPrWLanConnectAllowed);
            }
            if ((args.Change & SessionChange.WISPrLoggedIn) != 0)
            {
                AsyncUpdate(Galrotro.Core.Interfaces.SessionManagerChange.WISPrLoggedIn);
            }
        }

        /// <summary>
        /// Stores the active flag, discards any sessions already in the list, hooks SIM property
        /// changes and enables lookups. An exception is logged; if it happens before isInitialized
        /// is set, the manager stays uninitialized.
        /// </summary>
        internal void Initialize(Boolean notActive)
        {
            try
            {
                this.notActive = notActive;

                this.sessions.Clear();
                MisaliaSettings.Profile.Sims.PropertyChanged += new PropertyChangedEventHandler(UpdateSimChange);
                this.isInitialized = true;

                logger.Log(TraceLevel.Info, "Initialize(): (notActive={0})", notActive);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "Initialize(): " + ex.ToString());
            }
        }

        /// <summary>
        /// Logs a warning with the given function name when the manager is not initialized, and
        /// returns the flag either way.
        /// </summary>
        private Boolean IsInitialized(String functionName)
        {
            if (!this.isInitialized)
            {
                logger.Log(TraceLevel.Warning, functionName + "(): SessionManager is not initialized");
            }
            return this.isInitialized;
        }

        /// <summary>
        /// First sends CheckBots, which maps to a Shutdown disconnect of an established, not
        /// manually connected WWAN session. It then unhooks the SIM handler and deinitializes and
        /// clears all sessions. Removing a newly built delegate works because delegates for the
        /// same method and target compare equal.
        /// </summary>
        internal void Deinitialize()
        {
            if (!IsInitialized("Deinitialize"))
            {
                return;
            }
            try
            {
                Signal(OpCode.CheckBots);
                MisaliaSettings.Profile.Sims.PropertyChanged -= new PropertyChangedEventHandler(UpdateSimChange);

                DeinitializeSessions();
                this.isInitialized = false;
                logger.Log(TraceLevel.Info, "Deinitialize(): done");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "Deinitialize(): " + ex.ToString());
            }
        }

        /// <summary>
        /// Each session is deinitialized before the list is cleared.
        /// </summary>
        private void DeinitializeSessions()
        {
            foreach (Session ses in this.sessions)
            {
                ses.Deinitialize();
            }
            this.sessions.Clear();
        }

        #endregion

        /// <summary>
        /// Returns early when the requested state already holds, since notActive differing from
        /// active means notActive already equals !active. Example: notActive false with active true
        /// returns at once. notActive true with active true flips notActive to false, calls
        /// SetalvoZoDeviceAccessExtras on each session and reruns PerformActions, which started
        /// nothing while inactive.
        /// </summary>
        internal void SetActiveState(Boolean active)
        {
            using (new Tracer())
            {
                if (notActive != active)
                {
                    return;
                }

                this.notActive = !this.notActive;
                logger.Log(TraceLevel.Info, "SetActiveState(): is{0} active", (notActive ? " NOT" : null));
                // Deactivation stops here. Action threads already running go on, but their closing
                // PerformActions calls start nothing new.
                if (this.notActive)
                {
                    return;
                }

                lock (this.sessions)
                {
                    foreach (Session ses in this.sessions)
                    {
                        ses.SetalvoZoDeviceAccessExtras();
                    }
                }
                this.PerformActions();
            }
        }

        /// <summary>
        /// Internal route to the private GetSession lookup; the ISessionManager query methods below
        /// use it too.
        /// </summary>
        internal ISession GetSessionHack(IConnection connection)
        {
            return GetSession(connection);
        }

        /// <summary>
        /// Returns the first session flagged as a VPN session, or null.
        /// </summary>
        private Session GetSessionVPN()
        {
            lock (this.sessions)
            {
                foreach (Session session in this.sessions)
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
        /// Public wrapper with the same result and the same waiting behaviour as
        /// GetDefaultSessionEx.
        /// </summary>
        public ISession GetDefaultSession()
        {
            return GetDefaultSessionEx();
        }

        /// <summary>
        /// Returns null at once while inactive or when there are no sessions. Otherwise it looks
        /// for a session whose IsDefault() is true in up to five passes, sleeping 500 ms after each
        /// failed pass, so a miss costs about 2.5 seconds. The lock is held only during a pass, so
        /// other threads can change sessions during the sleeps. A warning is logged if sessions
        /// still exist but none became default.
        /// </summary>
        private Session GetDefaultSessionEx()
        {
            using (new Tracer())
            {
                if (this.notActive)
                {
                    return null;
                }

                for (Int32 t = 0; t < 5 && this.sessions.Count > 0; t++)
                {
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
                    Thread.Sleep(500);
                }
                if (this.sessions.Count > 0)
                {
                    logger.Log(TraceLevel.Warning, "GetDefaultSessionEx(): no Default-Session detected!!!");
                }
                return null;
            }
        }

        /// <summary>
        /// Raises OnShowMessageWithException synchronously when it has subscribers.
        /// </summary>
        internal void ShowMessageWithException(Exception ex)
        {
            if (OnShowMessageWithException != null)
            {
                OnShowMessageWithException.DynamicInvoke(ex);
            }
        }

        /// <summary>
        /// Returns true as soon as the criterion accepts one session, and false for an empty list.
        /// </summary>
        public Boolean DoesSessionExist(Galrotro.Core.Interfaces.SessionCriterion criterion)
        {
            foreach (Session session in this.sessions)
            {
                if (criterion((ISession)session)) return true;
            }
            return false;
        }

        #region Connection handling

        /// <summary>
        /// Creates or reuses the session for the connection, marks it Establishing with unknown
        /// routing, then runs PerformActions. When AddSession returns null for an unsupported
        /// bearer, nothing else happens.
        /// </summary>
        private void ConnectionEstablishing(IConnection connection)
        {
            using (new Tracer())
            {
                lock (this.sessions)
                {
                    Session session = AddSession(connection);
                    if (session == null)
                    {
                        return;
                    }

                    session.State = SessionState.Establishing;
                    session.Establishing = DateTime.Now;
                    session.Routing = SessionRouting.Unknown;
                    PerformActions();
                }
            }
        }
        /// <summary>
        /// WWAN connections enter the same Establishing path as WLAN connects.
        /// </summary>
        internal void WwanConnectionEstablishing(IWwanConnection wwanConnection, Boolean requestedExternally)
        {
            using (new Tracer())
            {
                ConnectionEstablishing(wwanConnection);
            }
        }

        /// <summary>
        /// Finds or creates the WWAN session, marks it Established with unknown routing, runs its
        /// post-connect steps and then PerformActions. A null connection or a failed AddSession is
        /// logged and ends the call.
        /// </summary>
        internal void WwanConnectionEstablished(IWwanConnection wwanConnection)
        {
            string proc = "WwanConnectionEstablished(): ";
            logger.Log(TraceLevel.Verbose, proc + "enter");

            if (wwanConnection == null)
            {
                logger.Log(TraceLevel.Warning, proc + "exit => error: wwanConnection == null");
                return;
            }

            Session session = GetSession(wwanConnection);
            if (session == null)
            {
                session = AddSession(wwanConnection);
                if (session == null)
                {
                    logger.Log(TraceLevel.Error, proc + "exit => error: session == null");
                    return;
                }
            }

            lock (this.sessions)
            {
                session.State = SessionState.Established;
                session.Routing = SessionRouting.Unknown;
                session.RunPostConnect();
                PerformActions();
            }
            logger.Log(TraceLevel.Verbose, proc + "exit");
        }

        /// <summary>
        /// Sets the disconnect reason first: an explicit reason is stored as given, and None is
        /// replaced by one derived from the selected connection through SetReasonForDisconnecting.
        /// Then the session, if any, becomes Breaking with a timestamp and runs its pre-disconnect
        /// steps. PerformActions follows, so actions built for the Breaking state can match.
        /// </summary>
        private void ConnectionBreaking(IConnection connection, Galrotro.Data.DisconnectReason reason)
        {
            using (new Tracer())
            {
                if (reason != DisconnectReason.None)
                {
                    connection.DisconnectReason = reason;
                }
                else
                {
                    SetDisconnectReason(connection);
                }

                lock (this.sessions)
                {
                    Session session = GetSession(connection);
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
        /// Always passes None, so a WWAN disconnect reason always comes from the selected
        /// connection.
        /// </summary>
        internal void WwanConnectionBreaking(IWwanConnection wwanConnection, Boolean requestedExternally)
        {
            Galrotro.Data.DisconnectReason discReason = Galrotro.Data.DisconnectReason.None;
            ConnectionBreaking(wwanConnection, discReason);
        }

        /// <summary>
        /// Creates a session only for a valid, Established connection. It stamps the session as
        /// established, with fresh WLAN traffic baselines, and recomputes the multiple-connections
        /// flag. Invalid WWAN connections or profiles are logged at info level; other exceptions
        /// are logged as errors.
        /// </summary>
        internal void ConnectionAdded(IConnection connection)
        {
            // Holds the connection name, used only in the log lines.
            string proc = string.Empty;

            try
            {
                lock (this.sessions)
                {
                    if (connection != null && connection.Name != null)
                    {
                        proc = connection.Name;
                    }
                    logger.Log(TraceLevel.Verbose, "ConnectionAdded(): enter");
                    if (!connection.IsValidObject)
                    {
                        logger.Log(TraceLevel.Warning, "ConnectionAdded({0}): exit => error: connection not valid", proc);
                        return;
                    }
                    if (connection.Status != ConnectionStatus.Established)
                    {
                        logger.Log(TraceLevel.Verbose, "ConnectionAdded({0}): exit => no: connect not established!", proc);
                        return;
                    }

                    Session newSession = AddSession(connection);
                    if (newSession == null)
                    {
                        logger.Log(TraceLevel.Error, "ConnectionAdded({0}): exit => error newSession = null", proc);
                        return;
                    }

                    UpdateSessionWhenEstablished(newSession);
                    newSession.Routing = SessionRouting.Unknown;
                    this.multipleConnectionsEstablished = AreMultipleConnectionsEstablished();
                    if (this.multipleConnectionsEstablished)
                    {
                        // With more than one Established session, every session returns to Unknown
                        // routing, the routing value the DetermineRouting action is built with.
                        ResetRoutingInformation();
                    }
                    PerformActions();

                    logger.Log(TraceLevel.Verbose, "ConnectionAdded({0}): exit => success", proc);
                }
            }
            catch (InvalidWwanConnection)
            {
                logger.Log(TraceLevel.Info, "ConnectionAdded({0}): exit => wwan-connection is invalid", proc);
            }
            catch (InvalidWwanConnectionProfile)
            {
                logger.Log(TraceLevel.Info, "ConnectionAdded({0}): exit => wwan-connection profile is invalid", proc);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "ConnectionAdded({0}): exit => {1}", proc, ex.ToString());
            }
        }

        /// <summary>
        /// Lets the session clean up before it is taken out of the list, and returns whether the
        /// list contained it.
        /// </summary>
        private Boolean RemoveSession(Session session)
        {
            if (session != null)
            {
                session.CleanUpSession();
            }
            Boolean success = this.sessions.Remove(session);
            if (success)
            {
                session = null;
            }
            return success;
        }

        /// <summary>
        /// Covers five cases. An invalid connection is ignored, and one without a session goes to
        /// ConnectionAdded. One no longer Established marks its session Broken and removes it. One
        /// that has just become Established is stamped like a new connection. A session already
        /// Established is left alone, so repeated updates do not reset its baselines or routing.
        /// </summary>
        internal void ConnectionUpdated(IConnection connection)
        {
            using (new Tracer())
            {
                lock (this.sessions)
                {
                    if (!connection.IsValidObject)
                    {
                        return;
                    }

                    Session session = GetSession(connection);
                    if (session == null)
                    {
                        ConnectionAdded(connection);
                        return;
                    }

                    if (connection.Status != ConnectionStatus.Established)
                    {
                        session.State = SessionState.Broken;
                        session.Broken = DateTime.Now;
                        session.Routing = SessionRouting.Unknown;
                        RemoveSession(session);
                        // The old flag is checked before it is recomputed, so going from two
                        // Established sessions to one still resets routing for the remaining
                        // session.
                        if (this.multipleConnectionsEstablished)
                        {
                            ResetRoutingInformation();
                        }
                        this.multipleConnectionsEstablished = AreMultipleConnectionsEstablished();
                        PerformActions();
                        return;
                    }

                    if (session.State == SessionState.Established)
                    {
                        return;
                    }

                    UpdateSessionWhenEstablished(session);
                    session.Routing = SessionRouting.Unknown;
                    this.multipleConnectionsEstablished = AreMultipleConnectionsEstablished();
                    if (this.multipleConnectionsEstablished)
                    {
                        ResetRoutingInformation();
                    }
                    PerformActions();
                }
            }
        }

        /// <summary>
        /// Marks the session Broken and removes it, logging an error if the list did not contain
        /// it. Routing is reset when the old flag says several connections were up, and then the
        /// flag is recomputed. Example: with two Established sessions and one removed, the old flag
        /// is true, so the remaining session gets Unknown routing; the flag then becomes false.
        /// </summary>
        internal void ConnectionRemoved(IConnection connection)
        {
            using (new Tracer())
            {
                lock (this.sessions)
                {
                    Session session = GetSession(connection);
                    if (session == null)
                    {
                        return;
                    }

                    session.State = SessionState.Broken;
                    session.Broken = DateTime.Now;
                    session.Routing = SessionRouting.Unknown;
                    logger.Log(TraceLevel.Verbose, "ConnectionRemoved(): {0}", session.ToString());
                    if (!RemoveSession(session))
                    {
                        logger.Log(TraceLevel.Error, "ConnectionRemoved(): sessions.Remove returns false");
                    }
                    if (this.multipleConnectionsEstablished)
                    {
                        ResetRoutingInformation();
                    }
                    this.multipleConnectionsEstablished = AreMultipleConnectionsEstablished();
                    PerformActions();
                }
            }
        }
        #endregion

        /// <summary>
        /// Stores the mode that actions with a switchingMode condition are compared with, and
        /// reruns PerformActions at once.
        /// </summary>
        internal void UpdateSwitchingMode(SwitchingBehaviourMode mode)
        {
            using (new Tracer())
            {
                this.switchingMode = mode;
                PerformActions();
            }
        }

        /// <summary>
        /// Rereads the flag and reruns PerformActions. The QoS check actions require it to be true
        /// and ResetQosCheck requires it to be false, so turning it off lets the reset action
        /// match.
        /// </summary>
        internal void UpdateSpecialQosHandling()
        {
            this.qosCheckEnabled = alwaysBestConnected.SpecialQosHandling;
            PerformActions();
        }

        /// <summary>
        /// Treats three property changes as a SIM change: IsCurrent when no SIM is current any
        /// more, CurrentIsVerified when the current SIM is verified, and OwnNumber while the
        /// current SIM is verified. Each sets simChangeSeen and reruns PerformActions; other
        /// properties are only logged.
        /// </summary>
        private void UpdateSimChange(object sender, PropertyChangedEventArgs e)
        {
            logger.Log(TraceLevel.Info, "UpdateSimChange(): PropertyName={0} enter", e.PropertyName);
            if ((e.PropertyName == "IsCurrent" && MisaliaSettings.Profile.Sims.Current == null) ||
                (e.PropertyName == "CurrentIsVerified" && MisaliaSettings.Profile.Sims.CurrentIsVerified) ||
                (e.PropertyName.Equals("OwnNumber") && MisaliaSettings.Profile.Sims.CurrentIsVerified))
            {
                logger.Log(TraceLevel.Info, "UpdateSimChange(): PerformActions()");
                this.simChangeSeen = true;
                PerformActions();
            }
            logger.Log(TraceLevel.Info, "UpdateSimChange(): PropertyName={0} exit", e.PropertyName);
        }

        /// <summary>
        /// Returns the existing session for the connection if there is one. Otherwise any other
        /// session of the same bearer is removed first, keeping at most one session per bearer, and
        /// a LanSession, WlanSession or WwanSession is built; any other bearer gives null.
        /// PrepareSession fills the action table before the session joins the list and before its
        /// change event is hooked.
        /// </summary>
        private Session AddSession(IConnection connection)
        {
            lock (this.sessions)
            {
                Session session = GetSession(connection);
                if (session != null)
                {
                    logger.Log(TraceLevel.Info, "AddSession(1): old session: {0}", session.ToString());
                    return session;
                }
                Session oldSession = GetSessionWithSameType(connection, connection.Type);
                if (oldSession != null)
                {
                    RemoveSession(oldSession);
                    logger.Log(TraceLevel.Info, "Old WLan-Connect(5): session.State = {0}", oldSession.State);
                }

                switch (connection.Type)
                {
                    case Bearer.Lan:
                        session = new LanSession(this, connection.Name, connection);
                        break;
                    case Bearer.Wlan:
                        session = new WlanSession(this, connection.Name, connection);
                        break;
                    case Bearer.Wwan:
                        session = new WwanSession(this, connection.Name, connection);
                        break;
                    default:
                        logger.Log(TraceLevel.Error, "AddSession(2): exit => error: {0}", connection.Type.ToString());
                        return null;
                }

                this.PrepareSession(session);
                this.sessions.Add(session);
                session.SessionChanged += new EventHandler<SessionChangeEventArgs>(HandleSessionChanged);
                logger.Log(TraceLevel.Info, "AddSession(3): new session: {0}", session.ToString());

                // Check that GetSession finds the new session; GetSession returns null while the
                // manager is not initialized, which would show up here.
                if (GetSession(connection) == null)
                {
                    logger.Log(TraceLevel.Warning, "AddSession(4): new session not added");
                }
                return session;
            }
        }

        /// <summary>
        /// Builds the session's action table from its bearer and the settings. Every action result
        /// starts as Performable and is handed to the session. Flags decided first (anchor-point
        /// check, QoS, browser, VPN) then choose which actions are added. Each action is created
        /// with an action type, a session state and a routing mask. Other result fields or manager
        /// flags set on it tie it to earlier outcomes or to manager state.
        /// </summary>
        private void PrepareSession(Session session)
        {
            using (new Tracer())
            {
                SessionActionResults sessionActionResults = new SessionActionResults();
                #region init all results (no action can be performed)
                sessionActionResults.determineRoutingResult = ExtremelySimpleActionResult.Performable;
                sessionActionResults.checkAnchorPoint1Result = CheckAnchorPointResult.Performable;
                sessionActionResults.checkAnchorPoint2Result = CheckAnchorPointResult.Performable;
                sessionActionResults.skipAnchorPoint2Result = SimpleActionResult.Performable;
                sessionActionResults.openBrowserResult = SimpleActionResult.Performable;
                sessionActionResults.checkIntranetResult = CheckIntranetResult.Performable;
                sessionActionResults.startVpnClientResult = SimpleActionResult.Performable;
                sessionActionResults.processSimChangeResult = ExtremelySimpleActionResult.Performable;
                sessionActionResults.getWisprImsiAndMsisdnResult = GetWisprImsiAndMsisdnResult.Performable;
                sessionActionResults.runWisprLoginResult = RunWisprLoginResult.Performable;
                sessionActionResults.skipWisprLoginResult = SimpleActionResult.Performable;
                sessionActionResults.notifyAboutPreWisprFailureResult = SimpleActionResult.Performable;
                sessionActionResults.notifyAboutWisprFailureResult = SimpleActionResult.Performable;
                sessionActionResults.retryWisprLoginResult = ExtremelySimpleActionResult.Performable;
                sessionActionResults.runWisprKeepAliveResult = RunWisprKeepAliveResult.Performable;
                sessionActionResults.runWisprLogoffResult = RunWisprLogoffResult.Performable;
                sessionActionResults.checkLicenceResult = CheckLicenceResult.Performable;
                sessionActionResults.skipLicenceResult = SimpleActionResult.Performable;
                sessionActionResults.setRoutingTableResult = SetRoutingTableResult.Performable;
                sessionActionResults.resetRoutingTableResult = ExtremelySimpleActionResult.Performable;
                sessionActionResults.checkQosHighResult = CheckQosResult.Performable;
                sessionActionResults.checkQosLowResult = CheckQosResult.Performable;
                sessionActionResults.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
                sessionActionResults.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;
                sessionActionResults.resetQosCheckResult = ExtremelySimpleActionResult.Performable;
                #endregion
                session.SetActionResults(sessionActionResults);
                List<SessionAction> actions = new List<SessionAction>();
                Boolean checkAnchorPoint = false;
                Boolean wispr = false;
                Boolean qosCheck = false;
                Boolean qosCheckGarant = false;
                Boolean openBrowser = false;
                Boolean useLicenceMng = false;
                Boolean startVpn = false;
                // With the Performance method, LAN and WLAN sessions get none of the anchor-point,
                // browser, VPN or QoS flags, so only DetermineRouting is added.
                Boolean ignoreRoaming = alwaysBestConnected.AbcMethod == AbcMethod.Performance;

                switch (session.Type)
                {
                    // LAN: anchor points are checked, and the VPN client is planned when the
                    // profile asks for auto VPN.
                    case Bearer.Lan:
                        if (!ignoreRoaming)
                        {
                            checkAnchorPoint = true;
                            startVpn = session.Connection.Profile.AutoVpn;
                        }
                        break;
                    case Bearer.Wlan:
                        if (!ignoreRoaming)
                        {
                            checkAnchorPoint = true;
                            #region WLanConn
                            // Only connections created as QosWlanConnection, with the Reactive QoS
                            // algorithm, get QoS checks; the operator QoS settings are attached to
                            // the session.
                            if (session.Connection is IQosWlanConnection)
                            {
                                qosCheck = true;
                                qosCheckGarant = true;
                                session.MainQosInfo = OpcoSettings.Profile.AlwaysBestConnected.Qos;
                            }
                            #endregion
                            openBrowser = !wispr;
                            // The browser URL is stored only when the browser action is planned.
                            if (openBrowser)
                            {
                                session.OpenBrowserUrl = OpcoSettings.Profile.AlwaysBestConnected.WLanOpenBrowserUrl;
                            }
                        }
                        break;
                    case Bearer.Wwan:
                        IConnectionProfile checkConnectionProfile = session.Connection.Profile;
                        break;
                }

                if (!ignoreRoaming)
                {
                    #region general
                    // Roaming under the Adaptive method uses the International settings; every
                    // other case uses the National ones. Example: Adaptive with IsRoaming true
                    // gives International, and Adaptive with IsRoaming false gives National.
                    Boolean useNational = !(alwaysBestConnected.AbcMethod == AbcMethod.Adaptive && alwaysBestConnected.IsRoaming == true);
                    Galrotro.Data.OPCO.RoamingSpecificDef roamDef = (useNational ? OpcoSettings.Profile.AlwaysBestConnected.National : OpcoSettings.Profile.AlwaysBestConnected.International);
                    // Without a first anchor-point server, both anchor checks and the browser are
                    // dropped. With a server, a planned browser forces anchor checks, since the
                    // browser action is paired with the second check's NoAccess result.
                    if (String.IsNullOrEmpty(roamDef.AnchorPoint1.Server))
                    {
                        checkAnchorPoint = false;
                        openBrowser = false;
                    }
                    else if (openBrowser)
                    {
                        checkAnchorPoint = true;
                    }
                    #endregion
                }
                Boolean existsCorporateAnchorPoint = MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint;
                // With a corporate anchor point, and roaming not ignored, the VPN client is not
                // planned.
                if (!ignoreRoaming && existsCorporateAnchorPoint == true)
                {
                    existsCorporateAnchorPoint = false;
                    startVpn = existsCorporateAnchorPoint;
                }
                else
                {
                    existsCorporateAnchorPoint = false;
                    // Otherwise an auto-VPN session opens no browser, and it loses the anchor
                    // checks unless licence management or WISPr is on.
                    if (startVpn)
                    {
                        openBrowser = false;
                        if (!useLicenceMng && !wispr)
                        {
                            checkAnchorPoint = false;
                        }
                    }
                }

                // Every session gets DetermineRouting for the Established state with Unknown
                // routing, the routing the connection handlers reset sessions to.
                SessionAction determineRoutingAction = new SessionAction(SessionActionType.DetermineRouting, SessionState.Established, SessionRouting.Unknown);
                determineRoutingAction.determineRoutingResult = ExtremelySimpleActionResult.Performable;
                actions.Add(determineRoutingAction);

                if (qosCheck)
                {
                    // With QoS, the routing table action requires multipleConnectionsEstablished
                    // to be true, so it matches only while more than one session is Established.
                    // It applies to Nothing or Default routing.
                    SessionAction setRoutingTableAction1 = new SessionAction(SessionActionType.SetRoutingTable, SessionState.Established, SessionRouting.Nothing | SessionRouting.Default);
                    setRoutingTableAction1.setRoutingTableResult = SetRoutingTableResult.Performable;
                    setRoutingTableAction1.multipleConnectionsEstablished = true;
                    actions.Add(setRoutingTableAction1);
                }

                // Anchor-point chain: the first check, then the second check paired with a
                // first-check Error, or the skip of the second check paired with a first-check
                // Access or NoAccess.
                if (checkAnchorPoint)
                {
                    SessionAction checkAnchorPoint1Action = new SessionAction(SessionActionType.CheckAnchorPoint1, SessionState.Established, SessionRouting.Default);
                    checkAnchorPoint1Action.checkAnchorPoint1Result = CheckAnchorPointResult.Performable;
                    actions.Add(checkAnchorPoint1Action);
                    SessionAction checkAnchorPoint2Action = new SessionAction(SessionActionType.CheckAnchorPoint2, SessionState.Established, SessionRouting.Default);
                    checkAnchorPoint2Action.checkAnchorPoint2Result = CheckAnchorPointResult.Performable;
                    checkAnchorPoint2Action.checkAnchorPoint1Result = CheckAnchorPointResult.Error;
                    actions.Add(checkAnchorPoint2Action);
                    SessionAction skipAnchorPoint2Action = new SessionAction(SessionActionType.SkipAnchorPoint2, SessionState.Established, SessionRouting.Default);
                    skipAnchorPoint2Action.skipAnchorPoint2Result = SimpleActionResult.Performable;
                    skipAnchorPoint2Action.checkAnchorPoint1Result = CheckAnchorPointResult.Access | CheckAnchorPointResult.NoAccess;
                    actions.Add(skipAnchorPoint2Action);
                }

                if (wispr)
                {
                    SessionAction processSimChangeAction = new SessionAction(SessionActionType.ProcessSimChange, SessionState.Established, SessionRouting.Either);
                    processSimChangeAction.simChangeSeen = true;
                    actions.Add(processSimChangeAction);
                    SessionAction getWisprImsiAndMsisdnAction = new SessionAction(SessionActionType.GetWisprImsiAndMsisdn, SessionState.Established, SessionRouting.Either);
                    getWisprImsiAndMsisdnAction.getWisprImsiAndMsisdnResult = GetWisprImsiAndMsisdnResult.Performable;
                    actions.Add(getWisprImsiAndMsisdnAction);
                    if (checkAnchorPoint)
                    {
                        SessionAction runWisprLoginAction1 = new SessionAction(SessionActionType.RunWisprLogin, SessionState.Established, SessionRouting.Default | SessionRouting.Wispr);
                        runWisprLoginAction1.runWisprLoginResult = RunWisprLoginResult.Performable;
                        runWisprLoginAction1.getWisprImsiAndMsisdnResult = GetWisprImsiAndMsisdnResult.Success;
                        if (!qosCheckGarant)
                        {
                            runWisprLoginAction1.checkAnchorPoint2Result = CheckAnchorPointResult.NoAccess | CheckAnchorPointResult.Error;
                        }
                        actions.Add(runWisprLoginAction1);
                        SessionAction skipWisprLoginAction = new SessionAction(SessionActionType.SkipWisprLogin, SessionState.Established, SessionRouting.Default | SessionRouting.Qos);
                        skipWisprLoginAction.skipWisprLoginResult = SimpleActionResult.Performable;
                        skipWisprLoginAction.checkAnchorPoint2Result = CheckAnchorPointResult.Access;
                        actions.Add(skipWisprLoginAction);
                    }
                    else
                    {
                        SessionAction runWisprLoginAction2 = new SessionAction(SessionActionType.RunWisprLogin, SessionState.Established, SessionRouting.Default | SessionRouting.Wispr);
                        runWisprLoginAction2.runWisprLoginResult = RunWisprLoginResult.Performable;
                        runWisprLoginAction2.getWisprImsiAndMsisdnResult = GetWisprImsiAndMsisdnResult.Success;
                        actions.Add(runWisprLoginAction2);
                    }
                    SessionAction notifyAboutWisprFailureAction = new SessionAction(SessionActionType.NotifyAboutWisprFailure, SessionState.Established, SessionRouting.Default | SessionRouting.Wispr);
                    notifyAboutWisprFailureAction.notifyAboutWisprFailureResult = SimpleActionResult.Performable;
                    notifyAboutWisprFailureAction.runWisprLoginResult = RunWisprLoginResult.Error;
                    actions.Add(notifyAboutWisprFailureAction);
                    SessionAction retryWisprLoginAction = new SessionAction(SessionActionType.RetryWisprLogin, SessionState.Established, SessionRouting.Default | SessionRouting.Wispr);
                    retryWisprLoginAction.retryWisprLoginResult = ExtremelySimpleActionResult.Performable;
                    retryWisprLoginAction.runWisprLoginResult = RunWisprLoginResult.Error;
                    actions.Add(retryWisprLoginAction);
                    SessionAction runWisprKeepAliveAction1 = new SessionAction(SessionActionType.RunWisprKeepAlive, SessionState.Established, SessionRouting.Default | SessionRouting.Wispr);
                    runWisprKeepAliveAction1.runWisprKeepAliveResult = RunWisprKeepAliveResult.Performable;
                    runWisprKeepAliveAction1.runWisprLoginResult = RunWisprLoginResult.Success;
                    if (qosCheckGarant)
                    {
                        runWisprKeepAliveAction1.qosCheckEnabled = false;
                    }
                    actions.Add(runWisprKeepAliveAction1);
                    SessionAction runWisprKeepAliveAction2 = new SessionAction(SessionActionType.RunWisprKeepAlive, SessionState.Established, SessionRouting.Default | SessionRouting.Wispr);
                    runWisprKeepAliveAction2.runWisprKeepAliveResult = RunWisprKeepAliveResult.Timeout;
                    runWisprKeepAliveAction2.runWisprLoginResult = RunWisprLoginResult.Success;
                    if (qosCheckGarant)
                    {
                        runWisprKeepAliveAction1.qosCheckEnabled = false;
                    }
                    actions.Add(runWisprKeepAliveAction2);
                    SessionAction runWisprLogoffAction1 = new SessionAction(SessionActionType.RunWisprLogoff, SessionState.Established, SessionRouting.Default | SessionRouting.Wispr);
                    runWisprLogoffAction1.runWisprLogoffResult = RunWisprLogoffResult.Performable;
                    runWisprLogoffAction1.runWisprLoginResult = RunWisprLoginResult.Success;
                    runWisprLogoffAction1.runWisprKeepAliveResult = RunWisprKeepAliveResult.Error;
                    actions.Add(runWisprLogoffAction1);
                    SessionAction runWisprLogoffAction2 = new SessionAction(SessionActionType.RunWisprLogoff, SessionState.Established, SessionRouting.Default | SessionRouting.Wispr);
                    runWisprLogoffAction2.runWisprLogoffResult = RunWisprLogoffResult.Performable;
                    runWisprLogoffAction2.runWisprLoginResult = RunWisprLoginResult.Success;
                    runWisprLogoffAction2.getWisprImsiAndMsisdnResult = GetWisprImsiAndMsisdnResult.Error;
                    actions.Add(runWisprLogoffAction2);
                    SessionAction runWisprLogoffAction3 = new SessionAction(SessionActionType.RunWisprLogoff, SessionState.Breaking, SessionRouting.Default | SessionRouting.Wispr);
                    runWisprLogoffAction3.runWisprLogoffResult = RunWisprLogoffResult.Performable;
                    runWisprLogoffAction3.runWisprLoginResult = RunWisprLoginResult.Success;
                    actions.Add(runWisprLogoffAction3);
                }

                // QoS chain: a high check on Qos routing, its recheck after a ReCheck result, a
                // low check on Default routing and its recheck. Each of these requires special QoS
                // handling to be on.
                if (qosCheckGarant)
                {
                    SessionAction checkQosHighAction1 = new SessionAction(SessionActionType.CheckQosHigh, SessionState.Established, SessionRouting.Qos);
                    checkQosHighAction1.checkQosHighResult = CheckQosResult.Performable;
                    checkQosHighAction1.qosCheckEnabled = true;
                    if (wispr)
                    {
                        checkQosHighAction1.runWisprLoginResult = RunWisprLoginResult.Success;
                    }
                    actions.Add(checkQosHighAction1);
                    SessionAction checkQosHighAction2 = new SessionAction(SessionActionType.ReCheckQosHigh, SessionState.Established, SessionRouting.Qos);
                    checkQosHighAction2.reCheckQosHighResult = ExtremelySimpleActionResult.Performable;
                    checkQosHighAction2.checkQosHighResult = CheckQosResult.ReCheck;
                    checkQosHighAction2.qosCheckEnabled = true;
                    actions.Add(checkQosHighAction2);
                    SessionAction checkQosLowAction = new SessionAction(SessionActionType.CheckQosLow, SessionState.Established, SessionRouting.Default);
                    checkQosLowAction.checkQosLowResult = CheckQosResult.Performable;
                    checkQosLowAction.qosCheckEnabled = true;
                    actions.Add(checkQosLowAction);
                    SessionAction checkQosLowAction2 = new SessionAction(SessionActionType.ReCheckQosLow, SessionState.Established, SessionRouting.Either);
                    checkQosLowAction2.reCheckQosLowResult = ExtremelySimpleActionResult.Performable;
                    checkQosLowAction2.checkQosLowResult = CheckQosResult.ReCheck;
                    checkQosLowAction2.qosCheckEnabled = true;
                    actions.Add(checkQosLowAction2);
                    SessionAction resetQosCheckAction = new SessionAction(SessionActionType.ResetQosCheck, SessionState.Established, SessionRouting.Default | SessionRouting.Qos);
                    resetQosCheckAction.resetQosCheckResult = ExtremelySimpleActionResult.Performable;
                    // The reset combines Performable, NoneOf and AtLeast for all four QoS results,
                    // and requires special QoS handling to be off.
                    resetQosCheckAction.checkQosHighResult = CheckQosResult.Performable | CheckQosResult.NoneOf | CheckQosResult.AtLeast;
                    resetQosCheckAction.reCheckQosHighResult = ExtremelySimpleActionResult.Performable | ExtremelySimpleActionResult.NoneOf | ExtremelySimpleActionResult.AtLeast;
                    resetQosCheckAction.checkQosLowResult = CheckQosResult.Performable | CheckQosResult.NoneOf | CheckQosResult.AtLeast;
                    resetQosCheckAction.reCheckQosLowResult = ExtremelySimpleActionResult.Performable | ExtremelySimpleActionResult.NoneOf | ExtremelySimpleActionResult.AtLeast;
                    resetQosCheckAction.qosCheckEnabled = false;
                    actions.Add(resetQosCheckAction);
                }

                // The browser runs on Default routing; when anchor checks are planned, it is
                // paired with a second-check NoAccess.
                if (openBrowser)
                {
                    SessionAction openBrowserAction = new SessionAction(SessionActionType.OpenBrowser, SessionState.Established, SessionRouting.Default);
                    openBrowserAction.openBrowserResult = SimpleActionResult.Performable;
                    if (checkAnchorPoint)
                    {
                        openBrowserAction.checkAnchorPoint2Result = CheckAnchorPointResult.NoAccess;
                    }
                    actions.Add(openBrowserAction);
                }

                if (useLicenceMng)
                {
                    if (checkAnchorPoint)
                    {
                        SessionAction checkLicenceAction1 = new SessionAction(SessionActionType.CheckLicence, SessionState.Established, SessionRouting.Default);
                        checkLicenceAction1.checkLicenceResult = CheckLicenceResult.Performable;
                        checkLicenceAction1.checkAnchorPoint2Result = CheckAnchorPointResult.Access;
                        actions.Add(checkLicenceAction1);
                        SessionAction skipLicenceAction2 = new SessionAction(SessionActionType.SkipLicence, SessionState.Established, SessionRouting.Default);
                        skipLicenceAction2.skipLicenceResult = SimpleActionResult.Performable;
                        skipLicenceAction2.checkAnchorPoint2Result = CheckAnchorPointResult.NoAccess | CheckAnchorPointResult.Error;
                        actions.Add(skipLicenceAction2);
                    }
                    else
                    {
                        SessionAction checkLicenceAction = new SessionAction(SessionActionType.CheckLicence, SessionState.Established, SessionRouting.Default);
                        checkLicenceAction.checkLicenceResult = CheckLicenceResult.Performable;
                        actions.Add(checkLicenceAction);
                    }
                }

                if (startVpn)
                {
                    if (!existsCorporateAnchorPoint)
                    {
                        if (useLicenceMng)
                        {
                            SessionAction startVpnClientAction = new SessionAction(SessionActionType.StartVpnClient, SessionState.Established, SessionRouting.Default);
                            startVpnClientAction.startVpnClientResult = SimpleActionResult.Performable;
                            startVpnClientAction.checkLicenceResult = CheckLicenceResult.Performed | CheckLicenceResult.Error;
                            actions.Add(startVpnClientAction);
                        }
                        else
                        {
                            if (wispr)
                            {
                                SessionAction startVpnClientAction = new SessionAction(SessionActionType.StartVpnClient, SessionState.Established, SessionRouting.Default);
                                startVpnClientAction.startVpnClientResult = SimpleActionResult.Performable;
                                startVpnClientAction.runWisprLoginResult = RunWisprLoginResult.Success;
                                actions.Add(startVpnClientAction);
                            }
                            else
                            {
                                if (checkAnchorPoint)
                                {
                                    SessionAction startVpnClientAction = new SessionAction(SessionActionType.StartVpnClient, SessionState.Established, SessionRouting.Default);
                                    startVpnClientAction.startVpnClientResult = SimpleActionResult.Performable;
                                    startVpnClientAction.checkAnchorPoint2Result = CheckAnchorPointResult.Access | CheckAnchorPointResult.NoAccess | CheckAnchorPointResult.Error;
                                    actions.Add(startVpnClientAction);
                                }
                                else
                                {
                                    // Without licence management, WISPr or anchor checks, the VPN
                                    // start needs nothing beyond the Established state and Default
                                    // routing.
                                    SessionAction startVpnClientAction = new SessionAction(SessionActionType.StartVpnClient, SessionState.Established, SessionRouting.Default);
                                    startVpnClientAction.startVpnClientResult = SimpleActionResult.Performable;
                                    actions.Add(startVpnClientAction);
                                }
                            }
                        }
                    }
                    else
                    {
                        SessionAction checkIntranetAction = new SessionAction(SessionActionType.CheckIntranet, SessionState.Established, SessionRouting.Default);
                        checkIntranetAction.checkIntranetResult = CheckIntranetResult.Performable;
                        if (wispr)
                        {
                            checkIntranetAction.runWisprLoginResult = RunWisprLoginResult.Success;
                        }
                        actions.Add(checkIntranetAction);
                        if (useLicenceMng)
                        {
                            if (checkAnchorPoint)
                            {
                                SessionAction startVpnClientAction = new SessionAction(SessionActionType.StartVpnClient, SessionState.Established, SessionRouting.Default);
                                startVpnClientAction.startVpnClientResult = SimpleActionResult.Performable;
                                startVpnClientAction.checkLicenceResult = CheckLicenceResult.Performed | CheckLicenceResult.Error;
                                startVpnClientAction.checkAnchorPoint2Result = CheckAnchorPointResult.Access | CheckAnchorPointResult.Error;
                                startVpnClientAction.checkIntranetResult = CheckIntranetResult.NoAccess;
                                actions.Add(startVpnClientAction);
                            }
                            else
                            {
                                SessionAction startVpnClientAction = new SessionAction(SessionActionType.StartVpnClient, SessionState.Established, SessionRouting.Default);
                                startVpnClientAction.startVpnClientResult = SimpleActionResult.Performable;
                                startVpnClientAction.checkLicenceResult = CheckLicenceResult.Performed | CheckLicenceResult.Error;
                                startVpnClientAction.checkIntranetResult = CheckIntranetResult.NoAccess;
                                actions.Add(startVpnClientAction);
                            }
                        }
                        else
                        {
                            if (checkAnchorPoint)
                            {
                                SessionAction startVpnClientAction = new SessionAction(SessionActionType.StartVpnClient, SessionState.Established, SessionRouting.Default);
                                startVpnClientAction.startVpnClientResult = SimpleActionResult.Performable;
                                startVpnClientAction.checkAnchorPoint2Result = CheckAnchorPointResult.Access | CheckAnchorPointResult.Error;
                                startVpnClientAction.checkIntranetResult = CheckIntranetResult.NoAccess;
                                actions.Add(startVpnClientAction);
                            }
                            else
                            {
                                SessionAction startVpnClientAction = new SessionAction(SessionActionType.StartVpnClient, SessionState.Established, SessionRouting.Default);
                                startVpnClientAction.startVpnClientResult = SimpleActionResult.Performable;
                                startVpnClientAction.checkIntranetResult = CheckIntranetResult.NoAccess;
                                actions.Add(startVpnClientAction);
                            }
                        }
                    }
                }

                // The finished list is handed to the session, and PerformActions walks it in this
                // order.
                session.Actions = actions;
            }
        }

        /// <summary>
        /// Takes every session and each of its actions that fits the session and the manager flags.
        /// It tries to take the action's startable event without waiting, and only if that succeeds
        /// does a named background thread run the action, so an action whose event is held is not
        /// started again. Threads are started while the session lock is held, which keeps the list
        /// stable during iteration; each worker's closing PerformActions call takes the lock again.
        /// </summary>
        private void PerformActions()
        {
            if (this.notActive)
            {
                return;
            }

            lock (this.sessions)
            {
                foreach (Session session in this.sessions)
                {
                    foreach (SessionAction action in session.Actions)
                    {
                        if (IsAppropriateAction(session, action))
                        {
                            // startable is used as an AutoResetEvent, so a successful zero-timeout
                            // WaitOne also resets it; the worker receives it as restartable.
                            if (!action.startable.WaitOne(0, false))
                            {
                                logger.Log(TraceLevel.Info, "PerformActions() => no by WaitOne; actionType: {0}", action.actionType.ToString());
                                continue;
                            }
                            if (action.actionType == SessionActionType.RunWisprLogoff)
                            {
                                // Resetting before the thread starts means anything that waits on
                                // wisprLogoffWaitHandle blocks from this point on.
                                this.wisprLogoffWaitHandle.Reset();
                            }
                            Thread t = new Thread(new ParameterizedThreadStart(PerformingAction));
                            t.IsBackground = true;
                            // Example name: ACT_Wlan_CheckAnchorPoint1 for a WLAN session running
                            // CheckAnchorPoint1.
                            t.Name = "ACT_" + session.Type.ToString() + "_" + action.actionType.ToString();
                            t.Start(new Object[] { session, action.actionType, action.startable });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the manager flags that IsAppropriateAction compares, for logging.
        /// </summary>
        public override String ToString()
        {
            StringBuilder retVal = new StringBuilder();
            retVal.Append("type:" + GetType() + ";");
            retVal.Append(" switchingMode:" + this.switchingMode + ";");
            retVal.Append(" multipleConnectionsEstablished:" + this.multipleConnectionsEstablished + ";");
            retVal.Append(" qosCheckEnabled:" + this.qosCheckEnabled + ";");
            retVal.Append(" simChangeSeen:" + this.simChangeSeen + ";");
            return retVal.ToString();
        }

        /// <summary>
        /// The session decides first. Then each manager-level condition on the action applies only
        /// when it is set: a null field means no condition, and a set field must equal the
        /// manager's current value. Example: an action with qosCheckEnabled true is rejected while
        /// the manager's flag is false, while an action with null passes whatever the flag is.
        /// </summary>
        private Boolean IsAppropriateAction(Session session, SessionAction action)
        {
            if (!(session.IsAppropriateAction(action)))
            {
                return false;
            }
            if (action.switchingMode != null && action.switchingMode != this.switchingMode)
            {
                logger.Log(TraceLevel.Info, "IsAppropriateAction(): => no by switchingMode; actionType: {0}", action.actionType.ToString());
                return false;
            }
            if (action.multipleConnectionsEstablished != null && action.multipleConnectionsEstablished != this.multipleConnectionsEstablished)
            {
                logger.Log(TraceLevel.Info, "IsAppropriateAction(): => no by multipleConnectionsEstablished; actionType: {0}", action.actionType.ToString());
                return false;
            }
            if (action.qosCheckEnabled != null && action.qosCheckEnabled != this.qosCheckEnabled)
            {
                logger.Log(TraceLevel.Info, "IsAppropriateAction(): => no by qosCheckEnabled; actionType: {0}", action.actionType.ToString());
                return false;
            }
            if (action.simChangeSeen != null && action.simChangeSeen != this.simChangeSeen)
            {
                logger.Log(TraceLevel.Info, "IsAppropriateAction(): => no by simChangeSeen; actionType: {0}", action.actionType.ToString());
                return false;
            }
            logger.Log(TraceLevel.Info, "IsAppropriateAction(): => yes; actionType: {0}", action.actionType.ToString());
            return true;
        }

        /// <summary>
        /// Worker thread body. The parameter array holds the session, the action type and the
        /// startable event, in the order PerformActions builds it. After the session has run the
        /// action, PerformActions runs again so actions that depend on the new result can start.
        /// Exceptions are logged here instead of escaping, since an unhandled exception on a thread
        /// ends the process.
        /// </summary>
        private void PerformingAction(Object parameter)
        {
            Object[] parameters = parameter as Object[];
            Session session = parameters[0] as Session;
            SessionActionType action = (SessionActionType)parameters[1];
            AutoResetEvent restartable = parameters[2] as AutoResetEvent;
            try
            {
                session.PerformingAction(action, restartable);
                this.PerformActions();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "PerformingAction(): => {0}, actionType: {1}, restartable: {2}", session, action, restartable);
                logger.Log(TraceLevel.Error, "PerformingAction(): => " + ex.ToString());
            }
        }

        /// <summary>
        /// Finds the session whose connection equals the given one, relying on the connection's
        /// Equals. Returns null when not initialized, for a null connection, or when no session
        /// matches.
        /// </summary>
        private Session GetSession(IConnection connection)
        {
            if (!IsInitialized("GetSession"))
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
                    if (session.Connection.Equals(connection))
                    {
                        return session;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a session of the given bearer that belongs to a different connection. AddSession
        /// and Connect use it to keep a single session per bearer.
        /// </summary>
        private Session GetSessionWithSameType(IConnection connection, Bearer bearer)
        {
            if (!IsInitialized("GetSession"))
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
                    if (!session.Connection.Equals(connection) && session.Connection.Type == bearer)
                    {
                        return session;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts sessions in the Established state; Establishing and Breaking sessions do not
        /// count. Example: one Established and one Establishing session give false.
        /// </summary>
        private Boolean AreMultipleConnectionsEstablished()
        {
            UInt32 missCount = 0;
            lock (this.sessions)
            {
                foreach (Session session in this.sessions)
                {
                    if (session.State == SessionState.Established)
                    {
                        missCount++;
                    }
                }
            }
            return (missCount > 1);
        }

        /// <summary>
        /// Sets every session's routing back to Unknown.
        /// </summary>
        private void ResetRoutingInformation()
        {
            foreach (Session session in this.sessions)
            {
                session.Routing = SessionRouting.Unknown;
            }
        }

        /// <summary>
        /// Stamps the session Established with the current time. For a WLAN session it also reads
        /// the adapter of the WLAN manager's current interface: that adapter's byte counters become
        /// both the initial and the current values, its index is kept for later adapter updates,
        /// and the connection gets a throughput sample numbered 0. Without a WlanConnection, a
        /// current interface or a matching adapter, the WLAN part is skipped with a warning.
        /// </summary>
        private void UpdateSessionWhenEstablished(Session session)
        {
            logger.Log(TraceLevel.Info, "UpdateSessionWhenEstablished(): enter");
            session.State = SessionState.Established;
            session.Established = DateTime.Now;

            WlanSession wlanSession = session as WlanSession;
            if (wlanSession == null)
            {
                logger.Log(TraceLevel.Info, "UpdateSessionWhenEstablished(): exit. not WLanSession");
                return;
            }
            wlanSession.LastTrafficUpdate = wlanSession.Established;
            WlanConnection wlanCon = wlanSession.Connection as WlanConnection;

            IWlanInterface currentInterface =  this.wlanManager.GetCurrentInterface();
            if (wlanCon == null || currentInterface == null)
            {
                logger.Log(TraceLevel.Warning, "UpdateSessionWhenEstablished: wrong WLAN");
                return;
            }
            IL1NetworkAdapter wlanAdapter = this.wlanDeviceAccess.GetAdapter(currentInterface.UniqueId);
            if (wlanAdapter == null)
            {
                logger.Log(TraceLevel.Warning, "UpdateSessionWhenEstablished: wrong adapter");
                return;
            }

            wlanSession.InitialReceivedBytes = (UInt32)wlanAdapter.ReceivedBytes;
            wlanSession.InitialSentBytes = (UInt32)wlanAdapter.SentBytes;
            wlanSession.CurrentReceivedBytes = wlanSession.InitialReceivedBytes;
            wlanSession.CurrentSentBytes = wlanSession.InitialSentBytes;
            wlanSession.AdapterIndex = (UInt32)wlanAdapter.Index;

            ThroughputSample initialThroughput = new ThroughputSample();
            initialThroughput.BytesReceived = wlanSession.InitialReceivedBytes;
            initialThroughput.BytesTransmitted = wlanSession.InitialSentBytes;
            initialThroughput.Number = 0;
            initialThroughput.Timestamp = TickProvider.GetTickCount();

            wlanCon.Throughput = initialThroughput;
            logger.Log(TraceLevel.Info, "UpdateSessionWhenEstablished(): exit");
        }

        /// <summary>
        /// Remembers the connection chosen instead, for later disconnect-reason decisions.
        /// </summary>
        internal void SelectedConnectionUpdated(IConnection connection)
        {
            using (new Tracer())
            {
                this.selectedConnection = connection;
            }
        }

        /// <summary>
        /// Derives the reason from the last selected connection.
        /// </summary>
        private void SetDisconnectReason(IConnection connection)
        {
            SetReasonForDisconnecting(connection, this.selectedConnection);
        }

        /// <summary>
        /// Only WLAN and WWAN connections get a reason; others are left untouched. No selected
        /// connection means the user signed off. For a WLAN connection, a selected LAN or WWAN
        /// gives the matching UserInputUse reason. For WLAN to WLAN, the same profile name counts
        /// as sign-off, and a different one gives preferred or not preferred according to the
        /// selected profile; a missing profile on either side gives None.
        /// </summary>
        public void SetReasonForDisconnecting(Galrotro.Core.Contracts.IConnection connection, Galrotro.Core.Contracts.IConnection selConnection)
        {
            using (new Tracer())
            {
                if (!(connection is WwanConnection || connection is WlanConnection))
                {
                    return;
                }
                if (connection is WlanConnection)
                {
                    WlanConnection con = connection as WlanConnection;
                    if (selConnection == null)
                    {
                        con.DisconnectReason = DisconnectReason.UserSignOff;
                        return;
                    }
                    DisconnectReason retVal;
                    Galrotro.Core.Contracts.IWlanConnectionProfile currentProfile;
                    Galrotro.Core.Contracts.IWlanConnectionProfile selectedProfile;
                    switch (selConnection.Type)
                    {
                        case Galrotro.Core.Contracts.Bearer.Lan:
                            retVal = DisconnectReason.UserInputUseLan;
                            break;
                        case Galrotro.Core.Contracts.Bearer.Wwan:
                            retVal = DisconnectReason.UserInputUseWwan;
                            break;
                        case Galrotro.Core.Contracts.Bearer.Wlan:
                            currentProfile = con.Profile as Galrotro.Core.Contracts.IWlanConnectionProfile;
                            selectedProfile = selConnection.Profile as Galrotro.Core.Contracts.IWlanConnectionProfile;
                            if (selectedProfile != null)
                            {
                                if (currentProfile != null)
                                {
                                    if (currentProfile.Name.Equals(selectedProfile.Name))
                                    {
                                        retVal = DisconnectReason.UserSignOff;
                                    }
                                    else if (selectedProfile.Preferred)
                                    {
                                        retVal = DisconnectReason.UserInputUseWlanPreferred;
                                    }
                                    else
                                    {
                                        retVal = DisconnectReason.UserInputUseWlanNotPreferred;
                                    }
                                }
                                else
                                {
                                    retVal = DisconnectReason.None;
                                }
                            }
                            else
                            {
                                retVal = DisconnectReason.None;
                            }
                            break;
                        default:
                            retVal = DisconnectReason.None;
                            break;
                    }
                    con.DisconnectReason = retVal;
                    return;
                }
                // For WWAN, selecting another WWAN counts as sign-off, and a selected WLAN is
                // classed by its profile's Preferred flag. Example: a selected WLAN with a
                // preferred profile gives UserInputUseWlanPreferred; one without a profile gives
                // UserInputUseWlanNotPreferred.
                WwanConnection wwan = (WwanConnection)connection;
                if (selConnection == null)
                {
                    wwan.DisconnectReason = DisconnectReason.UserSignOff;
                    return;
                }
                DisconnectReason status;
                switch (selConnection.Type)
                {
                    case Galrotro.Core.Contracts.Bearer.Lan:
                        status = DisconnectReason.UserInputUseLan;
                        break;
                    case Galrotro.Core.Contracts.Bearer.Wlan:
                        Galrotro.Core.Contracts.IWlanConnection conn = selConnection as Galrotro.Core.Contracts.IWlanConnection;
                        Galrotro.Core.Contracts.IWlanConnectionProfile profile = conn.Profile as Galrotro.Core.Contracts.IWlanConnectionProfile;
                        if (profile != null && profile.Preferred)
                        {
                            status = DisconnectReason.UserInputUseWlanPreferred;
                        }
                        else
                        {
                            status = DisconnectReason.UserInputUseWlanNotPreferred;
                        }
                        break;
                    case Galrotro.Core.Contracts.Bearer.Wwan:
                        status = DisconnectReason.UserSignOff;
                        break;
                    default:
                        status = DisconnectReason.None;
                        break;
                }
                wwan.DisconnectReason = status;
            }
        }

        #region ISessionManager interface functions

        /// <summary>
        /// Delegates the SIM check to WispRoaming.
        /// </summary>
        public Boolean IsSimValid()
        {
            return WispRoaming.IsSimValid();
        }

        /// <summary>
        /// Seconds since the session's Established time, truncated: 90.7 seconds gives 90. Returns
        /// false with duration 0 when no session exists.
        /// </summary>
        public Boolean GetDuration(IConnection connection, out Int64 duration)
        {
            duration = 0;

            ISession session = GetSessionHack(connection);
            if (session == null)
            {
                return false;
            }
            TimeSpan timeNow = DateTime.Now - session.Established;
            duration = (Int64)timeNow.TotalSeconds;
            return true;
        }

        /// <summary>
        /// Sum of the current received and sent counters, which hold adapter totals rather than
        /// amounts since the session began; GetCurrentWlanData subtracts the initial values
        /// instead. Only WLAN sessions answer; others give false and 0.
        /// </summary>
        public Boolean GetDataTransfer(IConnection connection, out Int64 dataTransfer)
        {
            dataTransfer = 0;

            IWlanSession session = GetSessionHack(connection) as IWlanSession;
            if (session == null)
            {
                return false;
            }

            dataTransfer = session.CurrentReceivedBytes + session.CurrentSentBytes;

            return true;
        }

        /// <summary>
        /// Blocks until wisprLogoffFinished is set or the timeout passes; which of the two happened
        /// is not reported.
        /// </summary>
        public void WaitUntilFinished(Int32 millisecondsTimeout)
        {
            using (new Tracer())
            {
                this.wisprLogoffFinished.WaitOne(millisecondsTimeout, false);
            }
        }

        /// <summary>
        /// Returns the traffic since the session's baseline, together with speeds in bits per
        /// second derived from the change since the previous successful call. Calls less than 1 ms
        /// apart return false and leave the stored sample untouched. An unchanged byte total
        /// repeats the previous speed, and a negative speed is clamped to 0.
        /// </summary>
        public Boolean GetCurrentWlanData(IConnection connection, out Int64 dataDownload, out Int64 dataUpload, out Int64 speedDown, out Int64 speedUp)
        {
            dataDownload = 0;
            dataUpload = 0;
            speedDown = 0;
            speedUp = 0;

            IWlanSession session = GetSessionHack(connection) as IWlanSession;
            if (session == null)
            {
                return false;
            }

            // Example: an initial received count of 1,000 and a current count of 501,000 give a
            // dataDownload of 500,000.
            dataDownload = session.CurrentReceivedBytes - session.InitialReceivedBytes;
            dataUpload = session.CurrentSentBytes - session.InitialSentBytes;

            TimeSpan diffTime = DateTime.Now - this.lastDataUpdate;
            if (diffTime.TotalMilliseconds >= 0 && diffTime.TotalMilliseconds < 1)
            {
                return false;
            }

            if (dataDownload == this.lastDataDownload)
            {
                speedDown = this.lastSpeedDown;
            }
            else
            {
                // Example: the last download was 500,000 and it is now 750,000 after 2,000 ms, so
                // GetSpeed gives 250,000 × 8 × 1000 / 2000 = 1,000,000.
                speedDown = GetSpeed(dataDownload, this.lastDataDownload, (Int64)diffTime.TotalMilliseconds);
            }
            if (speedDown < 0)
            {
                speedDown = 0;
            }

            if (dataUpload == this.lastDataUpload)
            {
                speedUp = this.lastSpeedUp;
            }
            else
            {
                speedUp = GetSpeed(dataUpload, this.lastDataUpload, (Int64)diffTime.TotalMilliseconds);
            }
            if (speedUp < 0)
            {
                speedUp = 0;
            }

            // The sample is stored on the manager as the base for the next call.
            this.lastDataUpdate = DateTime.Now;
            this.lastDataDownload = dataDownload;
            this.lastDataUpload = dataUpload;
            this.lastSpeedDown = speedDown;
            this.lastSpeedUp = speedUp;

            return true;
        }

        /// <summary>
        /// Turns a byte difference over milliseconds into bits per second: multiply by 8 for bits
        /// and by 1000 to go from per millisecond to per second, then divide. Zero milliseconds
        /// yields 0 instead of a division by zero. Integer division truncates: 100 bytes over 3 ms
        /// gives 800,000 / 3 = 266,666.
        /// </summary>
        private static Int64 GetSpeed(Int64 curData, Int64 lastData, Int64 milisecs)
        {
            if (milisecs == 0)
            {
                return 0;
            }
            Int64 dataDiff = (curData - lastData) * 8 * 1000;
            Int64 speed = dataDiff / milisecs;
            return speed;
        }

        #endregion
    }
}
