using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using Galrotro.Platform;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
    /// <summary>
    /// The MBB notifier.
    /// </summary>
    internal class MbbNotifier : IAbcNotifier
    {
        /// <summary>
        /// The log.
        /// </summary>
        private static readonly Logger logger;

        /// <summary>
        /// The locker.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// The serviceCommunicator.
        /// </summary>
        private readonly IL0ProcessToServiceCommunicator serviceCommunicator;

        /// <summary>
        /// The networkAdapterHandler.
        /// </summary>
        private readonly IL0NetworkAdapterConfigHandlerInProcess networkAdapterHandler;

        /// <summary>
        /// The singleton.
        /// </summary>
        private static MbbNotifier singleton = null;

        /// <summary>
        /// Mbn Manager
        /// </summary>
        private MbbManager mbbManager;

        /// <summary>
        /// The current mbb device state.
        /// </summary>
        private MbbNotifierState currentDeviceState;

        /// <summary>
        /// The connection state.
        /// </summary>
        private MbbConnectionState connectionState;

        /// <summary>
        /// The Mbn Notifier Change.
        /// </summary>
        private AbcNotifierChange mbbNotifierChange;

        /// <summary>
        /// The connect error.
        /// </summary>
        private MbnError connectError;

        /// <summary>
        /// The state change.
        /// </summary>
        private MbbEnumNotifierStateChange mbbStateChange;

        /// <summary>
        /// The throughput.
        /// </summary>
        private ThroughputSample throughput;

        private List<Exception> m_exceptions = new List<Exception>();

        /// <summary>
        /// The m_Nic timer.
        /// </summary>
        private Timer m_NicTimer;

        /// <summary>
        /// The m_ Nic timer enabled.
        /// </summary>
        private bool m_NicTimerEnabled;

        /// <summary>
        /// The tmr callback.
        /// </summary>
        private TimerCallback tmrCallback;

        /// <summary>
        /// The m_ IP to set.
        /// </summary>
        private string m_IpToSet = string.Empty;

        /// <summary>
        /// The m_ is IP ok.
        /// </summary>
        private bool m_IsIpOk;

        /// <summary>
        /// The m_ Dns to set.
        /// </summary>
        private string[] m_DnsToSet = new string[2];

        /// <summary>
        /// The m_ is Dns ok.
        /// </summary>
        private bool m_IsDnsOk;

        /// <summary>
        /// The set count.
        /// </summary>
        private int m_SetCount;

        /// <summary>
        /// The changed ABC.
        /// </summary>
        private EventHandler<AbcNotifierEventArgs> changedAbcHandler;

        /// <summary>
        /// The changed.
        /// </summary>
        private EventHandler<GenericEventArgs<MbbEnumNotifierStateChange>> changedHandler;

        /// <summary>
        /// Initializes static members of the <see cref="MbbNotifier"/> class.
        /// </summary>
        static MbbNotifier()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MbnNotifier, "MBN Nfr");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MbbNotifier"/> class. 
        /// </summary>
        private MbbNotifier()
        {
            serviceCommunicator = BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();
            networkAdapterHandler = BaseFactory.GetInstanceOf<IL0NetworkAdapterConfigHandlerInProcess>();
            Init();
            // Callers must set MobileDeviceAccess before using NetworkName, NetworkAdapterIndex or
            // UpdateState. Those members dereference it without a null check.
            this.MobileDeviceAccess = null;
        }

        /// <summary>
        /// The get object.
        /// </summary>
        /// <returns> The <see cref="MbbNotifier"/>. </returns>
        public static MbbNotifier GetObject()
        {
            lock (locker)
            {
                // The check and the construction share the static lock, so concurrent first calls
                // create only one instance.
                if (null == singleton)
                {
                    singleton = new MbbNotifier();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Gets the network availability.
        /// </summary>
        /// <value> The network availability. </value>
        public bool? NetworkAvailability { get; private set; }

        /// <summary>
        /// Gets the name of the network.
        /// </summary>
        /// <value> The name of the network. </value>
        public string NetworkName
        {
            get
            {
                MbbDevice device = this.MobileDeviceAccess.GetCurrentMbbDevice();

                if (device == null || device.Registration == null)
                {
                    return string.Empty;
                }

                string name = MbbMobileDeviceAccess.GetOpcoProviderName(device.Registration.ProviderName, device.Registration.ProviderId);
                return name;
            }
        }

        /// <summary>
        /// Gets the network status.
        /// </summary>
        /// <value> The network status. </value>
        public ConnectionStatus NetworkStatus { get; private set; }

        /// <summary>
        /// Gets the network throughput.
        /// </summary>
        /// <value> The network throughput. </value>
        public ThroughputSample NetworkThroughput
        {
            get
            {
                return this.throughput;
            }
        }

        /// <summary>
        /// Gets Roaming.
        /// </summary>
        /// <value> The roaming. </value>
        public bool Roaming { get; private set; }

        /// <summary>
        /// Gets the network adapter index.
        /// </summary>
        /// <value> The network adapter index. </value>
        public long NetworkAdapterIndex
        {
            get
            {
                uint interfaceIndex = 0;
                IMbbDevice device = this.MobileDeviceAccess.GetDefaultDevice();
                if (device == null)
                {
                    logger.Log(TraceLevel.Info, "InterfaceIndex GetDefaultDevice() == null; InterfaceIndex = 0");
                    return 0;
                }

                IMbbNetwork network = device.GetNetwork();
                if (network == null)
                {
                    logger.Log(TraceLevel.Info, "InterfaceIndex GetNetwork() == null; InterfaceIndex = 0");
                    return 0;
                }
                interfaceIndex = network.InterfaceIndex;
                // Only the interface index is returned. The network object is fetched again just
                // for this log text.
                logger.Log(TraceLevel.Info, "Nif = " + device.GetNetwork().ToString());

                return interfaceIndex;
            }
        }

        /// <summary>
        /// Gets the IPv4 address.
        /// </summary>
        /// <value> The IPv4 address. </value>
        public IPAddress Ip4Address
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the manager.
        /// </summary>
        /// <value> The manager. </value>
        /// <exception cref="ArgumentException"> mbbManager is null. </exception>
        private MbbManager Manager
        {
            get
            {
                if (null == mbbManager)
                {
                    // The manager is created lazily on first use and then cached. A null result
                    // from GetObject throws instead of being stored.
                    mbbManager = MbbManager.GetObject(CommonMbbLogger.GetObject());

                    if (null == mbbManager)
                    {
                        throw new ArgumentException("mbbManager == null");
                    }
                }

                return mbbManager;
            }
        }

        /// <summary>
        /// Sets the Mobile Device Access.
        /// </summary>
        /// <value>The Mobile Device Access</value>
        internal MbbMobileDeviceAccess MobileDeviceAccess { private get; set; }

        /// <summary>
        /// Update the state of the modem.
        /// </summary>
        public void UpdateState()
        {
            MbbDevice device = this.MobileDeviceAccess.GetCurrentMbbDevice();
            this.currentDeviceState = new MbbNotifierState(device);
            // Init clears the published state to "no network" and raises an Initial event. The
            // following DeviceStateChanged then recomputes every flag from the new device
            // snapshot.
            this.Init();
            this.DeviceStateChanged(this, device);
        }

        /// <summary>
        /// Occurs when ChangedABC.
        /// </summary>
        public event EventHandler<AbcNotifierEventArgs> ChangedABC
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.changedAbcHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.changedAbcHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when Changed.
        /// </summary>
        public event EventHandler<GenericEventArgs<MbbEnumNotifierStateChange>> Changed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.changedHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.changedHandler -= value;
            }
        }

        /// <summary>
        /// The start.
        /// </summary>
        public void Start()
        {
            logger.Log(TraceLevel.Info, "Start MbbNotifier VERSION 01");
            logger.Log(TraceLevel.Verbose, Environment.StackTrace);
            // Listeners are registered before the first state update. Each call to Start adds the
            // handlers again, so a second Start would deliver every event twice.
            this.RegisterListeners4ABC();
            this.UpdateState();
        }

        /// <summary>
        /// The error on connect.
        /// </summary>
        public void ErrorOnConnect()
        {
            this.ErrorOnConnect(MbnError.ERROR_NOT_FOUND);
        }

        /// <summary>
        /// The reset: clears the published state to "no network" and tells the listeners, as Init
        /// does at start.
        /// </summary>
        public void Reset()
        {
            this.Init();
        }

        /// <summary>
        /// The init.
        /// </summary>
        private void Init()
        {
            this.NetworkAvailability = false;
            this.NetworkStatus = ConnectionStatus.Unknown;
            this.Roaming = false;
            this.connectionState = MbbConnectionState.Deactivated;
            this.ResetThroughput();
            // These flags are sent directly without GetChange4ABC, so subscribers always receive a
            // reset notice even when the values did not change.
            this.OnChange4ABC(AbcNotifierChange.NetworkAvailability | AbcNotifierChange.Roaming | AbcNotifierChange.NetworkStatus);
        }

        /// <summary>
        /// The reset throughput.
        /// </summary>
        private void ResetThroughput()
        {
            this.throughput.BytesReceived = 0;
            this.throughput.BytesTransmitted = 0;
            this.throughput.Number = 0;
            // The tick count taken here marks the start of the next throughput sample window.
            this.throughput.Timestamp = TickProvider.GetTickCount();
        }

        /// <summary>
        /// The start set nic data.
        /// </summary>
        private void StartSetNicData()
        {
            logger.Log(TraceLevel.Verbose, "StartSetNicData");
            m_SetCount = 0;

            this.tmrCallback = new TimerCallback(this.NicTimer_Tick);
            // Each Activated connection event creates a new timer and replaces the reference. The
            // counter restarts at zero for that run.
            this.m_NicTimer = new Timer(this.tmrCallback);
            this.NicTimerEnable(true);
        }

        /// <summary>
        /// The set nic data.
        /// </summary>
        private void SetNicData()
        {
            try
            {
                ConnectionPreference cfg = ProfilesData.Current;

                if (cfg == null)
                {
                    return;
                }

                Jalnetia.NetworkAdapterConfigData naca = new Jalnetia.NetworkAdapterConfigData();
                // This reads the mbbManager field directly instead of going through Manager. It
                // relies on Start having already created the manager through
                // RegisterListeners4ABC.
                string s = mbbManager.CurrentDevice.DeviceId;

                naca.DeviceId = s;
                // The MBN interface id is the GUID of the device's network adapter.
                naca.NetworkAdapterId = new Guid(s);
                naca.UseManualIpAddress = cfg.UseManualIpAddress;
                naca.IpAddress = cfg.IpAddress;

                naca.UseManualDns = cfg.UseManualDNS;
                naca.PrimaryDns = cfg.PrimaryDNS;
                naca.SecondaryDns = cfg.SecondaryDNS;

                naca.UseManualWins = cfg.UseManualWINS;
                naca.PrimaryWins = cfg.PrimaryWINS;
                naca.SecondaryWins = cfg.SecondaryWINS;

                // With automatic IP the flag starts as true, so the tick loop never waits on an IP
                // check. With a manual IP it stays false until IsIpOk confirms the address on the
                // adapter.
                m_IsIpOk = !(cfg.UseManualIpAddress);
                m_IpToSet = cfg.IpAddress;

                // Same rule as for IP: with automatic DNS there is nothing to confirm. m_DnsToSet
                // always holds both entries, primary at index 0 and secondary at index 1.
                m_IsDnsOk = !(cfg.UseManualDNS);
                m_DnsToSet[0] = cfg.PrimaryDNS;
                m_DnsToSet[1] = cfg.SecondaryDNS;

                logger.Log(TraceLevel.Verbose, "SetNicData: " + cfg.ToString());

                serviceCommunicator.SetIpSettings(naca);
            }
            catch (Exception exception)
            {
                exception.GetBaseException();
            }
        }

        /// <summary>
        /// The nic timer_ tick.
        /// </summary>
        /// <param name="state"> The state. </param>
        private void NicTimer_Tick(object state)
        {
            try
            {
                // The flag is checked again because a callback can already be queued when
                // NicTimerEnable(false) stops the timer.
                if (this.m_NicTimerEnabled)
                {
                    Guid deviceId = new Guid(mbbManager.CurrentDevice.DeviceId);
                    if (this.networkAdapterHandler.IsAdapterReadyToUse(deviceId))
                    {
                        m_SetCount++;
                        // Settings are pushed again on every ready tick, not only the first.
                        // SetNicData also resets m_IsIpOk and m_IsDnsOk from the current
                        // preferences. So a flag confirmed on an earlier tick goes back to false
                        // while manual mode is on, and it is checked again right after.
                        this.SetNicData();

                        if (false == m_IsIpOk)
                        {
                            logger.Log(TraceLevel.Verbose, "IP NOT OK");
                            this.m_IsIpOk = this.networkAdapterHandler.IsIpOk(deviceId, m_IpToSet);
                        }

                        if (false == m_IsDnsOk)
                        {
                            logger.Log(TraceLevel.Verbose, "DNS NOT OK");
                            // Only runs while the DNS check is still pending. Once IsDnsOk returns
                            // true, later ticks skip the check, but SetNicData still rewrites both
                            // DNS entries.
                            this.m_IsDnsOk = this.networkAdapterHandler.IsDnsOk(deviceId, m_DnsToSet);
                        }

                        // The loop stops when both IP and DNS are confirmed, or after more than 60
                        // adapter-ready ticks. At the 500 ms period that is about 30 seconds.
                        // Ticks where the adapter is not ready do not count toward the limit.
                        if ((m_IsIpOk && m_IsDnsOk) || m_SetCount > 60)
                        {
                            logger.Log(TraceLevel.Verbose, "EndSetNicData SetCount: " + m_SetCount.ToString());
                            this.NicTimerEnable(false);
                            this.m_NicTimer.Dispose();
                            this.m_NicTimer = null;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                exception.GetBaseException();
            }
        }

        /// <summary>
        /// The nic timer enable.
        /// </summary>
        /// <param name="enable"> The enable. </param>
        private void NicTimerEnable(bool enable)
        {
            if (this.m_NicTimer != null)
            {
                if (enable)
                {
                    if (!this.m_NicTimerEnabled)
                    {
                        this.m_NicTimerEnabled = true;
                        // Due time 0 fires the first tick at once, then every 500 ms. The enabled
                        // flag guards against restarting a timer that is already running.
                        this.m_NicTimer.Change(0, 500);
                    }
                }
                else if (this.m_NicTimerEnabled)
                {
                    this.m_NicTimerEnabled = false;
                    // Due time and period of -1 stop the callback without disposing the timer.
                    this.m_NicTimer.Change(-1, -1);
                }
            }
        }

        /// <summary>
        /// The get change 4 abc.
        /// </summary>
        /// <returns> The <see cref="AbcNotifierChange"/>. </returns>
        private AbcNotifierChange GetChange4ABC()
        {
            AbcNotifierChange change = 0;

            this.Change4NetworkAvailability(ref change);
            this.Change4Roaming(ref change);
            this.Change4NetworkStatus(ref change);
            this.Change4Connection(ref change);
            this.Change4Error(ref change);

            return change;
        }

        /// <summary>
        /// The change 4 network availability.
        /// </summary>
        /// <param name="change"> The change. </param>
        private void Change4NetworkAvailability(ref AbcNotifierChange change)
        {
            bool result = true;
            if (false == IsNetworkAvailable())
            {
                result = false;
            }

            if (this.NetworkAvailability != result)
            {
                change = change | AbcNotifierChange.NetworkAvailability;
                this.NetworkAvailability = result;
            }
        }

        /// <summary>
        /// The change 4 roaming.
        /// </summary>
        /// <param name="change"> The change. </param>
        private void Change4Roaming(ref AbcNotifierChange change)
        {
            bool result = true;
            // Roaming is false without network, or when the provider state is Home and
            // registration is Home or Partner. In every other available case it is true.
            if ((false == IsNetworkAvailable())
               || ((MbbProviderState.Home == currentDeviceState.ProviderState)
                   && ((MbbRegisterState.Home == currentDeviceState.RegisterState)
                   || (MbbRegisterState.Partner == currentDeviceState.RegisterState))))
            {
                result = false;
            }

            if (this.Roaming != result)
            {
                change = change | AbcNotifierChange.Roaming;
                this.Roaming = result;
            }
        }

        /// <summary>
        /// The is network available.
        /// </summary>
        /// <returns> The <see cref="bool"/>. </returns>
        private bool IsNetworkAvailable()
        {
            // The network is available only when the device is enabled, the provider and
            // registration states are known and usable, and neither the software nor the hardware
            // radio is off.
            return (MbbDeviceState.Enabled == currentDeviceState.DeviceState)
                       && (MbbProviderState.None != currentDeviceState.ProviderState)
                       && (MbbProviderState.Uninitialized != currentDeviceState.ProviderState)
                       && (MbbRegisterState.None != currentDeviceState.RegisterState)
                       && (MbbRegisterState.Unknown != currentDeviceState.RegisterState)
                       && (MbbRegisterState.Bad != currentDeviceState.RegisterState)
                       && (MbbRegisterState.Deregistered != currentDeviceState.RegisterState)
                       && (MbbRadioState.Off != currentDeviceState.SoftwareRadioState)
                       && (MbbRadioState.Off != currentDeviceState.HardwareRadioState);
        }

        /// <summary>
        /// The change_ 4 network status.
        /// </summary>
        /// <param name="change"> The change. </param>
        private void Change4NetworkStatus(ref AbcNotifierChange change)
        {
            ConnectionStatus status = ConnectionStatus.Unknown;
            if (this.IsNetworkAvailable())
            {
                // A connection counts as Established only when it is activated and no PIN is
                // required. Otherwise an available network reports Available.
                if ((MbbConnectionState.Activated == currentDeviceState.ConnectionState)
                    && (MbbPinState.NotRequired == currentDeviceState.PINState))
                {
                    status = ConnectionStatus.Established;
                }
                else
                {
                    status = ConnectionStatus.Available;
                }
            }

            if (this.NetworkStatus != status)
            {
                change = change | AbcNotifierChange.NetworkStatus;
                this.NetworkStatus = status;
            }
        }

        /// <summary>
        /// The change_ 4 connection.
        /// </summary>
        /// <param name="change"> The change. </param>
        private void Change4Connection(ref AbcNotifierChange change)
        {
            MbbConnectionState state = MbbConnectionState.Deactivated;
            if (this.IsNetworkAvailable())
            {
                // IsNetworkAvailable already requires the device to be enabled, so this branch
                // cannot be reached from here.
                if (MbbDeviceState.Enabled != currentDeviceState.DeviceState)
                {
                    state = MbbConnectionState.Unknown;
                }
                else
                {
                    state = currentDeviceState.ConnectionState;
                }
            }

            if (this.connectionState != state)
            {
                // A move between Deactivated and Unknown counts as no change. connectionState is
                // left as it is, so no disconnect is raised twice in a row.
                if ((MbbConnectionState.Deactivated == connectionState && MbbConnectionState.Unknown == state)
                    || (MbbConnectionState.Unknown == connectionState && MbbConnectionState.Deactivated == state))
                {
                    // This returns without updating connectionState. A later step from Unknown to
                    // Activating is therefore still measured against the older value.
                    return;
                }

                switch (state)
                {
                    case MbbConnectionState.Deactivated:
                    case MbbConnectionState.Unknown:
                        {
                            change = change | AbcNotifierChange.Disestablished;
                            break;
                        }

                    case MbbConnectionState.Activating:
                        {
                            change = change | AbcNotifierChange.Establishing;
                            break;
                        }

                    case MbbConnectionState.Activated:
                        {
                            change = change | AbcNotifierChange.Established;
                            break;
                        }

                    case MbbConnectionState.Deactivating:
                        {
                            change = change | AbcNotifierChange.Disestablishing;
                            break;
                        }
                }

                this.connectionState = state;
            }
        }

        /// <summary>
        /// The on error.
        /// </summary>
        /// <param name="change"> The change. </param>
        private void Change4Error(ref AbcNotifierChange change)
        {
            // Error bits are only added when this round of OnChangeMBB marked
            // ConnectedErrorOccured, which SetUp4ConnectError derives from connectError.
            if ((this.mbbStateChange & MbbEnumNotifierStateChange.ConnectedErrorOccured) == 0)
            {
                return;
            }

            if (MbnError.E_MBN_OK == currentDeviceState.MbnError)
            {
                return;
            }

            // A connect error while still activating, or in Unknown, is reported as a disconnect.
            // In any other state it is reported as Established.
            if (connectionState == MbbConnectionState.Activating || connectionState == MbbConnectionState.Unknown)
            {
                change = change | AbcNotifierChange.Disestablished;

                return;
            }

            change = change | AbcNotifierChange.Established;
        }

        /// <summary>
        /// The connection error.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="connection"> The connection. </param>
        private void ConnectionError(object sender, IMbbConnection connection)
        {
            logger.Log(TraceLevel.Error, "ConnectionError " + connection.Error);

            // A failure reported while the connection is already Activated or Activating is only
            // logged. No error is raised.
            if (connection.State == MbbConnectionState.Activated || connection.State == MbbConnectionState.Activating)
            {
                logger.Log(TraceLevel.Error, "Ignored: state " + connection.State.ToString());
                return;
            }

            MbnError error = connection.Error;

            // These two errors go straight to ErrorOnConnect before the general switch.
            // ErrorOnConnect() with no arguments also uses Win32ErrorNotFound.
            if (MbnError.ERROR_READ_FAULT == error
                || MbnError.ERROR_NOT_FOUND == error)
            {
                this.ErrorOnConnect(connection.Error);

                return;
            }

            switch (error)
            {
                case MbnError.E_MBN_CONTEXT_NOT_ACTIVATED:
                case MbnError.E_MBN_BAD_SIM:
                case MbnError.E_MBN_DATA_CLASS_NOT_AVAILABLE:
                case MbnError.E_MBN_INVALID_ACCESS_STRING:
                case MbnError.E_MBN_PACKET_SVC_DETACHED:
                case MbnError.E_MBN_PROVIDER_NOT_VISIBLE:
                case MbnError.E_MBN_RADIO_POWER_OFF:
                case MbnError.E_MBN_SERVICE_NOT_ACTIVATED:
                case MbnError.E_MBN_SIM_NOT_INSERTED:
                case MbnError.E_MBN_VOICE_CALL_IN_PROGRESS:
                case MbnError.E_MBN_INVALID_CACHE:
                case MbnError.E_MBN_NOT_REGISTERED:
                case MbnError.E_MBN_PROVIDERS_NOT_FOUND:
                case MbnError.E_MBN_PIN_NOT_SUPPORTED:
                case MbnError.E_MBN_PIN_REQUIRED:
                case MbnError.E_MBN_PIN_DISABLED:
                case MbnError.E_MBN_FAILURE:
                case MbnError.E_MBN_INVALID_PROFILE:
                case MbnError.E_MBN_DEFAULT_PROFILE_EXIST:
                case MbnError.E_MBN_SMS_ENCODING_NOT_SUPPORTED:
                case MbnError.E_MBN_SMS_FILTER_NOT_SUPPORTED:
                case MbnError.E_MBN_SMS_INVALID_MEMORY_INDEX:
                case MbnError.E_MBN_SMS_LANG_NOT_SUPPORTED:
                case MbnError.E_MBN_SMS_MEMORY_FAILURE:
                case MbnError.E_MBN_SMS_NETWORK_TIMEOUT:
                case MbnError.E_MBN_SMS_UNKNOWN_SMSC_ADDRESS:
                case MbnError.E_MBN_SMS_FORMAT_NOT_SUPPORTED:
                case MbnError.E_MBN_SMS_OPERATION_NOT_ALLOWED:
                case MbnError.E_MBN_SMS_MEMORY_FULL:
                    this.ErrorOnConnect(connection.Error);
                    break;

                // MaxActivatedContexts is deliberately left out of the error handling.
                case MbnError.E_MBN_MAX_ACTIVATED_CONTEXTS:
                    break;

                default:
                    // Unlisted errors are only collected in m_exceptions. No change event is
                    // raised for them.
                    this.m_exceptions.Add(new OneParamException("Error on Connect", MessageID.WanConnectFailureError, "???"));
                    break;
            }
        }

        /// <summary>
        /// The error on connect.
        /// </summary>
        /// <param name="error"> The error. </param>
        internal void ErrorOnConnect(MbnError error)
        {
            connectError = error;
            this.OnChange();
        }

        /// <summary>
        /// The on change.
        /// </summary>
        private void OnChange()
        {
            // A single static lock serialises all change rounds. The shared fields
            // (mbbStateChange, connectError, connectionState) are read and written from many event
            // threads.
            lock (locker)
            {
                // The ABC event is only computed when the MBB-level change was non-empty. Its
                // value is then raised asynchronously after the MBB event has been queued.
                if (this.OnChangeMBB())
                {
                    this.OnChange4ABC();
                }
            }
        }

        /// <summary>
        /// The on change mbb.
        /// </summary>
        /// <returns> The <see cref="bool"/>. </returns>
        private bool OnChangeMBB()
        {
            this.mbbStateChange = this.currentDeviceState.StateChange;

            // With no device-side change, nothing is raised. Even a pending connectError stays
            // stored until the next change round.
            if (MbbEnumNotifierStateChange.None == this.mbbStateChange)
            {
                return false;
            }

            this.SetUp4ConnectError();

            GenericEventArgs<MbbEnumNotifierStateChange> arg = new GenericEventArgs<MbbEnumNotifierStateChange>(this.mbbStateChange);
            DelegateHandler.AsyncInvoke(this.changedHandler, this, arg);

            return true;
        }

        /// <summary>
        /// The joint connect error to on change.
        /// </summary>
        private void SetUp4ConnectError()
        {
            // connectError is used once per change round. It is folded into mbbStateChange here
            // and then cleared, so the same error is not reported again on the next event.
            if (MbnError.E_MBN_OK == connectError)
            {
                this.mbbStateChange &= ~MbbEnumNotifierStateChange.ConnectedErrorOccured;
            }
            else
            {
                this.mbbStateChange |= MbbEnumNotifierStateChange.ConnectedErrorOccured;
            }

            connectError = MbnError.E_MBN_OK;
        }

        /// <summary>
        /// The on change 4 abc.
        /// </summary>
        private void OnChange4ABC()
        {
            AbcNotifierChange change = this.GetChange4ABC();
            this.mbbNotifierChange = change;
            this.OnChange4ABC(change);
        }

        /// <summary>
        /// The on change 4 abc.
        /// </summary>
        /// <param name="change"> The change. </param>
        private void OnChange4ABC(AbcNotifierChange change)
        {
            logger.Log(TraceLevel.Info, "OnChange4ABC() " + this.ToString());
            if (0 == change)
            {
                return;
            }

            AbcNotifierEventArgs arg = new AbcNotifierEventArgs(change);
            DelegateHandler.AsyncInvoke(this.changedAbcHandler, this, arg);
        }

        /// <summary>
        /// The disconnection error.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="connection"> The connection. </param>
        private void DisconnectionError(object sender, IMbbConnection connection)
        {
            this.OnChange();
        }

        /// <summary>
        /// The device state changed.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="device"> The device. </param>
        private void DeviceStateChanged(object sender, IMbbDevice device)
        {
            if (null == device)
            {
                logger.Log(TraceLevel.Error, "DeviceStateChanged() => device==null");
                return;
            }

            // Events for any device other than the one captured in currentDeviceState are dropped.
            // UpdateState must be called again after the current device changes.
            if (device != this.currentDeviceState.MbbDevice)
            {
                logger.Log(TraceLevel.Info, "DeviceStateChanged() => CurrentDevice != device");
                return;
            }

            this.OnChange();
        }

        /// <summary>
        /// The device state changed_ ex.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="Device"> The device. </param>
        /// <param name="eventExArgs"> The event ex args. </param>
        private void DeviceStateChangedEx(object sender, IMbbDevice Device, IMbbEventExArgs eventExArgs)
        {
            this.GetError(eventExArgs);
            this.DeviceStateChanged(sender, Device);
        }

        /// <summary>
        /// The connection state changed_ ex.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="connection"> The connection. </param>
        /// <param name="eventExArgs"> The event ex args. </param>
        private void ConnectionStateChangedEx(object sender, IMbbConnection connection, IMbbEventExArgs eventExArgs)
        {
            MbnError error = this.GetError(eventExArgs);
            // The error is recorded first. ConnectionStateChanged below then runs the change round
            // that reports it together with the new state.
            if (MbnError.E_MBN_OK != error)
            {
                this.ErrorOnConnect(error);
            }

            MbbConnectionState state = connection.State;
            logger.Log(TraceLevel.Verbose, "ConnectionStateChangedEx => connection.State = " + state);
            // Setting the manual IP and DNS starts only once the connection reports Activated.
            // Disconnects go through this handler too, but they do not start it.
            if (MbbConnectionState.Activated == state)
            {
                this.StartSetNicData();
            }

            this.ConnectionStateChanged(sender, connection);
        }

        /// <summary>
        /// The get error.
        /// </summary>
        /// <param name="eventExArgs"> The event ex args. </param>
        /// <returns> The <see cref="MbnError"/>. </returns>
        private MbnError GetError(IMbbEventExArgs eventExArgs)
        {
            if ((null != eventExArgs) && (0 != eventExArgs.Status))
            {
                // The nonzero status value is cast straight to MbnError. A status with no matching
                // member still converts, and it only prints as a number.
                MbnError error = (MbnError)(uint)eventExArgs.Status;
                logger.Log(TraceLevel.Error, string.Format("EventExArgsOK => status: {0}, error: {1}, requestID: {2}", eventExArgs.Status, error, eventExArgs.RequestId));

                return error;
            }

            return MbnError.E_MBN_OK;
        }

        /// <summary>
        /// The connection state changed.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="connection"> The connection. </param>
        private void ConnectionStateChanged(object sender, IMbbConnection connection)
        {
            if (null == connection)
            {
                logger.Log(TraceLevel.Error, "ConnectionStateChanged => connection = null");
                return;
            }

            logger.Log(TraceLevel.Verbose, "ConnectionStateChanged => connection.State = " + connection.State);
            logger.Log(TraceLevel.Verbose, "ConnectionStateChanged => connection.IsValid = " + connection.IsValid);
            this.OnChange();
        }

        /// <summary>
        /// The pin state changed.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="PinInfo"> The pin info. </param>
        /// <param name="EventExArgs"> The event ex args. </param>
        private void PIN_StateChanged(object sender, MbbPinInfo PinInfo, IMbbEventExArgs EventExArgs)
        {
            this.OnChange();
        }

        /// <summary>
        /// The on vendor specific event.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="Device"> The device. </param>
        /// <param name="vendorSpecificData"> The vendor specific data. </param>
        /// <param name="EventExArgs"> The event ex args. </param>
        private void VendorSpecificEvent(object sender, IMbbDevice Device, Array vendorSpecificData, IMbbEventExArgs EventExArgs)
        {
            this.OnChange();
        }

        /// <summary>
        /// The register listeners 4 abc.
        /// </summary>
        private void RegisterListeners4ABC()
        {
            // device notifiers
            this.Manager.OnDeviceArrival += this.DeviceStateChanged;
            this.Manager.OnDeviceRemoval += this.DeviceStateChanged;
            this.Manager.OnDeviceHomeProviderAvailable += this.DeviceStateChanged;
            this.Manager.OnDeviceReadyStateChanged += this.DeviceStateChanged;

            this.Manager.OnDeviceCapsAvailable += this.DeviceStateChanged;

            this.Manager.OnDeviceEmergencyModeChange += this.DeviceStateChanged;
            this.Manager.OnPreferredProvidersChange += this.DeviceStateChanged;

            this.Manager.OnScanNetworkComplete += this.DeviceStateChangedEx;
            this.Manager.OnSetPreferredProvidersComplete += this.DeviceStateChanged;
            this.Manager.OnSubscriberInformationChange += this.DeviceStateChangedEx;

            // connection notifiers
            this.Manager.OnConnectionComplete += this.ConnectionStateChangedEx;
            this.Manager.OnDisconnectComplete += this.ConnectionStateChangedEx;

            this.Manager.OnConnectionStateChanged += this.ConnectionStateChanged;
            this.Manager.OnVoiceCallStateChange += this.ConnectionStateChanged;

            this.Manager.OnConnectionArrival += this.ConnectionStateChanged;
            this.Manager.OnConnectionRemoval += this.ConnectionStateChanged;

            this.Manager.OnConnectingFailure += this.ConnectionError;
            this.Manager.OnDisconnectingFailure += this.DisconnectionError;

            // device notifiers
            this.Manager.OnPacketServiceStateChange += this.DeviceStateChanged;
            this.Manager.OnRegisterModeAvailable += this.DeviceStateChanged;
            this.Manager.OnRegisterStateChange += this.DeviceStateChanged;
            this.Manager.OnSetRegisterModeComplete += this.DeviceStateChangedEx;

            this.Manager.OnSignalStateChanged += this.DeviceStateChanged;

            // pin state notifiers
            this.Manager.OnPINChangeComplete += this.PIN_StateChanged;
            this.Manager.OnPINDisableComplete += this.PIN_StateChanged;
            this.Manager.OnPINEnableComplete += this.PIN_StateChanged;
            this.Manager.OnPINEnterComplete += this.PIN_StateChanged;
            this.Manager.OnPINUnblockComplete += this.PIN_StateChanged;

            // convenient device notifiers
            this.Manager.OnRadioStateChange += this.DeviceStateChanged;
            this.Manager.OnSetSoftwareRadioStateComplete += this.DeviceStateChangedEx;

            // vendor specific event notifier
            this.Manager.OnEventNotification += this.VendorSpecificEvent;
            this.Manager.OnSetVendorSpecificComplete += this.VendorSpecificEvent;
        }

        /// <summary>
        /// The user friendly description string.
        /// </summary>
        /// <returns> The description of the current state. </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("{0}: {1,-5}", "NetworkAvailability", this.NetworkAvailability));
            sb.Append(string.Format(" | {0}: {1,-5}", "Roaming", this.Roaming));
            sb.Append(string.Format(" | {0}: {1,-11}", "NetworkStatus", this.NetworkStatus));
            sb.Append(string.Format(" | {0}: {1,-12}", "connectionState", this.connectionState));
            // mbbNotifierChange holds the change computed by the latest OnChange4ABC() round, not
            // the flags sent by Init.
            sb.Append(string.Format(" | {0}: {1,-30}", "Change", this.mbbNotifierChange));
            
            return sb.ToString();
        }
    }
}
