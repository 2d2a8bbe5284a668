/*
 * Tracks one mobile network link and up to two connection objects built on it: one for the
 * normalized account type and one for web sessions. Change events from an IAbcNotifier are
 * filtered by bit masks and dispatched under a shared lock. The handlers move four
 * pending-operation slots (to connect, connecting, to disconnect, disconnecting) through their
 * states. Profile and SIM property changes refresh profiles and rebuild the connections, while
 * Connect and Disconnect only send an opcode asynchronously; the notifier later reports the
 * outcome. ServiceInformation must be set before Initialize, because Initialize subscribes to it
 * and rebuilding connections asks it for rank services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    internal partial class WwanManager : IWwanManager
    {
        #region fields
        /// <summary>
        /// Mask of notifier flags routed to HandleNetworkChange; an event whose Change shares no
        /// bit with this mask is ignored there.
        /// </summary>
        const AbcNotifierChange WwanNetworkChange = AbcNotifierChange.NetworkAvailable | AbcNotifierChange.Roaming | AbcNotifierChange.NetworkStatus | AbcNotifierChange.Disestablishing | AbcNotifierChange.Disestablished | AbcNotifierChange.Establishing | AbcNotifierChange.Established | AbcNotifierChange.ConnectError;
        /// <summary>
        /// Only the traffic flag, so HandleThroughputChange reacts to nothing else.
        /// </summary>
        const AbcNotifierChange WwanThroughputChange = AbcNotifierChange.NetworkTraffic;

        /// <summary>
        /// Backing delegates for the events below. The On... raisers read these fields directly and
        /// hand them to the delegate handler.
        /// </summary>
        private Action<bool> roamingChanged;
        private Action<bool> connectionsChanged;
        private Action<IWwanConnection> connectionAdded;
        private Action<IWwanConnection> connectionUpdated;
        private Action<IWwanConnection> connectionEstablished;
        private Action<IWwanConnection> connectionRemoved;
        private Base.Contracts.Action<Core.Contracts.IWwanConnection, bool> connecting;
        private Base.Contracts.Action<Core.Contracts.IWwanConnection, bool> disconnecting;
        #endregion


        #region Properties
        internal event Action<bool> RoamingChanged
        {
            // Lock-free subscribe: read the current delegate, build the combined one, and publish
            // it only if the field still holds what was read. Otherwise loop with the newer value,
            // so concurrent add and remove calls never drop each other's handlers. Every accessor
            // in this region uses the same pattern.
            add { Action<bool> received, desired; do { received = roamingChanged; desired = (Action<bool>)Delegate.Combine(received, value); } while (Interlocked.CompareExchange<Action<bool>>(ref roamingChanged, desired, received) != received); }
            remove { Action<bool> received, desired; do { received = roamingChanged; desired = (Action<bool>)Delegate.Remove(received, value); } while (Interlocked.CompareExchange<Action<bool>>(ref roamingChanged, desired, received) != received); }
        }

        internal event Action<bool> ConnectionsChanged
        {
            add { Action<bool> received, desired; do { received = connectionsChanged; desired = (Action<bool>)Delegate.Combine(received, value); } while (Interlocked.CompareExchange<Action<bool>>(ref connectionsChanged, desired, received) != received); }
            remove { Action<bool> received, desired; do { received = connectionsChanged; desired = (Action<bool>)Delegate.Remove(received, value); } while (Interlocked.CompareExchange<Action<bool>>(ref connectionsChanged, desired, received) != received); }
        }
        internal event Action<IWwanConnection> ConnectionAdded
        {
            add { Action<IWwanConnection> received, desired; do { received = connectionAdded; desired = (Action<IWwanConnection>)Delegate.Combine(received, value); } while (Interlocked.CompareExchange<Action<IWwanConnection>>(ref connectionAdded, desired, received) != received); }
            remove { Action<IWwanConnection> received, desired; do { received = connectionAdded; desired = (Action<IWwanConnection>)Delegate.Remove(received, value); } while (Interlocked.CompareExchange<Action<IWwanConnection>>(ref connectionAdded, desired, received) != received); }
        }
        internal event Action<IWwanConnection> ConnectionUpdated
        {
            add { Action<IWwanConnection> received, desired; do { received = connectionUpdated; desired = (Action<IWwanConnection>)Delegate.Combine(received, value); } while (Interlocked.CompareExchange<Action<IWwanConnection>>(ref connectionUpdated, desired, received) != received); }
            remove { Action<IWwanConnection> received, desired; do { received = connectionUpdated; desired = (Action<IWwanConnection>)Delegate.Remove(received, value); } while (Interlocked.CompareExchange<Action<IWwanConnection>>(ref connectionUpdated, desired, received) != received); }
        }
        internal event Action<IWwanConnection> ConnectionEstablished
        {
            add { Action<IWwanConnection> received, desired; do { received = connectionEstablished; desired = (Action<IWwanConnection>)Delegate.Combine(received, value); } while (Interlocked.CompareExchange<Action<IWwanConnection>>(ref connectionEstablished, desired, received) != received); }
            remove { Action<IWwanConnection> received, desired; do { received = connectionEstablished; desired = (Action<IWwanConnection>)Delegate.Remove(received, value); } while (Interlocked.CompareExchange<Action<IWwanConnection>>(ref connectionEstablished, desired, received) != received); }
        }
        internal event Action<IWwanConnection> ConnectionRemoved
        {
            add { Action<IWwanConnection> received, desired; do { received = connectionRemoved; desired = (Action<IWwanConnection>)Delegate.Combine(received, value); } while (Interlocked.CompareExchange<Action<IWwanConnection>>(ref connectionRemoved, desired, received) != received); }
            remove { Action<IWwanConnection> received, desired; do { received = connectionRemoved; desired = (Action<IWwanConnection>)Delegate.Remove(received, value); } while (Interlocked.CompareExchange<Action<IWwanConnection>>(ref connectionRemoved, desired, received) != received); }
        }
        /// <summary>
        /// The bool passed to handlers is false when Connect started the attempt and true when the
        /// notifier reported Establishing without one being recorded.
        /// </summary>
        internal event Base.Contracts.Action<IWwanConnection,bool> ActionConnecting
        {
            add { Base.Contracts.Action<IWwanConnection, bool> received, desired; do { received = connecting; desired = (Base.Contracts.Action<IWwanConnection, bool>)Delegate.Combine(received, value); } while (Interlocked.CompareExchange<Base.Contracts.Action<IWwanConnection, bool>>(ref connecting, desired, received) != received); }
            remove { Base.Contracts.Action<IWwanConnection, bool> received, desired; do { received = connecting; desired = (Base.Contracts.Action<IWwanConnection, bool>)Delegate.Remove(received, value); } while (Interlocked.CompareExchange<Base.Contracts.Action<IWwanConnection, bool>>(ref connecting, desired, received) != received); }
        }
        /// <summary>
        /// The bool is false when Disconnect started the teardown and true when the notifier
        /// reported Disestablishing on its own.
        /// </summary>
        internal event Base.Contracts.Action<IWwanConnection, bool> ActionDisconnecting
        {
            add { Base.Contracts.Action<IWwanConnection, bool> received, desired; do { received = disconnecting; desired = (Base.Contracts.Action<IWwanConnection, bool>)Delegate.Combine(received, value); } while (Interlocked.CompareExchange<Base.Contracts.Action<IWwanConnection, bool>>(ref disconnecting, desired, received) != received); }
            remove { Base.Contracts.Action<IWwanConnection, bool> received, desired; do { received = disconnecting; desired = (Base.Contracts.Action<IWwanConnection, bool>)Delegate.Remove(received, value); } while (Interlocked.CompareExchange<Base.Contracts.Action<IWwanConnection, bool>>(ref disconnecting, desired, received) != received); }
        }
        #endregion


        #region Singleton
        static readonly Object singletonLock = new Object();
        static WwanManager singleton = null;
        /// <summary>
        /// Creates the single instance lazily under a static lock, so concurrent first calls still
        /// share one object; the constructor is private.
        /// </summary>
        internal static WwanManager GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new WwanManager();
                }

                return singleton;
            }
        }
        #endregion
    }

    internal partial class WwanManager
    {
        #region Data
        /// <summary>
        /// Set by Initialize and cleared by Deinitialize. NetworkAdapterIndex and Ip4Address fall
        /// back to 0 and null while it is unset.
        /// </summary>
        private IAbcNotifier wwanNotifier;
        private String wwanNetworkName;
        /// <summary>
        /// Null means not yet reported since the last Reset. IsInitialized and ValidateConnection
        /// treat null differently from false.
        /// </summary>
        private Boolean? wwanNetworkAvailable;
        private ConnectionStatus wwanConnectionStatus;
        private Boolean? roaming;
        private ThroughputSample wwanNetworkThroughput;
        /// <summary>
        /// Null when the account has no preference or the network was not available when
        /// connections were last set up.
        /// </summary>
        private WwanConnection mobileConnection;
        private WwanConnection webSessionsConnection;
        /// <summary>
        /// Connect requested while a disconnect was in progress; HandleDisestablished starts it
        /// once the link is down.
        /// </summary>
        private WwanConnection connectionToConnect;
        /// <summary>
        /// Connect in progress. Connect sets it, the Established, Disestablished or not-available
        /// handling clears it, and while set Disconnect only cancels.
        /// </summary>
        private WwanConnection connectionConnecting;
        /// <summary>
        /// Disconnect requested while connecting; HandleEstablished replays it once the link is up.
        /// </summary>
        private WwanConnection connectionToDisconnect;
        /// <summary>
        /// Disconnect in progress; while set, further Disconnect calls are refused and
        /// HandleDisestablishing does nothing.
        /// </summary>
        private WwanConnection connectionDisconnecting;

        /// <summary>
        /// Start time of the most recent Connect call, read by LogConnectDuration.
        /// </summary>
        private DateTime dtConnectBegin = DateTime.Now;
        #endregion

        #region Fields

        /// <summary>
        /// Guards the connection fields and the four pending slots. Monitor locks are reentrant, so
        /// handlers may call Connect or Disconnect while holding it.
        /// </summary>
        private readonly Object synchronizationObject;
        private readonly Logger logger;

        private readonly IL1AsyncCallProvider asyncCallProvider;
        private readonly IL0DelegateHandler delegateHandler;
        #endregion


        #region Properties
        /// <summary>
        /// Requires that availability is known and Initialize has finished. When the network is
        /// reported unavailable, roaming need not be known; otherwise it must be. Example:
        /// available = true and roaming = null gives false, while available = false and roaming =
        /// null gives true.
        /// </summary>
        public Boolean IsInitialized
        {
            get
            {
                if (this.wwanNetworkAvailable == null)
                {
                    return false;
                }

                if (!this.IsInitializedObj)
                {
                    return false;
                }

                if (this.wwanNetworkAvailable == false)
                {
                    return true;
                }

                if (this.roaming == null)
                {
                    return false;
                }

                return true;
            }
        }

        public Boolean? IsRoaming
        {
            get { return this.roaming; }
            // Logs and stores only on an actual change, including transitions to and from null.
            private set
            {
                if (this.roaming != value)
                {
                    this.logger.Log(TraceLevel.Info, "Roaming.set: {0} -> {1}", ToString(this.roaming), ToString(value));
                    this.roaming = value;
                }
            }
        }

        internal Int64 NetworkAdapterIndex
        {
            get { return this.wwanNotifier != null ? this.wwanNotifier.NetworkAdapterIndex : 0; }
        }

        /// <summary>
        /// Must be assigned before Initialize: RegisterListeners subscribes to its CancelConnect
        /// event, and SetUpConnections asks it for rank services.
        /// </summary>
        public IServiceInformation ServiceInformation { set; get; }

        internal IPAddress Ip4Address
        {
            get { return this.wwanNotifier != null ? this.wwanNotifier.Ip4Address : null; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Order matters here: the logger is created first because Reset ends with LogChange, and
        /// Reset sets wwanNetworkName before ToString pads it. The lock object is created after
        /// Reset, which takes no lock.
        /// </summary>
        private WwanManager()
            :base()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ConnectionManagerMaster, "*WWA Mgr*");

            this.Reset();
            this.IsInitializedObj = false;
            // Stamps the initial throughput sample with the current tick count.
            this.wwanNetworkThroughput.Timestamp = TickProvider.GetTickCount();

            this.synchronizationObject = new Object();

            this.asyncCallProvider = DeviceAccessFactory.GetInstanceOf<IL1AsyncCallProvider>();
            this.delegateHandler = BaseFactory.GetInstanceOf<IL0DelegateHandler>();
        }

        /// <summary>
        /// Returns link state to unknown and clears all pending slots. The two connection fields
        /// are left alone; Initialize and Deinitialize clear them themselves.
        /// </summary>
        private void Reset()
        {
            this.IsRoaming = null;
            this.wwanNetworkAvailable = null;
            this.wwanNetworkName = String.Empty;
            this.wwanConnectionStatus = ConnectionStatus.NotAvailable;
            this.connectionToConnect = null;
            this.connectionConnecting = null;
            this.connectionToDisconnect = null;
            this.connectionDisconnecting = null;

            this.LogChange();
        }
        #endregion


        #region Methods
        /// <summary>
        /// The notifier is stored before the locked setup, because the passes below may read it.
        /// ProfileChange always counts as a change; with both connections cleared and availability
        /// unknown, the rebuild creates no connection yet. Connections appear once a
        /// NetworkAvailable event reports true. Listeners are registered only after this setup, and
        /// IsInitializedObj is set last, so IsInitialized stays false until then.
        /// </summary>
        internal void Initialize(IAbcNotifier wwanNotifier)
        {
            this.wwanNotifier = wwanNotifier;

            lock (this.synchronizationObject)
            {
                this.mobileConnection = null;
                this.webSessionsConnection = null;
                this.Reset();

                this.UpdateOnEnvironmentChanged(EnvironmentChange.ProfileChange);
                this.UpdateOnEnvironmentChanged(EnvironmentChange.SimVerification);
            }

            this.RegisterListeners();

            this.IsInitializedObj = true;

            this.logger.Log(TraceLevel.Verbose, "Initialize(): is initialized");
        }

        private Boolean IsInitializedObj { get; set; }

        /// <summary>
        /// Listeners are removed first, so no notifier or settings handler runs while state is
        /// being cleared. Any exception is logged and not rethrown, and IsInitializedObj then keeps
        /// its old value.
        /// </summary>
        internal void Deinitialize()
        {
            if (!this.IsInitializedObj)
            {
                this.logger.Log(TraceLevel.Warning, "Deinitialize(): is not initialized");
                return;
            }

            try
            {
                this.DeregisterListeners();

                lock (this.synchronizationObject)
                {
                    this.Reset();

                    this.mobileConnection = null;
                    this.webSessionsConnection = null;
                }

                // Cleared only after Reset, so nothing inside the lock sees a null notifier.
                this.wwanNotifier = null;

                this.IsInitializedObj = false;

                this.logger.Log(TraceLevel.Verbose, "Deinitialize(): is deinitialized");
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, "Deinitialize(): " + ex.ToString());
            }
        }

        private void GetConnections(IList<IConnection> connections)
        {
        }

        /// <summary>
        /// Replaces the caller's list contents with zero, one or two connections, mobile first.
        /// Throws ArgumentNullException for a null list.
        /// </summary>
        public void GetConnections(IList<IWwanConnection> connections)
        {
            #region check arguments
            if (connections == null)
            {
                throw new ArgumentNullException("connections");
            }
            #endregion

            connections.Clear();
            if (this.mobileConnection != null)
            {
                connections.Add(this.mobileConnection);
            }

            if (this.webSessionsConnection != null)
            {
                connections.Add(this.webSessionsConnection);
            }
        }


        /// <summary>
        /// Records the start time and casts the profile, which throws if it is not a
        /// WwanConnectionProfile. Under the lock, a duplicate request is ignored and the profiles
        /// are aligned with the selection. The request is queued if a disconnect is running, and
        /// dropped silently if the connection disallows it. Otherwise the connection is marked
        /// Connecting, its account is stored in settings, ActionConnecting fires with false, and a
        /// connect request is signalled; the result arrives later through notifier events.
        /// </summary>
        internal void Connect(WwanConnection connection)
        {
            this.dtConnectBegin = DateTime.Now;
            this.logger.Log(TraceLevel.Verbose, "Connect(): enter => {0}", connection);

            WwanConnectionProfile profile = (WwanConnectionProfile)connection.Profile;

            lock (this.synchronizationObject)
            {
                // && binds tighter than ||, so this matches a connection that is either in
                // progress or already queued.
                if (this.connectionConnecting != null && connection.Equals(this.connectionConnecting) ||
                    this.connectionToConnect != null && connection.Equals(this.connectionToConnect))
                {
                    this.logger.Log(TraceLevel.Verbose, "Connect(): Connect aborted - already ongoing");
                    return;
                }

                // Runs before the disconnect check, so even a queued request first brings the
                // connections in line with the selected profile.
                this.UpdateOnProfileChanged(profile, true);

                // disconnecting
                if (this.connectionDisconnecting != null)
                {
                    // Picked up by HandleDisestablished once the link reports Disestablished
                    // without a connect error.
                    this.connectionToConnect = connection;
                    this.logger.Log(TraceLevel.Verbose, "Connect(): Connect will be done after disconnect finished!");
                    return;
                }

                if (!connection.IsConnectionAllowed())
                {
                    return;
                }

                this.connectionToConnect = null;
                this.connectionConnecting = connection;

                AccountType account = profile.Preference.Account;
                // The account is written to the GUI settings before the device layer is signalled.
                MisaliaSettings.Profile.Gui.CurrentAccount = account;
                this.logger.Log(TraceLevel.Verbose, "Connect(): Connect account {0}", account);

                connection.Status = ConnectionStatus.Connecting;
                this.OnActionConnecting(connection,false);

                IL1MobileConnectionServices mobileConnectionServices = DeviceAccessFactory.GetInstanceOf<IL1MobileConnectionServices>();

                IL1MobileAsyncCall asyncCall = this.asyncCallProvider.GetalvoZoAsyncCall(mobileConnectionServices);

                // AsyncSignal returns without waiting; Establishing/Established or
                // ConnectError/Disestablished follow through HandleNetworkChange.
                asyncCall.AsyncSignal(OpCode.ConnectMioCoreRequest);
            }
        }

        /// <summary>
        /// Handler for ServiceInformation.CancelConnect. A connecting connection is set back to
        /// Available and the connect slots are cleared locally; this branch sends no opcode to the
        /// device layer. A connected one is disconnected as user initiated. Other states and null
        /// are ignored, and an argument of another type throws on the cast.
        /// </summary>
        internal void CancelConnecting(IConnection conToCancel)
        {
            WwanConnection con = (WwanConnection)conToCancel;

            if (con != null)
            {
                if (con.Status == ConnectionStatus.Connecting)
                {
                    con.Status = ConnectionStatus.Available;
                    this.connectionConnecting = null;
                    this.connectionToConnect = null;
                }
                else if (con.Status == ConnectionStatus.Connected)
                {
                    con.DisconnectReason = DisconnectReason.UserInitiated;
                    this.Disconnect(con);
                }
            }
        }

        /// <summary>
        /// Allows one disconnect at a time: if one is recorded, it logs and returns. While any
        /// connect is in progress, it cancels locally and parks the connection in
        /// connectionToDisconnect for HandleEstablished. A connection neither connected nor parked
        /// is left alone. Otherwise it marks the connection Disconnecting, raises
        /// ActionDisconnecting with false and signals an opcode chosen by DisconnectReason.
        /// </summary>
        internal void Disconnect(WwanConnection connection)
        {
            lock (this.synchronizationObject)
            {
                WwanConnectionProfile profile = (WwanConnectionProfile)connection.Profile;

                this.logger.Log(TraceLevel.Info, "Disconnect(): enter => {0}", connection);

                #region PERSISTER: cancel connect
                if (this.connectionDisconnecting != null)
                {
                    if (connection.Equals(this.connectionDisconnecting))
                    {
                        this.logger.Log(TraceLevel.Info, "Disconnect(): exit => connection is already disconnecting");
                    }
                    else
                    {
                        this.logger.Log(TraceLevel.Error, "Disconnect(): connection disconnecting " + this.connectionDisconnecting);
                        this.logger.Log(TraceLevel.Error, "Disconnect(): connection to disconnect " + connection);
                        this.logger.Log(TraceLevel.Error, "Disconnect(): exit => error: another connection is disconnecting!");
                    }

                    return;
                }

                // Triggers when any connection is connecting, not only the one passed in, and also
                // sets the manager's status to Available.
                if (connection.Status == ConnectionStatus.Connecting ||
                    this.connectionConnecting != null)
                {
                    this.wwanConnectionStatus = ConnectionStatus.Available;
                    connection.Status = this.wwanConnectionStatus;
                    this.connectionConnecting = null;
                    this.connectionToConnect = null;

                    this.connectionToDisconnect = connection;
                    this.connectionDisconnecting = null;

                    this.logger.Log(TraceLevel.Warning, "Disconnect(): exit => cancel connecting");
                    return;
                }
                #endregion

                // A set connectionToDisconnect lets the deferred call from HandleEstablished
                // through even though the status was changed to Available when it was parked.
                if (connection.Status != ConnectionStatus.Connected &&
                    this.connectionToDisconnect == null)
                {
                    this.logger.Log(TraceLevel.Warning, "Disconnect(): exit => connection.Status = " + connection.Status);
                    return;
                }

                // disconnect
                this.connectionConnecting = null;
                this.connectionToDisconnect = null;
                this.connectionDisconnecting = connection;

                connection.Status = ConnectionStatus.Disconnecting;
                this.OnActionDisconnecting(connection,false);

                OpCode opCode;
                // The three SIM-mode reasons map to the card lock, unlock and not-available
                // responses. ResetSimMode resets manager and notifier state first, and any other
                // reason sends a plain disconnect.
                switch (connection.DisconnectReason)
                {
                    case DisconnectReason.SimModeRequestLocked:
                        {
                            opCode = OpCode.SetCardLockMioCoreResponse;                            
                            break;
                        }
                    case DisconnectReason.SimModeRequestUnlocked:
                        {
                            opCode = OpCode.SetCardUnlockMioCoreResponse;                            
                            break;
                        }
                    case DisconnectReason.SimModeRequestNotAvailable:
                        {
                            opCode = OpCode.SetCardNotAvailableMioCoreResponse;                            
                            break;
                        }
                    case DisconnectReason.ResetSimMode:
                        {
                            opCode = OpCode.DisconnectMioCoreResponseReset;
                            // Reset also clears connectionDisconnecting set above and makes
                            // availability unknown, so with this reason no disconnect stays
                            // recorded as in progress.
                            this.Reset();
                            this.wwanNotifier.Reset();
                            break;
                        }
                    default:
                        {
                            opCode = OpCode.DisconnectMioCoreResponse;                            
                            break;
                        }
                }

                IL1MobileConnectionServices mobileConnectionServices = DeviceAccessFactory.GetInstanceOf<IL1MobileConnectionServices>();

                IL1MobileAsyncCall asyncCall = this.asyncCallProvider.GetalvoZoAsyncCall(mobileConnectionServices);

                asyncCall.AsyncSignal(opCode);

                this.logger.Log(TraceLevel.Info, "Disconnect(): exit => opCode = " + opCode);
            }
        }

        /// <summary>
        /// True if the given connection or either stored connection is in Disconnecting; the stored
        /// connections' statuses are read directly.
        /// </summary>
        private Boolean IsDisconnecting(WwanConnection con)
        {
          if (con.Status == ConnectionStatus.Disconnecting)
            {
              return true;
            }
            else if (this.mobileConnection.Status == ConnectionStatus.Disconnecting ||
                this.webSessionsConnection.Status == ConnectionStatus.Disconnecting
                )
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// One-line summary used by LogChange; values are padded to fixed widths, e.g. an unknown
        /// roaming flag prints as "  null" in a six-character field.
        /// </summary>
        public override String ToString()
        {
            StringBuilder txt = new StringBuilder();
            txt.Append("\n\t\tWWan-Manager =>");
            txt.Append("| NetworkName:" + this.wwanNetworkName.PadLeft(20));
            txt.Append("| NetworkAvailable:" + this.ToString(this.wwanNetworkAvailable).PadLeft(6));
            txt.Append("| NetworkStatus:" + this.wwanConnectionStatus.ToString().PadLeft(15));
            txt.Append("| Roaming:" + this.ToString(this.roaming).PadLeft(6));
            txt.Append("| IsInitialized:" + this.IsInitialized.ToString().PadLeft(6));

            return txt.ToString();
        }

        /// <summary>
        /// Prints "null" for an unknown value, since Nullable&lt;bool&gt;.ToString yields an empty
        /// string there.
        /// </summary>
        private String ToString(Boolean? nullBool)
        {
            if (nullBool == null)
            {
                return "null";
            }

            return nullBool.ToString();
        }
        #endregion



        #region Auxiliaries

        /// <summary>
        /// Profile of the mobile connection, or null when that connection is absent.
        /// </summary>
        private WwanConnectionProfile MobileProfile
        {
            get { return this.mobileConnection == null ? null : (WwanConnectionProfile)this.mobileConnection.Profile; }
        }

        private WwanConnectionProfile WebSessionsProfile
        {
            get { return this.webSessionsConnection == null ? null : (WwanConnectionProfile)this.webSessionsConnection.Profile; }
        }

        /// <summary>
        /// Null when no stored connection matches the current preference.
        /// </summary>
        private WwanConnectionProfile GetCurrentProfile()
        {
            WwanConnection con = this.GetCurrentConnection();
            if (con == null)
            {
                return null;
            }

            WwanConnectionProfile profile = con.Profile as WwanConnectionProfile;

            return profile;
        }

        /// <summary>
        /// Matches ProfilesData.Current against the two stored connections through IsCurrent. Web
        /// sessions is checked first, so if both match, it wins. Returns null, with a warning, when
        /// nothing matches.
        /// </summary>
        private WwanConnection GetCurrentConnection()
        {
            const String methodDesc = "GetCurrentConnection(): ";

            // preference must be load!
            ConnectionPreference preference = ProfilesData.Current;
            if (preference == null)
            {
                return null;
            }

            if (this.webSessionsConnection != null &&
                this.webSessionsConnection.IsCurrent(preference))
            {
                return this.webSessionsConnection;
            }

            if (this.mobileConnection != null &&
                this.mobileConnection.IsCurrent(preference))
            {
                return this.mobileConnection;
            }

            this.logger.Log(TraceLevel.Warning, methodDesc + "exit => no current connection");
            return null;
        }

        /// <summary>
        /// True when at least one of the two connections exists.
        /// </summary>
        private Boolean ConnectionExist()
        {
            return (this.mobileConnection != null || this.webSessionsConnection != null ? true : false);
        }

        #endregion

        #region Listeners
        /// <summary>
        /// Both notifier handlers receive every ChangedABC event and each filters by its own mask.
        /// On removal, new delegate instances still match, because delegates compare by target and
        /// method.
        /// </summary>
        private void RegisterListeners()
        {
            MisaliaSettings.Profile.ConnectionData.PropertyChanged += ProfilesChanged;
            MisaliaSettings.Profile.Sims.PropertyChanged += SimChanged;

            this.wwanNotifier.ChangedABC += new EventHandler<AbcNotifierEventArgs>(this.HandleThroughputChange);
            this.wwanNotifier.ChangedABC += new EventHandler<AbcNotifierEventArgs>(this.HandleNetworkChange);

            this.ServiceInformation.CancelConnect += CancelConnecting;
        }

        private void DeregisterListeners()
        {
            MisaliaSettings.Profile.ConnectionData.PropertyChanged -= ProfilesChanged;
            MisaliaSettings.Profile.Sims.PropertyChanged -= SimChanged;

            this.wwanNotifier.ChangedABC -= new EventHandler<AbcNotifierEventArgs>(this.HandleThroughputChange);
            this.wwanNotifier.ChangedABC -= new EventHandler<AbcNotifierEventArgs>(this.HandleNetworkChange);
        }

        /// <summary>
        /// Called under the lock from UpdateOnNetworkChanged when availability drops to false; it
        /// clears every pending slot but does not change connection statuses.
        /// </summary>
        private void HandleNotAvailable()
        {
            lock (this.synchronizationObject)
            {
                this.connectionToConnect = null;
                this.connectionConnecting = null;
                this.connectionToDisconnect = null;
                this.connectionDisconnecting = null;
            }
        }

        /// <summary>
        /// A recorded disconnect means this teardown came from Disconnect, so nothing is done.
        /// Otherwise the link is going down on its own: the current connection is recorded as
        /// disconnecting, and ActionDisconnecting fires with true after the lock is released.
        /// Nothing fires when there is no current connection.
        /// </summary>
        private void HandleDisestablishing()
        {
            WwanConnection conCur;
            lock (this.synchronizationObject)
            {
                // persister
                if (this.connectionDisconnecting != null)
                {
                    return;
                }

                conCur = this.GetCurrentConnection();
                this.connectionConnecting = null;
                this.connectionToDisconnect = null;
                this.connectionDisconnecting = conCur;
            }

            if (conCur == null) return;

            this.OnActionDisconnecting(conCur, true);
        }

        /// <summary>
        /// Clears the disconnect slots first. With a connect error, the connecting and queued
        /// connections get the ConnectError reason and a status from availability, and both slots
        /// are cleared. Without one, a UserInitiated reason is filled in where none was set, and
        /// any queued connect is started.
        /// </summary>
        private void HandleDisestablished(Boolean connectError)
        {
            lock (this.synchronizationObject)
            {
                logger.Log(TraceLevel.Verbose, "HandleDisestablished(): enter => connectError = " + connectError);

                this.connectionDisconnecting = null;
                this.connectionToDisconnect = null;

                WwanConnection conCur = this.GetCurrentConnection();
                if (conCur == null)
                {
                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): no current connection");
                    return;
                }

                if (connectError)
                {
                    // Passing the fields by ref lets the helper clear the slot itself after
                    // updating the connection.
                    this.SetUpConnectionByConnectError(ref this.connectionConnecting);
                    this.SetUpConnectionByConnectError(ref this.connectionToConnect);
                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectError = true");
                }
                else
                {
                    this.SetUpDisconnectReason();

                    if (this.connectionToConnect == null)
                    {
                        logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectionToEstablish = null");
                        return;
                    }

                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): toEstablish = {0}", this.connectionToConnect);

                    // Runs while this thread already holds the lock; Monitor locks are reentrant.
                    // connectionToConnect is cleared before Connect runs, because its duplicate
                    // check would otherwise treat it as already queued and return at once.
                    WwanConnection queuedConnection = this.connectionToConnect;
                    this.connectionToConnect = null;
                    this.Connect(queuedConnection);

                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectionToEstablish != null");
                }
            }
        }

        /// <summary>
        /// Marks a failed attempt and clears the referenced slot. Example: availability true gives
        /// Available; false or unknown gives NotAvailable.
        /// </summary>
        private void SetUpConnectionByConnectError(ref WwanConnection connection)
        {
            if (connection != null)
            {
                connection.DisconnectReason = DisconnectReason.ConnectError;
                if (this.wwanNetworkAvailable == true)
                {
                    connection.Status = ConnectionStatus.Available;
                }
                else
                {
                    connection.Status = ConnectionStatus.NotAvailable;
                }
                connection = null;
            }
        }

        /// <summary>
        /// Only reached after a current connection was found, so at least one connection exists.
        /// When both exist, both get UserInitiated only if neither has a reason yet; if one already
        /// has a reason, neither changes.
        /// </summary>
        private void SetUpDisconnectReason()
        {
            if (this.mobileConnection != null && this.webSessionsConnection != null)
            {
                if (this.mobileConnection.DisconnectReason == DisconnectReason.NotDefined &&
                    this.webSessionsConnection.DisconnectReason == DisconnectReason.NotDefined)
                {
                    this.mobileConnection.DisconnectReason = DisconnectReason.UserInitiated;
                    this.webSessionsConnection.DisconnectReason = DisconnectReason.UserInitiated;
                }
            }
            else if (this.mobileConnection != null)
            {
                if (this.mobileConnection.DisconnectReason == DisconnectReason.NotDefined)
                {
                    this.mobileConnection.DisconnectReason = DisconnectReason.UserInitiated;
                }
            }
            else
            {
                if (this.webSessionsConnection.DisconnectReason == DisconnectReason.NotDefined)
                {
                    this.webSessionsConnection.DisconnectReason = DisconnectReason.UserInitiated;
                }
            }
        }

        /// <summary>
        /// A recorded connect means this came from Connect, so nothing is done. Otherwise the link
        /// is coming up on its own: the current connection becomes the connecting one, the other
        /// slots are cleared, and ActionConnecting fires with true outside the lock.
        /// </summary>
        private void HandleEstablishing()
        {
            WwanConnection conCur;
            lock (this.synchronizationObject)
            {
                //persister
                if (this.connectionConnecting != null)
                {
                    return;
                }

                conCur = this.GetCurrentConnection();

                this.connectionToConnect = null;
                this.connectionConnecting = conCur;
                this.connectionToDisconnect = null;
                this.connectionDisconnecting = null;
            }

            if (conCur == null) return;

            this.OnActionConnecting(conCur, true);
        }

        /// <summary>
        /// Gives the current connection the DialUpReceived reason when none of the bits under
        /// ConnectReason.MaskReason is set. It then clears every slot except
        /// connectionToDisconnect, runs any disconnect that was deferred during connecting, and
        /// queues ConnectionEstablished while still holding the lock.
        /// </summary>
        private void HandleEstablished()
        {
            logger.Log(TraceLevel.Verbose, "HandleEstablished(): enter");

            lock (this.synchronizationObject)
            {
                WwanConnection conCur = this.GetCurrentConnection();

                if (conCur == null)
                {
                    logger.Log(TraceLevel.Error, "HandleEstablished(): exit => error: conCur == null");
                    return;
                }

                if ((conCur.ConnectReason & ConnectReason.MaskReason) == 0)
                {
                    conCur.ConnectReason = ConnectReason.DialUpReceived;
                }

                this.connectionConnecting = null;
                this.connectionToConnect = null;
                this.connectionDisconnecting = null;

                if (this.connectionToDisconnect != null)
                {
                    // Reenters the lock; connectionDisconnecting was just cleared, so Disconnect
                    // accepts the request and signals the device.
                    this.Disconnect(this.connectionToDisconnect);
                }

                this.LogChange();

                this.delegateHandler.AsyncInvoke<IWwanConnection>(this.connectionEstablished, (IWwanConnection)conCur);
            }

            logger.Log(TraceLevel.Verbose, "HandleEstablished(): exit");
        }

        // IWwanManager
        private void HandleNetworkChange(Object sender, AbcNotifierEventArgs e)
        {
            // Events carrying only traffic changes end here.
            if ((WwanNetworkChange & e.Change) == 0)
            {
                return;
            }

            lock (this.synchronizationObject)
            {
                this.UpdateOnNetworkChanged(e.Change);
            }
          // Runs after the lock is released, for every event that passed the mask.
          this.LogConnectDuration(e);
        }

        /// <summary>
        /// Logs only when the Established bit is set. The duration is measured from the latest
        /// Connect call, so a link brought up externally reports time since that call or since
        /// construction.
        /// </summary>
        private void LogConnectDuration(AbcNotifierEventArgs e){
          if ((e.Change & AbcNotifierChange.Established) != 0){
            this.logger.Log(TraceLevel.Info, "WWAN time needed for connect: => " + (DateTime.Now - this.dtConnectBegin)); 
          }          
        }

        /// <summary>
        /// Looks up the current connection before taking the lock, then copies the notifier's
        /// sample into both the manager and that connection. Without a current connection, the
        /// sample is not stored.
        /// </summary>
        private void HandleThroughputChange(Object sender, AbcNotifierEventArgs e)
        {
            if ((WwanThroughputChange & e.Change) == 0)
            {
                return;
            }

            WwanConnection currentConnection = this.GetCurrentConnection();
            if (currentConnection == null)
            {
                this.logger.Log(TraceLevel.Verbose, "HandleThroughputChange(): No current connection!");
                return;
            }

            lock (this.synchronizationObject)
            {
                this.wwanNetworkThroughput = this.wwanNotifier.NetworkThroughput;
                currentConnection.Throughput = this.wwanNetworkThroughput;
            }
        }

        /// <summary>
        /// Returns early unless the traffic flag is set; otherwise it only takes and releases the
        /// lock.
        /// </summary>
        private void HandleErrors(Object sender, AbcNotifierEventArgs e)
        {
            if ((WwanThroughputChange & e.Change) == 0)
            {
                return;
            }

            lock (this.synchronizationObject)
            {
            }
        }

        /// <summary>
        /// Credential property changes are ignored; any other property triggers a profile-change
        /// pass under the lock.
        /// </summary>
        private void ProfilesChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("InteractivePass") || e.PropertyName.Equals("InteractiveUser"))
            {
                return; 
            }

            lock (this.synchronizationObject)
            {
                this.UpdateOnEnvironmentChanged(EnvironmentChange.ProfileChange);
            }
        }

        /// <summary>
        /// Only IsCurrent and CurrentIsVerified matter; they map to a SIM change and a SIM
        /// verification pass.
        /// </summary>
        private void SimChanged(Object sender, PropertyChangedEventArgs e)
        {
            lock (this.synchronizationObject)
            {

                if (e.PropertyName == "IsCurrent")
                {
                    this.UpdateOnEnvironmentChanged(EnvironmentChange.SimChange);
                }
                else if (e.PropertyName == "CurrentIsVerified")
                {
                    this.UpdateOnEnvironmentChanged(EnvironmentChange.SimVerification);
                }
            }
        }
        #endregion

        #region SetUp and update connections
        /// <summary>
        /// ProfileChange, OpcoChange and SimChange always count as changed profiles; the other
        /// values count only when a stored profile's home operator differs from the current PLMN.
        /// </summary>
        private enum EnvironmentChange
        {
            NoChange,
            ProfileChange,
            SimChange,
            SimVerification,
            OpcoChange
        }

        /// <summary>
        /// One event may carry several flags, handled in a fixed order: availability and status
        /// snapshot, roaming, unknown-availability exit, not-available, Disestablishing,
        /// Disestablished, Establishing, Established, and finally a connection rebuild if anything
        /// changed. Example: NetworkAvailable|Established takes the snapshot, runs
        /// HandleEstablished, then rebuilds. Called with the lock held.
        /// </summary>
        private void UpdateOnNetworkChanged(AbcNotifierChange networkChange)
        {
            this.logger.Log(TraceLevel.Verbose, "NetworkChanged(): enter; networkChange = {0}; ", networkChange);

            // A connect error with no connections discards the whole event, including any other
            // flags in it.
            if ((networkChange & AbcNotifierChange.ConnectError) != 0 && !this.ConnectionExist())
            {
                this.logger.Log(TraceLevel.Warning, "NetworkChanged(): exit => error: ConnectError but no connections");
                return;
            }

            Boolean hasChanges = false;
            if ((networkChange & AbcNotifierChange.NetworkAvailable) != 0 ||
                (networkChange & AbcNotifierChange.NetworkStatus) != 0)
            {
                hasChanges = true;
                // Availability, status and network name are refreshed together from the notifier
                // whenever either flag is set.
                this.wwanNetworkAvailable = this.wwanNotifier.NetworkAvailability;
                this.wwanConnectionStatus = this.wwanNotifier.NetworkStatus;
                this.wwanNetworkName = this.wwanNotifier.NetworkName;
            }

            if ((networkChange & AbcNotifierChange.Roaming) != 0)
            {
                // UpdateProfiles follows because roaming may change which preferences apply.
                // RoamingChanged fires even when the value did not change.
                this.IsRoaming = this.wwanNotifier.Roaming;

                //WWAN: after switching of roaming profile data has to be leaded once again
                if (this.UpdateProfiles())
                {
                    hasChanges = true;
                }

                this.OnRoamingChanged();
            }

            // Unknown availability stops before the transition handlers and before the rebuild, so
            // any hasChanges collected above is dropped.
            if (this.wwanNetworkAvailable == null)
            {
                this.HandleNotInitialized();

                this.logger.Log(TraceLevel.Info, "NetworkChanged(): exit => NetworkAvailability = unknown");
                return;
            }

            if ((networkChange & AbcNotifierChange.NetworkAvailable) != 0)
            {
                if ((Boolean)this.wwanNetworkAvailable == false)
                {
                    this.HandleNotAvailable();
                }
            }

            if ((networkChange & AbcNotifierChange.Disestablishing) != 0)
            {
                this.HandleDisestablishing();
            }

            if ((networkChange & AbcNotifierChange.Disestablished) != 0)
            {
                // The ConnectError flag decides which branch HandleDisestablished takes.
                Boolean connectError = (networkChange & AbcNotifierChange.ConnectError) == 0 ? false : true;
                this.HandleDisestablished(connectError);
            }

            if ((networkChange & AbcNotifierChange.Establishing) != 0)
            {
                this.HandleEstablishing();
            }

            if ((networkChange & AbcNotifierChange.Established) != 0)
            {
                this.HandleEstablished();
            }

            if (hasChanges)
            {
                this.logger.Log(TraceLevel.Verbose, "NetworkChanged(): exit => true: " + this.ToString());

                // Rebuilds the connections with isAction false, so add, update and remove events
                // reach listeners.
                this.OnConnectionsChanged(false);
            }
            else
            {
                this.logger.Log(TraceLevel.Verbose, "NetworkChanged(): exit => false");
            }
        }

        private void HandleNotInitialized()
        {
        }

        /// <summary>
        /// When AreProfilesChanged reports a change, refreshes the profiles of existing
        /// connections. The connections are rebuilt when a profile changed or none exists yet, for
        /// example on the first pass from Initialize.
        /// </summary>
        private void UpdateOnEnvironmentChanged(EnvironmentChange environmentChange)
        {
            this.logger.Log(TraceLevel.Verbose, "EnvironmentChanged(): enter; Change = {0}; ", environmentChange);

            Boolean onProfilesChanged = this.AreProfilesChanged(environmentChange);

            if (onProfilesChanged)
            {
                if (this.UpdateProfiles() || !this.ConnectionExist())
                {
                    this.logger.Log(TraceLevel.Verbose, "EnvironmentChanged(): connectionsChanged = true");

                    this.OnConnectionsChanged(false);
                }
            }
            this.logger.Log(TraceLevel.Verbose, "EnvironmentChanged(): exit;");
        }

        /// <summary>
        /// The three explicit change kinds answer yes at once; otherwise a stored profile whose
        /// home operator differs from the current PLMN also counts as a change.
        /// </summary>
        private Boolean AreProfilesChanged(EnvironmentChange environmentChange)
        {
            this.logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): environmentChange = " + environmentChange);

            switch (environmentChange)
            {
                case EnvironmentChange.ProfileChange:
                case EnvironmentChange.OpcoChange:
                case EnvironmentChange.SimChange:
                    {
                        //profilen gewechselt
                        this.logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): exit => yes");
                        return true;
                    }
            }

            if ((this.MobileProfile != null && this.MobileProfile.Preference.HomeOpId != OpcoSettings.Profile.OpcoData.PLMN) ||
                (this.WebSessionsProfile != null && this.WebSessionsProfile.Preference.HomeOpId != OpcoSettings.Profile.OpcoData.PLMN))
            {
                // Eigentlich nur möglich, wenn sich MisaliaSettings.Profile.Sim.CurrentIsVerified geändert hat
                // Es gibt aber Fälle, in denen nicht erkannt wird, dass das Profil gewechselt wurde!
                this.logger.Log(TraceLevel.Warning, "AreProfilesChanged(): exit => yes; wrong OPCO!");
                return true;
            }

            this.logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): exit => no");
            return false;
        }

        /// <summary>
        /// If the selected profile is the stored current one (compared with ==), nothing happens.
        /// Otherwise the connections are rebuilt with the caller's isAction flag, which suppresses
        /// add and update events when true.
        /// </summary>
        private void UpdateOnProfileChanged(WwanConnectionProfile selectedProfile, Boolean isAction)
        {
            this.logger.Log(TraceLevel.Verbose, "ProfileChanged(): enter => isAction = {0}", isAction);

            WwanConnectionProfile storedProfile = this.GetCurrentProfile();
            if (selectedProfile == storedProfile)
            {
                this.logger.Log(TraceLevel.Verbose, "ProfileChanged(): exit => yes");
                return;//connections must not be updated
            }

            this.OnConnectionsChanged(isAction);
            this.logger.Log(TraceLevel.Verbose, "ProfileChanged(): exit => no");
        }

        /// <summary>
        /// Both connections are refreshed without short-circuit: mobile with the normalized account
        /// type, web sessions with AccountType.WebSessions. Returns true if either profile was
        /// created, replaced or dropped; absent connections count as unchanged.
        /// </summary>
        private Boolean UpdateProfiles()
        {
            this.logger.Log(TraceLevel.Verbose, "UpdateProfiles() : call");

            Boolean onProfileChanged = false;

            if (this.UpdateProfile(this.mobileConnection, MisaliaSettings.GetNormalizedAccountType()))
            {
                onProfileChanged = true;
            }

            if (this.UpdateProfile(this.webSessionsConnection, AccountType.WebSessions))
            {
                onProfileChanged = true;
            }

            return onProfileChanged;
        }

        /// <summary>
        /// Both slots are always set up. The result is true only if a connection was newly added,
        /// and it is forwarded to ConnectionsChanged listeners.
        /// </summary>
        private Boolean SetUpConnections(Boolean isAction)
        {
            Boolean connectionsChanged = false;
            IRankService rankService;

            rankService = this.ServiceInformation.GetService(RankModuleType.Mobile);
            if (this.SetUpConnection(isAction, ref this.mobileConnection, MisaliaSettings.GetNormalizedAccountType(), rankService))
            {
                connectionsChanged = true;
            }

            rankService = this.ServiceInformation.GetService(RankModuleType.WebSessions);
            if (this.SetUpConnection(isAction, ref this.webSessionsConnection, AccountType.WebSessions, rankService))
            {
                connectionsChanged = true;
            }

            return connectionsChanged;
        }

        /// <summary>
        /// Writes the refreshed profile back to the connection, which may be null when the
        /// preference disappeared. ValidateConnection removes such a connection on the next
        /// rebuild.
        /// </summary>
        private Boolean UpdateProfile(WwanConnection con, AccountType accountType)
        {
            if (con == null)
            {
                return false;
            }

            WwanConnectionProfile profile = (WwanConnectionProfile)con.Profile;

            if (this.UpdateProfile(ref profile, accountType))
            {
                con.Profile = profile;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Four cases: no preference and no profile gives false; no preference but a profile
        /// invalidates and drops it; a preference with no profile creates one; a preference
        /// different from the stored one (Object.Equals) invalidates the old profile and creates a
        /// new one. The last three return true.
        /// </summary>
        private Boolean UpdateProfile(ref WwanConnectionProfile profile, AccountType accountType)
        {
            this.logger.Log(TraceLevel.Verbose, "UpdateProfile(): enter;");

            ConnectionPreference preference = null;
            try
            {
                preference = ProfilesData.GetConnectionPreference(accountType);
            }
            catch (Exception exc)
            {
                exc.ToString();
                // A lookup that throws is treated the same as a missing preference.
                preference = null; // MISALIA-API throws exception when pref is not existent!
            }

            #region analyse preconditions
            if (preference == null)
            {
                if (profile == null)
                {
                    this.logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => preference = null; profile = null;");
                    return false;
                }
                else
                {
                    profile.Invalidate();
                    profile = null;

                    this.logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => preference = null; profile set on null;");
                    return true;
                }
            }

            if (profile == null)
            {
                // Built from the preference's name, VPN auto-connect flag and ReadCloned result,
                // with this manager as owner.
                profile = new WwanConnectionProfile(this, preference.Name, preference.AutoConnectToVPN, preference.ReadCloned());

                this.logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => new profile = " + profile);
                return true;
            }

            if (!Object.Equals(profile.Preference, preference))
            {
                profile.Invalidate();
                profile = new WwanConnectionProfile(this, preference.Name, preference.AutoConnectToVPN, preference.ReadCloned());

                this.logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => switched profile = " + profile);
                return true;
            }

            this.logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => profile not chenged");
            return false;
            #endregion
        }

        /// <summary>
        /// Validation may remove the connection first. A fresh profile is then built from the
        /// account's preference; without one, the result is false even if a connection was just
        /// removed. A new connection is added when the slot is empty and the network is available,
        /// giving true. Otherwise the existing one is updated, which gives false.
        /// </summary>
        private Boolean SetUpConnection(Boolean isAction, ref WwanConnection connection, AccountType accountType, IRankService rankService)
        {
            this.logger.Log(TraceLevel.Info, "SetUpConnection(): enter => isAction = " + isAction);

            this.ValidateConnection(isAction, ref connection);

            WwanConnectionProfile profile = null;

            this.UpdateProfile(ref profile, accountType);
            if (profile == null)
            {
                this.logger.Log(TraceLevel.Info, "SetUpConnection(): exit => profile = null;");
                return false;
            }

            if (this.AddConnection(isAction, ref connection, profile, rankService))
            {
                this.logger.Log(TraceLevel.Info, "SetUpConnection(): exit => connection added for {0}", accountType);
                return true;
            }

            if (this.UpdateConnection(isAction, connection, profile))
            {
                this.logger.Log(TraceLevel.Info, "SetUpConnection(): exit => connection updated; " + connection);
                return false;
            }

            this.logger.Log(TraceLevel.Info, "SetUpConnection(): exit => not added, no update");
            return false;
        }

        /// <summary>
        /// Gives the connection the network name. The current connection takes the manager's status
        /// and throughput, and any other is forced to Available. Returns true whenever a connection
        /// exists; ConnectionUpdated fires only when isAction is false.
        /// </summary>
        private Boolean UpdateConnection(Boolean isAction, WwanConnection connection, WwanConnectionProfile profile)
        {
            if (connection == null)
            {
                return false;
            }

            connection.Name = this.wwanNetworkName;
            WwanConnection currentCon = this.GetCurrentConnection();

            if (currentCon == connection)
            {
                connection.Status = this.wwanConnectionStatus;
                connection.Throughput = this.wwanNetworkThroughput;
            }
            else
            {
                this.logger.Log(TraceLevel.Info, "UpdateConnection(): not current; set on Available => {0}", connection);
                connection.Status = ConnectionStatus.Available;
            }

            if (!isAction)
            {
                this.OnConnectionUpdated(connection);
            }

            return true;
        }

        /// <summary>
        /// Creates a connection only when the slot is empty and availability is exactly true;
        /// example: availability unknown or false adds nothing and returns false. The new
        /// connection starts Available under the network name.
        /// </summary>
        private Boolean AddConnection(Boolean isAction, ref WwanConnection connection, WwanConnectionProfile profile, IRankService rankService)
        {
            if (connection == null && this.wwanNetworkAvailable == true)
            {
                connection = new WwanConnection(
                    this,
                    this.wwanNetworkName,
                    ConnectionStatus.Available,
                    profile,
                    rankService,
                    this.delegateHandler);

                if (!isAction)
                {
                    this.OnConnectionAdded(connection);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// An invalid or missing profile leads to a user-initiated disconnect and removal. Unknown
        /// or false availability leads to removal without a disconnect. A connection survives only
        /// with a valid profile on an available network.
        /// </summary>
        private void ValidateConnection(Boolean isAction, ref WwanConnection connection)
        {
            this.logger.Log(TraceLevel.Verbose, "ValidateConnection(): enter;");

            if (connection == null)
            {
                this.logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => connection = null;");
                return;
            }

            WwanConnectionProfile profile = (WwanConnectionProfile)connection.Profile;
            if (profile == null || !profile.IsValidObject)
            {
                connection.Disconnect(DisconnectReason.UserInitiated);
                this.RemoveConnection(isAction, ref connection);

                this.logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => profile not valid; connection removed;");
                return;
            }

            if (this.wwanNetworkAvailable == null ||
                (Boolean)this.wwanNetworkAvailable == false)
            {
                this.RemoveConnection(isAction, ref connection);
                this.logger.Log(TraceLevel.Verbose, "ValidateConnection(): no NetworkAvailable; connection removed;");
            }

            this.logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => success;");
        }

        /// <summary>
        /// Invalidates the connection first, then clears whichever field holds it. If neither field
        /// matches, it returns without an event and leaves the reference untouched.
        /// </summary>
        private void RemoveConnection(Boolean isAction, ref WwanConnection connection)
        {
            {
                connection.Invalidate();
                WwanConnection removedConnection = connection;

                if (this.mobileConnection == connection)
                {
                    this.mobileConnection = null;
                    this.logger.Log(TraceLevel.Info, "RemoveConnection(): mobileConnection removed;");
                }
                else if (this.webSessionsConnection == connection)
                {
                    this.webSessionsConnection = null;
                    this.logger.Log(TraceLevel.Info, "RemoveConnection(): webSessionsConnection removed;");
                }
                else
                {
                    this.logger.Log(TraceLevel.Warning, "RemoveConnection(): exit => connection not found;");
                    return;
                }

                if (!isAction)
                {
                    // Listeners get the connection after it was invalidated. The ref may be the
                    // cleared field itself, so the saved connection is passed.
                    this.OnConnectionRemoved(removedConnection);
                }

                connection = null;
            }
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Writes the full ToString summary at Info level; every On... raiser calls it before
        /// notifying listeners.
        /// </summary>
        private void LogChange()
        {
            this.logger.Log(TraceLevel.Info, "Change => " + this.ToString());
        }

        /// <summary>
        /// Unknown roaming is reported as false; example: null gives false and true gives true.
        /// </summary>
        private void OnRoamingChanged()
        {
            this.LogChange();

            this.delegateHandler.AsyncInvoke<Boolean>(this.roamingChanged, this.roaming != null && (Boolean)this.roaming ? true : false);
        }

        /// <summary>
        /// Rebuilds both connections, logs the new state, then tells listeners whether a connection
        /// was added.
        /// </summary>
        private void OnConnectionsChanged(Boolean isAction)
        {
            this.logger.Log(TraceLevel.Info, "OnConnectionsChanged(): enter => " + isAction);

            Boolean onProfileChanged = this.SetUpConnections(isAction);
            this.LogChange();

            this.logger.Log(TraceLevel.Info, "OnConnectionsChanged(): exit => call ConnectionsChanged;");
            this.delegateHandler.AsyncInvoke<Boolean>(this.connectionsChanged, onProfileChanged);
        }

        private void OnConnectionAdded(WwanConnection connection)
        {
            this.LogChange();

            this.delegateHandler.AsyncInvoke<IWwanConnection>(this.connectionAdded, connection);
        }

        private void OnConnectionUpdated(WwanConnection connection)
        {
            this.LogChange();

            this.delegateHandler.AsyncInvoke<IWwanConnection>(this.connectionUpdated, connection);
        }

        /// <summary>
        /// Unlike the other raisers, this one waits for listeners, so they run before
        /// RemoveConnection clears the reference.
        /// </summary>
        private void OnConnectionRemoved(WwanConnection connection)
        {
            this.logger.Log(TraceLevel.Verbose, "OnConnectionRemoved(): enter;");
            this.LogChange();

            //sync!
            this.delegateHandler.SyncInvoke<IWwanConnection>(this.connectionRemoved, connection);

            this.logger.Log(TraceLevel.Verbose, "OnConnectionRemoved(): exit;");
        }

        /// <summary>
        /// requestedExternally is false from Connect and true from HandleEstablishing.
        /// </summary>
        private void OnActionConnecting(WwanConnection connection, Boolean requestedExternally)
        {
            this.LogChange();
            this.delegateHandler.AsyncInvoke<IWwanConnection,Boolean>(this.connecting, connection, requestedExternally);
        }

        /// <summary>
        /// requestedExternally is false from Disconnect and true from HandleDisestablishing.
        /// </summary>
        private void OnActionDisconnecting(WwanConnection connection,Boolean requestedExternally)
        {
            this.LogChange();
            this.delegateHandler.AsyncInvoke<IWwanConnection, Boolean>(this.disconnecting, connection, requestedExternally);
        }
        #endregion
    }
}
