/*
 * Tracks one WWAN modem's network state and keeps up to two connection objects: one for the
 * normalized mobile account type and one for web sessions, each built from a stored connection
 * preference. Change bits from an AbcNotifier enter through HandleNetworkChange and
 * HandleThroughputChange. UpdateOnNetworkChanged then refreshes availability, network name and
 * roaming, and runs the Establishing, Established, Disestablishing and Disestablished handlers,
 * which move connections through four pending fields. Connect and Disconnect drive the same fields
 * and then signal mobileCore. Settings PropertyChanged events rebuild the connections through
 * UpdateOnEnvironmentChanged and OnConnectionsChanged. Initialize must run first, because every
 * handler returns early while isInitialized is false; most state changes happen under
 * synchronizationObject, and results reach subscribers as events invoked through delegateHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.WwanManager
{
    /// <summary>
    /// Owns the mobile and web-sessions connections and acts as the settings source passed into
    /// each WwanConnectionProfile it creates.
    /// </summary>
    internal class WwanManager : IWwanManager
    {
        #region consts
        /// <summary>
        /// Mask of notifier bits that HandleNetworkChange reacts to; a change carrying none of
        /// these bits is ignored there.
        /// </summary>
        private const AbcNotifierChange WwanNetworkChange = AbcNotifierChange.NetworkAvailability
           | AbcNotifierChange.Roaming
           | AbcNotifierChange.NetworkStatus
           | AbcNotifierChange.NetworkActivity
           | AbcNotifierChange.Disestablishing
           | AbcNotifierChange.Disestablished
           | AbcNotifierChange.Establishing
           | AbcNotifierChange.Established
           | AbcNotifierChange.ErrorOnConnect
           | AbcNotifierChange.ErrorOnDisconnect;
        /// <summary>
        /// Mask of notifier bits that HandleThroughputChange reacts to; only throughput samples
        /// pass it.
        /// </summary>
        private const AbcNotifierChange WwanThroughputChange = AbcNotifierChange.ThroughputSample;
        #endregion consts

        #region Events
        /// <summary>
        /// Raised with the current roaming flag, where an unknown (null) roaming value is reported
        /// as false.
        /// </summary>
        internal event Action<bool> RoamingChanged;
        /// <summary>
        /// Raised after the connections have been rebuilt, carrying the value returned by
        /// SetUpConnections.
        /// </summary>
        internal event Action<bool> ConnectionsChanged;
        internal event Action<IWwanConnection> ConnectionAdded;
        internal event Action<IWwanConnection> ConnectionUpdated;
        internal event Action<IWwanConnection> ConnectionEstablished;
        internal event Action<IWwanConnection> ConnectionDisestablished;
        internal event Action<IWwanConnection> ConnectionRemoved;
        /// <summary>
        /// The bool is true when the connect was started by the device, as seen in a notification,
        /// and false when it came from Connect.
        /// </summary>
        internal event MisaliaAction<IWwanConnection, bool> ActionConnecting;
        /// <summary>
        /// The bool is true when the disconnect was started by the device, as seen in a
        /// notification, and false when it came from Disconnect.
        /// </summary>
        internal event MisaliaAction<IWwanConnection, bool> ActionDisconnecting;
        /// <summary>
        /// Raised synchronously inside Connect while the lock is held; a handler must set
        /// UserAllowedConnect to true or the connect is dropped.
        /// </summary>
        internal event Action<ServiceType> AskForAllowConnect;
        #endregion Events

        #region Fields
        /// <summary>
        /// Network name copied from the notifier; it is also written into every connection's Name
        /// by UpdateConnection.
        /// </summary>
        private string wwanNetworkName;
        /// <summary>
        /// Null means availability is unknown; AddConnection and ValidateConnection treat null the
        /// same as false.
        /// </summary>
        private bool? wwanNetworkAvailable;
        private bool? roaming;
        
        /// <summary>
        /// Last throughput sample from the notifier, copied onto the current connection.
        /// </summary>
        private ThroughputSample wwanNetworkThroughput;
        /// <summary>
        /// Connection for the account type returned by MisaliaSettings.GetNormalizedAccountType;
        /// null while no preference exists or the network is unavailable.
        /// </summary>
        private WwanConnection mobileConnection;
        /// <summary>
        /// Connection for AccountType.WebSession; it is preferred over the mobile connection when
        /// its APN matches the device profile.
        /// </summary>
        private WwanConnection webSessionsConnection;
        /// <summary>
        /// Connect request queued because a disconnect was still running; HandleDisestablished
        /// starts it once the link has gone down.
        /// </summary>
        private WwanConnection connectionToConnect;
        /// <summary>
        /// Connection whose connect is in progress, whether it came from Connect or from a device
        /// notification; at most one at a time.
        /// </summary>
        private WwanConnection connectionConnecting;
        /// <summary>
        /// Connection whose disconnect was requested while it was still connecting;
        /// HandleEstablished disconnects it once the link is up.
        /// </summary>
        private WwanConnection connectionToDisconnect;
        /// <summary>
        /// Connection whose disconnect is in progress; while it is set, Disconnect refuses any
        /// other connection.
        /// </summary>
        private WwanConnection connectionDisconnecting;
        /// <summary>
        /// Start time used by LogConnectDuration; reset by each call to Connect.
        /// </summary>
        private DateTime dtConnectBegin;
        /// <summary>
        /// Set only by Initialize and cleared by Deinitialize; the notification and settings
        /// handlers do nothing while it is false.
        /// </summary>
        private bool isInitialized;
        #endregion Fields

        #region ReadOnly Fields
        /// <summary>
        /// Guards the connection and pending fields; nested calls such as Connect from
        /// HandleDisestablished re-enter it on the same thread.
        /// </summary>
        private readonly object synchronizationObject;
        private readonly Logger logger;
        private readonly IL0DelegateHandler delegateHandler;
        private readonly IMobileCore mobileCore;
        private readonly AbcNotifier wwanNotifier;
        #endregion ReadOnly Fields

        #region Properties
        /// <summary>
        /// Is IsInitialized
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                // Example: right after Initialize, Reset has set availability to false, so the
                // result is true; when availability is true, roaming must also be non-null.
                if (wwanNetworkAvailable.HasValue && isInitialized && (wwanNetworkAvailable == false || roaming.HasValue))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Is roaming
        /// </summary>
        public bool? IsRoaming
        {
            get { return roaming; }
            private set
            {
                // Skips equal values so that only real transitions are logged.
                if (roaming == value)
                {
                    return;
                }
                logger.Log(TraceLevel.Info, "Roaming.set: {0} -> {1}", ToString(roaming), ToString(value));
                roaming = value;
            }
        }

        public bool DevicePluggedInBeforeMisaliaStart
        {
            get { return wwanNotifier.DevicePluggedInBeforeMisaliaStart; }
        }

        /// <summary>
        /// Connect clears this before raising AskForAllowConnect and proceeds only if a handler has
        /// set it back to true.
        /// </summary>
        internal bool UserAllowedConnect { get; set; }

        #endregion Properties

        #region Constructor
        internal WwanManager(IL0DelegateHandler delegateHandler, IMobileCore mobileCore)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            // The logger and the lock object must exist before Reset runs, because Reset logs and
            // the WwanNetworkAvailable setter locks.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.WwanManager, "*WWA Mgr*");
            synchronizationObject = new object();
            isInitialized = false;
            wwanNetworkThroughput.Timestamp = TickProvider.GetTickCount();
            dtConnectBegin = DateTime.Now;

            this.delegateHandler = delegateHandler;
            this.mobileCore = mobileCore;

            // Reset runs before wwanNotifier is created; the WwanConnectionStatus accessors return
            // Unknown or do nothing while the notifier is still null.
            Reset();
            this.wwanNotifier = new AbcNotifier(this.delegateHandler, this.mobileCore);
            // Profile and SIM setting changes are ignored until Initialize has set isInitialized.
            MisaliaSettings.Profile.ConnectionData.PropertyChanged += ProfilesChanged;
            MisaliaSettings.Profile.Sims.PropertyChanged += SimChanged;
            // Both handlers get every notifier change and each one filters it with its own mask.
            wwanNotifier.AbcChanged += HandleThroughputChange;
            wwanNotifier.AbcChanged += HandleNetworkChange;
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Reset
        /// </summary>
        private void Reset()
        {
            // Roaming and availability are set to false rather than null, so IsInitialized can
            // report true as soon as Initialize finishes.
            this.IsRoaming = false;
            this.WwanNetworkAvailable = false;
            this.wwanNetworkName = string.Empty;
            // Only the pending fields are cleared here; the two connection fields are left for the
            // callers to clear.
            this.connectionToConnect = null;
            this.connectionConnecting = null;
            this.connectionToDisconnect = null;
            this.connectionDisconnecting = null;
            LogChange();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize()
        {
            lock (synchronizationObject)
            {
                // With no connection left, the ProfileChange update below always rebuilds, because
                // ConnectionExist is false. AddConnection still creates nothing until the network
                // is reported as available.
                this.mobileConnection = null;
                this.webSessionsConnection = null;

                this.Reset();
                this.UpdateOnEnvironmentChanged(EnvironmentChange.ProfileChange);
                // SimVerification rebuilds only when an existing profile's HomeOpId no longer
                // matches the OPCO PLMN.
                this.UpdateOnEnvironmentChanged(EnvironmentChange.SimVerification);
            }
            // The flag is set after the updates and outside the lock, so notifications that arrive
            // during Initialize are dropped.
            this.isInitialized = true;
            logger.Log(TraceLevel.Verbose, "Initialize(): is initialized");
        }

        /// <summary>
        /// Deinitialize
        /// </summary>
        internal void Deinitialize()
        {
            // Calling this twice only logs a warning.
            if (!this.isInitialized)
            {
                logger.Log(TraceLevel.Warning, "Deinitialize(): is not initialized");
                return;
            }
            // Any exception here is logged and swallowed, so isInitialized stays true if the reset
            // fails.
            try
            {
                lock (synchronizationObject)
                {
                    this.Reset();

                    this.mobileConnection = null;
                    this.webSessionsConnection = null;
                }
                this.isInitialized = false;
                logger.Log(TraceLevel.Verbose, "Deinitialize(): is deinitialized");
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e, "Deinitialize()");
            }
        }

        /// <summary>
        /// Ges the configured wwan connections.
        /// </summary>
        /// <param name="connections">The connections.</param>
        public void GetConnections(IList<IWwanConnection> connections)
        {
            // The caller's list is emptied first and then filled with zero to two entries, the
            // mobile connection before the web-sessions one.
            if(connections == null)
            {
                throw new ArgumentNullException("connections");
            }

            connections.Clear();
            if(this.mobileConnection != null)
            {
                connections.Add(this.mobileConnection);
            }
            if(this.webSessionsConnection != null)
            {
                connections.Add(this.webSessionsConnection);
            }
        }

        /// <summary>
        /// Connects the current connection.
        /// </summary>
        internal void ConnectCurrentConnection(ServiceType type)
        {
            try
            {
                // When neither connection exists, the notifier is asked to refresh and the calling
                // thread waits one second before checking again.
                if (!ConnectionExist())
                {
                    wwanNotifier.Refresh();
                    System.Threading.Thread.Sleep(1000);
                    if (!this.ConnectionExist())
                    {
                        logger.Log(TraceLevel.Error, "ConnectCurrentConnection(): return => no connection exist! state GUI != IMobileCore");
                        return;
                    }
                    logger.Log(TraceLevel.Verbose, "ConnectCurrentConnection(): return => connection refersh: successful");
                }
                // Service types other than these two fall through without connecting.
                switch (type)
                {
                    case ServiceType.OnlineUpdate:
                        if (this.mobileConnection == null)
                        {
                            logger.Log(TraceLevel.Error, "ConnectCurrentConnection(): return => no mobile connection exist!");
                            return;
                        }
                        this.mobileConnection.Connect(ConnectReason.Manual);
                        break;
                    case ServiceType.WebSessions:
                        if (this.webSessionsConnection == null)
                        {
                            logger.Log(TraceLevel.Error, "ConnectCurrentConnection(): return => no webSessions connection exist!");
                            return;
                        }
                        this.webSessionsConnection.Connect(ConnectReason.Manual);
                        break;
                }
            }
            catch (Exception)
            {
                // State is dumped to the log before the exception is rethrown to the caller.
                logger.Log(TraceLevel.Error, Galrotro.LogEngine.DumpClassObject.DisplayObject(this));
                throw;
            }
        }

        /// <summary>
        /// Disconnects the current connection.
        /// </summary>
        internal void DisconnectCurrentConnection(ServiceType type, L0DisconnectReason reason)
        {
            // Sends the disconnect to the connection that matches the service type, passing the
            // caller's reason through.
            switch (type)
            {
                case ServiceType.OnlineUpdate:
                    this.mobileConnection.Disconnect(reason);
                    break;
                case ServiceType.WebSessions:
                    this.webSessionsConnection.Disconnect(reason);
                    break;
            }
            return;
        }

        /// <summary>
        /// connect.
        /// </summary>
        /// <param name="connection">The connection.</param>
        internal void Connect(WwanConnection connection)
        {
            // Stamped even when the request is rejected below, so LogConnectDuration measures from
            // the last attempt.
            dtConnectBegin = DateTime.Now;
            logger.Log(TraceLevel.Verbose, "Connect(): enter => {0}", connection);
            WwanConnectionProfile conPro = (WwanConnectionProfile)connection.Profile;

            lock (synchronizationObject)
            {
                // A second request for the same connection while it is queued or already
                // connecting is ignored.
                if ((connectionConnecting != null && connection == connectionConnecting)
                    || (connectionToConnect != null && connection == connectionToConnect))
                {
                    logger.Log(TraceLevel.Info, "Connect(): return => Connect aborted - already ongoing");
                    return;
                }

                // With isAction true, a rebuild triggered here raises no ConnectionAdded or
                // ConnectionUpdated events.
                this.UpdateOnProfileChanged(conPro, true);

                // A running disconnect blocks the connect; the request is parked and
                // HandleDisestablished calls Connect again once the link is down.
                if (connectionDisconnecting != null)
                {
                    connectionToConnect = connection;
                    logger.Log(TraceLevel.Info, "Connect(): return => Connect will be done after disconnect finished!"); 
                    return;
                }

                this.UserAllowedConnect = false;
                if (AskForAllowConnect != null)
                {
                    // The service type sent to the approval handler comes from the connection's
                    // IsWebSession flag.
                    ServiceType serviceType = connection.IsWebSession.Value ? ServiceType.WebSessions : ServiceType.OnlineUpdate;
                    AskForAllowConnect(serviceType);
                }

                if (this.UserAllowedConnect == false)
                {
                    logger.Log(TraceLevel.Info, "Connect(): return => Connect not allowed");
                    return;
                }

                // From here on the request counts as in progress, so a repeat call is caught by
                // the duplicate check above.
                connectionToConnect = null;
                connectionConnecting = connection;

                Account account = conPro.Preference.Account;
                // The chosen profile's account becomes the current GUI account before the modem is
                // signalled.
                MisaliaSettings.Profile.Gui.CurrentAccount = account;
                connection.Status = ConnectionStatus.Connecting;
                OnActionConnecting(connection, false);//set the criteria for start connect in notification on connection changing

                logger.Log(TraceLevel.Verbose, "Connect(): return => called: AsyncSignal(OpCode.Connect); account: {0}", account);
                mobileCore.Connect();
            }
        }

        /// <summary>
        /// A connecting connection goes back to Available and both connect fields are cleared; a
        /// connected one is disconnected as user-requested; any other status is left alone.
        /// </summary>
        internal void CancelConnecting(WwanConnection con)
        {
            if (con != null){
                if (con.Status == ConnectionStatus.Connecting){
                    con.Status = ConnectionStatus.Available;
                    connectionConnecting = null;
                    connectionToConnect = null;
                }
                else if (con.Status == ConnectionStatus.Connected)
                {
                    con.DisconnectReason = L0DisconnectReason.UserRequested;
                    this.Disconnect(con);
                }
            }
        }

        /// <summary>
        /// disconnect.
        /// </summary>
        /// <param name="connection">The connection.</param>
        internal void Disconnect(WwanConnection connection)
        {
            lock (synchronizationObject)
            {
                logger.Log(TraceLevel.Info, "Disconnect(): enter => {0}", connection);
                // Only one disconnect runs at a time: the same connection again is a no-op, and a
                // different one is logged and dropped.
                if (connectionDisconnecting != null)
                {
                    if (connection == connectionDisconnecting)
                    {
                        logger.Log(TraceLevel.Info, "Disconnect(): exit => connection is already disconnecting");
                        return;
                    }
                    logger.Log(TraceLevel.Error, "Disconnect(): connection disconnecting " + connectionDisconnecting);
                    logger.Log(TraceLevel.Error, "Disconnect(): connection to disconnect " + connection);
                    logger.Log(TraceLevel.Error, "Disconnect(): exit => error: another connection is disconnecting!");
                    return;
                }

                // A connect still in progress is cancelled here without signalling mobileCore. The
                // connection is parked in connectionToDisconnect so that HandleEstablished
                // disconnects it once the link comes up.
                if (connection.Status == ConnectionStatus.Connecting || connectionConnecting != null)
                {
                    WwanConnectionStatus = ConnectionStatus.Available;
                    connection.Status = WwanConnectionStatus;

                    connectionConnecting = null;
                    connectionToConnect = null;

                    connectionToDisconnect = connection;

                    connectionDisconnecting = null;
                    logger.Log(TraceLevel.Warning, "Disconnect(): exit => cancel connecting");
                    return;
                }

                // A connection that is not connected is still disconnected if some link is
                // established, since the device may have a connection the caller did not pass;
                // otherwise the call ends here.
                if (connection.Status != ConnectionStatus.Connected && connectionToDisconnect == null)
                {
                    if (IsConnectionEstablished())
                    {
                        logger.Log(TraceLevel.Warning, "Disconnect(): wrong connectionn to disconnect or connection.state!");
                    }
                    else
                    {
                        logger.Log(TraceLevel.Warning, "Disconnect(): exit => connection.Status = " + connection.Status);
                        return;
                    }
                }

                connectionConnecting = null;
                connectionToDisconnect = null;
                // Marking the connection as disconnecting makes HandleDisestablishing treat the
                // coming notification as one this class started.
                connectionDisconnecting = connection;

                WwanConnectionStatus = ConnectionStatus.Disconnecting;
                connection.Status = ConnectionStatus.Disconnecting;
                OnActionDisconnecting(connection, false);

                L0DisconnectReason disconnectReason = connection.DisconnectReason;
                // A removed device also resets manager and notifier state, which clears the
                // pending fields set just above.
                if (disconnectReason == L0DisconnectReason.DeviceRemoved)
                {
                    this.Reset();
                    this.wwanNotifier.Reset();
                }
                // Only these reasons reach mobileCore unchanged; for example, a connection
                // carrying ConnectFailed is sent as UserRequested.
                switch (disconnectReason)
                {
                    case L0DisconnectReason.DeviceRemoved:
                    case L0DisconnectReason.LinkChange:
                    case L0DisconnectReason.VODA_CONNECT_TIMEOUT:
                    case L0DisconnectReason.VPN_CONNECT_TIMEOUT:
                        break;
                    default:
                        disconnectReason = L0DisconnectReason.UserRequested;
                        break;
                }
                this.mobileCore.Disconnect(disconnectReason);
                logger.Log(TraceLevel.Info, "Disconnect(): exit => called: AsyncSignal({0})", disconnectReason);
            }
        }

        /// <summary>
        /// Checks the mobile connection, then web sessions, then the notifier's own status, and
        /// returns true on the first one that is Connected.
        /// </summary>
        private bool IsConnectionEstablished()
        {
            if (this.mobileConnection != null && this.mobileConnection.Status == ConnectionStatus.Connected)
            {
                logger.Log(TraceLevel.Info, "IsConnectionEstablished(): return => contract established");
                return true;
            }
            if (this.webSessionsConnection != null && this.webSessionsConnection.Status == ConnectionStatus.Connected)
            {
                logger.Log(TraceLevel.Info, "IsConnectionEstablished(): return => webSessions established");
                return true;
            }
            if (this.WwanConnectionStatus == ConnectionStatus.Connected)
            {
                logger.Log(TraceLevel.Info, "IsConnectionEstablished(): return => wwanNotifier.NetworkStatus = established");
                return true;
            }

            return false;
        }

        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // PadLeft only widens values and never truncates them, so a long network name makes
            // the line wider.
            StringBuilder result = new StringBuilder(240);
            result.Append(Environment.NewLine);
            result.Append("\t\tWWan-Manager =>");
            result.Append("| NetworkName:").Append(this.wwanNetworkName.PadLeft(20));
            result.Append("| NetworkAvailable:").Append(ToString(this.wwanNetworkAvailable).PadLeft(6));
            result.Append("| NetworkStatus:").Append(this.WwanConnectionStatus.ToString().PadLeft(15));
            result.Append("| Roaming:").Append(ToString(this.roaming).PadLeft(6));
            result.Append("| IsInitialized:").Append(IsInitialized.ToString().PadLeft(6));
            return result.ToString();
        }

        /// <summary>
        /// To the string.
        /// </summary>
        /// <param name="nullBool">The null bool.</param>
        /// <returns>String</returns>
        private string ToString(bool? nullBool)
        {
            // Prints "null" for an unknown value instead of the empty string that
            // Nullable.ToString gives.
            return !nullBool.HasValue ? "null" : nullBool.ToString();
        }
        #endregion Methods

        #region Private Properties
        /// <summary>
        /// The manager-wide status lives in the notifier; this property only reads or writes it
        /// there.
        /// </summary>
        private ConnectionStatus WwanConnectionStatus
        {
            get
            {
                if (this.wwanNotifier == null)
                {
                    return ConnectionStatus.Unknown;
                }
                return this.wwanNotifier.NetworkStatus;
            }
            set
            {
                if (wwanNotifier == null)
                {
                    return;
                }
                this.wwanNotifier.NetworkStatus = value;
            }
        }
        private bool? WwanNetworkAvailable
        {
            get { return this.wwanNetworkAvailable; }
            set
            {
                // The lock is re-entrant, so callers that already hold it, such as Reset under
                // Initialize, can set this.
                lock (synchronizationObject)
                {
                    if (this.wwanNetworkAvailable == value)
                    {
                        return;
                    }
                    this.logger.Log(TraceLevel.Info, "WwanNetworkAvailable.set: {0} -> {1}", this.wwanNetworkAvailable, value);
                    this.wwanNetworkAvailable = value;
                }
            }
        }
        /// <summary>
        /// Null when there is no mobile connection; AreProfilesChanged relies on this to skip the
        /// OPCO check.
        /// </summary>
        private WwanConnectionProfile MobileProfile
        {
            get
            {
                if(this.mobileConnection == null)
                {
                    return null;
                }
                return (WwanConnectionProfile)this.mobileConnection.Profile;
            }
        }
        private WwanConnectionProfile WebSessionsProfile
        {
            get
            {
                if (this.webSessionsConnection == null)
                {
                    return null;
                }
                return (WwanConnectionProfile)this.webSessionsConnection.Profile;
            }
        }
        #endregion Private Properties

        #region Private Methods
        /// <summary>
        /// Resolves the current connection and returns its profile, or null when there is no
        /// current connection.
        /// </summary>
        private WwanConnectionProfile GetCurrentProfile()
        {
            WwanConnection con = this.GetCurrentConnection();
            if (con == null)
            {
                return null;
            }
            return con.Profile as WwanConnectionProfile;
        }

        private WwanConnection GetCurrentDeviceConnection()
        {
            // For these statuses the device is not treated as using any connection, so the caller
            // falls back to matching by preference.
            if (this.WwanConnectionStatus == ConnectionStatus.Unknown ||
                this.WwanConnectionStatus == ConnectionStatus.Available ||//it is impossible to deal with connection when only mobile profile is OK
                this.WwanConnectionStatus == ConnectionStatus.Disabled)
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentDeviceConnection(): return => no current connection");
                return null;
            }

            // The device's active profile decides which connection is current: web sessions when
            // its APN matches, otherwise the mobile connection, which may be null.
            IL1MobileProfile profile = (IL1MobileProfile)mobileCore.ProfileInfoInDeviceAccess;
            if(profile == null)
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentDeviceConnection(): return => no ProfileInfo available!");
                return null;
            }
            if (webSessionsConnection != null)
            {
                // A web-sessions connection without a profile stops the lookup with null instead
                // of falling back to the mobile connection.
                if (this.webSessionsConnection.Profile == null)
                {
                    logger.Log(TraceLevel.Error, "GetCurrentDeviceConnection(): return => this.webSessionsConnection.Profile == null");
                    return null;
                }
                if (this.webSessionsConnection.Profile.Preference.ApnName == profile.Apn)
                {
                    logger.Log(TraceLevel.Verbose, "GetCurrentDeviceConnection(): return => webSessionsConnection is current: APN = " + profile.Apn);
                    return this.webSessionsConnection;
                }
            }
            logger.Log(TraceLevel.Verbose, "GetCurrentDeviceConnection(): return => mobileConnection is current: APN = " + profile.Apn);
            return this.mobileConnection;
        }

        private WwanConnection GetCurrentConnection()
        {
            // Without a current preference nothing can be resolved, not even the connection the
            // device reports.
            ConnectionPreference preference = ProfilesData.Current;
            if(preference == null)
            {
                logger.Log(TraceLevel.Error, "GetCurrentConnection(): return => no preference!");
                return null;
            }

            // The device's view wins over the stored preference; the preference is checked only
            // when the device gives no answer.
            WwanConnection conDev = GetCurrentDeviceConnection();
            if (conDev != null)
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentConnection(): return => DeviceConnection is current");
                return conDev;
            }

            // Web sessions are checked before the mobile connection, so the web-sessions one wins
            // if both match the preference.
            if (this.webSessionsConnection != null && this.webSessionsConnection.IsCurrent(preference))
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentConnection(): return => webSessionsConnection is current");
                return this.webSessionsConnection;
            }
            if (this.mobileConnection != null && this.mobileConnection.IsCurrent(preference))
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentConnection(): return => mobileConnection is current");
                return this.mobileConnection;
            }
            logger.Log(TraceLevel.Warning, "GetCurrentConnection(): return => no current connection");
            return null;
        }

        private bool ConnectionExist()
        {
            return this.mobileConnection != null || this.webSessionsConnection != null;
        }

        /// <summary>
        /// Runs when the network becomes unavailable; it forgets every pending connect and
        /// disconnect but leaves connection statuses unchanged.
        /// </summary>
        private void HandleNotAvailable()
        {
            lock (synchronizationObject)
            {
                this.connectionToConnect = null;
                this.connectionConnecting = null;
                this.connectionToDisconnect = null;
                this.connectionDisconnecting = null;
            }
        }

        private void HandleDisestablishing()
        {
            WwanConnection conCur;
            lock (synchronizationObject)
            {
                // A disconnect started by Disconnect is already tracked, so no second
                // ActionDisconnecting event is raised.
                if (connectionDisconnecting != null)
                {
                    //action disconnect
                    return;
                }
                conCur = GetCurrentConnection();
                this.connectionConnecting = null;
                this.connectionToDisconnect = null;
                // A disconnect started by the device is recorded against the current connection,
                // and the event below reports it as external.
                this.connectionDisconnecting = conCur;
            }
            if (conCur == null)
            {
                return;
            }
            // The event is raised after the lock is released.
            OnActionDisconnecting(conCur, true);
        }

        private void HandleDisestablished(bool connectError)
        {
            WwanConnection conCur;
            lock (synchronizationObject)
            {
                logger.Log(TraceLevel.Verbose, "HandleDisestablished(): enter => connectError = " + connectError);
                // The link is down, so both disconnect fields are cleared before anything else.
                this.connectionDisconnecting = null;
                this.connectionToDisconnect = null;

                conCur = GetCurrentConnection();
                // Without a current connection the notifier is refreshed and no event is raised.
                if (conCur == null)
                {
                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => error: conCur == null");
                    wwanNotifier.Refresh();
                    return;
                }
                if (connectError)
                {
                    // On a failed connect both the in-progress and the queued connection are
                    // marked ConnectFailed and cleared through their ref arguments;
                    // ConnectionDisestablished is not raised on this path.
                    SetUpConnectionByConnectError(ref connectionConnecting);
                    SetUpConnectionByConnectError(ref connectionToConnect);
                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectError = true");
                    return;
                }
                if (connectionToConnect == null)
                {
                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectionToEstablish = null");
                    delegateHandler.AsyncInvoke<IWwanConnection>(this.ConnectionDisestablished, conCur);
                    return;
                }
                logger.Log(TraceLevel.Verbose, "HandleDisestablished(): toEstablish = {0}", connectionToConnect);
                // The slot is cleared before Connect so the queued connection is not taken for a
                // duplicate; a refused connect is dropped.
                WwanConnection toConnect = connectionToConnect;
                connectionToConnect = null;
                this.Connect(toConnect);
                logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectionToEstablish != null");
            }
        }

        /// <summary>
        /// Takes the field by ref so that setting connection to null clears the manager's own
        /// field.
        /// </summary>
        private void SetUpConnectionByConnectError(ref WwanConnection connection)
        {
            if (connection != null)
            {
                connection.DisconnectReason = L0DisconnectReason.ConnectFailed;
                // A failed connection stays selectable as Available only while the network is
                // known to be available; otherwise it drops to Unknown.
                if (this.wwanNetworkAvailable.HasValue && this.wwanNetworkAvailable.Value)
                {
                    connection.Status = ConnectionStatus.Available;
                }
                else
                {
                    connection.Status = ConnectionStatus.Unknown;
                }
                connection = null;
            }
        }

        private void HandleEstablishing()
        {
            WwanConnection conCur;
            lock (synchronizationObject)
            {
                // A connect started by Connect is already tracked, so no second ActionConnecting
                // event is raised.
                if (connectionConnecting != null)
                {
                    //action connect
                    return;
                }
                conCur = GetCurrentConnection();

                this.connectionToConnect = null;
                // A connect started by the device is recorded against the current connection and
                // reported as external below.
                this.connectionConnecting = conCur;
                this.connectionToDisconnect = null;
                this.connectionDisconnecting = null;
            }
            if (conCur == null)
            {
                return;
            }
            OnActionConnecting(conCur, true);
        }

        private void HandleEstablished()
        {
            logger.Log(TraceLevel.Verbose, "HandleEstablished(): enter");
            WwanConnection conCur;
            lock (synchronizationObject)
            {
                // Once the link is up, every pending field is cleared except
                // connectionToDisconnect, which holds a disconnect requested while connecting.
                conCur = GetCurrentConnection();
                if (conCur == null)
                {
                    logger.Log(TraceLevel.Warning, "HandleEstablished(): exit => error: conCur == null");
                    wwanNotifier.Refresh();
                    return;
                }
                this.connectionConnecting = null;
                this.connectionToConnect = null;
                this.connectionDisconnecting = null;

                if (this.connectionToDisconnect != null)
                {
                    // Finishes a cancel that arrived during connecting; Disconnect re-enters the
                    // lock and now finds the connection established.
                    Disconnect(this.connectionToDisconnect);
                }
                LogChange();
                delegateHandler.AsyncInvoke<IWwanConnection>(this.ConnectionEstablished, conCur);
            }
            logger.Log(TraceLevel.Verbose, "HandleEstablished(): exit");
        }

        private void HandleNetworkChange(AbcNotifierChange change)
        {
            try
            {
                // Changes are dropped until Initialize has run and after Deinitialize.
                if (!this.isInitialized)
                {
                    return;
                }
                if ((change & WwanNetworkChange) == 0)
                {
                    return;
                }
                lock (synchronizationObject)
                {
                    this.UpdateOnNetworkChanged(change);
                }
                // Logged outside the lock, after the state update.
                LogConnectDuration(change);
            }
            catch (Exception e)
            {
                // Exceptions are logged and not passed back to the notifier.
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void LogConnectDuration(AbcNotifierChange change)
        {
            if((change & AbcNotifierChange.Established) != 0)
            {
                // The span runs from the last Connect call or from construction, so a link started
                // by the device is measured from that earlier point.
                logger.Log(TraceLevel.Info, "WWAN time needed for connect: => " + (DateTime.Now - dtConnectBegin));
            }
        }

        private void HandleThroughputChange(AbcNotifierChange change)
        {
            try
            {
                if (!this.isInitialized)
                {
                    return;
                }
                if ((change & WwanThroughputChange) == 0)
                {
                    return;
                }
                // The current connection is looked up before taking the lock, and the sample is
                // stored on whichever connection that was.
                WwanConnection conCur = GetCurrentConnection();
                if(conCur == null)
                {
                    logger.Log(TraceLevel.Verbose, "HandleThroughputChange(): No current connection!");
                    return;
                }
                lock (synchronizationObject)
                {
                    this.wwanNetworkThroughput = this.wwanNotifier.NetworkThroughput;
                    conCur.Throughput = this.wwanNetworkThroughput;
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void ProfilesChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if(!this.isInitialized)
                {
                    return;
                }
                // Changes to these credential properties do not affect the connections, so no
                // rebuild is done.
                if(e.PropertyName == "InteractivePass"||
                    e.PropertyName == "InteractiveUser"||
                    e.PropertyName == "RememberPassword")
                {
                    return;
                }
                lock (synchronizationObject)
                {
                    this.UpdateOnEnvironmentChanged(EnvironmentChange.ProfileChange);
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void SimChanged(Object notUsed, PropertyChangedEventArgs e)
        {
            try
            {
                if (!this.isInitialized || e == null || String.IsNullOrEmpty(e.PropertyName))
                {
                    return;
                }
                string property = e.PropertyName;
                lock (synchronizationObject)
                {
                    // A change of the current SIM always forces a profile check; a change of its
                    // verification state checks only the OPCO match.
                    switch (property)
                    {
                        case "IsCurrent":
                            this.UpdateOnEnvironmentChanged(EnvironmentChange.SimChange);
                            break;
                        case "CurrentIsVerified":
                            this.UpdateOnEnvironmentChanged(EnvironmentChange.SimVerification);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Tells AreProfilesChanged whether to rebuild unconditionally or only on an OPCO mismatch.
        /// </summary>
        private enum EnvironmentChange
        {
            NoChange = 0,
            ProfileChange = 1,
            SimChange = 2,
            SimVerification = 3,
            OpcoChange = 4,
        }
        private void UpdateOnNetworkChanged(AbcNotifierChange networkChange)
        {
            logger.Log(TraceLevel.Verbose,
                "NetworkChanged(): enter; networkChange = {0}; ",
                networkChange);

            // A connect error with no connections at all drops the whole change, including any
            // other bits set with it.
            if ((networkChange & AbcNotifierChange.ErrorOnConnect) != 0 && !this.ConnectionExist())
            {
                logger.Log(TraceLevel.Warning, "NetworkChanged(): exit => error: ConnectError but no connections"); 
                return;
            }
            bool connectionsChanged = false;
            // Either bit refreshes availability and name and leads to a full connection rebuild at
            // the end.
            if ((networkChange & AbcNotifierChange.NetworkAvailability) != 0 || (networkChange & AbcNotifierChange.NetworkStatus) != 0)
            {
                connectionsChanged = true;
                this.WwanNetworkAvailable = this.wwanNotifier.NetworkAvailability;
                wwanNetworkName = this.wwanNotifier.NetworkName;
            }
            if ((networkChange & AbcNotifierChange.Roaming) != 0)
            {
                // Roaming can change the stored preferences, so the profiles are re-evaluated;
                // RoamingChanged is raised whenever the roaming bit is set, even if the value is
                // unchanged.
                this.IsRoaming = this.wwanNotifier.Roaming;
                if (this.UpdateProfiles())
                {
                    connectionsChanged = true;
                }
                this.OnRoamingChanged();
            }
            
            // With availability unknown, none of the connection handlers run, and no rebuild is
            // done even if connectionsChanged was set.
            if (this.wwanNetworkAvailable == null)
            {
                this.HandleNotInitialized();
                this.logger.Log(TraceLevel.Info, "NetworkChanged(): exit => NetworkAvailability = unknown");
                return;
            }
            
            if ((networkChange & AbcNotifierChange.NetworkAvailability) != 0)
            {
                if(this.wwanNetworkAvailable == false)
                {
                    this.HandleNotAvailable();
                }
            }
            // Teardown bits are handled before setup bits, so a change carrying both
            // Disestablished and Establishing first finishes the old link.
            if ((networkChange & AbcNotifierChange.Disestablishing) != 0)
            {
                this.HandleDisestablishing();
            }
            if ((networkChange & AbcNotifierChange.Disestablished) != 0)
            {
                bool connectError = ((networkChange & AbcNotifierChange.ErrorOnConnect) != 0);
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
            // The rebuild raises ConnectionAdded and ConnectionUpdated because isAction is false.
            if (connectionsChanged)
            {
                logger.Log(TraceLevel.Verbose, "NetworkChanged(): exit => true: " + this.ToString());
                this.OnConnectionsChanged(false);
            }
            else
            {
                logger.Log(TraceLevel.Verbose, "NetworkChanged(): exit => false");
            }
        }
        private void HandleNotInitialized()
        {
        }

        private void UpdateOnEnvironmentChanged(EnvironmentChange environmentChange)
        {
            logger.Log(TraceLevel.Verbose, 
                "EnvironmentChanged(): enter; Change = {0}; ",
                environmentChange);

            // Connections are rebuilt only when the profiles could have changed and UpdateProfiles
            // actually replaced one, or no connection exists yet.
            bool profilesChanged = this.AreProfilesChanged(environmentChange);
            // Example: a ProfileChange with unchanged preferences while both connections exist
            // yields false from UpdateProfiles and true from ConnectionExist, so nothing is
            // rebuilt.
            if (profilesChanged && (UpdateProfiles() || !this.ConnectionExist()))
            {
                logger.Log(TraceLevel.Verbose, "EnvironmentChanged(): connectionsChanged = true");
                this.OnConnectionsChanged(false);
            }

            logger.Log(TraceLevel.Verbose,
                "EnvironmentChanged(): exit;");
        }

        private bool AreProfilesChanged(EnvironmentChange environmentChange)
        {
            logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): environmentChange = {0}", environmentChange);
            // These three changes always count as a change, without comparing anything.
            switch (environmentChange)
            {
                case EnvironmentChange.ProfileChange:
                case EnvironmentChange.OpcoChange://in the new requirements the MisaliaProfiles know about the OPCO ID
                case EnvironmentChange.SimChange:
                    {
                        logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): exit => yes");
                        return true;
                    }
                default:
                    break;
            }
            // Otherwise a change counts only when an existing profile's HomeOpId differs from the
            // current OPCO PLMN; && binds tighter than ||, so each side checks its own profile.
            if (MobileProfile != null && MobileProfile.Preference.HomeOpId != OpcoSettings.Profile.OpcoData.PLMN ||
                  WebSessionsProfile != null && WebSessionsProfile.Preference.HomeOpId != OpcoSettings.Profile.OpcoData.PLMN)
            {
                logger.Log(TraceLevel.Warning, "AreProfilesChanged(): exit => yes; wrong OPCO!");
                return true;
            }               
            logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): exit => no");
            return false;
        }

        private void UpdateOnProfileChanged(WwanConnectionProfile selectedProfile, bool isAction)
        {
            logger.Log(TraceLevel.Verbose, "ProfileChanged(): enter => isAction = {0}", isAction.ToString());
            // Compares profile references; only a profile other than the current one triggers a
            // rebuild.
            if (selectedProfile == this.GetCurrentProfile())
            {
                logger.Log(TraceLevel.Verbose, "ProfileChanged(): exit => yes");
                 return;
            }
            OnConnectionsChanged(isAction);
            logger.Log(TraceLevel.Verbose, "ProfileChanged(): exit => no");
        }

        private bool UpdateProfiles()
        {
            logger.Log(TraceLevel.Verbose, "UpdateProfiles() : call");
            bool result = false;
            // Both updates run whatever the first returns, so each existing connection gets its
            // profile refreshed.
            if (this.UpdateProfile(this.mobileConnection, MisaliaSettings.GetNormalizedAccountType()))
            {
                result = true;
            }
            if (this.UpdateProfile(this.webSessionsConnection, AccountType.WebSession))
            {
                result = true;
            }
            return result;
        }

        private bool SetUpConnections(bool isAction)
        {
            bool result = false;

            // The mobile connection is set up before the web-sessions one, so its events are
            // raised first.
            SetUpConnection(isAction, ref this.mobileConnection, MisaliaSettings.GetNormalizedAccountType());
            result = true;

            SetUpConnection(isAction, ref this.webSessionsConnection, AccountType.WebSession);
            result = true;
            return result;
        }

        private bool UpdateProfile(WwanConnection con, AccountType accountType)
        {
            if (con == null)
            {
                return false;
            }
            // The profile is written back to the connection only when UpdateProfile replaced it or
            // set it to null.
            WwanConnectionProfile conPro = (WwanConnectionProfile)con.Profile;
            if (this.UpdateProfile(ref conPro, accountType))
            {
                con.Profile = conPro;
                return true;
            }
            return false;
        }

        private bool UpdateProfile(ref WwanConnectionProfile profile, AccountType accountType)
        {
            logger.Log(TraceLevel.Verbose, "UpdateProfile(): enter AccountType={0};", accountType);
            ConnectionPreference preference = null;
            try
            {
                // A failing lookup is treated the same as a missing preference.
                preference = ProfilesData.GetConnectionPreference(accountType);
            }
            catch (Exception)
            {
                preference = null;
            }

            if (preference == null)
            {
                // No preference and no profile is not a change; a profile whose preference has
                // gone is invalidated and cleared, which counts as a change.
                if (profile == null)
                {
                    logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => preference = null; profile = null;");
                    return false;
                }
                profile.Invalidate();
                profile = null;
                logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => preference = null; profile set on null;");
                return true;
            }
            
            if(profile == null)
            {
                // A new profile is built from preference.ReadCloned() and this manager.
                profile = new WwanConnectionProfile(this,//wwanManager is settingsservice for profle
                    preference.Name,
                    preference.AutoConnectToVPN,
                    preference.ReadCloned());
                logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => new profile = {0}", profile);
                return true;
            }
            // An existing profile is replaced only when its preference no longer equals the stored
            // one; an equal one returns false without changes.
            if (!Object.Equals(profile.Preference, preference))
            {
                //create new profile only when something is different!
                profile.Invalidate();
                profile = new WwanConnectionProfile(this,//wwanManager is settingsservice for profle
                    preference.Name,
                    preference.AutoConnectToVPN,
                    preference.ReadCloned());
                logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => switched profile = {0}", profile);
                return true;
            }
            logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => profile not changed");
            return false;
        }

        private bool SetUpConnection(bool isAction, ref WwanConnection connection, AccountType accountType)
        {
            string infoBasePrefix = String.Format("SetUpConnection(): accountType:{0} return => ", accountType);
            // Validation may remove the connection first, leaving the field null so AddConnection
            // can build a fresh one.
            this.ValidateConnection(isAction, ref connection);
            WwanConnectionProfile profile = null;
            // A fresh profile is built from the stored preference on every call; with no
            // preference for this account type, no connection is added.
            UpdateProfile(ref profile, accountType);
            if(profile == null)
            {
                logger.Log(TraceLevel.Info, infoBasePrefix + "profile = null;");
                return false;
            }
            this.AddConnection(isAction, ref connection, profile);
            this.UpdateConnection(isAction, connection, profile);
            logger.Log(TraceLevel.Info, infoBasePrefix + "success");
            return false;
        }

        private bool UpdateConnection(bool isAction, WwanConnection connection, WwanConnectionProfile profile)
        {
            if (connection == null)
            {
                return false;
            }
            // Every connection carries the current network name, whether or not it is the current
            // one.
            connection.Name = this.wwanNetworkName;
            WwanConnection conCur = GetCurrentConnection();
            // Only the current connection mirrors the device status and throughput; any other one
            // is shown as Available.
            if (conCur == connection)
            {
                connection.Status = this.WwanConnectionStatus;
                connection.Throughput = this.wwanNetworkThroughput;
            }
            else
            {
                logger.Log(TraceLevel.Info, "UpdateConnection(): not current; set on Available => {0}", connection);
                connection.Status = ConnectionStatus.Available;
            }
            // A connection that no longer shows Connecting after the status copy is no longer
            // tracked as in progress.
            if (this.connectionConnecting != null && this.connectionConnecting == connection && connection.Status != ConnectionStatus.Connecting)
            {
                this.connectionConnecting = null;
            }
            if (!isAction)
            {
                this.OnConnectionUpdated(connection);
            }
            return true;
        }

        private bool AddConnection(bool isAction, ref WwanConnection connection, WwanConnectionProfile profile)
        {
            // An existing connection is kept as it is; a new one is created only when the field is
            // null and the network is known to be available.
            if (connection != null)
            {
                logger.Log(TraceLevel.Info, "AddConnection(): return => false: connection != null");
                return false;
            }
            if (this.wwanNetworkAvailable == null || this.wwanNetworkAvailable == false)
            {
                logger.Log(TraceLevel.Info, "AddConnection(): return => false: network not available");
                return false;
            }
            connection = new WwanConnection(this, this.wwanNetworkName,
                ConnectionStatus.Available,
                profile,
                this.delegateHandler);
            // ConnectionAdded is skipped when the rebuild came from a Connect request.
            if (!isAction)
            {
                this.OnConnectionAdded(connection);
            }
            logger.Log(TraceLevel.Info, "AddConnection(): return => true");
            return true;
        }

        private void ValidateConnection(bool isAction, ref WwanConnection connection)
        {
            logger.Log(TraceLevel.Verbose, "ValidateConnection(): enter;");
            if (connection == null)
            {
                logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => connection = null;");
                return;
            }
            WwanConnectionProfile profile = (WwanConnectionProfile)connection.Profile;
            // An invalidated profile means the preference was dropped or replaced, so the
            // connection is disconnected and removed.
            if (!profile.IsValidObject)
            {
                connection.Disconnect(L0DisconnectReason.UserRequested);
                this.RemoveConnection(isAction, ref connection);
                logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => profile not valid; connection removed;");
                return;
            }
            // Losing the network removes the connection without a disconnect; it is rebuilt once
            // the network is available again.
            if (this.wwanNetworkAvailable == null || this.wwanNetworkAvailable == false)
            {
                this.RemoveConnection(isAction, ref connection);
                logger.Log(TraceLevel.Verbose, "ValidateConnection(): no NetworkAvailable; connection removed;");
            }
            logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => success;");
        }

        private void RemoveConnection(bool isAction, ref WwanConnection connection)
        {
            // The connection is invalidated before the slot is found, so it is invalidated even
            // when it belongs to neither field.
            connection.Invalidate();
            WwanConnection removedConnection = connection;
            // The slot is matched by reference against the two connection fields.
            if (this.mobileConnection == connection)
            {
                this.mobileConnection = null;
                logger.Log(TraceLevel.Info, "RemoveConnection(): mobileConnection removed;");
            }
            else if (this.webSessionsConnection == connection)
            {
                this.webSessionsConnection = null;
                logger.Log(TraceLevel.Info, "RemoveConnection(): webSessionsConnection removed;");
            }
            else
            {
                logger.Log(TraceLevel.Warning, "RemoveConnection(): exit => connection not found;");
                return;
            }
            // The ref may be the cleared field itself, so handlers get the saved connection.
            if (!isAction)
            {
                this.OnConnectionRemoved(removedConnection);
            }
            connection = null;
        }
        #endregion Private Methods

        #region Events
        private void LogChange()
        {
            logger.Log(TraceLevel.Info, "Change => " + ToString());
        }
        private void OnRoamingChanged()
        {
            LogChange();
            // Null roaming is reported as false.
            this.delegateHandler.AsyncInvoke<bool>(this.RoamingChanged, this.roaming.HasValue && this.roaming.Value);
        }

        private void OnConnectionsChanged(bool isAction)
        {
            logger.Log(TraceLevel.Info, "OnConnectionsChanged(): enter => " + isAction.ToString());
            // The connections are rebuilt first, so subscribers read the new set when the event
            // arrives.
            bool connected = this.SetUpConnections(isAction);
            
            LogChange();
            logger.Log(TraceLevel.Info, "OnConnectionsChanged(): exit => call ConnectionsChanged;");
            this.delegateHandler.AsyncInvoke<bool>(this.ConnectionsChanged, connected);
        }

        private void OnConnectionAdded(WwanConnection connection)
        {
            LogChange();
            this.delegateHandler.AsyncInvoke<IWwanConnection>(this.ConnectionAdded, connection);
        }

        private void OnConnectionUpdated(WwanConnection connection)
        {
            LogChange();
            this.delegateHandler.AsyncInvoke<IWwanConnection>(this.ConnectionUpdated, connection);
        }

        private void OnConnectionRemoved(WwanConnection connection)
        {
            logger.Log(TraceLevel.Verbose, "OnConnectionRemoved(): enter;");
            LogChange();
            //used by Profile.Dispose() -> deep recurstion deadlock => SyncInvoke();
            this.delegateHandler.SyncInvoke<IWwanConnection>(this.ConnectionRemoved, connection);
            logger.Log(TraceLevel.Verbose, "OnConnectionRemoved(): exit;");
        }

        private void OnActionConnecting(WwanConnection connection, bool requestedExternally)
        {
            LogChange();
            // Invoked through delegateHandler.AsyncInvoke, so subscribers run apart from the
            // notifier or caller thread.
            this.delegateHandler.AsyncInvoke<IWwanConnection, bool>(this.ActionConnecting, connection, requestedExternally);
        }

        private void OnActionDisconnecting(WwanConnection connection, bool requestedExternally)
        {
            LogChange();
            this.delegateHandler.AsyncInvoke<Galrotro.Core.Interfaces.IWwanConnection, bool>(this.ActionDisconnecting, connection, requestedExternally);
        }
        #endregion Events
    }
}
