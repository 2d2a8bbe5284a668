/*
 * Tracks the state of a mobile broadband WAN device and reports changes to subscribers of
 * ChangedABC. GetObject hands out one shared instance, and Initialize must run before any WAN
 * event arrives, because it stores the SDK, its Wan object and the logger that every handler uses.
 * Initialize also hooks the SDK's Starting and Stopped events, so the WAN listeners are attached
 * only between those two. Each WAN handler compares the incoming event with the cached
 * availability, operator name, connection status, roaming flag and throughput sample, updates what
 * differs and collects AbcNotifierChange flags. OnChange then raises one ChangedABC event carrying
 * all collected flags and skips the None case. Deinitialize detaches everything, resets the cache
 * and announces the reset.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.DeviceAccess.LegacyWrapper;
    using Galrotro.LogEngine;

    using Opcos = Galrotro.Data.Opcos;

    #endregion

    /// <summary>
    /// <para>Handles network related observation and notification to others.</para>
    /// </summary>
    internal class AbcNotifier : IAbcNotifier
    {
        #region static members

        /// <summary>
        /// Synchronizes access to the <see cref="singleton"/> instance.
        /// </summary>
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Holds an instance of the <see cref="AbcNotifier"/> class.
        /// </summary>
        private static AbcNotifier singleton = null;

        #endregion

        #region fields

        /// <summary>
        /// <para>Holds a delegate to the <see cref="E:AbcNotifier.ChangedABC"/> event.</para>
        /// </summary>
        private EventHandler<AbcNotifierEventArgs> cABC;

        /// <summary>
        /// Set in Initialize and cleared at the end of Deinitialize; every handler and both
        /// nullable setters log through it, so it must exist before any of them runs.
        /// </summary>
        private Logger logger;

        /// <summary>
        /// The SDK's Wan object, taken from the SDK in Initialize; all WAN listeners are attached
        /// to and removed from this instance, and Ip4Address reads its diagnostics data.
        /// </summary>
        private MWan mwan;

        /// <summary>
        /// Connection services passed to Initialize and cleared again in Deinitialize.
        /// </summary>
        private ObraTo cs;

        /// <summary>
        /// Kept so that Deinitialize can unhook RegisterListeners and DeregisterListeners from the
        /// same SDK they were attached to.
        /// </summary>
        private WanSdk sdk;

        /// <summary>
        /// <para>Holds a value indicating whether M3 network perceived/announced availablity.</para>
        /// </summary>
        private bool m3NetworkAvailable = false;

        /// <summary>
        /// Gets or sets a value indicating whether the network is available.
        /// </summary>
        private bool? networkAvailability;

        /// <summary>
        /// Null means the roaming state is not yet known; Initialize, Deinitialize and Reset write
        /// null directly, bypassing the Roaming setter, so those resets raise no RoamingChanged
        /// from the setter.
        /// </summary>
        private bool? roaming = null;

        /// <summary>
        /// <para>Holds a value indicating whether a device is present.</para>
        /// <para>
        /// This flag is used by the driver to determine the presence 
        /// after a physical card removal event - that is: if present or not removed.
        /// </para>
        /// </summary>
        private bool devicePresent = false;

        /// <summary>
        /// Holds the latest transmitted and received byte totals, a sample counter and the tick
        /// count of the last update or reset; the handlers compare Number against zero to decide
        /// whether a reset must be announced.
        /// </summary>
        private ThroughputSample throughput;

        /// <summary>
        /// holds the status of the simlock
        /// </summary>
        private int simLockState;

        #endregion

        #region properties
        /// <summary>
        /// <para>Gets or sets a value indicating whether the network is available.</para>
        /// <para>Change notification: AbcNotifierChange.NetworkAvailabilityChanged.</para>
        /// </summary>
        public bool? NetworkAvailability
        {
            get { return this.networkAvailability; }

            // Only logs the transition and stores the value; it raises no event itself, so every
            // caller adds NetworkChanged to its own change set.
            private set
            {
                if (this.networkAvailability != value)
                {
                    this.logger.Log(
                        TraceLevel.Info,
                        "NetworkAvailability.set: {0} -> {1}",
                        this.networkAvailability,
                        value);

                    this.networkAvailability = value;
                }
            }
        }

        /// <summary>
        /// <para>Gets the name of the <see cref="Roaming"/> network</para>
        /// <para>Change notification: AbcNotifierChange.NetworkChanged | AbcNotifierChange.RoamingChanged</para>
        /// </summary>
        public string NetworkName { get; private set; }

        /// <summary>
        /// <para>Gets the connection status.</para>
        /// <para>Change notification: AbcNotifierChange.StatusChanged.</para>
        /// </summary>
        public ConnectionStatus NetworkStatus { get; private set; }

        /// <summary>
        /// <para>Gets number and size of transmitted and received bytes.</para>
        /// <para>Change notification: AbcNotifierChange.ThroughputChanged.</para>
        /// </summary>
        public ThroughputSample NetworkThroughput
        {
            get { return this.throughput; }
        }

        /// <summary>
        /// <para>Gets a value that indicates whether the Galrotro mobile broadband device is roaming.</para>
        /// <para>Change notification: <see cref="F:AbcNotifierChange.RoamingChanged"/>.</para>
        /// </summary>
        public bool Roaming
        {
            // A null value counts as not roaming, so consumers see false until the device has
            // reported roaming as on.
            get
            {
                // only a known 'roam on' is returned as 'roam'
                return this.roaming.HasValue && true == this.roaming;
            }

            // Unlike NetworkAvailability, this setter raises RoamingChanged on its own,
            // immediately and separately from the caller's combined change event. Comparing the
            // nullable field with the bool also treats a move from null to false as a change.
            private set
            {
                if (this.roaming != value)
                {
                    this.logger.Log(TraceLevel.Info, "Roaming.set: {0} -> {1}", this.ToString(this.roaming), value);
                    this.roaming = value;
                    this.OnChange(AbcNotifierChange.RoamingChanged);
                }
            }
        }

        /// <summary>
        /// Returns the ip address if available or null.
        /// </summary>
        public IPAddress Ip4Address
        {
            // Returns null until Initialize has supplied the Wan object and it has diagnostics
            // data, and also while the reported address is IPAddress.Any, so callers can test for
            // null alone.
            get
            {
                // short circuit
                if (null == this.mwan || null == this.mwan.DiagnosticsData)
                {
                    return null;
                }

                // try to get an ip
                var ip4 = new IPAddress(mwan.DiagnosticsData.IpAddress);

                // short circuit
                if (ip4.Equals(IPAddress.Any))
                {
                    return null;
                }

                // order bytes in network byte order
                var ipBytes = ip4.GetAddressBytes();
                var temp = ipBytes[0];
                ipBytes[0] = ipBytes[3];
                ipBytes[3] = temp;
                temp = ipBytes[1];
                ipBytes[1] = ipBytes[2];
                ipBytes[2] = temp;

                return new IPAddress(ipBytes);
            }
        }

        /// <summary>
        /// <para>
        /// Gets the index of the network interface that is used by the <see cref="AbcNotifier"/>. 
        /// All 'nice' implementations of .Net and Windows agree to this index.
        /// </para>
        /// <para>
        /// From MSDN's GetIPProperties()Property: 
        /// If you are using IPv4 addresses with this method, you must use the 
        /// GetIPv4Properties(Method/IPInterfaceProperties) method instead of this method 
        /// to get the adapter IPv4-specific index.
        /// </para>
        /// </summary>
        public long NetworkAdapterIndex
        {
            // Matches the device's IPv4 address against the unicast addresses of every local
            // interface and returns that interface's IPv4 index; zero means no address, no match
            // within the retries, or an exception, which is logged and not rethrown.
            get
            {
                var ip4Address = this.Ip4Address;
                if (ip4Address == null)
                {
                    this.logger.Log(TraceLevel.Warning, "InterfaceIndex No IP address -> no index");
                    return 0;
                }

                // We nee to repeately check for wdm, since the mobile broadban driver sometimes does not give the index at once!
                try
                {
                    // Up to ten passes with 200 ms pauses, so a failed lookup blocks the calling
                    // thread for about two seconds.
                    for (int count = 0; count < 10; count++)
                    {
                        var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                        foreach (var networkInterface in networkInterfaces)
                        {
                            var unicastIpAddressInformation = networkInterface.GetIPProperties().UnicastAddresses;
                            foreach (var item in unicastIpAddressInformation)
                            {
                                if (item.Address.AddressFamily == AddressFamily.InterNetwork
                                    && item.Address.Equals(ip4Address))
                                {
                                    var ipInterFaceProperties = networkInterface.GetIPProperties();
                                    var ipv4Properties = ipInterFaceProperties.GetIPv4Properties();
                                    var networkInterfaceIndex = ipv4Properties.Index;
                                    return networkInterfaceIndex;
                                }
                            }
                        }
                        this.logger.Log(TraceLevel.Info, "Attempt {0} to determine InterfaceIndex failed!", count);
                        Thread.Sleep(200);
                    }

                    this.logger.Log(
                        TraceLevel.Info,
                        "InterfaceIndex  => no NetworkInterface for ip4Address = {0}",
                        ip4Address);
                }
                catch (Exception e)
                {
                    this.logger.Log(TraceLevel.Error, e, "NetworkAdapterIndex");
                }

                return 0;
            }
        }
        #endregion

        #region events
        /// <summary>
        /// <para>Occurs when an ABC notification occurs in the ABC layer.</para>
        /// <para>List of possible changes: see <see cref="T:AbcNotifierChange"/>.</para>
        /// </summary>
        public event EventHandler<AbcNotifierEventArgs> ChangedABC
        {
            // Lock-free subscription: the combined delegate is swapped in only if cABC still holds
            // the value that was read; if another thread changed it in between, the loop retries
            // with the newer value, so no concurrent add or remove is lost.
            add
            {
                var handler = this.cABC;
                EventHandler<AbcNotifierEventArgs> assumed;
                do
                {
                    assumed = handler;
                    var newHandler = (EventHandler<AbcNotifierEventArgs>)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref this.cABC, newHandler, assumed);
                }
                while (handler != assumed);
            }

            // Same compare-and-swap retry as in add, using Delegate.Remove; removing a handler
            // that is not subscribed leaves the list unchanged.
            remove
            {
                var handler = this.cABC;
                EventHandler<AbcNotifierEventArgs> assumed;
                do
                {
                    assumed = handler;
                    var newHandler = (EventHandler<AbcNotifierEventArgs>)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref this.cABC, newHandler, assumed);
                }
                while (handler != assumed);
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// <para>Prevents a default instance of the <see cref="AbcNotifier"/> class from being created.</para>
        /// </summary>
        private AbcNotifier()
        {
            // Holds this starting value until CardLockedUnLocked stores the numeric code of the
            // first lock or unlock event.
            this.simLockState = 38;
        }

        #endregion

        /// <summary>
        /// Must be called after GetObject and before the SDK starts. The logger is assigned before
        /// the reset because OnChange logs, and the reset is announced as NetworkChanged,
        /// StatusChanged and ThroughputChanged. The WAN listeners are not attached here; the SDK's
        /// Starting event attaches them later.
        /// </summary>
        internal void Initialize(WanSdk sdk, ObraTo connectionServices)
        {
            this.mwan = sdk.Wan;
            this.sdk = sdk;
            this.cs = connectionServices;
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Driver, "*ABC Nfr*");

            // reset the values
            this.networkAvailability = null;
            this.NetworkName = string.Empty;
            this.NetworkStatus = ConnectionStatus.Uninitialized;
            this.roaming = null;
            this.ResetThroughput();

            // notify
            this.OnChange(AbcNotifierChange.NetworkChanged | AbcNotifierChange.StatusChanged | AbcNotifierChange.ThroughputChanged);

            // reset some flags
            this.devicePresent = false;
            this.m3NetworkAvailable = false;

            // get notified about SDK start/stop
            sdk.Starting += RegisterListeners;
            sdk.Stopped += DeregisterListeners;
        }

        /// <summary>
        /// Reverses Initialize. The SDK hooks come off first so that no later Starting event can
        /// reattach listeners, and the WAN listeners are removed while the Wan object is still set.
        /// The reset is then announced, this time including RoamingChanged. The logger is cleared
        /// last because OnChange still logs.
        /// </summary>
        internal void Deinitialize()
        {
            if (null != this.sdk)
            {
                this.sdk.Starting -= RegisterListeners;
                this.sdk.Stopped -= DeregisterListeners;
                this.sdk = null;
            }

            if (null != this.mwan)
            {
                this.DeregisterListeners(this, null);
            }

            this.mwan = null;
            this.cs = null;

            // reset the values
            this.networkAvailability = null;
            this.NetworkName = string.Empty;
            this.NetworkStatus = ConnectionStatus.Uninitialized;
            this.roaming = null;
            this.ResetThroughput();

            // notify
            this.OnChange(AbcNotifierChange.NetworkChanged | AbcNotifierChange.RoamingChanged | AbcNotifierChange.StatusChanged | AbcNotifierChange.ThroughputChanged);

            this.logger = null;
        }
        #region static methods

        /// <summary>
        /// Gets a reference to the single instance of this class.
        /// </summary>
        /// <returns>a <see cref="AbcNotifier"/> instance
        /// </returns>
        public static AbcNotifier GetObject()
        {
            // Lazily creates the single instance under a lock, so concurrent first calls still get
            // the same object; the instance is not ready to handle events until Initialize has
            // run.
            lock (singletonLock)
            {
                if (null == AbcNotifier.singleton)
                {
                    AbcNotifier.singleton = new AbcNotifier();
                }

                return AbcNotifier.singleton;
            }
        }

        #endregion

        #region IAbcNotifier Members

        public void Start()
        {
        }

        public void UpdateState()
        {
        }

        /// <summary>
        /// Reports a failed connection attempt as IdentifyFailed together with Disestablished,
        /// without touching any cached state; PPPStatus also calls it.
        /// </summary>
        public void ErrorOnConnect()
        {
            AbcNotifierChange change = AbcNotifierChange.IdentifyFailed | AbcNotifierChange.Disestablished;
            this.OnChange(change);
        }

        /// <summary>
        /// Clears the operator name, the roaming state and the throughput without raising any
        /// change event, and leaves availability and status as they are.
        /// </summary>
        public void Reset()
        {
            this.NetworkName = string.Empty;
            this.roaming = null;
            this.ResetThroughput();
        }

        #endregion

        #region methods

        /// <summary>
        /// Attached to the SDK's Starting event. Several distinct WAN conditions (port blocked,
        /// disabled, card not detected, no service, no SIM, closed) all go through NotAvailable.
        /// CardNotDetected gets GetDevicePresence before NotAvailable, so the presence flag is
        /// already false when the availability reset runs.
        /// </summary>
        private void RegisterListeners(object sender, TickCountEventArgs e)
        {
            this.mwan.Initializing += WanInitializing;

            this.mwan.CardDetected += GetDevicePresence;
            this.mwan.CardNotDetected += GetDevicePresence;

            this.mwan.PortBlocked += this.NotAvailable;
            this.mwan.Disabled += this.NotAvailable;
            this.mwan.CardNotDetected += this.NotAvailable;

            this.mwan.CardUnlocked += this.CardLockedUnLocked;
            this.mwan.CardLocked += this.CardLockedUnLocked;

            this.mwan.SearchingForCarrier += this.CarrierSearch;
            this.mwan.NetworkAvailable += this.NetworkAvailable;
            this.mwan.NoService += this.NotAvailable;
            this.mwan.NoSimDetected += this.NotAvailable;

            this.mwan.PowerChange += CheckPowerState;

            this.mwan.Connecting += this.Establishing;
            this.mwan.Connected += this.Established;
            this.mwan.Disconnecting += this.Disestablishing;
            this.mwan.Disconnected += this.Disestablished;

            this.mwan.SetRoaming += this.SetRoaming;
            this.mwan.Closed += this.NotAvailable;

            this.mwan.UpdTxRxBytesEx += this.UpdateThroughput;
            this.mwan.PPPStatus += this.PPPStatus;
        }

        /// <summary>
        /// Attached to the SDK's Stopped event and also called directly by Deinitialize; it must
        /// mirror RegisterListeners handler for handler, or a stale handler stays attached to the
        /// Wan object.
        /// </summary>
        private void DeregisterListeners(object sender, TickCountEventArgs e)
        {
            this.mwan.Initializing -= WanInitializing;

            this.mwan.CardDetected -= GetDevicePresence;
            this.mwan.CardNotDetected -= GetDevicePresence;

            this.mwan.PortBlocked -= this.NotAvailable;
            this.mwan.Disabled -= this.NotAvailable;
            this.mwan.CardNotDetected -= this.NotAvailable;

            this.mwan.CardUnlocked -= this.CardLockedUnLocked;
            this.mwan.CardLocked -= this.CardLockedUnLocked;

            this.mwan.SearchingForCarrier -= this.CarrierSearch;
            this.mwan.NetworkAvailable -= this.NetworkAvailable;
            this.mwan.NoService -= this.NotAvailable;
            this.mwan.NoSimDetected -= this.NotAvailable;

            this.mwan.PowerChange -= CheckPowerState;

            this.mwan.Connecting -= this.Establishing;
            this.mwan.Connected -= this.Established;
            this.mwan.Disconnecting -= this.Disestablishing;
            this.mwan.Disconnected -= this.Disestablished;

            this.mwan.SetRoaming -= this.SetRoaming;
            this.mwan.Closed -= this.NotAvailable;

            this.mwan.UpdTxRxBytesEx -= this.UpdateThroughput;
            this.mwan.PPPStatus -= this.PPPStatus;
        }

        /// <summary>
        /// Treats the PPP layer reaching the disconnected state with a positive error code as a
        /// failed connection; any other combination is only logged.
        /// </summary>
        private void PPPStatus(object sender, PPPStatusEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "PPPStatus(): enter => MWanEvent = {0}", e.WanEvent);

            var error = e.Error;
            var rasStatus = e.RasStatus;
            this.logger.Log(TraceLevel.Info, "PPPStatus(): enter => error = {0}; rasStatus = {1}", error.ToString(), rasStatus.ToString());

            if (error > 0 && rasStatus == RasConnState.RasCsDisconnected)
            {
                this.ErrorOnConnect();
            }

            this.logger.Log(TraceLevel.Info, "PPPStatus(): exit");
        }

        /// <summary>
        /// The only writer of devicePresent: CardDetected sets it true, and every other event
        /// routed here (CardNotDetected) sets it false. Disestablished reads the flag later.
        /// </summary>
        private void GetDevicePresence(object sender, WanEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "GetDevicePresence(): enter => MWanEvent = {0}", e.WanEvent);

            // last chance to tell if there was a device - after a remove event
            this.devicePresent = e.WanEvent == MWanEvent.CardDetected;

            this.logger.Log(TraceLevel.Info, "GetDevicePresence(): exit => device present = {0}", this.devicePresent);
        }

        /// <summary>
        /// Any power level other than full power is handled exactly like a loss of network, through
        /// NotAvailable.
        /// </summary>
        private void CheckPowerState(object sender, PowerChangeEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "CheckPowerState(): enter => MWanEvent = {0}", e.WanEvent);

            var newLevel = e.NewLevel;
            if (WanDevPowerLevel.FullPower != newLevel)
            {
                this.logger.Log(TraceLevel.Info, "CheckPowerState(): exit => no power");
                this.NotAvailable(sender, e);
            }
            else
            {
                this.logger.Log(TraceLevel.Info, "CheckPowerState(): exit => full power");
            }
        }

        private void CarrierSearch(object sender, WanEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "CarrierSearch(): enter => MWanEvent = {0}", e.WanEvent);

            this.logger.Log(TraceLevel.Info, "CarrierSearch(): exit");
        }

        /// <summary>
        /// Resets the availability to unknown without announcing it; the next NotAvailable or
        /// NetworkAvailable therefore sees null and raises NetworkChanged even if the value then
        /// matches what it was before.
        /// </summary>
        private void WanInitializing(object sender, WanEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "WanInitializing(): enter => MWanEvent = {0}", e.WanEvent);
            this.NetworkAvailability = null;
            this.logger.Log(TraceLevel.Info, "WanInitializing(): exit");
        }

        /// <summary>
        /// Stores the numeric code of the lock or unlock event as the SIM lock state; no change
        /// event is raised.
        /// </summary>
        private void CardLockedUnLocked(object sender, WanEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "CardLockedUnLocked(): enter => MWanEvent = {0}", e.WanEvent);

            // Status PIN/PUK is received by an event rather than by the MWan.SIMLockState property
            if (this.simLockState != (int)e.WanEvent)
            {
                this.simLockState = (int)e.WanEvent;
            }

            this.logger.Log(TraceLevel.Info, "CardLockedUnLocked(): exit");
        }

        /// <summary>
        /// Moves the cache to "no network" and announces only what actually changed. For example,
        /// if the device was available on a named network, connected, and had 5 throughput samples,
        /// one event carries NetworkChanged, StatusChanged and ThroughputChanged; if everything is
        /// already reset, the change stays None and OnChange raises nothing. The roaming state is
        /// left as it is.
        /// </summary>
        private void NotAvailable(object sender, WanEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "NotAvailable(): enter => MWanEvent = {0}", e.WanEvent);
            AbcNotifierChange change = AbcNotifierChange.None;

            // Cleared on every call, even when no change is announced, because Disestablished
            // relies on this flag to choose the status it falls back to.
            this.m3NetworkAvailable = false;

            if (this.NetworkAvailability == null || this.NetworkAvailability == true || !string.IsNullOrEmpty(this.NetworkName))
            {
                this.NetworkAvailability = false;
                this.NetworkName = string.Empty;
                change |= AbcNotifierChange.NetworkChanged;
            }

            if (this.NetworkStatus != ConnectionStatus.NotConnected)
            {
                this.NetworkStatus = ConnectionStatus.NotConnected;
                change |= AbcNotifierChange.StatusChanged;
            }

            if (this.throughput.Number != 0)
            {
                this.ResetThroughput();
                change |= AbcNotifierChange.ThroughputChanged;
            }

            this.logger.Log(TraceLevel.Info, "NotAvailable(): exit => NetworkAvailability = {0}", this.NetworkAvailability);

            this.OnChange(change);
        }

        /// <summary>
        /// Marks the network as available and updates the operator name, status and throughput as
        /// needed. The roaming value from the event goes through the Roaming setter, which raises
        /// RoamingChanged separately and before the combined change event raised at the end.
        /// </summary>
        private void NetworkAvailable(object sender, NetworkAvailableEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "NetworkAvailable(): enter => MWanEvent = {0}", e.WanEvent);
            AbcNotifierChange change = AbcNotifierChange.None;

            // Prefers the partner name mapped from the carrier id and falls back to the carrier
            // name reported by the Wan object.
            string networkName = this.OperatorName(this.mwan.CarrierId, this.mwan.CarrierName);

            this.m3NetworkAvailable = true;
            if (this.NetworkAvailability == null || this.NetworkAvailability == false || this.NetworkName != networkName)
            {
                this.NetworkAvailability = true;
                this.NetworkName = networkName;
                change |= AbcNotifierChange.NetworkChanged;
            }

            if (this.NetworkStatus != ConnectionStatus.NetworkAvailable)
            {
                this.NetworkStatus = ConnectionStatus.NetworkAvailable;
                change |= AbcNotifierChange.StatusChanged;
            }

            if (this.throughput.Number != 0)
            {
                this.ResetThroughput();
                change |= AbcNotifierChange.ThroughputChanged;
            }

            this.Roaming = e.Roaming;

            this.logger.Log(TraceLevel.Verbose, "NetworkAvailable(): exit => NetworkAvailability = {0}", this.NetworkAvailability);

            this.OnChange(change);
        }

        /// <summary>
        /// Passes the reported roaming value through the setter, which logs it and raises
        /// RoamingChanged only when it differs from the cached value.
        /// </summary>
        private void SetRoaming(object sender, SetRoamingEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "SetRoaming(): enter => MWanEvent = {0}", e.WanEvent);
            this.logger.Log(TraceLevel.Info, "GetRoaming(): roaming = {0}", e.Roaming);

            this.Roaming = e.Roaming;

            this.logger.Log(TraceLevel.Info, "SetRoaming(): exit");
        }

        private void Disestablishing(object sender, WanEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "Disestablishing(): enter => MWanEvent = {0}", e.WanEvent);

            this.OnChange(AbcNotifierChange.Disestablishing);

            this.logger.Log(TraceLevel.Info, "Disestablishing(): exit");
        }

        /// <summary>
        /// A disconnect that arrives after the card was reported removed is ignored, because
        /// NotAvailable has already reset the state. Otherwise the status falls back to
        /// NetworkAvailable or NotConnected, depending on whether a network was last seen. For
        /// example, connected on network P with the network still seen gives status
        /// NetworkAvailable and raises Disestablished plus StatusChanged.
        /// </summary>
        private void Disestablished(object sender, FakeableWanEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "Disestablished(): enter => MWanEvent = {0}", e.WanEvent);

            // No real disestablishing att present. So in case of a physical remove 
            // the disconnect event will arrive.It needs to be handled like a removal
            if (false == this.devicePresent)
            {
                this.logger.Log(TraceLevel.Info, "Disestablished(): exit => device not present;");
                return;
            }

            AbcNotifierChange change = AbcNotifierChange.Disestablished;
            ConnectionStatus status = ConnectionStatus.NotConnected;
            string network = string.Empty;

            if (this.m3NetworkAvailable)
            {
                status = ConnectionStatus.NetworkAvailable;

                // The carrier name is passed as empty here, so the name is kept only when the
                // carrier id maps to a partner name; otherwise the name is cleared.
                network = this.OperatorName(this.mwan.CarrierId, string.Empty);
            }

            // The nullable comparison treats an unknown availability as different from false, so a
            // previous null is also replaced and announced.
            if (this.NetworkAvailability != this.m3NetworkAvailable || this.NetworkName != network)
            {
                this.NetworkAvailability = this.m3NetworkAvailable;
                this.NetworkName = network;
                change |= AbcNotifierChange.NetworkChanged;
            }

            if (this.NetworkStatus != status)
            {
                this.NetworkStatus = status;
                change |= AbcNotifierChange.StatusChanged;
            }

            this.OnChange(change);

            this.logger.Log(TraceLevel.Info, "Disestablished(): exit");
        }

        /// <summary>
        /// Always announces Establishing, and adds ThroughputChanged when old samples had to be
        /// cleared for the new connection.
        /// </summary>
        private void Establishing(object sender, WanEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "Establishing(): enter => MWanEvent = {0}", e.WanEvent);

            AbcNotifierChange change = AbcNotifierChange.Establishing;
            if (this.throughput.Number != 0)
            {
                this.ResetThroughput();
                change |= AbcNotifierChange.ThroughputChanged;
            }

            this.OnChange(change);

            this.logger.Log(TraceLevel.Info, "Establishing(): exit");
        }

        /// <summary>
        /// Established is flagged together with StatusChanged only on the transition into
        /// Connected; a repeated Connected event with the same operator name results in None, and
        /// nothing is raised.
        /// </summary>
        private void Established(object sender, ConnectedEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "Established(): enter => MWanEvent = {0}", e.WanEvent);
            AbcNotifierChange change = AbcNotifierChange.None;

            string networkName = this.OperatorName(this.mwan.CarrierId, e.CarrierDescription);

            this.m3NetworkAvailable = true;
            if (this.NetworkAvailability == null || this.NetworkAvailability == false || this.NetworkName != networkName)
            {
                this.NetworkAvailability = true;
                this.NetworkName = networkName;
                change |= AbcNotifierChange.NetworkChanged;
            }

            if (this.NetworkStatus != ConnectionStatus.Connected)
            {
                this.NetworkStatus = ConnectionStatus.Connected;
                change |= AbcNotifierChange.Established;
                change |= AbcNotifierChange.StatusChanged;
            }

            this.OnChange(change);

            this.logger.Log(TraceLevel.Info, "Established(): exit");
        }

        /// <summary>
        /// Stores the byte totals from the event as they are rather than adding them up, counts one
        /// more sample and stamps the current tick count; every call raises ThroughputChanged.
        /// </summary>
        private void UpdateThroughput(object sender, UpdTxRxBytesExEventArgs e)
        {
            this.throughput.BytesReceived = e.RxBytes;
            this.throughput.BytesTransmitted = e.TxBytes;
            this.throughput.Number++;
            this.throughput.Timestamp = TickProvider.GetTickCount();

            this.OnChange(AbcNotifierChange.ThroughputChanged);
        }

        /// <summary>
        /// The single exit point for notifications: a None value is dropped, and otherwise one
        /// AbcNotifierEventArgs carrying all combined flags is handed, with the current handler
        /// list, to DelegateHandlerProvider.AsyncInvoke.
        /// </summary>
        private void OnChange(AbcNotifierChange change)
        {
            if (AbcNotifierChange.None == change)
            {
                return;
            }

            this.logger.Log(TraceLevel.Verbose, "OnChange(): AbcNotifierChange = {0}", change);

            AbcNotifierEventArgs args = new AbcNotifierEventArgs(change);
            DelegateHandlerProvider.AsyncInvoke<AbcNotifierEventArgs>(this.cABC, this, args);
        }

        /// <summary>
        /// Returns the partner name only when the id string parses as a non-zero integer,
        /// normalises to a non-zero opco id and that id has a non-empty partner name; in every
        /// other case, such as an empty, non-numeric or zero id, the given carrier name is
        /// returned. The normalisation warning is not used.
        /// </summary>
        private string OperatorName(string carrierIdString, string carrierName)
        {
            int carrierId;
            string selectedCarrierName = carrierName;

            if (!string.IsNullOrEmpty(carrierIdString) && int.TryParse(carrierIdString, out carrierId) && 0 != carrierId)
            {
                int opcoId;
                string warning;
                OpcoSettings.NormalizeOpcoId(carrierId, out opcoId, out warning);                
                if (0 != opcoId)
                {
                    string carrierFromOpcoId = Opcos.List.GetPartnerName(opcoId);
                    if (!string.IsNullOrEmpty(carrierFromOpcoId))
                    {
                        selectedCarrierName = carrierFromOpcoId;
                    }
                }
            }

            return selectedCarrierName;
        }

        /// <summary>
        /// Zeroes the totals and the sample counter, and stamps the reset time so that consumers
        /// can tell when counting restarted.
        /// </summary>
        private void ResetThroughput()
        {
            this.throughput.BytesReceived = 0;
            this.throughput.BytesTransmitted = 0;
            this.throughput.Number = 0;
            this.throughput.Timestamp = TickProvider.GetTickCount();
        }

        /// <summary>
        /// Used for log output so that an unknown value shows as "null" rather than the empty
        /// string a null bool? gives.
        /// </summary>
        private string ToString(bool? nullBool)
        {
            if (!nullBool.HasValue)
            {
                return "null";
            }

            return nullBool.ToString();
        }
        #endregion
    }
}
