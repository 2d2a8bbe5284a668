/*
 * Keeps the state of one mobile broadband link, based on network, roaming and throughput readings
 * from an IAbcNotifier and on connection and SIM settings. It maintains up to two connection
 * objects, one for the normalized account type and one for web sessions, and sends connect and
 * disconnect op codes to the mobile connection service. Notifier and settings events enter through
 * handlers that take synchronizationObject and funnel into one core Update. That Update refreshes
 * cached readings, applies connect and disconnect transitions, rebuilds profiles, settles the
 * active profile, reconciles both connections, and then either runs a queued connect or raises
 * events on background threads. Callers get the instance from GetObject and must call Initialize
 * with a notifier before connecting; Deinitialize unhooks it again.
 */
namespace Galrotro.BusinessLogic
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text;
	using System.Threading;

	using Galrotro.Base.Contracts;
	using Galrotro.Core.Contracts;
	using Galrotro.Data;
	using Galrotro.DataAccessor;
	using Galrotro.DeviceAccess.Contracts;
	using Galrotro.DeviceAccess.Factory;
	using Galrotro.LogEngine;
	using AccountType = Galrotro.Base.Contracts.AccountType;
	using Allowed = Galrotro.Data.Allowed;

	/// <summary>
	/// Single instance obtained through GetObject; the private constructor leaves it inert until
	/// Initialize supplies the notifier.
	/// </summary>
	internal class WwanAwareness
	{
		private static readonly object singletonLock = new object();
		private static WwanAwareness singleton = null;

		/// <summary>
		/// Source of readings and of the ChangedABC event. It is null before Initialize and after
		/// Deinitialize, which is why the adapter properties fall back to 0 and null.
		/// </summary>
		private IAbcNotifier wwanManager;

		/// <summary>
		/// SimChange is handled as a profile change and a SIM change, SimVerification only as a SIM
		/// change, and NoChange as neither.
		/// </summary>
		private enum EnvironmentChange
		{
			NoChange = 0,
			ProfileChange = 1,
			SimChange = 2,
			SimVerification = 3,
			OpcoChange = 4
		}

		/// <summary>
		/// Bit mask tested with &amp; in HandleNetworkChange; 255 sets the low eight bits, so a
		/// notification passes if any one of them is set.
		/// </summary>
		private const AbcNotifierChange WwanNetworkChange     = (AbcNotifierChange)255; //All Network Changes but no Roaming Changes.
		/// <summary>
		/// 256 is the single ninth bit, so HandleThroughputChange reacts only to notifications
		/// carrying that bit.
		/// </summary>
		private const AbcNotifierChange WwanThroughputChange  = (AbcNotifierChange)256; //All Throughput Changes.

		private bool isRoaming;
		private bool simVerified;
		/// <summary>
		/// Set once the own-number request step has run for a verified SIM; cleared when the SIM
		/// becomes unverified so a later verification repeats the step.
		/// </summary>
		private bool msisdnRetrieved;

		/// <summary>
		/// Cached notifier readings, reread in Update only on OpcoUpdated or AvailabilityChanged
		/// and copied onto connections by UpdateConnection.
		/// </summary>
		private bool                wwanNetworkAvailable;
		private string              wwanNetworkName;
		private ConnectionStatus    wwanNetworkStatus;          // Indicates whether the network connection is connected to a network, in the process of connecting, or not connected to a network.
		private ThroughputSample    wwanNetworkThroughput;

		/// <summary>
		/// Built by UpdateProfile and null when no preference fits the roaming state, the operator
		/// settings or the current SIM.
		/// </summary>
		private WwanConnectionProfile mobileProfile;       // the profile C=OpCoPreSelect is selected
		private WwanConnectionProfile webSessionsProfile;  // the profile C=OpCoPreferWebsessions is selected

		/// <summary>
		/// Only the connection whose Profile is this object receives the live status and
		/// throughput; may be null, and DetermineActiveConnection can restore it from the stored
		/// preference.
		/// </summary>
		private WwanConnectionProfile activeProfile;

		/// <summary>
		/// A slot holds a connection only while its profile is valid and the network is available;
		/// UpdateConnection drops and recreates it when the profile is replaced.
		/// </summary>
		private WwanConnection mobileConnection;
		private WwanConnection webSessionsConnection;

		/// <summary>
		/// A connect requested while a disconnect is still running; HandleDisestablished hands it
		/// back so Update can call Connect again.
		/// </summary>
		private WwanConnection connectionToEstablish;
		/// <summary>
		/// Connect in flight, set by Connect or, for connects started elsewhere, by
		/// HandleEstablishing; cleared on Connected, Disconnected, loss of network or a new
		/// disconnect.
		/// </summary>
		private WwanConnection connectionBeingEstablished;
		/// <summary>
		/// True from the start of a disconnect until Disconnected or loss of network; while true,
		/// Connect queues its request and Disconnect returns at once.
		/// </summary>
		private bool           connectionBeingDisestablished;

		public static Bearer Type
		{
			get
			{
				return Bearer.Wwan;
			}
		}

		public long NetworkAdapterIndex
		{
			get
			{
				if (wwanManager == null) return 0;

				return wwanManager.NetworkAdapterIndex;
			}
		}

		public System.Net.IPAddress Ip4Address
		{
			get
			{
				if (wwanManager == null) return null;

				return wwanManager.Ip4Address;
			}
		}

		/// <summary>
		/// Guards all connection and profile state; every handler, Connect and Disconnect take it,
		/// and Update expects it held. Monitor locks are reentrant, so Update can call Connect and
		/// Disconnect on the same thread.
		/// </summary>
		private readonly object synchronizationObject = new object();

		public event EventHandler<RoamingChangedEventArgs> RoamingChanged;

		public event EventHandler<WwanConnectionsChangedEventArgs> ConnectionsChanged;

		public event EventHandler<ConnectionAddedEventArgs> ConnectionAdded;

		public event EventHandler<ConnectionUpdatedEventArgs> ConnectionUpdated;

		public event EventHandler<ConnectionRemovedEventArgs> ConnectionRemoved;

		public event EventHandler<ActionConnectingEventArgs> ActionConnecting;

		public event EventHandler<ActionDisconnectingEventArgs> ActionDisconnecting;

		/// <summary>
		/// Creates the instance on the first call under singletonLock, so concurrent first callers
		/// share one object.
		/// </summary>
		public static WwanAwareness GetObject()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new WwanAwareness();
				}
				return singleton;
			}
		}

		private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ServiceLogger, "Wwa");

		/// <summary>
		/// Start time for the connect-duration log; only Connect sets it, so for a connect started
		/// elsewhere the logged time counts from the last Connect call or from construction.
		/// </summary>
		private DateTime dtConnectBegin = DateTime.Now;

		private WwanAwareness()
		{
			isRoaming = false;
			
			simVerified = false;
			msisdnRetrieved = false;

			wwanNetworkAvailable    = false;
			wwanNetworkName         = string.Empty;
			wwanNetworkStatus       = default(ConnectionStatus);
			// Gives the throughput sample a timestamp before the first real sample arrives.
			wwanNetworkThroughput.Timestamp = Galrotro.Base.Contracts.TickProvider.GetTickCount();
		    IsInitialized = false;
		}

		/// <summary>
		/// Stores the notifier, then under the lock builds the profiles and reads the SIM
		/// verification state before subscribing. Because wwanNetworkAvailable is still false,
		/// UpdateConnection creates no connection here; the first availability notification does
		/// that.
		/// </summary>
		internal void Initialize(IAbcNotifier wwanManager)
		{
			this.wwanManager = wwanManager;

			lock (synchronizationObject)
			{
				Update(EnvironmentChange.ProfileChange);
				Update(EnvironmentChange.SimVerification);
			}

			// Subscribing after the initial Update means every later notification finds the
			// profiles already built.
			RegisterListeners();

		    IsInitialized = true;
			logger.Log(TraceLevel.Verbose, "Initialize(): is initialized");
		}

        private bool IsInitialized { get; set; }

		/// <summary>
		/// Unhooks the listeners first, then Update(null, false) clears the active profile.
		/// Connections whose profiles are still valid stay in their slots but get status
		/// Disconnected, since their profile is no longer active. Errors are logged and not
		/// rethrown; a failure before the reset leaves IsInitialized true.
		/// </summary>
		internal void Deinitialize()
		{
			 if (!IsInitialized)
			{
                logger.Log(TraceLevel.Warning, "Deinitialize(): is not initialized");
				return;
			}

			try
			{
				DeregisterListeners();

			    lock (synchronizationObject)
			    {
			        Update(null, false);
			    }

			    wwanManager = null;
			    IsInitialized = false;

			    logger.Log(TraceLevel.Verbose, "Deinitialize(): is deinitialized");
			}
			catch (Exception ex)
			{
                logger.Log(TraceLevel.Error, "Deinitialize(): " + ex.ToString());
			}
		}

		/// <summary>
		/// Returns a fresh list holding the mobile connection, then the web-sessions connection,
		/// skipping nulls, so it has zero to two entries; it reads the fields without taking the
		/// lock.
		/// </summary>
		public List<IConnection> GetConnections()
		{
			var nc = new List<IConnection>();

			if (mobileConnection != null)
				nc.Add(mobileConnection);

			if (webSessionsConnection != null)
				nc.Add(webSessionsConnection);

			return nc;
		}

		/// <summary>
		/// Makes the connection's profile active and asks the service to connect. Trace: with A
		/// connected and B requested, Update(B's profile, true) makes B active, and
		/// UpdateConnection sees that A's profile is no longer active and calls Disconnect, which
		/// sets connectionBeingDisestablished; B is then parked in connectionToEstablish. When
		/// Disconnected arrives, HandleDisestablished returns B and Update calls Connect(B) again.
		/// </summary>
		internal void Connect(WwanConnection connection)
		{
			dtConnectBegin = DateTime.Now;
			logger.Log(TraceLevel.Verbose, "Connect {0}", connection);
			var connectionProfile = (WwanConnectionProfile)connection.Profile;
			AccountType account = connectionProfile.Preference.Account;

			lock (synchronizationObject)
			{
				// A repeated request for a connection that is already in flight or already queued
				// is ignored.
				if ((connectionBeingEstablished != null && connection.Equals(connectionBeingEstablished)) ||
					(connectionToEstablish != null && connection.Equals(connectionToEstablish)))
				{
					return;
				}

				// With isAction true, Update raises no connection events and makes the profile
				// active only if it is valid.
				Update(connectionProfile, true);

				if (connectionBeingDisestablished)
				{
					connectionToEstablish = connection;
					return;
				}

				connectionToEstablish = null;
				connectionBeingEstablished = connection;

				// The account is written to the GUI settings before the connect is started.
				MisaliaSettings.Profile.Gui.CurrentAccount = account;
                logger.Log(TraceLevel.Verbose, "Connect account {0}", account);

			    // requestedExternally is false because this connect came through Connect.
			    OnActionConnecting(connection, false);
                var serviceManager = DeviceAccessFactory.GetInstanceOf<IMobileConnectionServices>();
                // Signal carries the op code to the mobile connection service; BeginCall gets a
                // null callback, so the result is not awaited here.
                var signal = new Signal(serviceManager, OpCode.Connect);
                signal.BeginCall(null, signal);
			}
		}

		/// <summary>
		/// Ignored when a disconnect is already running, when nothing is connected or being
		/// connected, or when the given connection is neither connected nor the one being
		/// connected. Otherwise it cancels the pending connect, marks the disconnect and sends an
		/// op code chosen from the connection's DisconnectReason.
		/// </summary>
		internal void Disconnect(WwanConnection connection)
		{
			lock (synchronizationObject)
			{
				if (connectionBeingDisestablished)
				{
					return;
				}

				if (wwanNetworkStatus != ConnectionStatus.Connected && connectionBeingEstablished == null)
				{
					return;
				}

				if (connection.Status != ConnectionStatus.Connected)
				{
					if (connectionBeingEstablished == null || !connection.Equals(connectionBeingEstablished))
					{
						return;
					}
				}

				connectionBeingEstablished = null;
				connectionBeingDisestablished = true;

				OnActionDisconnecting(connection, false);

			    OpCode opCode;
                // CloseBrowser, ChkForActiveCall and RoamingChange have their own op codes; any
                // other reason, including ProfileChange from UpdateConnection, sends plain
                // Disconnect.
                switch (connection.DisconnectReason)
                {
                    case DisconnectReason.CloseBrowser:
                        opCode = OpCode.DisconnectOnCloseBrowserBy3GBindingRules;
                        break;
                    case DisconnectReason.ChkForActiveCall:
                        opCode = OpCode.DisconnectOnChkForActiveCallBy3GBindingRules;
                        break;
                    case DisconnectReason.RoamingChange:
                        opCode = OpCode.DisconnectOnRoamingChangeBy3GBindingRules;
                        break;
                    default:
                        opCode = OpCode.Disconnect;
                        break;
                }
                // Reset so that a later disconnect of this connection sends plain Disconnect
                // unless a reason is set again.
                connection.DisconnectReason = DisconnectReason.UserRequested;

                var serviceManager = DeviceAccessFactory.GetInstanceOf<IMobileConnectionServices>();
                var signal = new Signal(serviceManager, opCode);
                signal.BeginCall(null, signal);
			}
		}

		/// <summary>
		/// Both notifier handlers hang on the same ChangedABC event, and each filters by its own
		/// mask.
		/// </summary>
		private void RegisterListeners()
		{
			MisaliaSettings.Profile.ConnectionData.PropertyChanged += ProfilesChanged;
			MisaliaSettings.Profile.Sims.PropertyChanged += SimChanged;

			wwanManager.ChangedABC += HandleThroughputChange;
			wwanManager.ChangedABC += HandleNetworkChange;
		}

		private void DeregisterListeners()
		{
			MisaliaSettings.Profile.ConnectionData.PropertyChanged -= ProfilesChanged;
			MisaliaSettings.Profile.Sims.PropertyChanged -= SimChanged;

			wwanManager.ChangedABC -= HandleThroughputChange;
			wwanManager.ChangedABC -= HandleNetworkChange;
		}

		/// <summary>
		/// Losing the network drops any queued connect and clears both in-flight markers, so no
		/// automatic reconnect follows.
		/// </summary>
		private void HandleNotAvailable()
		{
			lock (synchronizationObject)
			{
				connectionToEstablish = null;
				connectionBeingEstablished = null;
				connectionBeingDisestablished = false;
			}
		}

		/// <summary>
		/// A Disconnecting notification that follows this class's own Disconnect finds the flag set
		/// and returns. Otherwise the disconnect came from elsewhere, so the active connection is
		/// looked up, marked and announced with requestedExternally true. If no connection matches,
		/// the flag is still set but no event is raised.
		/// </summary>
		private void HandleDisestablishing()
		{
			WwanConnection connectionBeingDisconnected;
			lock (synchronizationObject)
			{
				if (connectionBeingDisestablished) return;

				connectionBeingDisconnected = DetermineActiveConnection();
				connectionBeingEstablished = null;
				connectionBeingDisestablished = true;
			}

			if (connectionBeingDisconnected == null) return;

			OnActionDisconnecting(connectionBeingDisconnected, true);
		}

		/// <summary>
		/// Clears both in-flight markers and returns, then forgets, the connection queued by
		/// Connect; null when nothing was queued.
		/// </summary>
		private WwanConnection HandleDisestablished()
		{
			lock (synchronizationObject)
			{
				connectionBeingEstablished = null;
				connectionBeingDisestablished = false;

				if (connectionToEstablish != null)
				{
					WwanConnection result = connectionToEstablish;
					connectionToEstablish = null;
					return result;
				}

				return null;
			}
		}

		/// <summary>
		/// Counterpart of HandleDisestablishing for connects: a connect started by Connect has
		/// already set connectionBeingEstablished and is skipped. A connect started elsewhere
		/// cancels any queued request and raises ActionConnecting with requestedExternally true.
		/// </summary>
		private void HandleEstablishing()
		{
			WwanConnection connectionBeingConnected;
			lock (synchronizationObject)
			{
				if (connectionBeingEstablished != null) return;

				connectionBeingConnected = DetermineActiveConnection();
				connectionToEstablish = null;
				connectionBeingEstablished = connectionBeingConnected;
				connectionBeingDisestablished = false;
			}

			if (connectionBeingConnected == null) return;

			OnActionConnecting(connectionBeingConnected, true);
		}

		/// <summary>
		/// Clears only the in-flight marker; status reaches the connection through
		/// UpdateConnection.
		/// </summary>
		private void HandleEstablished()
		{
			lock (synchronizationObject)
			{
				connectionBeingEstablished = null;
			}
		}

		/// <summary>
		/// Filters by WwanNetworkChange and updates state under the lock, then logs the connect
		/// duration outside it.
		/// </summary>
		private void HandleNetworkChange(object sender, AbcNotifierEventArgs e)
		{
			if (((int)e.Change & (int)WwanNetworkChange) == 0) return;

			lock (synchronizationObject)
			{
				Update(e.Change);
			}

		    LogConnectDuration(e);
		}

	    private void LogConnectDuration(AbcNotifierEventArgs e)
	    {
	        if ((e.Change & AbcNotifierChange.Connected) != 0)
	        {
				logger.Log(TraceLevel.Info, "WWAN time needed for connect: => " +
							(DateTime.Now - dtConnectBegin).ToString());
	        }
	    }

	    /// <summary>
	    /// Stores every throughput sample but copies it only onto the active profile's connection.
	    /// With no active profile it returns before DetermineActiveConnection could restore one.
	    /// </summary>
	    private void HandleThroughputChange(object sender, AbcNotifierEventArgs e)
		{
			if (((int)e.Change & (int)WwanThroughputChange) == 0) return;

			lock (synchronizationObject)
			{
				wwanNetworkThroughput = wwanManager.NetworkThroughput;
				if (activeProfile == null) return;

				var connection = DetermineActiveConnection();
				if (connection == null)
				{
                    logger.Log(TraceLevel.Error, "No connection although there is an active profile.");
					return;
				}

				connection.Throughput = wwanNetworkThroughput;
			}
		}

		private void HandleErrors(object sender, AbcNotifierEventArgs e)
		{
			if (((int)e.Change & (int)WwanThroughputChange) == 0) return;

			lock (synchronizationObject)
			{
			}
		}

		/// <summary>
		/// Any property change on the connection data rebuilds the profiles.
		/// </summary>
		private void ProfilesChanged(object sender, EventArgs e)
		{
			lock (synchronizationObject)
			{
				Update(EnvironmentChange.ProfileChange);
			}
		}

		/// <summary>
		/// A new current SIM rebuilds the profiles and rereads verification, and a verification
		/// change only rereads verification; other property names are ignored.
		/// </summary>
		private void SimChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			lock (synchronizationObject)
			{
				if (e.PropertyName == "IsCurrent")
                {
                    Update(EnvironmentChange.SimChange);
                } 
                else if (e.PropertyName == "CurrentIsVerified")
				{
					Update(EnvironmentChange.SimVerification);
				}
			}
		}

		/// <summary>
		/// Passes the current active profile as the selection, so a network notification changes
		/// the selection only through the Disconnected path.
		/// </summary>
		internal void Update(AbcNotifierChange networkChange)
		{
			Update(networkChange, EnvironmentChange.NoChange, activeProfile, false);

			return;
		}

        private void Update(EnvironmentChange environmentChange)
		{
			Update(0, environmentChange, activeProfile, false);

			return;
		}

		/// <summary>
		/// Used by Connect with isAction true and by Deinitialize with null to drop the active
		/// profile.
		/// </summary>
		private void Update(WwanConnectionProfile selectedProfile, bool isAction)
		{
			Update(0, EnvironmentChange.NoChange, selectedProfile, isAction);

			return;
		}

		/// <summary>
		/// Runs one pass in a fixed order: decode the flags, refresh cached readings, apply
		/// transitions, rebuild profiles, settle the active profile, reconcile both connections,
		/// handle the SIM and own-number request, then run a queued connect or raise events. The
		/// caller must hold synchronizationObject.
		/// </summary>
		private void Update(AbcNotifierChange networkChange, EnvironmentChange environmentChange, WwanConnectionProfile selectedProfile, bool isAction)
		{
			// Holds the connection that HandleDisestablished hands back; inside this method the
			// name hides the bool field.
			WwanConnection connectionBeingDisestablished = null;
			
			bool networkChanged   = false;
			bool roamingChanged   = false;
			bool profilesChanged  = false;
			bool connectionsChanged = false;
			bool simChanged = false;
			bool connectionAdded = false;

			logger.Log(TraceLevel.Verbose, "Update(): enter; networkChange:{0}; environmentChange:{1}; selectedProfile{2}; isAction{3}",
				networkChange, environmentChange, selectedProfile, isAction);

			if (((int)networkChange & (int)AbcNotifierChange.OpcoUpdated) != 0 ||
				((int)networkChange & (int)AbcNotifierChange.AvailabilityChanged)       != 0)
			{
				networkChanged   = true;
			}

			if (((int)networkChange & (int)AbcNotifierChange.RoamingChanged) != 0)
			{
				roamingChanged   = true;
			}

			// Case environmentChange:
			switch (environmentChange)
			{
				case EnvironmentChange.ProfileChange:
				case EnvironmentChange.SimChange:
				case EnvironmentChange.OpcoChange:
					profilesChanged = true;
					if(environmentChange == EnvironmentChange.SimChange)
					{
						simChanged = true;
					}
					break;

				case EnvironmentChange.SimVerification:
					simChanged = true;
					break;

				case EnvironmentChange.NoChange:
					// do nothing and break
					break;
			}

			// A profile built for a home operator other than the current OpcoData PLMN forces a
			// profile rebuild on any kind of call.
			if (mobileProfile     != null && mobileProfile.Preference.HomeOpId     != OpcoSettings.Profile.OpcoData.PLMN ||
				webSessionsProfile != null && webSessionsProfile.Preference.HomeOpId != OpcoSettings.Profile.OpcoData.PLMN )
			{
				// Wrong OpCo: treat the profiles as changed
				logger.Log(TraceLevel.Verbose, "Wrong OPCO!");
				profilesChanged = true;
			}

			// Update the private fields:
			if (networkChanged)
			{
				// Other notification kinds keep the previously cached values.
				wwanNetworkAvailable = wwanManager.NetworkAvailability;
				wwanNetworkStatus    = wwanManager.NetworkStatus;
				wwanNetworkName      = wwanManager.NetworkName;
			}

			if (roamingChanged)
			{
				isRoaming = wwanManager.Roaming;
			}

			// Process network change:
			if (((int)networkChange & (int)AbcNotifierChange.AvailabilityChanged) != 0 && !wwanNetworkAvailable)
			{
				// If one notification carries several transition bits, they are applied in the
				// order written: unavailability, Disconnecting, Disconnected, Connecting,
				// Connected.
				HandleNotAvailable();
			}

			if (((int)networkChange & (int)AbcNotifierChange.Disconnecting) != 0)
			{
				HandleDisestablishing();
			}

			if (((int)networkChange & (int)AbcNotifierChange.Disconnected) != 0)
			{
				// A queued connect turns this pass into an action, which suppresses events and
				// calls Connect at the end; with nothing queued the selection becomes null, so
				// activeProfile is cleared below.
				connectionBeingDisestablished = HandleDisestablished();
				if (connectionBeingDisestablished != null)
				{
					isAction = true;
				}
				else
				{
					selectedProfile = null;
				}
			}

			if (((int)networkChange & (int) AbcNotifierChange.Connecting) != 0)
			{
				HandleEstablishing();
			}

			if (((int)networkChange & (int)AbcNotifierChange.Connected) != 0)
			{
				HandleEstablished();
			}

			// regard  CHANGE if activeProfile has been CHANGED (may be 'null' to 'xy' or 'xy' to 'null' or 'ab' to 'xy')
			connectionsChanged = networkChanged || (selectedProfile != activeProfile);

			if (roamingChanged || profilesChanged)
			{
				logger.Log(TraceLevel.Verbose, "roamingChanged {0}, profilesChanged {1}, ", roamingChanged, profilesChanged);

				// A rebuilt profile forces the connections to be reconciled. If the old profile
				// was active, UpdateProfile clears activeProfile, and if the invalidated selection
				// no longer reports IsValidObject, activeProfile stays null below.
				if (UpdateProfile(ref mobileProfile, MisaliaSettings.GetNormalizedAccountType()))
				{
					connectionsChanged = true;
				}

				if (UpdateProfile(ref webSessionsProfile, AccountType.WebSessions))
				{
					connectionsChanged = true;
				}
			}

			if (connectionsChanged)
			{
				// There may be the following cases:
				// - user/application has submitted a different profile
				// - the current profile is confirmed as valid and to be used
				// - there is no valid profile (no network etc.)
				// - the current profile is gone (due to a removed OpCo) ... an then the selectedProfile is 'null'
				if (selectedProfile == null || selectedProfile.IsValidObject)
				{
					// An invalid non-null selection leaves activeProfile unchanged; a new valid
					// one is also saved as the connection preference, which
					// DetermineActiveConnection can read back.
					if (selectedProfile != activeProfile)
					{
						if (selectedProfile != null)
						{
							logger.Log(TraceLevel.Info, "Activate WwanConnectionProfile {0}", selectedProfile.Name);
							ProfilesData.SetConnectionPreference(selectedProfile.Preference);
						}
						activeProfile = selectedProfile;
					}
				}

				// Both slots are reconciled even if only one profile changed; connectionAdded is
				// true if either slot got a new connection.
				if (UpdateConnection(isAction, ref this.mobileConnection, mobileProfile))
				{
					connectionAdded = true;
				}

				if (UpdateConnection(isAction, ref this.webSessionsConnection, webSessionsProfile))
				{
					connectionAdded = true;
				}
			}

			if (simChanged)
			{
				// Rereading verification on every SIM change lets an unverified SIM reset
				// msisdnRetrieved.
				simVerified = MisaliaSettings.Profile.Sims.CurrentIsVerified;
				if (!simVerified)
				{
					msisdnRetrieved = false;
				}
			}

			// once we have a verified SIM and the network is available we request our MSISDN
			// if there is no WWAN connection profile we don't request the MSISDN
			if (simVerified && !msisdnRetrieved && (mobileProfile != null || webSessionsProfile != null))
			{
				// The step counts as done only once the network is available. It sends the
				// own-number request only when the current SIM has no stored number, but marks
				// itself done either way, so it is not repeated while the SIM stays verified.
				if (wwanNetworkAvailable)
				{
					SimCard sim = MisaliaSettings.Profile.Sims.Current;
					if(sim != null && String.IsNullOrEmpty(sim.OwnNumber))
					{
						OpcoSettings.Profile.OwnNumber.Send();
					}

					msisdnRetrieved = true;
				}
			}

			// An action pass raises no collection or roaming events; its only follow-up is the
			// queued connect.
			if (isAction)
			{
				if (connectionBeingDisestablished != null)
				{
				    logger.Log(TraceLevel.Verbose, "Update Calls Connect {0}", connectionBeingDisestablished);
					Connect(connectionBeingDisestablished);
				}
			}
			else
			{
				if (connectionsChanged)
				{
					OnConnectionsChanged(connectionAdded);
				}
	
				if (roamingChanged)
				{
					OnRoamingChanged();
				}
			}
		}

		/// <summary>
		/// With activeProfile null, adopts whichever profile holds the stored connection preference
		/// (compared with ==), assigning activeProfile as a side effect. It then returns the
		/// connection built on the active profile, checking mobile first, or null if neither
		/// matches.
		/// </summary>
		private WwanConnection DetermineActiveConnection()
		{
			if (activeProfile == null)
			{
				ConnectionPreference preference = ProfilesData.GetConnectionPreference();

				if (mobileProfile != null && preference == mobileProfile.Preference)
				{
					activeProfile = mobileProfile;
				}
				else if (webSessionsProfile != null && preference == webSessionsProfile.Preference)
				{
					activeProfile = webSessionsProfile;
				}
			}

			if (mobileConnection != null && mobileConnection.Profile == activeProfile)
			{
				return mobileConnection;
			}

			if (webSessionsConnection != null && webSessionsConnection.Profile == activeProfile)
			{
				return webSessionsConnection;
			}

			return null;
		}

		/// <summary>
		/// Builds the profile that the current settings call for and, if it differs from the stored
		/// one, invalidates the old one and stores the new one. Returns true on any replacement,
		/// including from or to null.
		/// </summary>
		private bool UpdateProfile(ref WwanConnectionProfile profile, AccountType accountType)
		{
			bool changed = false;
			WwanConnectionProfile wwanProfile = null;

			ConnectionPreference preference = null;

			// Determine the AllowedState value to use.
			Allowed allowed = isRoaming ? Allowed.IfRoaming : Allowed.IfNotRoaming;

			// A web-sessions preference is looked up only when the operator settings offer web
			// sessions; other account types are always looked up.
			if (accountType != AccountType.WebSessions ||
				OpcoSettings.Profile.HasWebSession)
			{
				preference = ProfilesData.GetConnectionPreference(accountType);
			}

			// Create profile:
			if (preference != null)
			{
				// Always and Never pass in any roaming state; other values must match it, so
				// IfRoaming while isRoaming is false yields no profile.
				if (preference.UseWebSession == Allowed.Always ||
					preference.UseWebSession == Allowed.Never  ||
					preference.UseWebSession == allowed)
				{
					wwanProfile = new WwanConnectionProfile( this, preference.Name, preference.AutoConnectToVPN, preference.ReadCloned());
				}

				// make sure to adjust the PLMN we use in case of OpCo chnages (which may occur during the
				// application's runtime)
				SimCard sim = MisaliaSettings.Profile.Sims.Current;
				// A profile whose home operator differs from the current SIM's is discarded; with
				// no current SIM this check is skipped.
				if (sim != null && wwanProfile != null && wwanProfile.Preference.HomeOpId != sim.HomeOpId)
				{
					wwanProfile = null;
				}
			}

			// Changed when exactly one of the old and new profiles is null, or when both exist
			// with preferences that are not Equal. If the preferences are equal, the old profile
			// object stays and the new one is dropped.
			if ((profile == null) != (wwanProfile == null) || profile != null && !Equals(profile.Preference, wwanProfile.Preference))
			{
				changed = true;
			}

			if (changed)
			{
				var sb = new StringBuilder();
				sb.AppendFormat("WwanConnectionProfile change for {0}: ", accountType);
				if (profile != null)
				{
					sb.Append("invalidate profile");
					// Invalidating the old profile lets UpdateConnection recognize and drop the
					// connection built on it.
					profile.Invalidate();
					if (profile == activeProfile)
					{
						activeProfile = null;
					}
				}

				if (wwanProfile != null)
				{
					if (profile != null)
					{
						sb.Append(", ");
					}
					sb.Append("use new profile");
				}

				profile = wwanProfile;

				logger.Log(TraceLevel.Info, sb.ToString());
			}

			return changed;
		}

		/// <summary>
		/// Reconciles one connection slot with its profile and returns true only when a new
		/// connection is created; removals and updates return false.
		/// </summary>
		private bool UpdateConnection(bool isAction, ref WwanConnection connection, WwanConnectionProfile profile)
		{
			bool changed = false;
			if (connection != null)
			{
				var csp = (WwanConnectionProfile)connection.Profile;
				// The connection is disconnected with reason ProfileChange when its profile is
				// invalid or another profile is active; Disconnect returns early unless this
				// connection is connected or being connected.
				if (!csp.IsValidObject || activeProfile != null && csp != activeProfile)
				{
					logger.Log(TraceLevel.Info, "WwanConnection {0} disconnected due to profile change", csp.Name);
					connection.DisconnectReason = DisconnectReason.ProfileChange;
                    Disconnect(connection);
				}

				// An invalid profile or no network drops the connection and empties the slot,
				// raising the removal event only outside an action. Example: after UpdateProfile
				// replaces the mobile profile, the old connection fails this check, and if the
				// network is available a new connection is built for the new profile in the same
				// call.
				if (!csp.IsValidObject || !wwanNetworkAvailable)
				{
					var sb = new StringBuilder();
					sb.AppendFormat("WwanConnection {0} invalidated: ", connection.Name);
					if (!csp.IsValidObject)
					{
						sb.Append("profile invalid");
					}
					else
					{
						sb.Append("no network available");
					}

					logger.Log(TraceLevel.Info, sb.ToString());
					connection.Invalidate();
					if (!isAction)
					{
						OnConnectionRemoved(connection);
					}
					connection = null;
				}
			}

			if (profile != null)
			{
				// New connections start Disconnected and take the network name; without a network
				// none is created.
				if (connection == null && wwanNetworkAvailable)
				{
					connection = new WwanConnection(this, wwanNetworkName, ConnectionStatus.Disconnected, profile);
					logger.Log(TraceLevel.Info, "New WwanConnection {0} created", connection.Name);
					changed = true;
					if (!isAction)
					{
						OnConnectionAdded(connection);
					}
				}
				else if (connection != null)
				{
					connection.Name = wwanNetworkName;
					// Only the active profile's connection shows the live status and throughput;
					// the other connection shows Disconnected.
					if (profile == activeProfile)
					{
						connection.Status     = wwanNetworkStatus;
						connection.Throughput = wwanNetworkThroughput;
					}
					else
					{
						connection.Status     = ConnectionStatus.Disconnected;
					}
					logger.Log(TraceLevel.Info, "WwanConnection {0} updated: Status={1}, Throughput={2}",
							connection.Name, connection.Status, connection.Throughput);

					if (!isAction)
					{
						OnConnectionUpdated(connection);
					}
				}
			}

			return changed;
		}

		/// <summary>
		/// Captures isRoaming now, then raises RoamingChanged on a new background thread that
		/// carries the caller's cultures. Handlers therefore run outside the lock, and events
		/// raised this way have no guaranteed order.
		/// </summary>
		private void OnRoamingChanged()
		{
            var eventArgs = new RoamingChangedEventArgs(isRoaming);
            var roamingChangedThread = new Thread(RaiseRoamingChanged) { Name = "WWRC", IsBackground = true,
                       CurrentCulture = Thread.CurrentThread.CurrentCulture,
                       CurrentUICulture = Thread.CurrentThread.CurrentUICulture };
            roamingChangedThread.Start(eventArgs);
		}

        private void RaiseRoamingChanged(object eventArgs)
        {
            try
            {
                if (RoamingChanged == null) { return; }
                RoamingChanged(this, (RoamingChangedEventArgs)eventArgs);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

      private void OnConnectionsChanged(bool connectionAdded)
      {
         // The connection list is taken at this moment, before the background thread starts.
         List<IConnection> connections = GetConnections();
         var eventArgs = new WwanConnectionsChangedEventArgs(connections,connectionAdded);
         var connectionsChangedThread = new Thread(RaiseConnectionsChanged)
         {
            Name = "WWCC",
            IsBackground = true,
            CurrentCulture = Thread.CurrentThread.CurrentCulture,
            CurrentUICulture = Thread.CurrentThread.CurrentUICulture
         };
         connectionsChangedThread.Start(eventArgs);
      }

      /// <summary>
      /// Raise the WWAN connection change event
      /// </summary>
      /// <param name="eventArgs">Changed event arguments</param>
      private void RaiseConnectionsChanged(object eventArgs)
      {
         try
         {
            if (ConnectionsChanged == null)
            {
					logger.Log(TraceLevel.Info, "RaiseConnectionsChanged(): exit; ConnectionsChanged has no listner!");

				return;
            }
            ConnectionsChanged(this, (WwanConnectionsChangedEventArgs)eventArgs);
         }
         catch (Exception ex)
         {
            logger.Log(TraceLevel.Error, "RaiseConnectionsChanged(): {0}", ex.ToString());
         }
      }

		/// <summary>
		/// Arguments are built on the calling thread, and the handler runs on a named background
		/// thread.
		/// </summary>
		private void OnConnectionAdded(WwanConnection connection)
		{
            var eventArgs = new ConnectionAddedEventArgs(connection);
            var connectionAddedThread = new Thread(RaiseConnectionAdded) { Name = "WWCA", IsBackground = true,
                       CurrentCulture = Thread.CurrentThread.CurrentCulture,
                       CurrentUICulture = Thread.CurrentThread.CurrentUICulture };
            connectionAddedThread.Start(eventArgs);
		}

        /// <summary>
        /// Handler exceptions are caught and logged here because nothing else waits on this thread.
        /// </summary>
        private void RaiseConnectionAdded(object eventArgs)
        {
            try
            {
                if (ConnectionAdded == null) { return; }
                ConnectionAdded(this, (ConnectionAddedEventArgs)eventArgs);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

		private void OnConnectionUpdated(WwanConnection connection)
		{
            var eventArgs = new ConnectionUpdatedEventArgs(connection);
            var connectionUpdatedThread = new Thread(RaiseConnectionUpdated) { Name = "WWCU", IsBackground = true,
                       CurrentCulture = Thread.CurrentThread.CurrentCulture,
                       CurrentUICulture = Thread.CurrentThread.CurrentUICulture };
            connectionUpdatedThread.Start(eventArgs);
		}

        private void RaiseConnectionUpdated(object eventArgs)
        {
            try
            {
                if (ConnectionUpdated == null) { return; }
                ConnectionUpdated(this, (ConnectionUpdatedEventArgs)eventArgs);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

		private void OnConnectionRemoved(WwanConnection connection)
		{
            var eventArgs = new ConnectionRemovedEventArgs(connection);
            var connectionRemovedThread = new Thread(RaiseConnectionRemoved) { Name = "WWCR", IsBackground = true,
                       CurrentCulture = Thread.CurrentThread.CurrentCulture,
                       CurrentUICulture = Thread.CurrentThread.CurrentUICulture };
            connectionRemovedThread.Start(eventArgs);
		}

        private void RaiseConnectionRemoved(object eventArgs)
        {
            try
            {
                if (ConnectionRemoved == null) { return; }
                ConnectionRemoved(this, (ConnectionRemovedEventArgs)eventArgs);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

		/// <summary>
		/// requestedExternally is false when called from Connect and true when called from
		/// HandleEstablishing.
		/// </summary>
		private void OnActionConnecting(WwanConnection connection, bool requestedExternally)
		{
            var eventArgs = new ActionConnectingEventArgs(connection, requestedExternally);
            var actionConnectingThread = new Thread(RaiseActionConnecting) { Name = "WWAC", IsBackground = true,
                       CurrentCulture = Thread.CurrentThread.CurrentCulture,
                       CurrentUICulture = Thread.CurrentThread.CurrentUICulture };
            actionConnectingThread.Start(eventArgs);
		}

        private void RaiseActionConnecting(object eventArgs)
        {
            try
            {
                if (ActionConnecting == null) { return; }
                ActionConnecting(this, (ActionConnectingEventArgs)eventArgs);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

		/// <summary>
		/// requestedExternally is false when called from Disconnect and true when called from
		/// HandleDisestablishing.
		/// </summary>
		private void OnActionDisconnecting(WwanConnection connection, bool requestedExternally)
		{
            var eventArgs = new ActionDisconnectingEventArgs(connection, requestedExternally);
            var actionConnectingThread = new Thread(RaiseActionDisconnecting) { Name = "WWAD", IsBackground = true,
                       CurrentCulture = Thread.CurrentThread.CurrentCulture,
                       CurrentUICulture = Thread.CurrentThread.CurrentUICulture };
            actionConnectingThread.Start(eventArgs);
		}

        private void RaiseActionDisconnecting(object eventArgs)
        {
            try
            {
                if (ActionDisconnecting == null) { return; }
                ActionDisconnecting(this, (ActionDisconnectingEventArgs)eventArgs);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }
}
}
