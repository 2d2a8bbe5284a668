/*
 * Turns WWAN modem events into a single view of network availability, operator name, connection
 * status, roaming and byte throughput, and reports each batch of changes to ChangedABC subscribers
 * as a set of AbcNotifierChange flags. Initialize must run first. It stores the modem, the SDK and
 * the connection services, and hooks the SDK's Starting and Stopped events, which add and remove
 * the modem and permission handlers. A Disconnected event is not applied at once but held on a
 * 4000 ms one-shot timer. The next modem event either applies that pending disconnect first
 * (catch-up) or discards it.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

namespace Galrotro.DeviceAccess.Obridex
{
	class AbcNotifier : IAbcNotifier
	{
		/// <summary>
		/// Milliseconds a Disconnected event waits before DelayedDisestablishedStateChange applies
		/// it.
		/// </summary>
		const int disestablishedDelay = 4000;

		static readonly Object singletonLock = new Object();
		static AbcNotifier singleton = null;

		event EventHandler<AbcNotifierEventArgs> ab;

		Logger logger;

		MWan mwan;
		WanSdk sdk;
		ObraTo cs;

		/// <summary>
		/// Set when the modem reported a usable network (NetworkAvailable or Connected),
		/// independent of the connect permission. Disestablished and ConnectProhibitedWatcher
		/// combine it with connectProhibited to recompute availability.
		/// </summary>
		bool m3NetworkAvailable;
		bool connectProhibited;
		bool devicePresent;
		Timer disestablishedTimer;
		/// <summary>
		/// The sender and event args of the pending Disconnected event. They are kept so that a
		/// catch-up in ResetDisestablishedTimer can replay them after the timer is disposed.
		/// </summary>
		Object[] disestablishedArgs;
		/// <summary>
		/// Guards disestablishedTimer and disestablishedArgs between modem-event threads and the
		/// timer callback thread.
		/// </summary>
		readonly Object disestablishedLock = new Object();

		ThroughputSample throughput;

		/// <summary>
		/// Holds the last CardOutServ or Closed event value seen by NotAvailable, so a repeat of
		/// the same event is ignored. It starts at 37, goes back to 37 when the network becomes
		/// available, and otherwise only takes those two event values.
		/// </summary>
		int simLockState;

		/// <summary>
		/// Returns the single shared instance, created on first call under singletonLock so
		/// concurrent first callers get the same object.
		/// </summary>
		public static AbcNotifier GetObject()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new AbcNotifier();
				}

				return singleton;
			}
		}

		AbcNotifier()
		{
			simLockState = 37;
		}

		internal void Initialize(WanSdk sdk, ObraTo connectionServices)
		{
			// mwan and cs must be set before the SDK raises Starting, because RegisterListeners
			// dereferences both.
			mwan = sdk.Wan;
			this.sdk = sdk;
			cs = connectionServices;

			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DaHelper_Nfr, "*ABC* Nfr");

			NetworkAvailability = false;
			NetworkName = String.Empty;
			NetworkStatus = ConnectionStatus.Disconnected;
			Roaming = false;
			ResetThroughput();

			// Broadcasts the freshly reset values with all four state flags, so existing
			// subscribers start from a known state.
			OnChange(AbcNotifierChange.AvailabilityChanged | AbcNotifierChange.RoamingChanged
					 | AbcNotifierChange.StatusChanged | AbcNotifierChange.Throughput);

			devicePresent = false;
			m3NetworkAvailable = false;
			connectProhibited = false;
			disestablishedTimer = null;

			sdk.Starting += RegisterListeners;
			sdk.Stopped += DeregisterListeners;
		}

		internal void Deinitialize()
		{
			// Drops any pending disconnect without applying it, so the timer callback cannot run
			// against the fields cleared below.
			ResetDisestablishedTimer(false);

			// The SDK may still be running: its Stopped event and the modem events must not reach
			// this instance once mwan, cs and logger are cleared.
			if (sdk != null)
			{
				sdk.Starting -= RegisterListeners;
				sdk.Stopped -= DeregisterListeners;
				sdk = null;
			}

			if (mwan != null)
			{
				// Removes the modem and permission handlers directly, since the Stopped event that
				// normally does this has just been unhooked.
				DeregisterListeners(this, null);
			}

			mwan = null;
			cs = null;
			logger = null;

			NetworkAvailability = false;
			NetworkName = String.Empty;
			NetworkStatus = ConnectionStatus.Disconnected;
			Roaming = false;
			ResetThroughput();

			OnChange(AbcNotifierChange.AvailabilityChanged | AbcNotifierChange.RoamingChanged
					 | AbcNotifierChange.StatusChanged | AbcNotifierChange.Throughput);
		}

		public bool NetworkAvailability { get; private set; }
		public String NetworkName { get; private set; }
		public ConnectionStatus NetworkStatus { get; private set; }
		public ThroughputSample NetworkThroughput { get { return throughput; } }
		public bool Roaming { get; private set; }

		public IPAddress Ip4Address
		{
			get {
				// Returns null when there is no modem or no diagnostics, and also for the all-zero
				// address.
				if (mwan == null || mwan.DiagnosticsData == null)
				{ return null; }

				var iP4Address = new IPAddress(mwan.DiagnosticsData.IpAddress);
				if (iP4Address.Equals(IPAddress.Any))
				{ return null; }
				else
				{
					var ipAsOctets = iP4Address.GetAddressBytes();
					Array.Reverse(ipAsOctets);
					return new IPAddress(ipAsOctets);
				}
			}
		}

		/// <summary>
		/// Finds the IPv4 interface index of the adapter holding Ip4Address. It makes up to 10
		/// passes over all adapters with a 200 ms pause after each miss, so the getter can block
		/// about two seconds. It returns 0 when there is no address or no match.
		/// </summary>
		public Int64 NetworkAdapterIndex
		{
			get {
				IPAddress ip4Address = Ip4Address;
				if (ip4Address == null)
				{
					logger.Log(TraceLevel.Warning, "InterfaceIndex No IP address -> no index");
					return 0;
				}

				for (int trial = 0; trial < 10; ++trial)
				{
					NetworkInterface[] networkAdapters = NetworkInterface.GetAllNetworkInterfaces();
					foreach (NetworkInterface networkAdapter in networkAdapters)
					{
						UnicastIPAddressInformationCollection addressCollection = networkAdapter.GetIPProperties().UnicastAddresses;
						foreach (UnicastIPAddressInformation address in addressCollection)
						{
							if ((address.Address.AddressFamily == AddressFamily.InterNetwork) && address.Address.Equals(ip4Address))
							{
								var index = (int)networkAdapter.GetIPProperties().GetIPv4Properties().Index;
                                return index;
							}
						}
					}

					// Not found - just wait shortly and try again
					logger.Log(TraceLevel.Info, "Attempt {0} to determine InterfaceIndex failed!"
												,trial);
					Thread.Sleep(200);
				}

				logger.Log(TraceLevel.Info, "InterfaceIndex  => no NetworkInterface for ip4Address = {0}", ip4Address);
				return 0;
			}
		}

		public event EventHandler<AbcNotifierEventArgs> ChangedABC
		{
			// Synchronized add and remove lock on this instance, so subscription changes do not
			// race each other.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ab += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ab -= value; }
		}

		public void Start()
		{ }

		public void UpdateState()
		{ }

		public void ErrorOnConnect()
		{ }

		void RegisterListeners(Object sender, TickCountEventArgs e)
		{
			// Registration order matters for CardNotDetected: GetDevicePresence runs before
			// NotAvailable, so devicePresent is already false when the pending disconnect is
			// caught up.
			mwan.CardDetected += GetDevicePresence;
			mwan.CardNotDetected += GetDevicePresence;

			mwan.PortBlocked += NotAvailable;
			mwan.Disabled += NotAvailable;
			mwan.Initializing += NotAvailable;
			mwan.CardNotDetected += NotAvailable;
			mwan.CardUnlocked += NotAvailable;
			mwan.CardLocked += NotAvailable;
			mwan.SearchingForCarrier += CarrierSearch;
			mwan.NetworkAvailable += NetworkAvailable;
			mwan.NoService += NotAvailable;
			mwan.NoSimDetected += NotAvailable;
			mwan.PowerChange += CheckPowerState;

			mwan.Connecting += Establishing;
			mwan.Connected += Established;
			mwan.Disconnecting += Disestablishing;
			// Disconnected goes through the delay timer rather than straight to Disestablished.
			mwan.Disconnected += DelayedDisestablished;
			mwan.SetRoaming += GetRoaming;

			mwan.Closed += NotAvailable;

			mwan.UpdTxRxBytesEx += UpdateThroughput;

			cs.PermittedWwanOperationsChanged += ConnectProhibitedWatcher;
		}

		/// <summary>
		/// Must mirror RegisterListeners handler for handler; any handler left attached would keep
		/// calling into this instance after Stopped.
		/// </summary>
		void DeregisterListeners(Object sender, TickCountEventArgs e)
		{
			mwan.CardDetected -= GetDevicePresence;
			mwan.CardNotDetected -= GetDevicePresence;

			mwan.PortBlocked -= NotAvailable;
			mwan.Disabled -= NotAvailable;
			mwan.Initializing -= NotAvailable;
			mwan.CardNotDetected -= NotAvailable;
			mwan.CardUnlocked -= NotAvailable;
			mwan.CardLocked -= NotAvailable;
			mwan.SearchingForCarrier -= CarrierSearch;
			mwan.NetworkAvailable -= NetworkAvailable;
			mwan.NoService -= NotAvailable;
			mwan.NoSimDetected -= NotAvailable;
			mwan.PowerChange -= CheckPowerState;

			mwan.Connecting -= Establishing;
			mwan.Connected -= Established;
			mwan.Disconnecting -= Disestablishing;
			mwan.Disconnected -= DelayedDisestablished;
			mwan.SetRoaming -= GetRoaming;

			mwan.Closed -= NotAvailable;

			mwan.UpdTxRxBytesEx -= UpdateThroughput;

			cs.PermittedWwanOperationsChanged -= ConnectProhibitedWatcher;
		}

		void GetDevicePresence(Object sender, WanEventArgs e)
		{
			// Only CardInService counts as present. On CardNotDetected the flag turns false before
			// the catch-up, so Disestablished returns early and the pending disconnect is
			// effectively dropped.
			devicePresent = (e.WanEvent == MWanEvent.CardInService);
			logger.Log(TraceLevel.Info, "GetDevicePresence = {0}", devicePresent);
			ResetDisestablishedTimer(true);
		}

		void CheckPowerState(Object sender, PowerChangeEventArgs e)
		{
			WanDevPowerLevel powerLevel = e.NewLevel;
			if (powerLevel == WanDevPowerLevel.Full)
			{
				logger.Log(TraceLevel.Info, "full power");
				ResetDisestablishedTimer(true);
			}
			else
			{
				logger.Log(TraceLevel.Info, "no power");
				// Any level other than Full is treated as losing the network.
				NotAvailable(sender, e);
			}
		}

		void CarrierSearch(Object sender, WanEventArgs e)
		{
			logger.Log(TraceLevel.Info, "carrier search");
			ResetDisestablishedTimer(true);
			// While a connection is up, a carrier search does not clear availability or status.
			if (NetworkStatus == ConnectionStatus.Connected)
			{ return; }
			NotAvailable(sender, e);
		}

		void NotAvailable(Object sender, WanEventArgs e)
		{
			// Each flag below is added only when its value really changes, and OnChange sends
			// nothing if none did.
			AbcNotifierChange abcNotifierChange = 0;
			logger.Log(System.Diagnostics.TraceLevel.Info, "NotAvailable(): MWanEvent = {0}", e.WanEvent);

            if (e.WanEvent == MWanEvent.CardOutServ || e.WanEvent == MWanEvent.Closed)
            {
                // Only CardOutServ and Closed are de-duplicated. For example, CardOutServ twice in
                // a row processes just the first, while CardOutServ then Closed processes both.
                if (this.simLockState == (int)e.WanEvent)
                {
                    logger.Log(TraceLevel.Info, "NotAvailable(): lastEventWanNotAvailable == e.WanEvent");
                    return; // in order to avoid wireless flickering.
                }
                this.simLockState = (int)e.WanEvent;
            }

			// The pending disconnect is discarded rather than applied, because this handler clears
			// the same state anyway.
			ResetDisestablishedTimer(false);

			m3NetworkAvailable = false;

			if ((NetworkAvailability) || (!String.IsNullOrEmpty(NetworkName)))
			{
				NetworkAvailability = false;
				NetworkName = String.Empty;
				abcNotifierChange |= AbcNotifierChange.AvailabilityChanged;
			}

			if (NetworkStatus != ConnectionStatus.Disconnected)
			{
				NetworkStatus = ConnectionStatus.Disconnected;
				abcNotifierChange |= AbcNotifierChange.StatusChanged;
			}

			if (throughput.Number != 0)
			{
				ResetThroughput();
				abcNotifierChange |= AbcNotifierChange.Throughput;
			}

			OnChange(abcNotifierChange);
		}

		void NetworkAvailable(Object sender, NetworkAvailableEventArgs e)
		{
			AbcNotifierChange abcNotifierChange = 0;
			logger.Log(TraceLevel.Info, "NetworkAvailable(): MWanEvent = {0}", e.WanEvent);

			ResetDisestablishedTimer(true);

			m3NetworkAvailable = true;
			// A NetworkAvailable event re-arms the CardOutServ and Closed de-duplication in
			// NotAvailable.
			simLockState = 37;

			// When connecting is prohibited, the network counts as unavailable and the operator
			// name is left empty.
			bool networkAvailability = !connectProhibited;
			ConnectionStatus networkStatus = networkAvailability ? ConnectionStatus.Connecting : ConnectionStatus.Disconnected;
			string networkName = networkAvailability ? OperatorName(mwan.CarrierId, mwan.CarrierName) : String.Empty;

			if ((NetworkAvailability != networkAvailability) || (NetworkName != networkName))
			{
				NetworkAvailability = networkAvailability;
				NetworkName = networkName;
				abcNotifierChange |= AbcNotifierChange.AvailabilityChanged;
			}

			if (NetworkStatus != networkStatus)
			{
				NetworkStatus = networkStatus;
				abcNotifierChange |= AbcNotifierChange.StatusChanged;
			}

			if (throughput.Number != 0)
			{
				ResetThroughput();
				abcNotifierChange |= AbcNotifierChange.Throughput;
			}

			if (Roaming != e.Roaming)
			{
				Roaming = e.Roaming;
				abcNotifierChange |= AbcNotifierChange.RoamingChanged;
			}

			OnChange(abcNotifierChange);
		}

		void GetRoaming(Object sender, SetRoamingEventArgs e)
		{
			AbcNotifierChange abcNotifierChange = 0;
			logger.Log(TraceLevel.Info, "roaming = {0}", e.Roaming);

			ResetDisestablishedTimer(true);

			if (Roaming != e.Roaming)
			{
				Roaming = e.Roaming;
				abcNotifierChange |= AbcNotifierChange.RoamingChanged;
			}

			OnChange(abcNotifierChange);
		}

		void Disestablishing(Object sender, WanEventArgs e)
		{
			logger.Log(TraceLevel.Info, "Disestablishing");
			ResetDisestablishedTimer(false);
			OnChange(AbcNotifierChange.DisconnectRequest);
		}

		/// <summary>
		/// Applies a disconnect, but only while a device is present. DisconnectResponse is always
		/// set, so subscribers are always notified. Availability here can only be lowered, and the
		/// name is cleared with it; status falls back to Connecting or Disconnected.
		/// </summary>
		void Disestablished(Object sender, FakeableWanEventArgs e)
		{
			if (!devicePresent)
			{ return; }

			AbcNotifierChange abcNotifierChange = AbcNotifierChange.DisconnectResponse;

			logger.Log(TraceLevel.Info, "Disestablished");

			bool networkAvailability = (m3NetworkAvailable && !connectProhibited);
			ConnectionStatus networkStatus = networkAvailability ? ConnectionStatus.Connecting : ConnectionStatus.Disconnected;

			if (NetworkAvailability && !networkAvailability)
			{
				NetworkAvailability = networkAvailability;
				NetworkName = String.Empty;
				abcNotifierChange |= AbcNotifierChange.AvailabilityChanged;
			}

			if (NetworkStatus != networkStatus)
			{
				NetworkStatus = networkStatus;
				abcNotifierChange |= AbcNotifierChange.StatusChanged;
			}

			OnChange(abcNotifierChange);
		}

		void DelayedDisestablished(Object sender, FakeableWanEventArgs e)
		{
			lock (disestablishedLock)
			{
				disestablishedArgs = new Object[] { sender, e };
				// One-shot timer: a period of -1 means it fires once after disestablishedDelay.
				disestablishedTimer = new Timer(DelayedDisestablishedStateChange, disestablishedArgs, disestablishedDelay, -1);
			}
			logger.Log(TraceLevel.Info, "Disestablished state change delayed.");
		}

		/// <summary>
		/// Runs on a timer thread. The null check covers a timer that was reset or caught up after
		/// its callback was already queued. The nested ResetDisestablishedTimer takes
		/// disestablishedLock again, which Monitor allows on the same thread.
		/// </summary>
		void DelayedDisestablishedStateChange(Object state)
		{
			try
			{
				lock (disestablishedLock)
				{
					if (disestablishedTimer == null)
					{ return; }

					Object[] args = (Object[])state;
					Object sender = args[0];
					FakeableWanEventArgs e = (FakeableWanEventArgs)args[1];

					logger.Log(TraceLevel.Info, "Delayed Disestablished state change.");
					ResetDisestablishedTimer(false);
					Disestablished(sender, e);
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged here because an unhandled exception on a timer thread
				// would end the process.
				logger.Log(TraceLevel.Error, "DelayedDisestablishedStateChange(): " + ex.ToString());
			}
		}

		/// <summary>
		/// With catchUp true, a pending disconnect is applied now on the caller's thread, before
		/// the caller's own update. With false, it is discarded. Without a pending timer, it does
		/// nothing.
		/// </summary>
		void ResetDisestablishedTimer(bool catchUp)
		{
			lock (disestablishedLock)
			{
				if (disestablishedTimer == null)
				{ return; }

				if (catchUp)
				{
					logger.Log(TraceLevel.Info, "Delayed Disestablished state change preponed.");
					// The pending disconnect is applied here, on the caller's thread.
					Object[] args = disestablishedArgs;
					disestablishedTimer.Dispose();
					disestablishedTimer = null;
					Disestablished(args[0], (FakeableWanEventArgs)args[1]);
				}
				else
				{
					logger.Log(TraceLevel.Info, "Disestablished timer reset.");
					disestablishedTimer.Dispose();
					disestablishedTimer = null;
				}
			}
		}

		void Establishing(Object sender, WanEventArgs e)
		{
			// ConnectRequest is always set, so an Establishing event is always reported, with
			// Throughput added when a sample was present.
			AbcNotifierChange abcNotifierChange = AbcNotifierChange.ConnectRequest;

			logger.Log(TraceLevel.Info, "Establishing");

			ResetDisestablishedTimer(true);

			if (throughput.Number != 0)
			{
				ResetThroughput();
				abcNotifierChange |= AbcNotifierChange.Throughput;
			}

			OnChange(abcNotifierChange);
		}

		void Established(Object sender, ConnectedEventArgs e)
		{
			AbcNotifierChange abcNotifierChange = AbcNotifierChange.ConnectResponse;
			// The name here comes from the event's carrier description rather than
			// mwan.CarrierName.
			string networkName = OperatorName(mwan.CarrierId, e.CarrierDescription);

			logger.Log(TraceLevel.Info, "Established");

			ResetDisestablishedTimer(true);

			m3NetworkAvailable = true;

			if ((!NetworkAvailability) || (NetworkName != networkName))
			{
				NetworkAvailability = true;
				NetworkName = networkName;
				abcNotifierChange |= AbcNotifierChange.AvailabilityChanged;
			}

			if (NetworkStatus != ConnectionStatus.Connected)
			{
				NetworkStatus = ConnectionStatus.Connected;
				abcNotifierChange |= AbcNotifierChange.StatusChanged;
			}

			OnChange(abcNotifierChange);
		}

		void ConnectProhibitedWatcher(Object sender, PermittedWwanOperationsChangedEventArgs e)
		{
			AbcNotifierChange abcNotifierChange = 0;

			connectProhibited = e.ConnectProhibited;
			logger.Log(TraceLevel.Info, "connectProhibited = {0}", connectProhibited);

			bool networkAvailability;
			ConnectionStatus networkStatus;
			string networkName;

			// While connected, a change of permission leaves availability, name and status as they
			// are. Otherwise they are recomputed from m3NetworkAvailable and the new flag.
			if (NetworkStatus != ConnectionStatus.Connected)
			{
				networkAvailability = (m3NetworkAvailable && !connectProhibited);
				networkStatus = networkAvailability ? ConnectionStatus.Connecting : ConnectionStatus.Disconnected;
				networkName = networkAvailability ? OperatorName(mwan.CarrierId, mwan.CarrierName) : String.Empty;
			}
			else
			{
				networkAvailability = true;
				networkStatus = ConnectionStatus.Connected;
				networkName = NetworkName;
			}

			// If the network is still usable, the pending disconnect is applied now; otherwise it
			// is discarded.
			ResetDisestablishedTimer(networkAvailability);

			if (NetworkAvailability != networkAvailability)
			{
				NetworkAvailability = networkAvailability;
				// The name is updated only together with an availability change.
				NetworkName = networkName;
				abcNotifierChange |= AbcNotifierChange.AvailabilityChanged;
			}

			if (NetworkStatus != networkStatus)
			{
				NetworkStatus = networkStatus;
				abcNotifierChange |= AbcNotifierChange.StatusChanged;
			}

			OnChange(abcNotifierChange);
		}

		void UpdateThroughput(Object sender, UpdTxRxBytesExEventArgs e)
		{
			ResetDisestablishedTimer(true);
			throughput.BytesReceived = e.RxBytes;
			throughput.BytesTransmitted = e.TxBytes;
			// Number counts samples since the last reset. The other handlers test it for non-zero
			// to decide whether a reset needs reporting.
			throughput.Number++;
			throughput.Timestamp = TickProvider.GetTickCount();

			OnChange(AbcNotifierChange.Throughput);
		}

		void OnChange(AbcNotifierChange change)
		{
			// A zero flag set means nothing changed, so no event is raised.
			if (change == 0)
			{ return; }

			var eventArgs = new AbcNotifierEventArgs(change);

			// The shared delegate ab is handed to DelegateHandler.AsyncInvoke together with the
			// flags.
			DelegateHandler.AsyncInvoke(ab, this, eventArgs);
		}

		string OperatorName(string carrierIdString, string carrierName)
		{
			int carrierId;
			int opcoId;
			string opcoSetName;

			string operatorName = carrierName;
			// Falls back to carrierName unless the id parses to a non-zero integer. For example,
			// "0", "abc" or an empty id return carrierName unchanged, as do an opcoId of 0 and an
			// empty partner name.
			if ((!String.IsNullOrEmpty(carrierIdString)) && Int32.TryParse(carrierIdString, out carrierId) && (carrierId != 0))
			{
				OpcoSettings.NormalizeOpcoId(carrierId, out opcoId, out opcoSetName);
				if (opcoId != 0)
				{
					string partnerName = Galrotro.Data.Opcos.List.GetPartnerName(opcoId);
					if (!String.IsNullOrEmpty(partnerName))
					{
						operatorName = partnerName;
					}
				}
			}

			return operatorName;
		}

		void ResetThroughput()
		{
			throughput.BytesReceived = 0;
			throughput.BytesTransmitted = 0;
			throughput.Number = 0;
			// The timestamp is set even on reset, so a consumer sees when the counters went back
			// to zero.
			throughput.Timestamp = TickProvider.GetTickCount();
		}
	}
}
