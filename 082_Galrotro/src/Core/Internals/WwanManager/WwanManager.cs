/*
 * Tracks the mobile data link reported by an AbcNotifier and keeps at most two connection objects,
 * a mobile one and a web-sessions one, in step with the stored connection preferences, the SIM
 * state and the network state. Notifier changes, profile edits and SIM edits arrive as callbacks,
 * take synchronizationObject and are turned into profile rebuilds, connection add, update and
 * remove steps, and the connect and disconnect bookkeeping. Connect and Disconnect requests are
 * recorded in four pending-connection fields before the core is signalled, and later Establishing,
 * Established, Disestablishing and Disestablished notifications settle those fields. Callbacks are
 * ignored until Initialize has run. Listeners learn of changes through events, most of them
 * dispatched asynchronously through the delegate handler.
 */
namespace Galrotro.Core.Internals.WwanManager
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.LogEngine;
    using Galrotro.DataAccessor;
    using Galrotro.Data;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.Core.Contracts;
    using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
    using AccountType = Galrotro.Data.AccountType;
    using IWwanConnection = Galrotro.Core.Interfaces.IWwanConnection;

    #endregion

	/// <summary>
	/// Acts as the WWAN manager: it owns the connection objects, drives connect and disconnect
	/// through the mobile core and reacts to notifier, profile and SIM changes.
	/// </summary>
	internal class WwanManager : IWwanManager
	{
        #region private types

        /// <summary>
        /// Says what triggered a rebuild; AreProfilesChanged treats OpcoChange, SimChange and
        /// ProfileChange as a change outright, and SimVerification only when a profile's home
        /// operator differs from the configured PLMN.
        /// </summary>
        private enum EnvironmentChange
        {
            NoChange = 0,
            ProfileChange = 1,
            SimChange = 2,
            SimVerification = 3,
            OpcoChange = 4,
        }

        #endregion

        #region private fields

        /// <summary>
        /// Bit mask of notifier changes that HandleNetworkChange reacts to; a change whose flags
        /// share no bit with this mask, such as a lone ThroughputSample, is skipped there.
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
        /// Mask used by HandleThroughputChange, so that handler runs only for throughput samples.
        /// </summary>
        private const AbcNotifierChange WwanThroughputChange = AbcNotifierChange.ThroughputSample;

        #endregion

        #region internal events

	    /// <summary>
	    /// Raised after a roaming flag update with the flag as a plain bool, where an unknown
	    /// roaming state becomes false.
	    /// </summary>
	    internal event Action<bool> RoamingChanged;
        internal event Action<bool> ConnectionsChanged;
        internal event Action<IWwanConnection> ConnectionAdded;
        internal event Action<IWwanConnection> ConnectionUpdated;
        internal event Action<IWwanConnection> ConnectionEstablished;
        internal event Action<IWwanConnection> ConnectionDisestablished;
        internal event Action<IWwanConnection> ConnectionRemoved;
        /// <summary>
        /// The bool argument is true when the notifier reported the connect on its own and false
        /// when Connect in this class started it.
        /// </summary>
        internal event Action<IWwanConnection, bool> ActionConnecting;
        internal event Action<IWwanConnection, bool> ActionDisconnecting;
        /// <summary>
        /// Invoked synchronously from Connect before the core is signalled; a handler grants the
        /// request by setting UserAllowedConnect to true before it returns.
        /// </summary>
        internal event Action<ServiceType> AskForAllowConnect;

        #endregion

        #region private fields

        /// <summary>
        /// Network name last read from the notifier; it becomes the Name of each connection in
        /// UpdateConnection and AddConnection.
        /// </summary>
        private string wwanNetworkName;
        /// <summary>
        /// Null until the notifier has reported availability; connections are created only while
        /// this is true.
        /// </summary>
        private bool? wwanNetworkAvailable;
        private bool? roaming;
        private ThroughputSample wwanNetworkThroughput;

        /// <summary>
        /// The two connection slots; each is null while its account type has no preference or the
        /// network is unavailable, and GetConnections lists the mobile one first.
        /// </summary>
        private WwanConnection mobileConnection;
        private WwanConnection webSessionsConnection;

        /// <summary>
        /// Connection waiting to connect until the running disconnect finishes;
        /// HandleDisestablished picks it up and passes it to Connect.
        /// </summary>
        private WwanConnection connectionToConnect;
        /// <summary>
        /// Connection whose connect has been sent to the core or reported as Establishing and is
        /// not yet Established.
        /// </summary>
        private WwanConnection connectionConnecting;
        /// <summary>
        /// Connection whose disconnect was requested while it was still connecting;
        /// HandleEstablished sends that disconnect once the link is up.
        /// </summary>
        private WwanConnection connectionToDisconnect;
        /// <summary>
        /// Connection whose disconnect has been sent to the core or reported as Disestablishing;
        /// while it is set, another Disconnect or Disestablishing is turned away.
        /// </summary>
        private WwanConnection connectionDisconnecting;
        /// <summary>
        /// Guards the pending-connection fields, the connection slots and the network values across
        /// caller threads and notifier callbacks; C# lock is re-entrant, so nested calls such as
        /// HandleEstablished into Disconnect take it again on the same thread.
        /// </summary>
        private readonly Object synchronizationObject;

        private readonly Logger                  logger;
        private readonly IL0DelegateHandler      delegateHandler;
        private readonly IMobileCore             mobileCore;
	    private readonly AbcNotifier wwanNotifier;

	    /// <summary>
	    /// Start time of the latest Connect call, used by LogConnectDuration to log how long the
	    /// link took to come up.
	    /// </summary>
	    private DateTime dtConnectBegin;

        /// <summary>
        /// Set by Initialize and cleared by Deinitialize; every callback handler returns early
        /// while it is false.
        /// </summary>
        private bool isInitialized;
        #endregion

        #region public propterties

        /// <summary>
        /// True only once Initialize has run and availability is known; with the network
        /// unavailable that is enough, and with it available the roaming state must also be known.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                if (! wwanNetworkAvailable.HasValue || ! isInitialized)
                    return false;

                if (wwanNetworkAvailable == false)
                    return true;

                return roaming.HasValue;
            }
        }

		/// <summary>
		/// The setter returns early when the value is unchanged, so the log line shows only real
		/// transitions such as False -&gt; True.
		/// </summary>
		public bool? IsRoaming 
        {
            get { return roaming; }

            private set
            {
                if (roaming == value)
                    return;

                logger.Log(TraceLevel.Info, "Roaming.set: {0} -> {1}", ToString(roaming), ToString(value));
                roaming = value;
            }
        }

        /// <summary>
        /// Passes the notifier's flag straight through.
        /// </summary>
        public bool DevicePluggedInBeforeMisaliaStart
        {
            get { return wwanNotifier.DevicePluggedInBeforeMisaliaStart; }
        }

        #endregion

        #region internal propterties

        /// <summary>
        /// Reset to false by Connect right before AskForAllowConnect is raised, so only a grant
        /// made during that call lets the connect go on.
        /// </summary>
        internal bool UserAllowedConnect { get; set; }

        #endregion

        #region internal methods

        /// <summary>
        /// Builds the manager with an empty network state and hooks it to profile changes, SIM
        /// changes and the notifier; connections are not built until Initialize runs.
        /// </summary>
        internal WwanManager(IL0DelegateHandler delegateHandler, IMobileCore mobileCore)
		{
            #region parameter checking

            if (delegateHandler == null) 
                throw new ArgumentNullException("delegateHandler");

            if (mobileCore == null) 
                throw new ArgumentNullException("mobileCore");

            #endregion

		    // The logger and the lock object must exist before Reset below, because the roaming
		    // and availability setters log and take the lock.
		    logger                      = LoggerProvider.GetKnownLogger(KnownLoggerType.WwanManager, "*WWA Mgr*");
		    synchronizationObject       = new Object();
            isInitialized               = false;
            wwanNetworkThroughput.Timestamp = TickProvider.GetTickCount();
            dtConnectBegin              = DateTime.Now;

		    this.delegateHandler        = delegateHandler;
		    this.mobileCore             = mobileCore;

            // Reset runs before wwanNotifier is assigned; its LogChange reads
            // WwanConnectionStatus, which reports Unknown while the notifier is null.
            Reset();
			wwanNotifier				= new AbcNotifier(this.delegateHandler, this.mobileCore);

            MisaliaSettings.Profile.ConnectionData.PropertyChanged += ProfilesChanged;
            this.mobileCore.UserProfileSimsPropertyChanged += SimChanged;
            // Both handlers listen to the same event and each filters the change flags with its
            // own mask.
            wwanNotifier.AbcChanged += HandleThroughputChange;
            wwanNotifier.AbcChanged += HandleNetworkChange; 
        }

        /// <summary>
        /// Sets roaming and availability to false, empties the network name and clears the four
        /// pending-connection fields; the two connection slots are left for the caller to clear.
        /// </summary>
        private void Reset()
        {
            IsRoaming = false;
            WwanNetworkAvailable = false;
		    wwanNetworkName         = String.Empty;

		    connectionToConnect     = null;
		    connectionConnecting    = null;
		    connectionToDisconnect  = null;
		    connectionDisconnecting = null;

            LogChange();
        }

        /// <summary>
        /// Clears both connections, then rebuilds them from the current preferences. Right after
        /// Reset the network is unavailable, so AddConnection declines and no connection exists
        /// until a NetworkAvailability change sets availability to true and triggers
        /// OnConnectionsChanged.
        /// </summary>
        public void Initialize()
        {
            lock (synchronizationObject)
            {
                mobileConnection = null;
                webSessionsConnection = null;

                Reset();
                // ProfileChange makes AreProfilesChanged return true, and with both slots empty
                // the rebuild through OnConnectionsChanged runs whatever UpdateProfiles reports.
                UpdateOnEnvironmentChanged(EnvironmentChange.ProfileChange);
                UpdateOnEnvironmentChanged(EnvironmentChange.SimVerification);
            }

            // Set after the lock is released; notifier and profile callbacks that arrive before
            // this point are dropped by their isInitialized checks.
            isInitialized = true;
            logger.Log(TraceLevel.Verbose, "Initialize(): is initialized");
        }

        /// <summary>
        /// Does nothing when not initialized; otherwise clears state and connections, and any
        /// exception is logged rather than thrown.
        /// </summary>
        internal void Deinitialize()
        {
            if (! isInitialized)
            {
                logger.Log(TraceLevel.Warning, "Deinitialize(): is not initialized");
                return;
            }

            try
            {
                lock (synchronizationObject)
                {
                    Reset();
                    mobileConnection = null;
                    webSessionsConnection = null;
                }

                isInitialized = false;
                logger.Log(TraceLevel.Verbose, "Deinitialize(): is deinitialized");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Deinitialize()");
            }
        }

        /// <summary>
        /// Fills the caller's list with zero, one or two entries, mobile before web sessions;
        /// whatever the list held is removed first.
        /// </summary>
        public void GetConnections(IList<IWwanConnection> connections)
		{
            #region parameter checking

            if (connections == null)
                throw new ArgumentNullException("connections");

		    #endregion

            connections.Clear();

            if (mobileConnection != null)
                connections.Add(mobileConnection);

	        if (webSessionsConnection != null)
		        connections.Add(webSessionsConnection);
		}

        /// <summary>
        /// Starts a user connect on the slot matching the service type; a ServiceType other than
        /// Connect or WebSessions falls through the switch and does nothing.
        /// </summary>
        internal void ConnectCurrentConnection(ServiceType type)
        {
            try
            {
                // When neither slot holds a connection, the notifier is asked to refresh and the
                // method waits one second on the calling thread before checking once more, so the
                // refresh callbacks have a chance to create the connections.
                if (!ConnectionExist())
                {
                    wwanNotifier.Refresh();
                    Thread.Sleep(1000);

                    if (!ConnectionExist())
                    {
                        logger.Log(TraceLevel.Error, "ConnectCurrentConnection(): return => no connection exist! state GUI != IMobileCore");
                        return;
                    }

                    logger.Log(TraceLevel.Verbose, "ConnectCurrentConnection(): return => connection refersh: successful");
                }


                switch (type)
                {
                    case ServiceType.Connect:
                        if (mobileConnection == null)
                        {
                            logger.Log(TraceLevel.Error, "ConnectCurrentConnection(): return => no mobile connection exist!");
                            return;
                        }
                        mobileConnection.Connect( ConnectReason.ByUser );
                        break;
                    case ServiceType.WebSessions:
                        if (webSessionsConnection == null)
                        {
                            logger.Log(TraceLevel.Error, "ConnectCurrentConnection(): return => no webSessions connection exist!");
                            return;
                        }
                        webSessionsConnection.Connect(ConnectReason.ByUser);
                        break;
                }

            }
            catch (Exception)
            {
                // Dumps this object's state to the log before the exception is rethrown to the
                // caller.
                logger.Log(TraceLevel.Error, DumpClassObject.DisplayObject(this));
                throw;
            }
            
        }

        /// <summary>
        /// Forwards the disconnect to the connection object for the given service; ServiceType.None
        /// returns at once.
        /// </summary>
        internal void DisconnectCurrentConnection(ServiceType type, L0DisconnectReason reason)
        {
            switch (type)
            {      
                case ServiceType.None:
                    return;
                case ServiceType.Connect:
                    mobileConnection.Disconnect(reason);
                    break;
                case ServiceType.WebSessions:
                    webSessionsConnection.Disconnect(reason);
                    break;
            }
        }

        /// <summary>
        /// Requests a connect. Repeated requests are ignored, a request made during a disconnect is
        /// queued, the AskForAllowConnect handler must grant it, and only then is the connection
        /// marked Connecting and the core signalled.
        /// </summary>
        internal void Connect(WwanConnection connection)
        {
           dtConnectBegin = DateTime.Now;
            logger.Log(TraceLevel.Verbose, "Connect(): enter => {0}", connection);
            var profile = (WwanConnectionProfile)connection.Profile;

            lock (synchronizationObject)
			{
                // A connection already being connected or already queued is not started a second
                // time.
                if ((connectionConnecting   != null && connection == connectionConnecting) ||
                    (connectionToConnect    != null && connection == connectionToConnect))
                {
                    logger.Log(TraceLevel.Info, "Connect(): return => Connect aborted - already ongoing");
                    return;
                }

                // Passing true rebuilds connections without raising the per-connection added,
                // updated and removed events if the chosen profile is not the current one.
                UpdateOnProfileChanged(profile, true);


                // While a disconnect is running, the request is stored and HandleDisestablished
                // replays it through Connect after the core reports Disestablished.
                if (connectionDisconnecting   != null)
			    {
                    connectionToConnect = connection;
                    logger.Log(TraceLevel.Info, "Connect(): return => Connect will be done after disconnect finished!");
                    return;
                }



                UserAllowedConnect = false;

                // The handler is copied to a local before the null check and the call, so a
                // handler removed in between cannot cause a null call.
                var askAllowConnect = this.AskForAllowConnect;

                if (askAllowConnect != null)
                {
                    var serviceType = connection.IsWebSession.Value ? ServiceType.WebSessions : ServiceType.Connect;
                    askAllowConnect(serviceType);
                }

                // Also reached when no handler is attached, since UserAllowedConnect was just set
                // to false.
                if ( ! UserAllowedConnect)
                {
                    logger.Log(TraceLevel.Info, "Connect(): return => Connect not allowed");
                    return;
                }


                // Clears any queued request so HandleDisestablished won't replay it after this
                // connect has started.
                connectionToConnect = null;
                connectionConnecting = connection;

                var account = profile.Preference.Account;

                // Records the account of the profile being connected as the current account in the
                // settings.
                MisaliaSettings.Profile.Gui.CurrentAccount = account;
                connection.Status = ConnectionStatus.Connecting;

                OnActionConnecting(connection, false);
                logger.Log(TraceLevel.Verbose, "Connect(): return => called: AsyncSignal(OpCode.Connect); account: {0}", account);

                // Called while the lock is held, after the pending state and the Connecting status
                // are already set, so notifier callbacks see a consistent state.
                mobileCore.Connect();

            }
        }

        /// <summary>
        /// Undoes a user connect: a connection still Connecting is set back to Available and the
        /// pending fields are cleared without signalling the core, while an Established one is
        /// disconnected with UserCancel; any other status is left as is.
        /// </summary>
        internal void CancelConnecting(WwanConnection con)
        {
            if (con == null)
                return;

            if (con.Status == ConnectionStatus.Connecting)
            {
                con.Status = ConnectionStatus.Available;
                this.connectionConnecting   = null;
                connectionToConnect         = null;
                return;
            }

            if (con.Status == ConnectionStatus.Established)
            {
                con.DisconnectReason = L0DisconnectReason.UserCancel;
                Disconnect(con);
            }

        }
	    
        /// <summary>
        /// Requests a disconnect under the lock. Only one disconnect runs at a time; a connection
        /// still connecting is cancelled locally and its disconnect is held for HandleEstablished;
        /// otherwise the connection is marked Disconnecting and the core is signalled with a mapped
        /// reason.
        /// </summary>
        internal void Disconnect(WwanConnection connection)
		{
            lock (synchronizationObject)
			{
                logger.Log(TraceLevel.Info, "Disconnect(): enter => {0}", connection);

                // A repeat request for the connection already disconnecting is ignored quietly; a
                // request for any other connection is logged as an error and dropped.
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

                // Cancelling during a connect: the status shown is set to Available at once, and
                // the connection is stored in connectionToDisconnect so HandleEstablished
                // disconnects it when the link comes up.
                if (connection.Status == ConnectionStatus.Connecting || connectionConnecting != null)
                {
                    WwanConnectionStatus = ConnectionStatus.Available;
                    connection.Status = WwanConnectionStatus;
                    connectionConnecting    = null;
                    connectionToConnect     = null;
                    connectionToDisconnect  = connection;
                    connectionDisconnecting = null;

                    logger.Log(TraceLevel.Warning, "Disconnect(): exit => cancel connecting");
                    return;
                }

                // A connection neither Established nor queued for disconnect goes on only if some
                // connection or the notifier reports Established. A disconnect queued during a
                // connect skips this check, because connectionToDisconnect is still set when
                // HandleEstablished calls back in.
                if (connection.Status != ConnectionStatus.Established && 
                   (connectionToDisconnect == null))
                {
                    if (!IsConnectionEstablished( ))
                    {
                        logger.Log(TraceLevel.Warning, "Disconnect(): exit => connection.Status = " + connection.Status);
                        return;
                    }

                    logger.Log(TraceLevel.Warning, "Disconnect(): wrong connectionn to disconnect or connection.state!");
                }


                // From here the disconnect is committed: the pending fields name only this
                // connection as disconnecting.
                connectionConnecting    = null;
                connectionToDisconnect  = null;
                connectionDisconnecting = connection;

                WwanConnectionStatus = ConnectionStatus.Disconnecting;
                connection.Status = ConnectionStatus.Disconnecting;

                OnActionDisconnecting(connection, false);

			    var reason = connection.DisconnectReason;

			    // On DeviceRemoved, the local network state and the notifier are both reset before
			    // the core is told.
			    if (reason == L0DisconnectReason.DeviceRemoved)
			    {
			        Reset();
			        wwanNotifier.Reset();
			    }

			    // Only device-related reasons and CloseMisalia reach the core unchanged. Every other
			    // reason, such as WwanError, is sent as UserCancel.
			    var wwanReason = reason == L0DisconnectReason.DeviceRemoved || reason == L0DisconnectReason.DeviceNotAvailable
			                         || reason == L0DisconnectReason.DeviceOff || reason == L0DisconnectReason.CloseMisalia
			                         ? reason
			                         : L0DisconnectReason.UserCancel;

                // Called while the lock is held; Disestablishing and Disestablished notifications
                // later settle connectionDisconnecting.
                mobileCore.Disconnect(wwanReason);

				logger.Log(TraceLevel.Info, "Disconnect(): exit => called: AsyncSignal({0})", wwanReason);                
            }
		}

	    /// <summary>
	    /// True when either connection slot or the notifier's own status reports Established; the
	    /// slots are checked first.
	    /// </summary>
	    private bool IsConnectionEstablished( )
	    {
	        if (mobileConnection != null && mobileConnection.Status == ConnectionStatus.Established)
	        {
	            logger.Log(TraceLevel.Info, "IsConnectionEstablished(): return => contract established");
	            return true;
	        }

	        if (webSessionsConnection != null  && webSessionsConnection.Status == ConnectionStatus.Established)
	        {
	            logger.Log(TraceLevel.Info, "IsConnectionEstablished(): return => webSessions established");
	            return true;
	        }

	        if (WwanConnectionStatus == ConnectionStatus.Established)
	        {
	            logger.Log(TraceLevel.Info, "IsConnectionEstablished(): return => wwanNotifier.NetworkStatus = established");
	            return true;
	        }

	        return false;
	    }

        #endregion

        #region private methods

        /// <summary>
        /// Builds a one-line state dump used in LogChange and the network-change log; each value is
        /// padded to a fixed width so the columns line up from line to line.
        /// </summary>
        public override String ToString()
        {
            var str = new StringBuilder(240);

            str.Append(Environment.NewLine);
            str.Append("\t\tWWan-Manager =>");
            str.Append("| NetworkName:").Append(wwanNetworkName.PadLeft(20));
            str.Append("| NetworkAvailable:").Append(ToString(wwanNetworkAvailable).PadLeft(6));
            str.Append("| NetworkStatus:").Append(WwanConnectionStatus.ToString().PadLeft(15));
            str.Append("| Roaming:").Append(ToString(roaming).PadLeft(6));
            str.Append("| IsInitialized:").Append(IsInitialized.ToString().PadLeft(6));
            return str.ToString();
        }

        /// <summary>
        /// Renders an unknown value as "null" and a known one as True or False.
        /// </summary>
        private string ToString(Boolean? nullBool)
        {
            if (!nullBool.HasValue)
                return "null";

            return nullBool.ToString();
        }

        /// <summary>
        /// Reads and writes the notifier's NetworkStatus; Unknown is returned and writes are
        /// dropped while there is no notifier, as during the first Reset in the constructor.
        /// </summary>
        private ConnectionStatus WwanConnectionStatus
        {
            get { return wwanNotifier == null ? ConnectionStatus.Unknown : wwanNotifier.NetworkStatus; }
            // Written by Disconnect to show Available or Disconnecting locally before the core
            // reports the change.
            set
            {
                if (wwanNotifier == null)
                    return;

                wwanNotifier.NetworkStatus = value;
            }
        }

        /// <summary>
        /// The setter takes the lock and logs only real transitions, such as null -&gt; True.
        /// </summary>
        private bool? WwanNetworkAvailable
        {
            get { return wwanNetworkAvailable; }

            set
            {
                lock (synchronizationObject)
                {
                    if (wwanNetworkAvailable == value)
                        return;

                    logger.Log(TraceLevel.Info, "WwanNetworkAvailable.set: {0} -> {1}", wwanNetworkAvailable, value);
                    wwanNetworkAvailable = value;
                }
            }
        }

        /// <summary>
        /// Profile of the mobile slot, or null when the slot is empty.
        /// </summary>
        private WwanConnectionProfile MobileProfile
        {
            get
            {
                return mobileConnection == null ? null : (WwanConnectionProfile)mobileConnection.Profile;
            }
        }

        private WwanConnectionProfile WebSessionsProfile
        {
            get
            {
                return webSessionsConnection == null ? null : (WwanConnectionProfile)webSessionsConnection.Profile;
            }
        }

        /// <summary>
        /// Profile of whichever connection GetCurrentConnection picks, or null when none is picked.
        /// </summary>
        private WwanConnectionProfile GetCurrentProfile()
        {
            var currentConnection = GetCurrentConnection();
            if (currentConnection == null)
                return null;

            return currentConnection.Profile as WwanConnectionProfile;
        }

        /// <summary>
        /// Matches the device's active profile to a connection while the notifier reports a status
        /// other than Unknown or Available.
        /// </summary>
        private WwanConnection GetCurrentDeviceConnection()
        {
            // In the Unknown or Available state there is no device link to match, so the caller
            // falls back to preference matching.
            if (WwanConnectionStatus == ConnectionStatus.Unknown ||
                WwanConnectionStatus == ConnectionStatus.Available      || 
                WwanConnectionStatus == ConnectionStatus.Unknown)
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentDeviceConnection(): return => no current connection");
                return null;
            }

            var profileInfoInDeviceAccess = mobileCore.ProfileInfoInDeviceAccess;

            if (profileInfoInDeviceAccess == null)
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentDeviceConnection(): return => no ProfileInfo available!");
                return null;
            }
            

            // The web-sessions slot wins only when its preference APN equals the APN reported by
            // the device. For example, with the device on the same APN as the web-sessions
            // preference the web-sessions connection is returned, and with any other APN the
            // mobile slot is returned, which may be null.
            if (webSessionsConnection != null)
            {
                if (webSessionsConnection.Profile == null)
                {
                    logger.Log(TraceLevel.Error, "GetCurrentDeviceConnection(): return => this.webSessionsConnection.Profile == null");
                    return null;
                }

                if (webSessionsConnection.Profile.Preference.ApnName == profileInfoInDeviceAccess.Apn)
                {
                    logger.Log(TraceLevel.Verbose, "GetCurrentDeviceConnection(): return => webSessionsConnection is current: APN = " + profileInfoInDeviceAccess.Apn);
                    return webSessionsConnection;
                }
            }

            logger.Log(TraceLevel.Verbose, "GetCurrentDeviceConnection(): return => mobileConnection is current: APN = " + profileInfoInDeviceAccess.Apn);

            return mobileConnection;
        }

        /// <summary>
        /// Picks the current connection: the device match first, then the web-sessions slot and
        /// then the mobile slot if either reports IsCurrent for the current preference.
        /// </summary>
        private WwanConnection GetCurrentConnection()
        {
            // Without a current preference no connection counts as current, even when the device
            // reports an active link.
            var currentPreference = ProfilesData.Current;
            if (currentPreference == null)
            {
                logger.Log(TraceLevel.Error, "GetCurrentConnection(): return => no preference!");
                return null;
            }

            var deviceConnection = GetCurrentDeviceConnection();
            if (deviceConnection != null)
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentConnection(): return => DeviceConnection is current");
                return deviceConnection;
            }

            if (webSessionsConnection != null && webSessionsConnection.IsCurrent(currentPreference))
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentConnection(): return => webSessionsConnection is current");
                return webSessionsConnection;
            }

            if (mobileConnection != null && mobileConnection.IsCurrent(currentPreference))
            {
                logger.Log(TraceLevel.Verbose, "GetCurrentConnection(): return => mobileConnection is current");
                return mobileConnection;
            }

            logger.Log(TraceLevel.Warning, "GetCurrentConnection(): return => no current connection");
            return null;
        }

        /// <summary>
        /// True when at least one of the two slots holds a connection.
        /// </summary>
        private Boolean ConnectionExist()
        {
            return mobileConnection != null || webSessionsConnection != null;
        }

        /// <summary>
        /// Drops every pending connect and disconnect once the network is reported unavailable.
        /// </summary>
        private void HandleNotAvailable()
        {
            lock (synchronizationObject)
            {
                connectionToConnect     = null;
                connectionConnecting    = null;
                connectionToDisconnect  = null;
                connectionDisconnecting = null;
            }
        }

        /// <summary>
        /// Handles a Disestablishing report; when this class already started the disconnect, it
        /// returns and raises nothing.
        /// </summary>
        private void HandleDisestablishing()
        {
            WwanConnection currentConnection;
            lock (synchronizationObject)
            {
                // A set connectionDisconnecting means Disconnect in this class started it and has
                // already raised ActionDisconnecting.
                if (connectionDisconnecting != null)
                    return;

                currentConnection    = GetCurrentConnection();
                connectionConnecting = null;
                connectionToDisconnect = null;
                connectionDisconnecting = currentConnection;
            }

            // The event is raised after the lock is released and with requestedExternally true,
            // because the core started this disconnect.
            if (currentConnection == null)
                return;

            OnActionDisconnecting(currentConnection, true);
        }

        /// <summary>
        /// Handles a Disestablished report. It clears the disconnect state, then marks failed
        /// connects when connectError is set, replays a connect queued during the disconnect, or
        /// raises ConnectionDisestablished.
        /// </summary>
        private void HandleDisestablished(Boolean connectError)
        {
            lock (synchronizationObject)
            {
                logger.Log(TraceLevel.Verbose, "HandleDisestablished(): enter => connectError = " + connectError);
                connectionDisconnecting = null;
                connectionToDisconnect  = null;

                // The core no longer reports a link, so GetCurrentConnection falls back to
                // matching preferences here.
                var currentConnection = GetCurrentConnection();

                if (currentConnection == null)
                {
                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => error: conCur == null");
                    // With no current connection the notifier is asked to refresh so later
                    // callbacks can rebuild the state.
                    wwanNotifier.Refresh();
                    return;
                }

                // Passing the fields by ref lets the helper clear them as well as mark each
                // connection with WwanError.
                if (connectError)
                {
                    SetUpConnectionByConnectError(ref connectionConnecting);
                    SetUpConnectionByConnectError(ref connectionToConnect);
                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectError = true");
                    return;
                }

                // With nothing queued, listeners learn that the current connection went down.
                if (connectionToConnect == null)
                {
                    logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectionToEstablish = null");
                    delegateHandler.AsyncInvoke(ConnectionDisestablished, currentConnection);
                    return;
                }

                // The queued connection goes through Connect again, so the duplicate check, the
                // permission request and the core call all run once more.
                logger.Log(TraceLevel.Verbose, "HandleDisestablished(): toEstablish = {0}", connectionToConnect);
                // Cleared before Connect runs, because its duplicate check would otherwise treat
                // it as already queued and return at once.
                var queuedConnection = connectionToConnect;
                connectionToConnect = null;
                Connect(queuedConnection);
                logger.Log(TraceLevel.Verbose, "HandleDisestablished(): exit => connectionToEstablish != null");
            }
        }

        /// <summary>
        /// Marks a failed connect. With availability true the connection goes back to Available,
        /// and with it false or unknown it becomes Unknown; the caller's field is then set to null
        /// through the ref.
        /// </summary>
        private void SetUpConnectionByConnectError(ref WwanConnection connection)
        {
            if (connection != null)
            {
                connection.DisconnectReason     = L0DisconnectReason.WwanError;
                connection.Status = wwanNetworkAvailable.HasValue && wwanNetworkAvailable.Value ? ConnectionStatus.Available : ConnectionStatus.Unknown;
                connection = null;
            }
        }

        /// <summary>
        /// Handles an Establishing report; it returns when Connect in this class already set
        /// connectionConnecting, and otherwise records the current connection as connecting and
        /// raises ActionConnecting with requestedExternally true.
        /// </summary>
        private void HandleEstablishing()
        {
            WwanConnection currentConnection;
            lock (synchronizationObject)
            {
                if (connectionConnecting != null)
                    return;

                currentConnection   = GetCurrentConnection();
                connectionToConnect = null;
                connectionConnecting = currentConnection;
                connectionToDisconnect = null;
                connectionDisconnecting = null;
            }

            if (currentConnection == null)
                return;

            OnActionConnecting(currentConnection, true);
        }

        /// <summary>
        /// Handles an Established report: it clears the connect and disconnect state, sends any
        /// disconnect held since connecting, and raises ConnectionEstablished with the current
        /// connection.
        /// </summary>
        private void HandleEstablished()
        {
            logger.Log(TraceLevel.Verbose, "HandleEstablished(): enter");
			lock (synchronizationObject)
			{
			    var currentConnection = GetCurrentConnection();

                // Without a current connection nothing is cleared; the notifier is refreshed so a
                // later report can settle the state.
                if (currentConnection == null)
				{
                    logger.Log (TraceLevel.Warning, "HandleEstablished(): exit => error: conCur == null");
				    wwanNotifier.Refresh();
					return;
				}


                connectionConnecting    = null;
                connectionToConnect     = null;
			    connectionDisconnecting = null;

                // Disconnect takes the re-entrant lock again and, because connectionToDisconnect
                // is still set, passes its Established check and signals the core.
                if (connectionToDisconnect != null)
                    Disconnect(connectionToDisconnect);

                LogChange();
                // Still inside the lock, but AsyncInvoke dispatches through the delegate handler
                // rather than calling listeners inline.
                delegateHandler.AsyncInvoke(ConnectionEstablished, currentConnection);
			}
            logger.Log(TraceLevel.Verbose, "HandleEstablished(): exit");
		}

        /// <summary>
        /// Notifier callback for network changes; it does nothing before Initialize or for changes
        /// outside WwanNetworkChange, and any exception is logged, not thrown.
        /// </summary>
        private void HandleNetworkChange(AbcNotifierChange change)
        {
            try
            {
                if (!isInitialized)
                    return;

                if ((change & WwanNetworkChange) == 0)
                    return;

                lock (synchronizationObject)
                {
                    UpdateOnNetworkChanged(change);
                }

                // Runs after the lock is released, since it only logs.
                LogConnectDuration(change);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

	    /// <summary>
	    /// Logs the time from the last Connect call to now when the change includes Established.
	    /// </summary>
	    private void LogConnectDuration(AbcNotifierChange change)
	    {
	        if ((change & AbcNotifierChange.Established) != 0)
	        {
	            logger.Log(TraceLevel.Info, "WWAN time needed for connect: => " + (DateTime.Now - dtConnectBegin));
	        }
	    }

        /// <summary>
        /// Notifier callback that copies the latest throughput sample onto the current connection;
        /// with no current connection the sample is not stored.
        /// </summary>
        private void HandleThroughputChange(AbcNotifierChange change)
        {
            try
			{
                if (!isInitialized)
                    return;

                if ((change & WwanThroughputChange) == 0)
                    return;

                // The current connection is looked up before the lock is taken; only the copy of
                // the sample is done under it.
                var currentConnection = GetCurrentConnection();

                if (currentConnection == null)
                {
                    logger.Log(TraceLevel.Verbose, "HandleThroughputChange(): No current connection!");
                    return;
                }

                lock (synchronizationObject)
                {
                    wwanNetworkThroughput = wwanNotifier.NetworkThroughput;
                    currentConnection.Throughput = wwanNetworkThroughput;
                }
			}
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Rebuilds connections when the stored connection data changes; changes to the interactive
        /// user name, the password or the remember-password flag leave connections alone.
        /// </summary>
        private void ProfilesChanged(Object sender, PropertyChangedEventArgs e)
		{
            try
            {
                if (!isInitialized)
					return;

                if (e.PropertyName == "InteractivePass" ||
                    e.PropertyName == "InteractiveUser" ||
                    e.PropertyName == "RememberPassword")
                {
                    return;
                }

			    lock (synchronizationObject)
			    {
			        UpdateOnEnvironmentChanged(EnvironmentChange.ProfileChange);
			    }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
		}

        /// <summary>
        /// SIM callback: "IsCurrent" becomes a SimChange and "CurrentIsVerified" becomes a
        /// SimVerification, while any other property name, or a null or empty one, is ignored.
        /// </summary>
        private void SimChanged(Object notUsed, PropertyChangedEventArgs e)
        {
            try
            {
                if (!isInitialized || e == null || string.IsNullOrEmpty(e.PropertyName))
                    return;

                var propertyName = e.PropertyName;
                lock (synchronizationObject)
                {
                    switch (propertyName)
                    {
                        case "IsCurrent":
                            UpdateOnEnvironmentChanged(EnvironmentChange.SimChange);
                            break;
                        case "CurrentIsVerified":
                            UpdateOnEnvironmentChanged(EnvironmentChange.SimVerification);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }


        /// <summary>
        /// Works through one notifier change in a fixed order: availability and name, then roaming,
        /// then Disestablishing, Disestablished, Establishing and Established, and last the
        /// connection rebuild. With Disestablished and Establishing in the same flags, the old link
        /// is settled before the new one is recorded.
        /// </summary>
        private void UpdateOnNetworkChanged(AbcNotifierChange networkChange)
        {
            logger.Log(TraceLevel.Verbose, "NetworkChanged(): enter; " +
                        "networkChange = {0}; ", networkChange);


            // A connect error with neither slot filled has nothing to mark, so even the
            // availability flags in the same change are skipped.
            if ((networkChange & AbcNotifierChange.ErrorOnConnect) != 0 && !ConnectionExist())
            {
                logger.Log(TraceLevel.Warning, "NetworkChanged(): exit => error: ConnectError but no connections");
                return;
            }

            var connectionsChanged = false;
            // An availability or status change refreshes availability and the network name and
            // asks for a connection rebuild at the end.
            if ((networkChange & AbcNotifierChange.NetworkAvailability) != 0 || (networkChange & AbcNotifierChange.NetworkStatus) != 0)
			{
                connectionsChanged          = true;
                WwanNetworkAvailable        = wwanNotifier.NetworkAvailability;
                wwanNetworkName             = wwanNotifier.NetworkName;
            }

            // Roaming can switch the normalized account type, so the profiles are compared again;
            // a real difference also asks for a rebuild.
            if ((networkChange & AbcNotifierChange.Roaming) != 0)
            {
                IsRoaming =  wwanNotifier.Roaming;
                if (UpdateProfiles())
					connectionsChanged      = true;

                OnRoamingChanged();
			}

            // Until availability is known, no connect or disconnect handling runs.
            if (!wwanNetworkAvailable.HasValue)
            {
                HandleNotInitialized();
                logger.Log(TraceLevel.Info, "NetworkChanged(): exit => NetworkAvailability = unknown");
                return;
            }

            // Losing the network drops all pending connects and disconnects before the state
            // handlers below run.
            if ((networkChange & AbcNotifierChange.NetworkAvailability) != 0)
            {
                if (wwanNetworkAvailable.HasValue && !wwanNetworkAvailable.Value)
                    HandleNotAvailable();
            }

            if ((networkChange & AbcNotifierChange.Disestablishing) != 0)
            {
                HandleDisestablishing();
            }

            // ErrorOnConnect in the same flags tells HandleDisestablished that a connect failed
            // rather than a link ending.
            if ((networkChange & AbcNotifierChange.Disestablished) != 0)
            {
                var connectionError = (networkChange & AbcNotifierChange.ErrorOnConnect) == 0 ? false : true;
                HandleDisestablished(connectionError);
            }

            if ((networkChange & AbcNotifierChange.Establishing) != 0)
            {
                HandleEstablishing();
            }

            if ((networkChange & AbcNotifierChange.Established) != 0)
            {
                HandleEstablished();
            }

            // OnConnectionsChanged with false raises the per-connection events as it adds, updates
            // or removes connections.
            if (connectionsChanged)
            {
                logger.Log(TraceLevel.Verbose, "NetworkChanged(): exit => true: " + ToString());
                OnConnectionsChanged(false);
            }
            else
                logger.Log(TraceLevel.Verbose, "NetworkChanged(): exit => false");
        }

        private void HandleNotInitialized()
        {

        }

        /// <summary>
        /// Rebuilds connections for a profile, SIM or operator change when the profiles are judged
        /// changed and either UpdateProfiles finds a difference or no connection exists yet.
        /// </summary>
        private void UpdateOnEnvironmentChanged(EnvironmentChange environmentChange)
        {
            logger.Log(TraceLevel.Verbose, "EnvironmentChanged(): enter; " +
                                "Change = {0}; ", environmentChange);

            var areProfilesChanged  = AreProfilesChanged(environmentChange);

            // UpdateProfiles runs only when areProfilesChanged is true, because && stops at a
            // false left side.
            if (areProfilesChanged && (UpdateProfiles() || !ConnectionExist()))
            {
                logger.Log(TraceLevel.Verbose, "EnvironmentChanged(): connectionsChanged = true");
                OnConnectionsChanged(false);
            }

            logger.Log(TraceLevel.Verbose, "EnvironmentChanged(): exit;");
        }

        /// <summary>
        /// Decides whether the preferences may have changed: listed kinds return true at once, and
        /// the others return true only when a loaded profile's home operator id differs from the
        /// configured PLMN.
        /// </summary>
        private bool AreProfilesChanged(EnvironmentChange environmentChange)
        {
            logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): environmentChange = {0}", environmentChange);


            switch (environmentChange)
            {
                case EnvironmentChange.OpcoChange:
                case EnvironmentChange.SimChange:
                case EnvironmentChange.ProfileChange:
                    logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): exit => yes");
                    return true;
            }

            if (
                (MobileProfile != null     && MobileProfile.Preference.HomeOpId     != OpcoSettings.Profile.OpcoData.PLMN ) ||
                (WebSessionsProfile != null && WebSessionsProfile.Preference.HomeOpId != OpcoSettings.Profile.OpcoData.PLMN ))
            {
                logger.Log(TraceLevel.Warning, "AreProfilesChanged(): exit => yes; wrong OPCO!");
                return true;
            }

            logger.Log(TraceLevel.Verbose, "AreProfilesChanged(): exit => no");
            return false;
        }

        /// <summary>
        /// Rebuilds connections when the profile selected for a connect differs from the current
        /// connection's profile; an identical reference leaves them untouched.
        /// </summary>
        private void UpdateOnProfileChanged(WwanConnectionProfile selectedProfile, bool isAction)
        {
            logger.Log(TraceLevel.Verbose, "ProfileChanged(): enter => isAction = {0}", isAction);
            var currentProfile = GetCurrentProfile();

            if (selectedProfile == currentProfile)
            {
                logger.Log(TraceLevel.Verbose, "ProfileChanged(): exit => yes");
                return;    
            }

            OnConnectionsChanged(isAction);
            logger.Log(TraceLevel.Verbose, "ProfileChanged(): exit => no");
        }

        /// <summary>
        /// Refreshes the profile of each existing slot from its preference; the mobile slot uses
        /// the normalized account type and the web-sessions slot uses WebSessions. Both are always
        /// refreshed, and the result is true when either changed.
        /// </summary>
        private Boolean UpdateProfiles()
        {
            logger.Log(TraceLevel.Verbose, "UpdateProfiles() : call");
            Boolean result = false;
            if (UpdateProfile(mobileConnection, MisaliaSettings.GetNormalizedAccountType()))
                result = true;

            if (UpdateProfile(webSessionsConnection, AccountType.WebSessions))
                result = true;

            return result;
        }

        /// <summary>
        /// Runs SetUpConnection for both slots; the value it returns is handed to
        /// ConnectionsChanged listeners by OnConnectionsChanged.
        /// </summary>
        private bool SetUpConnections(Boolean isAction)
        {
            Boolean return_Value = false;
			SetUpConnection(isAction, ref mobileConnection,         MisaliaSettings.GetNormalizedAccountType());
			return_Value = true;
			SetUpConnection(isAction, ref webSessionsConnection,    AccountType.WebSessions);
			return_Value = true;
			return return_Value;
        }

        /// <summary>
        /// Refreshes one connection's profile; an empty slot reports no change, and a replaced or
        /// dropped profile is written back to the connection.
        /// </summary>
        private Boolean UpdateProfile(WwanConnection con, AccountType accountType)
        {
            if (con == null)
                return false;

            var profile = (WwanConnectionProfile)con.Profile;
            if (UpdateProfile(ref profile, accountType))
            {
                con.Profile = profile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Brings a profile in line with the stored preference for the account type. A missing or
        /// unreadable preference drops any profile, and a different preference replaces it; each
        /// case returns true. Only a matching preference, or no preference and no profile, returns
        /// false.
        /// </summary>
        private Boolean UpdateProfile(ref WwanConnectionProfile profile, AccountType accountType)
        {
            logger.Log(TraceLevel.Verbose, "UpdateProfile(): enter AccountType={0};", accountType);
            ConnectionPreference preference = null;

            // A failure while reading the preference is handled like a missing preference.
            try
            {
                preference = ProfilesData.GetConnectionPreference(accountType);
            }
            catch (Exception)
            {

                preference = null;
            }
            
            if (preference == null)
            {
                if (profile == null)
                {
                    logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => preference = null; profile = null;");
                    return false;
                    
                }

                // The old profile is invalidated before it is dropped, so a connection still
                // holding it fails the IsValidObject check in ValidateConnection.
                profile.Invalidate();
                profile = null;

                logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => preference = null; profile set on null;");
                return true;
            }
            
            if (profile == null)
            {
                profile = new WwanConnectionProfile(preference.Name, preference.AutoConnectToVPN, preference.ReadCloned());
                logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => new profile = {0}", profile);
                return true;
            }

            // The static Equals call also covers a null preference on the existing profile.
            if (!Equals(profile.Preference, preference))
            {
                profile.Invalidate();

                profile = new WwanConnectionProfile(preference.Name, preference.AutoConnectToVPN, preference.ReadCloned());
                logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => switched profile = {0}", profile);
                return true;
            }

            logger.Log(TraceLevel.Verbose, "UpdateProfile(): exit => profile not changed");
            return false;

        }

        /// <summary>
        /// Brings one slot up to date: an invalid slot is removed first, a fresh profile is built
        /// from the stored preference, and with a preference present the slot is created when empty
        /// and then refreshed.
        /// </summary>
        private bool SetUpConnection(bool isAction, ref WwanConnection connection, AccountType accountType)
        {
            var methodTag = "SetUpConnection(): accountType:" + accountType + " return => ";
            // Validation may remove the connection and set the slot to null through the ref, which
            // lets AddConnection below create it again.
            ValidateConnection(isAction, ref connection);

            // Starting from null makes UpdateProfile build a new profile whenever a preference
            // exists, so that profile is used only if AddConnection creates the connection.
            var profile = (WwanConnectionProfile)null;
            UpdateProfile(ref profile, accountType);

            if (profile == null)
            {
                logger.Log(TraceLevel.Info, methodTag + "profile = null;");
                return false;
            }

            AddConnection(isAction, ref connection, profile);
            UpdateConnection(isAction, connection, profile);

            logger.Log(TraceLevel.Info, methodTag + "success");
            return false;
        }

        /// <summary>
        /// Refreshes an existing connection: it takes the network name, and the current connection
        /// gets the notifier's status and throughput while any other connection is set to
        /// Available.
        /// </summary>
        private bool UpdateConnection(bool isAction, WwanConnection connection, WwanConnectionProfile profile)
        {
            if (connection == null)
				return false;

            connection.Name = wwanNetworkName;

            var currentConnection	        = GetCurrentConnection();
			if (currentConnection == connection)
			{
                connection.Status           = WwanConnectionStatus;
                connection.Throughput       = wwanNetworkThroughput;
			}
			else
			{
			    logger.Log(TraceLevel.Info, "UpdateConnection(): not current; set on Available => {0}", connection);
			    connection.Status           = ConnectionStatus.Available;
			}

			// A connection that is no longer Connecting stops being the pending connect, for
			// example one set back to Available because another connection is now current.
			if (connectionConnecting != null && connectionConnecting == connection && connection.Status != ConnectionStatus.Connecting)
				connectionConnecting = null;

			// With isAction true, as during Connect, listeners get only the later
			// ConnectionsChanged and no per-connection update.
			if (! isAction)
				OnConnectionUpdated(connection);

			return true;
		}

        /// <summary>
        /// Creates a connection in an empty slot, but only while the network is known to be
        /// available; a filled slot or an unavailable or unknown network leaves the slot unchanged.
        /// </summary>
        private bool AddConnection(bool isAction, ref WwanConnection connection, WwanConnectionProfile profile) 
        {
            if (connection != null)
			{
				logger.Log(TraceLevel.Info, "AddConnection(): return => false: connection != null");
				return false;
			}

            if (!wwanNetworkAvailable.HasValue || !wwanNetworkAvailable.Value)
            {
				logger.Log(TraceLevel.Info, "AddConnection(): return => false: network not available");
				return false;
            }
            
			// The new connection starts as Available and keeps a reference to this manager and the
			// delegate handler.
			connection = new WwanConnection(this, wwanNetworkName, ConnectionStatus.Available, profile, delegateHandler);

			if (! isAction)
				OnConnectionAdded(connection);

			logger.Log(TraceLevel.Info, "AddConnection(): return => true");
			return true;
        }

        /// <summary>
        /// Removes a connection whose profile is missing or invalidated, or any connection while
        /// the network is unavailable or unknown; the slot is set to null through the ref.
        /// </summary>
        private void ValidateConnection(bool isAction, ref WwanConnection connection)
        {
            logger.Log(TraceLevel.Verbose, "ValidateConnection(): enter;");

            if (connection == null)
			{
				logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => connection = null;");
				return;
			}

            var profile = (WwanConnectionProfile)connection.Profile;
			// A connection with a bad profile is disconnected with UserCancel before it is
			// removed; losing the network removes it without a disconnect.
			if (profile == null || !profile.IsValidObject)
			{
			    connection.Disconnect(L0DisconnectReason.UserCancel);
				RemoveConnection(isAction, ref connection);

				logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => profile not valid; " +
															"connection removed;");
				return;
			}

			if (!wwanNetworkAvailable.HasValue || !wwanNetworkAvailable.Value)
			{
				RemoveConnection(isAction, ref connection);

				logger.Log(TraceLevel.Verbose, "ValidateConnection(): no NetworkAvailable; connection removed;");
			}

            logger.Log(TraceLevel.Verbose, "ValidateConnection(): exit => success;");
        }

        /// <summary>
        /// Invalidates a connection and empties whichever slot holds it, then raises
        /// ConnectionRemoved unless isAction is set.
        /// </summary>
        private void RemoveConnection(bool isAction, ref WwanConnection connection)
        {
            connection.Invalidate();
            // Kept before the slot is cleared, because callers pass a slot by ref, so clearing
            // mobileConnection or webSessionsConnection also turns connection into null.
            var removedConnection = connection;

            if (mobileConnection == connection)
            {
                mobileConnection = null;
				logger.Log(TraceLevel.Info, "RemoveConnection(): mobileConnection removed;");
            }
            else if(webSessionsConnection == connection)
            {
                webSessionsConnection = null;
                logger.Log(TraceLevel.Info, "RemoveConnection(): webSessionsConnection removed;");
            }
            else
            {
                logger.Log(TraceLevel.Warning, "RemoveConnection(): exit => connection not found;");
                return;
            }

			// Unlike the other events, ConnectionRemoved goes through SyncInvoke in
			// OnConnectionRemoved.
			if (!isAction)
				OnConnectionRemoved(removedConnection);

            connection = null;
		}

        #region logging
        /// <summary>
        /// Writes the full state dump at Info level after each state change.
        /// </summary>
        private void LogChange()
        {
            logger.Log(TraceLevel.Info, "Change => " + ToString());
        }
        #endregion

        #region events
        private void OnRoamingChanged()
        {
            LogChange();
            // A null roaming state is sent to listeners as false.
            delegateHandler.AsyncInvoke(RoamingChanged, (roaming == true));
        }

        /// <summary>
        /// Rebuilds both connection slots, then raises ConnectionsChanged with the value
        /// SetUpConnections returns; isAction suppresses the added, updated and removed events
        /// during the rebuild.
        /// </summary>
        private void OnConnectionsChanged(bool isAction)
        {
            logger.Log(TraceLevel.Info, "OnConnectionsChanged(): enter => " + isAction);

            var returnValue = SetUpConnections(isAction);
            LogChange();

            logger.Log(TraceLevel.Info, "OnConnectionsChanged(): exit => call ConnectionsChanged;");
            delegateHandler.AsyncInvoke(ConnectionsChanged, returnValue);
        }

        private void OnConnectionAdded(WwanConnection connection)
        {
			LogChange();
            delegateHandler.AsyncInvoke(ConnectionAdded, connection);
        }

        private void OnConnectionUpdated(WwanConnection connection)
        {
			LogChange();
            delegateHandler.AsyncInvoke(ConnectionUpdated, connection);
        }

        /// <summary>
        /// The only event raised through SyncInvoke rather than AsyncInvoke.
        /// </summary>
        private void OnConnectionRemoved(WwanConnection connection)
        {
            logger.Log(TraceLevel.Verbose, "OnConnectionRemoved(): enter;");

            LogChange();
            delegateHandler.SyncInvoke(ConnectionRemoved, connection);

            logger.Log(TraceLevel.Verbose, "OnConnectionRemoved(): exit;");          
        }

        /// <summary>
        /// requestedExternally is false when Connect starts the connect and true when the notifier
        /// reports one that this class did not start.
        /// </summary>
        private void OnActionConnecting(WwanConnection connection, Boolean requestedExternally)
        {
            LogChange();
            delegateHandler.AsyncInvoke(ActionConnecting, connection, requestedExternally);
        }

        /// <summary>
        /// requestedExternally is false when Disconnect starts the disconnect and true when
        /// HandleDisestablishing reports one that this class did not start.
        /// </summary>
        private void OnActionDisconnecting(WwanConnection connection, Boolean requestedExternally)
        {
            LogChange();
            delegateHandler.AsyncInvoke(ActionDisconnecting, connection, requestedExternally);
        }
        #endregion
        #endregion
    }
}
