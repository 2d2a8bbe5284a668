/*
 * Keeps one shared view of the WWAN modem's network state (availability, operator name, connection
 * status, roaming and byte counters) by listening to modem events from the WanSdk and to
 * permission changes from the connection services object, and reports every real change through
 * the Changed event as a set of AbcNotifierChange flags. Initialize stores the SDK, modem and
 * services, resets the state and hooks the SDK's Starting and Stopped events, which attach and
 * detach the modem listeners; Deinitialize undoes all of this. Each handler compares new values
 * with the current properties so that only values that actually moved are flagged. A Disconnected
 * event is held for two seconds on a one-shot timer, and later handlers either apply it at once
 * before their own update or drop it.
 */
namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Diagnostics;

    using Galrotro.Base.Contracts;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.Data.Opcos;
    using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

    /// <summary>
    /// Device and network availability awareness.
    /// </summary>
    internal class AbcNotifier : IAbcNotifier
    {
        #region Singleton

        /// <summary>
        /// Serialises the null check and construction so that concurrent first calls all receive
        /// the same instance.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static AbcNotifier singleton = null;

        /// <summary>
        /// The instance returned holds no modem, SDK or logger until Initialize is called, and
        /// holds none again after Deinitialize.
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

        private AbcNotifier()
        {
        }

        #endregion Singleton

        #region Initialisation & de-initialisation

        /// <summary>
        /// Must run before the SDK raises Starting, because the modem listeners are attached only
        /// from that event and they dereference mwan and cs.
        /// </summary>
        internal void Initialize(WanSdk sdk, ObraTo connectionServices)
        {
            mwan = sdk.Wan;
            this.sdk = sdk;
            cs = connectionServices;
            logger = Logger.GetLogger(CommonStrings.ConnectionServicesLoggerName, CommonStrings.ConnectionServicesLoggerId);

            NetworkAvailability = false;
            NetworkName = string.Empty;
            NetworkStatus = ConnectionStatus.Disconnected;
            Roaming = false;
            ResetThroughput();
            // Raises all four state flags at once so that listeners start from the reset values.
            OnChange(AbcNotifierChange.NetworkName | AbcNotifierChange.Roaming | AbcNotifierChange.NetworkStatus | AbcNotifierChange.NetworkThroughput);

            devicePresent = false;
            m3NetworkAvailable = false;
            connectProhibited = false;
            disestablishedTimer = null;

            // The modem listeners are attached only when the SDK starts and detached when it
            // stops, not here.
            sdk.Starting += new EventHandler<CsEventArgs>(RegisterListeners);
            sdk.Stopped += new EventHandler<CsEventArgs>(DeregisterListeners);
        }

        internal void Deinitialize()
        {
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
                // DeregisterListeners dereferences both mwan and cs, so it has to run before
                // either is cleared; the null event args are never read.
                DeregisterListeners(this, null);
            }

            mwan = null;
            cs = null;
            // Runs before logger is cleared because, when a timer is pending,
            // ResetDisestablishedTimer writes a log line; passing false drops the pending
            // disconnect without applying it.
            ResetDisestablishedTimer(false);
            logger = null;

            NetworkAvailability = false;
            NetworkName = string.Empty;
            NetworkStatus = ConnectionStatus.Disconnected;
            Roaming = false;
            ResetThroughput();
            OnChange(AbcNotifierChange.NetworkName | AbcNotifierChange.Roaming | AbcNotifierChange.NetworkStatus | AbcNotifierChange.NetworkThroughput);
        }

        #endregion Initialisation & de-initialisation

        public bool NetworkAvailability { get; private set; }

        public string NetworkName { get; private set; }

        public ConnectionStatus NetworkStatus { get; private set; }

        public ThroughputSample NetworkThroughput
        {
            get
            {
                return throughput;
            }
        }

        public bool Roaming { get; private set; }

        public IPAddress Ip4Address
        {
            get
            {
                if (mwan == null)
                {
                    return null;
                }
                else if (mwan.DiagnosticsData == null)
                {
                    return null;
                }
                else
                {
                    IPAddress ip = new IPAddress((long)mwan.DiagnosticsData.IpAddress);
                    byte[] address = ip.GetAddressBytes();
                    byte octet;
                    octet = address[0];
                    address[0] = address[3];
                    address[3] = octet;
                    octet = address[1];
                    address[1] = address[2];
                    address[2] = octet;
                    return new IPAddress(address);
                }
            }
        }

        /// <summary>
        /// These helpers are valid only between Initialize and Deinitialize, since logger is null
        /// outside that span.
        /// </summary>
        internal void LogMessage(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }

        internal void LogMessage(TraceLevel level, string format, params object[] args)
        {
            logger.Log(level, format, args);
        }

        internal void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }

        internal void LogException(Exception ex, string message)
        {
            logger.Log(TraceLevel.Error, ex, message);
        }

        /// <summary>
        /// Requires mwan and cs to be set; CardNotDetected feeds both GetDevicePresence and
        /// NotAvailable, so an unplugged card clears the presence flag and the network state.
        /// </summary>
        private void RegisterListeners(object sender, CsEventArgs e)
        {
            // Device presence detection
            mwan.CardDetected += GetDevicePresence;
            mwan.CardNotDetected += GetDevicePresence;

            mwan.PortBlocked += NotAvailable;
            mwan.Disabled += NotAvailable;
            mwan.Initializing += NotAvailable;
            mwan.CardNotDetected += NotAvailable;
            mwan.CardUnlocked += NotAvailable;

            // Network availability detection
            mwan.SearchingForCarrier += CarrierSearch;
            mwan.NetworkAvailable += NetworkAvailable;
            mwan.NoService += NotAvailable;
            mwan.NoSimDetected += NotAvailable;
            mwan.PowerChange += CheckPowerState;

            // Network presence detection
            mwan.Connecting += Establishing;
            mwan.Connected += Established;
            mwan.Disconnecting += Disestablishing;
            mwan.Disconnected += DelayedDisestablished;
            mwan.SetRoaming += GetRoaming;
            mwan.Closed += NotAvailable;

            // Network throughput
            mwan.UpdTxRxBytesEx += UpdateThroughput;

            // Prohibited operation
            cs.PermittedWwanOperationsChanged += ConnectProhibitedWatcher;
        }

        /// <summary>
        /// Mirrors RegisterListeners handler for handler, so that every subscription made there is
        /// removed here.
        /// </summary>
        private void DeregisterListeners(object sender, CsEventArgs e)
        {
            // Device presence detection
            mwan.CardDetected -= GetDevicePresence;
            mwan.CardNotDetected -= GetDevicePresence;

            mwan.PortBlocked -= NotAvailable;
            mwan.Disabled -= NotAvailable;
            mwan.Initializing -= NotAvailable;
            mwan.CardNotDetected -= NotAvailable;
            mwan.CardUnlocked -= NotAvailable;

            // Network availability detection
            mwan.SearchingForCarrier -= CarrierSearch;
            mwan.NetworkAvailable -= NetworkAvailable;
            mwan.NoService -= NotAvailable;
            mwan.NoSimDetected -= NotAvailable;
            mwan.PowerChange -= CheckPowerState;

            // Network presence detection
            mwan.Connecting -= Establishing;
            mwan.Connected -= Established;
            mwan.Disconnecting -= Disestablishing;
            mwan.Disconnected -= DelayedDisestablished;
            mwan.SetRoaming -= GetRoaming;
            mwan.Closed -= NotAvailable;

            // Network throughput
            mwan.UpdTxRxBytesEx -= UpdateThroughput;

            // Prohibited operation
            cs.PermittedWwanOperationsChanged -= ConnectProhibitedWatcher;
        }

        /// <summary>
        /// Detect device presence.
        /// </summary>
        private void GetDevicePresence(object sender, WanEventArgs e)
        {
            // Only the CardDetected event sets the flag; CardNotDetected, which shares this
            // handler, clears it.
            devicePresent = e.WanEvent == MWanEvent.CardDetected;
            LogMessage(TraceLevel.Info, "AbcNotifier: GetDevicePresence = {0}", devicePresent);
            // Applies any pending disconnect now, so that it is not delivered later than this
            // event.
            ResetDisestablishedTimer(true);
        }

        /// <summary>
        /// Treat anything but full device power as network unavailability.
        /// </summary>
        private void CheckPowerState(object sender, PowerChangeEventArgs e)
        {
            WanDevPowerLevel level = e.NewLevel;
            // Full power alone does not restore availability; that waits for a NetworkAvailable or
            // Connected event.
            if (level == WanDevPowerLevel.Full)
            {
                LogMessage(TraceLevel.Info, "AbcNotifier: full power");
                ResetDisestablishedTimer(true);
            }
            else
            {
                LogMessage(TraceLevel.Info, "AbcNotifier: no power");
                NotAvailable(sender, e);
            }
        }

        /// <summary>
        /// Whilst carrier search - set the correct status, unless already connected.
        /// </summary>
        private void CarrierSearch(object sender, WanEventArgs e)
        {
            LogMessage(TraceLevel.Info, "AbcNotifier: carrier search");
            // Catching up first means a pending disconnect has already changed NetworkStatus
            // before the Connected test below.
            ResetDisestablishedTimer(true);

            // A session that is already connected keeps its state while the modem searches for a
            // carrier.
            if (NetworkStatus == ConnectionStatus.Connected)
            {
                return;
            }

            NotAvailable(sender, e);
        }

        private void NotAvailable(object sender, WanEventArgs e)
        {
            AbcNotifierChange change = 0;

            LogMessage(TraceLevel.Info, "AbcNotifier: network unavailability");
            // Drops a pending disconnect without applying it, so its Disconnected flag is never
            // raised; the status change made here covers it.
            ResetDisestablishedTimer(false);
            m3NetworkAvailable = false;

            // The NetworkName flag stands for both availability and name, since the two always
            // change together.
            if (NetworkAvailability || !string.IsNullOrEmpty(NetworkName))
            {
                NetworkAvailability = false;
                NetworkName = string.Empty;
                change |= AbcNotifierChange.NetworkName;
            }

            if (NetworkStatus != ConnectionStatus.Disconnected)
            {
                NetworkStatus = ConnectionStatus.Disconnected;
                change |= AbcNotifierChange.NetworkStatus;
            }

            // A non-zero Number means samples were reported since the last reset, so listeners
            // must also hear that the counters were cleared.
            if (throughput.Number != 0)
            {
                ResetThroughput();
                change |= AbcNotifierChange.NetworkThroughput;
            }

            // Roaming is left as it was.
            OnChange(change);
        }

        private void NetworkAvailable(object sender, NetworkAvailableEventArgs e)
        {
            AbcNotifierChange change = 0;

            LogMessage(TraceLevel.Info, "AbcNotifier: network availability");
            ResetDisestablishedTimer(true);
            // Records that the modem sees a network even when connecting is prohibited, so that
            // ConnectProhibitedWatcher and Disestablished can restore availability later.
            m3NetworkAvailable = true;

            bool available = !connectProhibited;
            // Connecting is the status used for a network that is usable but not yet connected.
            ConnectionStatus status = available ? ConnectionStatus.Connecting : ConnectionStatus.Disconnected;
            string name = available ? OperatorName(mwan.CarrierId, mwan.CarrierName) : string.Empty;

            if ((NetworkAvailability != available) || (NetworkName != name))
            {
                NetworkAvailability = available;
                NetworkName = name;
                change |= AbcNotifierChange.NetworkName;
            }

            if (NetworkStatus != status)
            {
                NetworkStatus = status;
                change |= AbcNotifierChange.NetworkStatus;
            }

            if (throughput.Number != 0)
            {
                ResetThroughput();
                change |= AbcNotifierChange.NetworkThroughput;
            }

            // The roaming state comes from the availability event itself.
            if (Roaming != e.Roaming)
            {
                Roaming = e.Roaming;
                change |= AbcNotifierChange.Roaming;
            }

            OnChange(change);
        }

        private void GetRoaming(object sender, SetRoamingEventArgs e)
        {
            AbcNotifierChange change = 0;

            LogMessage(TraceLevel.Info, "AbcNotifier: roaming = {0}", e.Roaming);
            ResetDisestablishedTimer(true);

            if (Roaming != e.Roaming)
            {
                Roaming = e.Roaming;
                change |= AbcNotifierChange.Roaming;
            }

            OnChange(change);
        }

        private void Disestablishing(object sender, WanEventArgs e)
        {
            LogMessage(TraceLevel.Info, "AbcNotifier: Disestablishing");
            ResetDisestablishedTimer(false);
            // Raised unconditionally, as a notice rather than a state change; no property is
            // altered.
            OnChange(AbcNotifierChange.Disconnecting);
        }

        private void Disestablished(object sender, FakeableWanEventArgs e)
        {
            // With no device present the delayed disconnect raises no flags at all.
            if (!devicePresent)
            {
                return;
            }
            AbcNotifierChange change = AbcNotifierChange.Disconnected;

            LogMessage(TraceLevel.Info, "AbcNotifier: Disestablished");

            // For example, with m3NetworkAvailable true and connecting permitted, the status
            // becomes Connecting and the operator name is kept.
            bool available = m3NetworkAvailable && !connectProhibited;
            ConnectionStatus status = available ? ConnectionStatus.Connecting : ConnectionStatus.Disconnected;

            // Availability is only ever lowered here, never raised, and the name is kept while the
            // network is still usable.
            if (NetworkAvailability && !available)
            {
                NetworkAvailability = available;
                NetworkName = string.Empty;
                change |= AbcNotifierChange.NetworkName;
            }

            if (NetworkStatus != status)
            {
                NetworkStatus = status;
                change |= AbcNotifierChange.NetworkStatus;
            }

            OnChange(change);
        }

        private void DelayedDisestablished(object sender, FakeableWanEventArgs e)
        {
            // Saves sender and args for both the timer callback and the catch-up path in
            // ResetDisestablishedTimer.
            disestablishedArgs = new object[] { sender, e };
            // A one-shot timer: it fires once after 2000 ms, because the period is
            // Timeout.Infinite.
            disestablishedTimer = new Timer(DelayedDisestablishedStateChange, disestablishedArgs, disestablishedDelay, Timeout.Infinite);
            LogMessage(TraceLevel.Info, "AbcNotifier: Disestablished state change delayed.");
        }

        private void DelayedDisestablishedStateChange(object state)
        {
            try
            {
                object[] args = (object[])state;
                object sender = args[0];
                FakeableWanEventArgs e = (FakeableWanEventArgs)args[1];
                LogMessage(TraceLevel.Info, "AbcNotifier: Delayed Disestablished state change.");
                // On the catch-up path the timer field is already null, so this does nothing; when
                // fired by the timer it disposes the timer and clears the field.
                ResetDisestablishedTimer(false);
                Disestablished(sender, e);
            }
            catch (Exception x)
            {
                // Exceptions are logged instead of escaping either the timer callback or the event
                // handler that triggered the catch-up.
                LogException(x);
            }
        }

        /// <summary>
        /// With no timer pending this does nothing; catchUp true applies the pending disconnect
        /// immediately, and false discards it.
        /// </summary>
        private void ResetDisestablishedTimer(bool catchUp)
        {
            if (disestablishedTimer == null)
            {
                return;
            }

            if (catchUp)
            {
                LogMessage(TraceLevel.Info, "AbcNotifier: Delayed Disestablished state change preponed.");
                // The pending callback runs once, straight away, on the calling thread.
                object state = disestablishedArgs;
                disestablishedTimer.Dispose();
                // Cleared before the callback runs, so the ResetDisestablishedTimer(false) call
                // inside it finds no timer.
                disestablishedTimer = null;
                DelayedDisestablishedStateChange(state);
            }
            else
            {
                LogMessage(TraceLevel.Info, "AbcNotifier: Disestablished timer reset.");
                disestablishedTimer.Dispose();
                disestablishedTimer = null;
            }
        }

        private void Establishing(object sender, WanEventArgs e)
        {
            AbcNotifierChange change = AbcNotifierChange.Connecting;

            LogMessage(TraceLevel.Info, "AbcNotifier: Establishing");
            // A pending disconnect is applied first, so its Disconnected flag precedes the
            // Connecting flag raised here.
            ResetDisestablishedTimer(true);

            if (throughput.Number != 0)
            {
                ResetThroughput();
                change |= AbcNotifierChange.NetworkThroughput;
            }

            OnChange(change);
        }

        private void Established(object sender, ConnectedEventArgs e)
        {
            AbcNotifierChange change = AbcNotifierChange.Connected;
            // The name is built from the connection's carrier description, not from
            // mwan.CarrierName.
            string name = OperatorName(mwan.CarrierId, e.CarrierDescription);

            LogMessage(TraceLevel.Info, "AbcNotifier: Established");
            ResetDisestablishedTimer(true);
            // A connection proves that the network is available, whatever earlier events reported.
            m3NetworkAvailable = true;

            if (!NetworkAvailability || (NetworkName != name))
            {
                NetworkAvailability = true;
                NetworkName = name;
                change |= AbcNotifierChange.NetworkName;
            }

            if (NetworkStatus != ConnectionStatus.Connected)
            {
                NetworkStatus = ConnectionStatus.Connected;
                change |= AbcNotifierChange.NetworkStatus;
            }

            OnChange(change);
        }

        private void ConnectProhibitedWatcher(object sender, PermittedWwanOperationsChangedEventArgs e)
        {
            AbcNotifierChange change = 0;

            connectProhibited = e.ConnectProhibited;
            LogMessage(TraceLevel.Info, "AbcNotifier: connectProhibited = {0}", connectProhibited);

            bool available;
            ConnectionStatus status;
            string name;

            // Prohibition changes only the state of a session that is not connected; a connected
            // session keeps its name and status.
            if (NetworkStatus != ConnectionStatus.Connected)
            {
                available = m3NetworkAvailable && !connectProhibited;
                status = available ? ConnectionStatus.Connecting : ConnectionStatus.Disconnected;
                name = available ? OperatorName(mwan.CarrierId, mwan.CarrierName) : string.Empty;
            }
            else
            {
                available = true;
                status = ConnectionStatus.Connected;
                name = NetworkName;
            }

            // Applies a pending disconnect when the network stays available, and drops it
            // otherwise.
            ResetDisestablishedTimer(available);

            if (NetworkAvailability != available)
            {
                NetworkAvailability = available;
                // The name is written only when availability flips, so an unchanged availability
                // leaves the current name in place.
                NetworkName = name;
                change |= AbcNotifierChange.NetworkName;
            }

            if (NetworkStatus != status)
            {
                NetworkStatus = status;
                change |= AbcNotifierChange.NetworkStatus;
            }

            OnChange(change);
        }

        private void UpdateThroughput(object sender, UpdTxRxBytesExEventArgs e)
        {
            LogMessage(TraceLevel.Info, "AbcNotifier: throughput update");
            ResetDisestablishedTimer(true);

            // The event carries running byte totals, which replace the stored values rather than
            // being added to them.
            throughput.BytesReceived = e.RxBytes;
            throughput.BytesTransmitted = e.TxBytes;
            // Makes Number non-zero after the first sample, which is the test the other handlers
            // use to decide whether a reset must be reported.
            ++throughput.Number;
            throughput.Timestamp = Utilities.TickCount;

            OnChange(AbcNotifierChange.NetworkThroughput);
        }

        private void OnChange(AbcNotifierChange change)
        {
            // Handlers that found nothing changed still call this, and here no event is raised for
            // them.
            if (change == AbcNotifierChange.None)
            {
                return;
            }

            // The args carry the local time of the change together with its flags.
            AbcNotifierEventArgs e = new AbcNotifierEventArgs(DateTime.Now, change);
            DelegateHandler.AsyncInvoke<AbcNotifierEventArgs>(Changed, this, e);
        }

        public event EventHandler<AbcNotifierEventArgs> Changed;

        public void UpdateState()
        {
        }

        /// <summary>
        /// Returns carrierName unless the id parses to a non-zero int, normalises to a non-zero
        /// opco id and yields a non-empty partner name; for example "0" or "abc" gives carrierName
        /// unchanged.
        /// </summary>
        private string OperatorName(string carrierIdString, string carrierName)
        {
            int carrierId;
            int opcoId;
            string commsProfileId;

            string name = carrierName;

            if (!string.IsNullOrEmpty(carrierIdString) && int.TryParse(carrierIdString, out carrierId) && (carrierId != 0))
            {
                OpcoSettings.NormalizeOpcoId(carrierId, out opcoId, out commsProfileId);

                if (opcoId != 0)
                {
                    string partnerName = List.GetPartnerName(opcoId);
                    if (!string.IsNullOrEmpty(partnerName))
                    {
                        name = partnerName;
                    }
                }
            }

            return name;
        }

        private void ResetThroughput()
        {
            throughput.BytesReceived = 0;
            throughput.BytesTransmitted = 0;
            throughput.Number = 0;
            // A reset is stamped with the current tick count, just as a sample is.
            throughput.Timestamp = Utilities.TickCount;
        }

        #region Private data

        /// <summary>
        /// Delay in milliseconds before a modem Disconnected event is applied.
        /// </summary>
        private const int disestablishedDelay = 2000;
        private Logger logger = null;
        private MWan mwan;
        private WanSdk sdk;
        private ObraTo cs;
        /// <summary>
        /// Whether the modem itself reports a usable network, tracked apart from any prohibition on
        /// connecting.
        /// </summary>
        private bool m3NetworkAvailable;
        /// <summary>
        /// Last value received from PermittedWwanOperationsChanged.
        /// </summary>
        private bool connectProhibited;
        private bool devicePresent;
        private Timer disestablishedTimer;
        /// <summary>
        /// Sender and event args of the pending disconnect, as an object pair passed to the timer.
        /// </summary>
        private object[] disestablishedArgs;
        /// <summary>
        /// Byte totals of the current session, a sample counter and the tick count of the last
        /// update or reset.
        /// </summary>
        private ThroughputSample throughput;

        #endregion Private data
    }
}
