/*
 * Drives a mobile broadband device through the MobileDeviceAccess SDK wrapper and keeps a
 * connection state machine plus an event feed for the layer above. SDK callbacks wired in the
 * constructor are split by change masks into device, SIM, network and connection updates. These
 * run under informationLock and funnel into SetConnectionState, which stores the state in a shared
 * ConnectionData and raises events through DelegateHandlerProvider. Callers poll
 * ReadMobileConnectionData and ReadEventData, which return a cloned snapshot and drain the pending
 * flags, network list and error queue. Commands such as Connect, SelectOperator,
 * QueryAvailableNetworks and SetSelectedRadioAccessTechnology forward to the SDK and finish in
 * callbacks, some of which swap the SelectingRatPreferenceFinished subscription to chain steps.
 * One-shot timers drive device re-checks, a network-search timeout, a query timeout and repeated
 * NIC configuration after connecting.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.DeviceAccess.Interfaces;
    using Galrotro.LogEngine;

    using Action         = Galrotro.Base.Contracts.Action;
    using ConnectionData = Galrotro.Data.ConnectionData;
    using NetworkStatus  = Galrotro.Data.NetworkStatus;

    /// <summary>
    /// Holds one current device and the connection state derived from it. MobileDeviceOnJalnetia
    /// wrappers are built with a reference back to this object, and their getters pass themselves
    /// in, so only the current device receives real values.
    /// </summary>
    internal class MobileCoreOnJalnetia
    {
        /// <summary>
        /// Milliseconds the queryAvailableTimer gives a network scan before
        /// queryAvailableTimer_Elapsed abandons it: 180000 ms is three minutes.
        /// </summary>
        private const long QueryAvailableTimeout = 180000;
        private const long MinimalTick = 1;
        private const long MinimalTickDifference = 10;             // in 100 ns tick
        private const int ThroughputTimerInterval = 1000;          // 1 second
        /// <summary>
        /// Due time of searchingForNetworkTimer, armed each time SetConnectionState enters
        /// WaitingForNetwork or WANSelectingOperator. If 200 seconds pass and the state is still
        /// one of those, SearchingForNetworkEnded moves it to WAOutOfRange.
        /// </summary>
        private const int SearchingForNetworkTimerInterval = 200000; // 200 second
        /// <summary>
        /// Cap on CheckDevicesInternal retries while no supported device is found. Once
        /// getDevicesDescriptionsCallsCount reaches 5, an empty device list or missing device info
        /// leads to State.Stopped instead of another retry.
        /// </summary>
        private const int MaxGetDeviceDescriptionsCallsAfterStart = 5;

        private const PreferredWanConnection ThreeGMask = PreferredWanConnection.Automatic3G | PreferredWanConnection.PreferredWan3G;
        private const PreferredWanConnection FourGMask = PreferredWanConnection.Automatic4G | PreferredWanConnection.PreferredWan4GTdd | PreferredWanConnection.PreferredWan4G;
        /// <summary>
        /// ConnectionCreated and ConnectionRemoved appear in both connection masks, so one such
        /// change refreshes the traffic counters and the connection state in the same
        /// OnConnectionHandlerChanged call.
        /// </summary>
        private const L1MobileDeviceAccessChange ConnectionDataChangedMask = L1MobileDeviceAccessChange.ConnectionCreated | L1MobileDeviceAccessChange.ConnectionRemoved | L1MobileDeviceAccessChange.DataStatisticsChanged;
        private const L1MobileDeviceAccessChange ConnectionStateChangedMask = L1MobileDeviceAccessChange.ConnectionCreated | L1MobileDeviceAccessChange.ConnectionRemoved | L1MobileDeviceAccessChange.ConnectionStateChanged;
        /// <summary>
        /// Any of these bits makes OnNetworkHandlerChanged re-read network info. Registration,
        /// operator, roaming, signal, bearer and location changes all take the same full
        /// UpdateNetworkInfo path.
        /// </summary>
        private const L1MobileDeviceAccessChange NetworkChangedMask = L1MobileDeviceAccessChange.RegistrationStateChanged | L1MobileDeviceAccessChange.NetworkOperatorChanged | L1MobileDeviceAccessChange.RoamingChanged | L1MobileDeviceAccessChange.SignalStrengthChanged | L1MobileDeviceAccessChange.RadioAccessTechnologyChanged | L1MobileDeviceAccessChange.LocationChanged;
        /// <summary>
        /// Any of these bits makes OnSimHandlerChanged re-evaluate the SIM; only SimIdChanged is
        /// passed on as an identity change.
        /// </summary>
        private const L1MobileDeviceAccessChange SimChangedMask = L1MobileDeviceAccessChange.SimIdChanged | L1MobileDeviceAccessChange.SimReadyStatusChanged | L1MobileDeviceAccessChange.SimLockChanged | L1MobileDeviceAccessChange.SimChanged | L1MobileDeviceAccessChange.SimUnlocked;
        /// <summary>
        /// Any of these bits makes OnDeviceHandlerChanged rerun UpdateDeviceInfo, which cascades
        /// into SIM and network updates.
        /// </summary>
        private const L1MobileDeviceAccessChange DeviceChangedMask = L1MobileDeviceAccessChange.DeviceStatusChanged | L1MobileDeviceAccessChange.EnabledDeviceChanged | L1MobileDeviceAccessChange.SdkStatusChanged | L1MobileDeviceAccessChange.PackageIdChanged | L1MobileDeviceAccessChange.ModelChanged;

        private readonly Logger logger;
        /// <summary>
        /// Guards the device lists, connectionData, eventData, availableNetworks and the current
        /// device. Monitor locks are re-entrant, so handlers already holding it may use
        /// CurrentDevice, whose accessors lock it again.
        /// </summary>
        private readonly object informationLock;
        private readonly List<MobileDeviceDescription> supportedSdkDevices;
        private readonly List<MobileDeviceOnJalnetia> supportedDevices;
        /// <summary>
        /// Error queue handed to callers by ReadEventData, which copies it and then clears it.
        /// </summary>
        private readonly List<Exception> exceptions;
        /// <summary>
        /// Last network list built by OnQueryingAvailableNetworksFinished. eventData.Networks wraps
        /// this same list object, and GetNetworkNameFromCarrierId searches it as a fallback.
        /// </summary>
        private readonly List<Network> availableNetworks;

        private readonly MobileDeviceAccess mobileDeviceAccess;
        private readonly IL0NetworkAdapterConfigHandlerInProcess adapterHandler;
        private readonly IL0ProcessToServiceCommunicator communicator;
        private readonly IOpcoIdCorrector opcoIdCorrector;

        /// <summary>
        /// Internal connection snapshot; callers only ever receive a clone of it from
        /// ReadMobileConnectionData.
        /// </summary>
        private readonly ConnectionData connectionData;
        /// <summary>
        /// Accumulates EventType flags between polls; ReadEventData returns them and resets the
        /// stored value to None.
        /// </summary>
        private readonly Data.EventData eventData;

        /// <summary>
        /// Tick recorded when Connected is entered; ReadMobileConnectionData turns it into the
        /// connection Duration.
        /// </summary>
        private long connectionStartTick;
        private MobileDeviceOnJalnetia currentDevice;

        /// <summary>
        /// Set by SetSwEnabled. When true, the next active/inactive transition seen by
        /// UpdateDeviceInfo queues a DeviceEnabled or DeviceDisabled message; UpdateDeviceInfo
        /// clears the flag afterward whether or not a transition happened.
        /// </summary>
        private bool signalForSetSoftwareEnabled;
        private bool deviceIsActive;
        /// <summary>
        /// RAT preference requested while the SIM was not ready. UpdateSimInfo applies it once the
        /// SIM becomes ready, and SelectedRadioAccessTechnologyFinished resets it to Disabled.
        /// </summary>
        private PreferredWanConnection pendingRatPreferrenceOnStart;

        private readonly IMobileDeviceAccessProviders mobileDeviceAccessProviders;
        /// <summary>
        /// Attempt counts captured when PinRequested was last entered. UpdateSimInfo compares fresh
        /// counts with them to tell a repeated report from a new failed attempt.
        /// </summary>
        private int pinAttemptsForPinRequired;
        private int pukAttemptsForPukRequired;
        /// <summary>
        /// True from QueryAvailableNetworks until the list arrives or the timeout fires. While
        /// true, a second query is refused and SetSelectedRadioAccessTechnology ignores requests.
        /// </summary>
        private bool queryAvailablePending;
        private readonly Timer queryAvailableTimer;

        /// <summary>
        /// Set by OnUnsolicitedOnStop on the first stop caused by a suspend. While set,
        /// CheckDevices does nothing; StartSdk clears it.
        /// </summary>
        private bool systemSuspendPending;

        /// <summary>
        /// Gate for the Send*Reported methods. OnSdkHandlerChanged sets it true when the SDK
        /// reports started and false when stopped, so nothing is reported before the first start.
        /// </summary>
        private bool reportingEnabled;
        private readonly object reportingEnabledLock;
        private Timer searchingForNetworkTimer;
        private PreferredWanConnection ratPreferenceAfterNetworkSelection;
        /// <summary>
        /// Retry counter for CheckDevicesInternal. Start, CheckDevices, an SDK stop and a
        /// non-suspend disruption reset it; SelectDevice forces it to the cap.
        /// </summary>
        private int getDevicesDescriptionsCallsCount;
        /// <summary>
        /// Counts network-present updates since the SIM last became ready; only the first one
        /// raises FirstNetworkAvailable.
        /// </summary>
        private int networkAvailableCounter;
        /// <summary>
        /// Tick and wall time taken in UpdateSimInfo when the SIM becomes ready; the first network
        /// report measures its delay from these.
        /// </summary>
        private long tickCountFirstQueryAvailableNetworksAllowed;
        private DateTime timeFirstQueryAvailableNetworksAllowed;
        private bool isFirstQueryAvailableNetworksAllowed;

        /// <summary>
        /// Set when the SDK reports a status change or an unsolicited stop. StartSdk and StopSdk
        /// reset it before their SDK call and then wait on it.
        /// </summary>
        private readonly ManualResetEvent sdkStatusChangeEvent;
        /// <summary>
        /// Set in OnSettingSoftwareEnabledFailed; StopSdk resets it and waits on it after asking to
        /// disable the device.
        /// </summary>
        private readonly ManualResetEvent swEnableChangeEvent;

        /// <summary>
        /// Copied from SDK device info. Elevated rights for connecting let SetConnectionState push
        /// NIC settings after connect; elevated rights for PUK entry route EnterPuk through the
        /// service communicator.
        /// </summary>
        private bool elevatedRightsForConnecting;
        private bool elevatedRightsForEnteringPuk;
        /// <summary>
        /// NIC-setting attempt counter and the target and result values checked after each push.
        /// The loop ends when both IP and DNS check out or after more than 60 counted attempts.
        /// </summary>
        private int settingNicDataCounter;
        private readonly Timer settingNicDataTimer;
        private bool settingNicDataIpOk;
        private string settingNicDataIpToSet;
        private bool settingNicDataIsDnsOk;
        private string[] settingNicDataDnsToSet;
        /// <summary>
        /// Serializes SettingNicDataTimerTick callbacks so two rounds never push and check NIC data
        /// at the same time.
        /// </summary>
        private readonly object settingNicDataLock;

        private readonly object selectingDeviceLock;
        /// <summary>
        /// Reset by SelectDevice before calling the SDK and set by OnSelectingDeviceFinished, which
        /// lets SelectDevice wait up to 15 seconds for the outcome.
        /// </summary>
        private readonly ManualResetEvent selectingDeviceHandle;

        /// <summary>
        /// True while a RAT change sent by SetSelectedRadioAccessTechnology awaits its finished
        /// callback; during that time ReadMobileConnectionData reports WaitingForNetwork.
        /// </summary>
        private bool selectingRadioAccessTechnologyPending;

        /// <summary>
        /// Raised directly, not through DelegateHandlerProvider, from OnConnectingFailed each time
        /// connecting fails.
        /// </summary>
        internal event Action AbcErrorOnConnect;

        /// <summary>
        /// Rejects each null dependency with ArgumentNullException before any state is touched,
        /// then installs delegateHandler as the process-wide DelegateHandlerProvider.Handler used
        /// by every Send* method. SDK events are subscribed before the remaining fields are set.
        /// The timers are created with the single-callback Timer constructor, which leaves them
        /// unarmed, so none fires until a Change call gives it a due time.
        /// </summary>
        internal MobileCoreOnJalnetia(IL0DelegateHandler delegateHandler, IL0NetworkAdapterConfigHandlerInProcess adapterHandler, IL0ProcessToServiceCommunicator communicator, IOpcoIdCorrector opcoIdCorrector, MobileDeviceAccess mobileDeviceAccess, IMobileDeviceAccessProviders mobileDeviceAccessProviders)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            if (adapterHandler == null)
            {
                throw new ArgumentNullException("adapterHandler");
            }

            if (communicator == null)
            {
                throw new ArgumentNullException("communicator");
            }

            if (opcoIdCorrector == null)
            {
                throw new ArgumentNullException("opcoIdCorrector");
            }

            if (mobileDeviceAccess == null)
            {
                throw new ArgumentNullException("mobileDeviceAccess");
            }

            if (mobileDeviceAccessProviders == null)
            {
                throw new ArgumentNullException("mobileDeviceAccessProviders");
            }

            DelegateHandlerProvider.Handler = delegateHandler;
            this.adapterHandler = adapterHandler;
            this.communicator = communicator;
            this.opcoIdCorrector = opcoIdCorrector;

            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mda, "MdaJalnetia");
            this.informationLock = new object();
            this.supportedSdkDevices = new List<MobileDeviceDescription>();
            this.supportedDevices = new List<MobileDeviceOnJalnetia>();
            this.exceptions = new List<Exception>();
            this.availableNetworks = new List<Network>();

            this.mobileDeviceAccess = mobileDeviceAccess;
            // SelectingRatPreferenceFinished starts bound to
            // SelectedRadioAccessTechnologyFinished; QueryAvailableNetworks and
            // SetSelectedRadioAccessTechnology later swap this subscription to chain steps.
            this.mobileDeviceAccess.InfoChanged += this.OnSdkHandlerInfoChanged;
            this.mobileDeviceAccess.MobileFunctionFailed += this.OnMobileFunctionFailed;
            this.mobileDeviceAccess.DisconnectingFinished += this.OnDisconnectingFinished;
            this.mobileDeviceAccess.QueryingAvailableNetworksFinished += this.OnQueryingAvailableNetworksFinished;
            this.mobileDeviceAccess.SdkChanged += this.OnSdkHandlerChanged;
            this.mobileDeviceAccess.UnsolicitedOnStop += this.OnUnsolicitedOnStop;
            this.mobileDeviceAccess.SelectingDeviceFinished += this.OnSelectingDeviceFinished;
            this.mobileDeviceAccess.SelectingOperatorFinished += this.OnSelectingOperatorFinished;
            this.mobileDeviceAccess.SelectingRatPreferenceFinished += this.SelectedRadioAccessTechnologyFinished;
            this.mobileDeviceAccessProviders = mobileDeviceAccessProviders;

            this.connectionData = new ConnectionData();
            this.eventData = new Data.EventData();

            this.currentDevice = null;

            this.signalForSetSoftwareEnabled = false;
            // The device counts as active until UpdateDeviceInfo or SetSwEnabled reads its real
            // status, so a first inactive report is treated as a transition and enters
            // DeviceDisabled.
            this.deviceIsActive = true;
            this.pendingRatPreferrenceOnStart = PreferredWanConnection.Disabled;

            this.pinAttemptsForPinRequired = 0;
            this.pukAttemptsForPukRequired = 0;
            this.reportingEnabled = false;
            this.reportingEnabledLock = new object();
            this.searchingForNetworkTimer = new Timer(SearchingForNetworkEnded);
            this.getDevicesDescriptionsCallsCount = 0;
            this.networkAvailableCounter = 0;
            this.tickCountFirstQueryAvailableNetworksAllowed = 0;
            this.timeFirstQueryAvailableNetworksAllowed = DateTime.Now;
            this.isFirstQueryAvailableNetworksAllowed = false;

            this.queryAvailablePending = false;
            this.queryAvailableTimer = new Timer(this.queryAvailableTimer_Elapsed);

            this.sdkStatusChangeEvent = new ManualResetEvent(false);
            this.swEnableChangeEvent = new ManualResetEvent(false);

            this.elevatedRightsForConnecting = false;
            this.elevatedRightsForEnteringPuk = false;
            this.settingNicDataCounter = 0;
            this.settingNicDataTimer = new Timer(this.SettingNicDataTimerTick);
            this.settingNicDataIpOk = false;
            this.settingNicDataIpToSet = string.Empty;
            this.settingNicDataIsDnsOk = false;
            this.settingNicDataDnsToSet = new string[2];
            this.settingNicDataLock = new object();

            this.selectingDeviceLock = new object();
            this.selectingDeviceHandle = new ManualResetEvent(false);

            this.selectingRadioAccessTechnologyPending = false;
        }

        /// <summary>
        /// Maps SDK connection states onto the local states. A disconnected data session maps to
        /// CardRegistered, meaning the device is still registered on the network; unlisted values
        /// become Unknown.
        /// </summary>
        private State ConnectionStateToState(L1ConnectionState jalnetiaState)
        {
            switch (jalnetiaState)
            {
                case L1ConnectionState.Connected:
                    return State.Connected;
                case L1ConnectionState.Disconnected:
                    return State.CardRegistered;
                case L1ConnectionState.Connecting:
                    return State.WANRegistering;
                case L1ConnectionState.Disconnecting:
                    return State.WANDeregistering;
                default:
                    return State.Unknown;
            }
        }

        /// <summary>
        /// Busy and any other unlisted status fall to ActivityMode.Unknown, although
        /// UpdateDeviceInfo counts Busy as active.
        /// </summary>
        private ActivityMode DeviceStatusToActivityMode(L1DeviceStatus jalnetiaDeviceStatus)
        {
            switch (jalnetiaDeviceStatus)
            {
                case L1DeviceStatus.Available:
                    return ActivityMode.DeviceEnabled;
                case L1DeviceStatus.Unavailable:
                    return ActivityMode.DeviceDisabled;
                case L1DeviceStatus.Inoperable:
                    return ActivityMode.NoDevice;
                case L1DeviceStatus.Reset:
                    return ActivityMode.DeviceResetDevice;
                default:
                    return ActivityMode.Unknown;
            }
        }

        /// <summary>
        /// The SDK's Current status becomes Registered here; OnQueryingAvailableNetworksFinished
        /// separately promotes the home operator's available entries to Current. Values not listed
        /// are treated as Forbidden.
        /// </summary>
        private NetworkStatus NetworkStatusToNetworkStatus(L1NetworkStatus status)
        {
            switch (status)
            {
                case L1NetworkStatus.Current:
                    return NetworkStatus.Registered;
                case L1NetworkStatus.Available:
                    return NetworkStatus.Available;
                case L1NetworkStatus.Forbidden:
                    logger.Log(TraceLevel.Error, "Network locked");
                    return NetworkStatus.Forbidden;
                case L1NetworkStatus.Unknown:
                    return NetworkStatus.Unknown;
                default:
                    return NetworkStatus.Forbidden;
            }
        }

        /// <summary>
        /// Runs once when a scan has not finished within QueryAvailableTimeout. It clears the
        /// pending flag so new scans and RAT changes are allowed again, disarms the timer and
        /// queues a timeout error for ReadEventData.
        /// </summary>
        private void queryAvailableTimer_Elapsed(object ignored)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "QueryAvailable timout at: {0}", QueryAvailableTimeout);
                this.queryAvailablePending = false;
                this.queryAvailableTimer.Change(Timeout.Infinite, Timeout.Infinite);
                this.exceptions.Add(new QualaliaException(MessageID.QueryAvailableNetworkTimedOut));
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Entry point for SDK info changes. The device-status event goes out first; then each
        /// handler tests its own mask, so one change value carrying several bits updates device,
        /// SIM, network and connection data in that order.
        /// </summary>
        private void OnSdkHandlerInfoChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                this.SendOnDeviceStatusChangeEvent(change);

                this.OnDeviceHandlerChanged(change);
                this.OnSimHandlerChanged(change);
                this.OnNetworkHandlerChanged(change);
                this.OnConnectionHandlerChanged(change);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Handles an SDK stop that nobody requested. Setting sdkStatusChangeEvent releases a
        /// StartSdk or StopSdk waiting on it, and both device lists are refreshed. The first stop
        /// caused by a suspend only marks systemSuspendPending. A second one while still pending,
        /// or any stop not caused by a suspend, resets the retry count and schedules a device check
        /// after 2 seconds.
        /// </summary>
        private void OnUnsolicitedOnStop(bool systemSuspended)
        {
            try
            {
                logger.Log(TraceLevel.Info, "MobileCoreOnJalnetia.OnUnsolicitedOnStop {0}", systemSuspended.ToString());
                this.sdkStatusChangeEvent.Set();

                lock (this.informationLock)
                {
                    this.UpdateCurrentDeviceAndSupportedDevices(true, true);
                    if (systemSuspended)
                    {
                        if (!this.systemSuspendPending)
                        {
                            // we are waiting for wake - up - event
                            this.systemSuspendPending = true;
                            return;
                        }
                    }

                    this.getDevicesDescriptionsCallsCount = 0;
                    this.TriggerCheckDevicesInternal(2000); // we are not on wake - up - event, we are really restarting because of disruption
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Completes SelectDevice: any real change is applied through OnSdkHandlerChanged first,
        /// and only then is the waiting SelectDevice released.
        /// </summary>
        private void OnSelectingDeviceFinished(SdkHandlerChange change)
        {
            try
            {
                if (change != SdkHandlerChange.NoChange)
                {
                    this.OnSdkHandlerChanged(change);
                }

                this.selectingDeviceHandle.Set();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Interprets SDK handler change bits. A status change always implies a new
        /// supported-device list. A stop also forces the current device to be re-resolved, resets
        /// the retry count and disables reporting. When neither the list nor the current device
        /// changed, it returns without doing anything.
        /// </summary>
        private void OnSdkHandlerChanged(SdkHandlerChange change)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnSdkHandlerChanged");

                var currentDeviceChanged = (change & SdkHandlerChange.CurrentDeviceChanged) != 0;
                var supportedDevicesChanged = (change & SdkHandlerChange.SupportedDevicesChanged) != 0;
                var sdkStatusChanged = (change & SdkHandlerChange.SdkStatusChanged) != 0;
                var sdkStatusStartedValue = true;

                if (sdkStatusChanged)
                {
                    supportedDevicesChanged = true;
                    if (this.mobileDeviceAccess.Status == SdkHandlerStatus.Stopped)
                    {
                        this.getDevicesDescriptionsCallsCount = 0;
                        currentDeviceChanged = true;
                        sdkStatusStartedValue = false;
                    }
                }

                if (!currentDeviceChanged && !supportedDevicesChanged)
                {
                    return;
                }

                lock (this.informationLock)
                {
                    // Wrappers and the current device are rebuilt before any decision below, so
                    // the checkAgain test counts the fresh list.
                    this.UpdateCurrentDeviceAndSupportedDevices(supportedDevicesChanged, currentDeviceChanged);

                    if (!supportedDevicesChanged)
                    {
                        return;
                    }

                    if (sdkStatusChanged)
                    {
                        if (sdkStatusStartedValue)
                        {
                            logger.Log(TraceLevel.Info, "SDK STARTED");
                            this.reportingEnabled = true;
                        }
                        else
                        {
                            logger.Log(TraceLevel.Info, "SDK STOPPED");
                            this.reportingEnabled = false;
                        }

                        this.sdkStatusChangeEvent.Set();
                    }

                    // Retry rule: with the SDK started and no device found, schedule another check
                    // if the status just changed or fewer than five retries have run. Example:
                    // after the fifth CheckDevicesInternal the count is 5, so a plain list change
                    // with zero devices stops retrying, while an SDK start still schedules one.
                    var checkAgain = this.supportedDevices.Count < 1 && this.mobileDeviceAccess.Status == SdkHandlerStatus.Started
                        && (sdkStatusChanged || this.getDevicesDescriptionsCallsCount < MaxGetDeviceDescriptionsCallsAfterStart);

                    if (checkAgain)
                    {
                        logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia check again");

                        this.TriggerCheckDevicesInternal(2000);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Schedules one CheckDevicesInternal call after delay milliseconds, using a new one-shot
        /// timer for each call.
        /// </summary>
        private void TriggerCheckDevicesInternal(int delay)
        {
            var checkTimer = new Timer(CheckDevicesInternal);
            checkTimer.Change(delay, Timeout.Infinite);
        }

        /// <summary>
        /// Refreshes the supported-device wrappers and the current device from SDK data. New
        /// MobileDeviceOnJalnetia objects are built on each list change, so references callers
        /// obtained earlier belong to the previous list. A non-empty list with no current device
        /// either promotes the SDK-selected device, if it is in the list, or enters Selecting.
        /// </summary>
        private void UpdateCurrentDeviceAndSupportedDevices(bool supportedDevicesChanged, bool currentDeviceChanged)
        {
            string logPrefix = "UpdateCurrentDeviceAndSupportedDevices(): ";
            logger.Log(TraceLevel.Verbose, "{0}enter supportedChanged:{1} currentChanged:{2}", logPrefix, supportedDevicesChanged.ToString(), currentDeviceChanged.ToString());

            var selectedDeviceDalli = this.mobileDeviceAccess.DeviceInfo;

            if (supportedDevicesChanged)
            {
                var selectedDeviceFound = false;
                // Fills supportedSdkDevices in place; the wrapper list below is then rebuilt from
                // scratch.
                this.mobileDeviceAccess.GetSupportedDevices(this.supportedSdkDevices);

                var oldDeviceCount = this.supportedDevices.Count;
                this.supportedDevices.Clear();
                foreach (var descr in this.supportedSdkDevices)
                {
                    MobileDeviceOnJalnetia mdev = new MobileDeviceOnJalnetia(descr, this);
                    this.supportedDevices.Add(mdev);
                    // Once a match is found the test stops; instance ids are compared ignoring
                    // case.
                    if (selectedDeviceDalli != null && !selectedDeviceFound)
                    {
                        selectedDeviceFound = mdev.DeviceInstanceId.Equals(selectedDeviceDalli.DeviceInstanceId, StringComparison.OrdinalIgnoreCase);
                    }
                }

                var newDeviceCount = this.supportedDevices.Count;
                logger.Log(TraceLevel.Verbose, "{0}There are {1} supported devices", logPrefix, newDeviceCount.ToString());
                this.eventData.EventState |= EventType.DeviceChanged;
                // An empty list ends the session only after the retry cap is reached: a live
                // connection is reported as a user-initiated disconnect and the state becomes
                // Stopped. Before the cap, the state is left for the retries to resolve.
                if (newDeviceCount < 1)
                {
                    if (this.getDevicesDescriptionsCallsCount >= MaxGetDeviceDescriptionsCallsAfterStart)
                    {
                        if (this.connectionData.ConnectionState == State.Connected)
                        {
                            this.SendDisconnectReported(0, DisconnectReason.UserInitiated);
                        }

                        this.SetConnectionState("UpdateSupportedDevices", State.Stopped);
                    }
                }
                else if (this.CurrentDevice == null)
                {
                    // Forcing currentDeviceChanged makes the block below pick the SDK-selected
                    // device from the fresh list instead of entering Selecting.
                    if (selectedDeviceFound && !currentDeviceChanged)
                    {
                        currentDeviceChanged = true;
                    }
                    else
                    {
                        this.SetConnectionState("UpdateSupportedDevices", State.Selecting);
                        // A larger device count replaces DeviceChanged with
                        // DeviceChangedRebootNeeded. Example: going from 0 to 1 supported devices
                        // with nothing selected sets only the reboot flag.
                        if (oldDeviceCount < newDeviceCount)
                        {
                            // add maybe new device
                            this.eventData.EventState |= EventType.DeviceChangedRebootNeeded;
                            this.eventData.EventState &= ~EventType.DeviceChanged;
                        }
                    }
                }
            }

            if (currentDeviceChanged)
            {
                // Cleared first so that no selection, or a selected id missing from the list,
                // leaves no current device.
                this.CurrentDevice = null;

                // searching for selected device in supported devices
                if (selectedDeviceDalli != null)
                {
                    string deviceInstanceId = selectedDeviceDalli.DeviceInstanceId;
                    foreach (var dev in this.supportedDevices)
                    {
                        if (dev.DeviceInstanceId.Equals(deviceInstanceId, StringComparison.OrdinalIgnoreCase))
                        {
                            this.CurrentDevice = dev;
                            break;
                        }
                    }

                    if (this.currentDevice == null || !this.currentDevice.DeviceInstanceId.Equals(selectedDeviceDalli.DeviceInstanceId))
                    {
                        logger.Log(TraceLevel.Error, "UpdateCurrentDevice: selected Device not found in supported list!");
                    }
                }

                // Device info is refreshed only when the current device may have changed; it
                // cascades into SIM and network updates.
                this.UpdateDeviceInfo();
            }
        }

        /// <summary>
        /// Reruns UpdateDeviceInfo under informationLock for device-level bits; other bits are left
        /// to the sibling handlers.
        /// </summary>
        private void OnDeviceHandlerChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                // device change events
                var handleChangeDeviceStatusChanged = (change & DeviceChangedMask) != 0;
                if (!handleChangeDeviceStatusChanged)
                {
                    return;
                }

                logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnDeviceHandlerChanged");
                lock (this.informationLock)
                {
                    this.UpdateDeviceInfo();
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Builds the network list from a finished SDK scan. The SDK call runs outside
        /// informationLock; the rest runs inside it and first stops the scan timeout so it cannot
        /// fire while the list is being built.
        /// </summary>
        private void OnQueryingAvailableNetworksFinished()
        {
            try
            {
                var connectedNetworksBySdk = new List<IL1MobileNetworkDescription>();
                long transactionId;
                this.mobileDeviceAccess.GetAvailableNetworks(connectedNetworksBySdk, out transactionId);

                logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnNetworksChanged: {0} networks", connectedNetworksBySdk.Count.ToString());

                lock (this.informationLock)
                {
                    this.StopQueryAvailableNetworks();

                    // Home operator id from the SIM. It stays 0 when there is no SIM or HomeOpId
                    // does not parse, so then only an entry with operator id 0 could be promoted.
                    var selectedOperatorID = 0;
                    var simInfo = this.SimInfo;
                    if (simInfo != null)
                    {
                        int.TryParse(simInfo.HomeOpId, out selectedOperatorID);
                    }

                    this.availableNetworks.Clear();
                    foreach (var connectedNetwork in connectedNetworksBySdk)
                    {
                        var operatorID = connectedNetwork.CarrierId;
                        var name = connectedNetwork.Name;
                        // Entries without a name get the carrier id as text, or UNKNOWN when the
                        // id is not positive, so every entry has something to display.
                        if (string.IsNullOrEmpty(name))
                        {
                            name = operatorID > 0 ? connectedNetwork.CarrierId.ToString() : "UNKNOWN";
                            logger.Log(TraceLevel.Info, "Empty network name;name=" + connectedNetwork.Name);
                        }

                        var bearer = connectedNetwork.RadioAccessTechnology;
                        var status = this.NetworkStatusToNetworkStatus(connectedNetwork.Status);
                        // An available network of the SIM's home operator is promoted to Current,
                        // which CompareNetwork ranks above the SDK's registered network.
                        if (status == NetworkStatus.Available && operatorID == selectedOperatorID)
                        {
                            status = NetworkStatus.Current;
                        }

                        var qualaliaNetwork = new Network(operatorID, name, bearer, status);
                        this.availableNetworks.Add(qualaliaNetwork);
                    }

                    logger.Log(TraceLevel.Verbose, "OnNetworksChanged: availableNetworks.Count {0}", this.availableNetworks.Count.ToString());

                    // Remove duplicated networks
                    if (this.availableNetworks.Count != 0)
                    {
                        // Sorting puts identical entries next to each other. The loop then walks
                        // adjacent pairs from the end and drops the later one when bearer, name,
                        // operator and status all match; removing index j never shifts the
                        // positions still to visit. Example: [A, A, A] removes index 2, then index
                        // 1, leaving [A].
                        this.availableNetworks.Sort(CompareNetwork);
                        int i = this.availableNetworks.Count - 2;
                        var j = this.availableNetworks.Count - 1;
                        while (i >= 0)
                        {
                            if (this.availableNetworks[i].Bearer == this.availableNetworks[j].Bearer &&
                                this.availableNetworks[i].Name == this.availableNetworks[j].Name &&
                                this.availableNetworks[i].OperatorID == this.availableNetworks[j].OperatorID &&
                                this.availableNetworks[i].Status == this.availableNetworks[j].Status)
                            {
                                this.availableNetworks.RemoveAt(j);
                            }

                            i--;
                            j--;
                        }
                    }

                    logger.Log(TraceLevel.Verbose, "OnNetworksChanged: {0} networks", this.availableNetworks.Count.ToString());

                    // logging
                    foreach (var qualaliaNetwork in this.availableNetworks)
                    {
                        logger.Log(TraceLevel.Verbose, "OnNetworksChanged: {0}, {1}, {2}, {3}", qualaliaNetwork.Name, qualaliaNetwork.OperatorID.ToString(), qualaliaNetwork.Bearer, qualaliaNetwork.Status);
                    }

                    // sending notification
                    this.SendOnQueryAvailableNetworksEvent(this.availableNetworks);
                    // Listeners have already received the sorted list; eventData now keeps a
                    // read-only wrapper over the same list object, so the next scan's rebuild also
                    // shows through it.
                    this.eventData.Networks = new ReadOnlyCollection<Network>(this.availableNetworks);
                    this.eventData.EventState |= EventType.OnQueryAvailableNetworks;
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Sort order for the network list: status rank from NetworkStatusToOrder, then names
        /// containing one fixed substring ahead of others, then ascending operator id, then higher
        /// bearer enum value first, then raw status value. Example: two Available entries with
        /// operator ids 100 and 200 and neither name matching give diff -100, so the id 100 entry
        /// sorts first.
        /// </summary>
        private static int CompareNetwork(Network x, Network y)
        {
            if (object.ReferenceEquals(x, y))
            {
                return 0;
            }

            // current on top, available bottom
            int diff = NetworkStatusToOrder(x.Status) - NetworkStatusToOrder(y.Status);
            if (diff != 0)
            {
                return diff;
            }

            // networks of the own operator on top
            if (x.Name.Contains("odafone"))
            {
                if (!y.Name.Contains("odafone"))
                {
                    return -1;
                }
            }
            else if (y.Name.Contains("odafone"))
            {
                return 1;
            }

            // sort by operator id
            diff = x.OperatorID - y.OperatorID;
            if (diff == 0)
            {
                // prefer faster bearer - first equals last!
                diff = (int)y.Bearer - (int)x.Bearer;
            }

            if (diff == 0)
            {
                // sort by status current < available < forbidden < unknown
                diff = (int)x.Status - (int)y.Status;
            }

            return diff;
        }

        /// <summary>
        /// Rank used by CompareNetwork: Current 0, Registered 1, Available 2, Forbidden 3, Unknown
        /// 4, anything else 10. The promoted home-operator entry therefore sorts above the
        /// registered one.
        /// </summary>
        private static int NetworkStatusToOrder(NetworkStatus status)
        {
            switch (status)
            {
                case NetworkStatus.Current:
                    return 0;
                case NetworkStatus.Available:
                    return 2;
                case NetworkStatus.Forbidden:
                    return 3;
                case NetworkStatus.Registered:
                    return 1;
                case NetworkStatus.Unknown:
                    return 4;
                default:
                    return 10;
            }
        }

        /// <summary>
        /// Only connection failures and device enable/disable failures are acted on; other function
        /// types are ignored.
        /// </summary>
        private void OnMobileFunctionFailed(L1MobileFunctionType type)
        {
            try
            {
                switch (type)
                {
                    case L1MobileFunctionType.EstablishingConnection:
                        this.OnConnectingFailed();
                        break;
                    case L1MobileFunctionType.EnablingDevice:
                        this.OnSettingSoftwareEnabledFailed();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Reports a failed connect three ways: a CouldNotConnect error for ReadEventData, the
        /// AbcErrorOnConnect event, and ConnectingFailed if reporting is enabled. Connect also
        /// calls it when the SDK call throws.
        /// </summary>
        private void OnConnectingFailed()
        {
            logger.Log(TraceLevel.Verbose, "OnConnectingFailed()");

            try
            {
                this.exceptions.Add(new QualaliaException(MessageID.CouldNotConnect));
                logger.Log(TraceLevel.Verbose, "Error on Connect");
                if (this.AbcErrorOnConnect != null)
                {
                    logger.Log(TraceLevel.Verbose, "Fire AbcErrorOnConnect");
                    this.AbcErrorOnConnect();
                }
                this.SendConnectingFailedReported();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// A failed disconnect raises DisconnectRollback and queues an SDK error. A successful one
        /// reports a user-initiated disconnect carrying the SDK's request id.
        /// </summary>
        private void OnDisconnectingFinished(bool success, long requestId)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "OnDisconnectingFinished {0}", requestId.ToString());
                lock (this.informationLock)
                {
                    if (!success)
                    {
                        this.SendDisconnectRollback();
                        var error = "JALNETIA SDK error on Disconnect";
                        this.exceptions.Add(new OneParamException(error, MessageID.SdkErrorOnDisconnect, error));
                    }
                    else
                    {
                        this.SendDisconnectReported(requestId, DisconnectReason.UserInitiated);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Runs when enabling or disabling the device fails. The queued error is chosen by the
        /// current activity status, and UpdateDeviceInfo then refreshes state in case the device
        /// vanished. swEnableChangeEvent is set in finally, so a StopSdk waiting on it is released
        /// even after an exception or when there is no current device.
        /// </summary>
        private void OnSettingSoftwareEnabledFailed()
        {
            logger.Log(TraceLevel.Verbose, "OnSettingSoftwareEnabledFinished: enter;");

            try
            {
                if (this.CurrentDevice != null)
                {
                    QualaliaException exception = null;
                    if (this.CurrentDevice.ActivityStatus == ActivityMode.DeviceDisabled)
                    {
                        exception = new QualaliaException(MessageID.CouldNotDisableDevice);
                    }
                    else if (this.CurrentDevice.ActivityStatus == ActivityMode.DeviceEnabled)
                    {
                        exception = new QualaliaException(MessageID.CouldNotEnableDevice);
                    }

                    this.exceptions.Add(exception);
                    this.UpdateDeviceInfo(); // fire event, maybe device is gone in the meanwhile

                    logger.Log(TraceLevel.Verbose, "OnSettingSoftwareEnabledFinished: exit => error;");
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
            finally
            {
                this.swEnableChangeEvent.Set();
            }
        }

        /// <summary>
        /// Re-evaluates the SIM for SIM change bits, but only while the SDK reports a device; only
        /// a SimIdChanged bit counts as an identity change.
        /// </summary>
        private void OnSimHandlerChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                var handleChangeSimInfoChanged = (change & SimChangedMask) != 0;
                if (!handleChangeSimInfoChanged)
                {
                    return;
                }

                logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnSimHandlerChanged");
                lock (this.informationLock)
                {
                    var simChanged = this.mobileDeviceAccess.DeviceInfo != null;
                    if (simChanged)
                    {
                        var identityChanged = (change & L1MobileDeviceAccessChange.SimIdChanged) != 0;
                        this.UpdateSimInfo(identityChanged);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Re-reads network data for network bits; the SIM counts as ready only when SDK SIM info
        /// exists and has Ready status.
        /// </summary>
        private void OnNetworkHandlerChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                // network change events
                var handleChangeNetworkInfoChanged = (change & NetworkChangedMask) != 0;
                if (!handleChangeNetworkInfoChanged)
                {
                    return;
                }

                logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnNetworkHandlerChanged");
                lock (this.informationLock)
                {
                    var simInfo = this.mobileDeviceAccess.SimInfo;
                    var simIsReady = simInfo != null && simInfo.Status == L1SimStatus.Ready;
                    this.UpdateNetworkInfo(simIsReady);
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Refreshes traffic counters and connection state for connection bits. Without network
        /// info, the state change goes through UpdateNetworkInfo so the search states and cleared
        /// fields are handled there; with network info only the connection state is re-derived.
        /// </summary>
        private void OnConnectionHandlerChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                // connectionData changed
                var handleChangeConnectionDataChanged = (change & ConnectionDataChangedMask) != 0;

                // connectionData state changed
                var handleChangeConnectionStateChanged = (change & ConnectionStateChangedMask) != 0;

                if (!handleChangeConnectionDataChanged && !handleChangeConnectionStateChanged)
                {
                    return;
                }

                logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnConnectionHandlerChanged");
                lock (this.informationLock)
                {
                    if (handleChangeConnectionDataChanged)
                    {
                        this.UpdateConnectionDataInfo();
                    }

                    if (handleChangeConnectionStateChanged)
                    {
                        if (this.mobileDeviceAccess.NetworkInfo == null)
                        {
                            var simInfo = this.mobileDeviceAccess.SimInfo;
                            var simIsReady = simInfo != null && simInfo.Status == L1SimStatus.Ready;
                            this.UpdateNetworkInfo(simIsReady);
                        }
                        else
                        {
                            this.UpdateConnectionStateInfo(true);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Second step of QueryAvailableNetworks after a RAT change. It restores the default
        /// finished handler, waits five seconds, then starts the SDK scan; the pending flag and
        /// timeout are still armed from the first step.
        /// </summary>
        private void OnSelectedRadioAccessTechnologyForQueryNetworks(PreferredWanConnection ratPreference)
        {
            try
            {
                lock (this.informationLock)
                {
                    this.mobileDeviceAccess.SelectingRatPreferenceFinished -= this.OnSelectedRadioAccessTechnologyForQueryNetworks;
                    this.mobileDeviceAccess.SelectingRatPreferenceFinished += this.SelectedRadioAccessTechnologyFinished;
                }

                logger.Log(TraceLevel.Info, "OnSelectedRadioAccessTechnologyForQueryNetworks pref Rat={0}", ratPreference);
                System.Threading.Thread.Sleep(5000); // give the card a chance
                this.mobileDeviceAccess.QueryAvailableNetworks();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// After an operator selection. On success it applies the RAT preference that
        /// SelectOperator deferred, then clears it. On failure it moves WANSelectingOperator to
        /// WaitingForNetwork and queues CouldNotSelectNetwork.
        /// </summary>
        private void OnSelectingOperatorFinished(bool success)
        {
            try
            {
                lock (this.informationLock)
                {
                    if (success)
                    {
                        if (this.ratPreferenceAfterNetworkSelection != PreferredWanConnection.Disabled)
                        {
                            logger.Log(TraceLevel.Info, "OnSelectingOperatorFinished SetSelectedRat:{0}", this.ratPreferenceAfterNetworkSelection);
                            this.mobileDeviceAccess.SetSelectedRadioAccessPreference(this.ratPreferenceAfterNetworkSelection);
                            this.ratPreferenceAfterNetworkSelection = PreferredWanConnection.Disabled;
                        }
                    }
                    else
                    {
                        // for now we support SelectOperator only on QueryCompleted, table InitiateSearchingForNetwork-85-Selecting.
                        // so after error on SelectOperator we need to go directly to this state
                        if (this.connectionData.ConnectionState == State.WANSelectingOperator)
                        {
                            this.SetConnectionState("OnSelectingOperatorFailed", State.WaitingForNetwork);
                        }

                        this.exceptions.Add(new QualaliaException(MessageID.CouldNotSelectNetwork));
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Default finish handler for RAT changes. It clears both pending values under lock, so
        /// ReadMobileConnectionData stops simulating WaitingForNetwork, and raises
        /// RatPreferenceChanged outside the lock.
        /// </summary>
        private void SelectedRadioAccessTechnologyFinished(PreferredWanConnection ratPreference)
        {
            try
            {
                lock (this.informationLock)
                {
                    this.selectingRadioAccessTechnologyPending = false;
                    this.pendingRatPreferrenceOnStart = PreferredWanConnection.Disabled;
                }

                if (this.RatPreferenceChanged != null)
                {
                    this.RatPreferenceChanged(ratPreference);
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Chain handler for a RAT change that precedes operator selection. It restores the default
        /// handler, then asks the SDK to select an operator with the arguments false and null, but
        /// only when the finished preference equals the one stored for after selection.
        /// </summary>
        private void OnSelectedRadioAccessTechnologyForSelectOperator(PreferredWanConnection preferredRat)
        {
            try
            {
                lock (this.informationLock)
                {
                    this.mobileDeviceAccess.SelectingRatPreferenceFinished -= this.OnSelectedRadioAccessTechnologyForSelectOperator;
                    this.mobileDeviceAccess.SelectingRatPreferenceFinished += this.SelectedRadioAccessTechnologyFinished;
                }

                if (this.ratPreferenceAfterNetworkSelection == preferredRat)
                {
                    logger.Log(TraceLevel.Info, "OnSelectedRadioAccessTechnologyForSelectOperator pref Rat={0}", this.ratPreferenceAfterNetworkSelection);
                    this.mobileDeviceAccess.SelectOperator(false, null);
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Exposes the corrector passed to the constructor.
        /// </summary>
        public IOpcoIdCorrector OpcoIdCorrector
        {
            get
            {
                return this.opcoIdCorrector;
            }
        }

        /// <summary>
        /// Derives device-level state from SDK device info, then SIM and network state. With no
        /// device, a named device that disappears ends a live connection, and the state becomes
        /// Stopped after the retry cap or Started before it.
        /// </summary>
        private void UpdateDeviceInfo()
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.UpdateDeviceInfo");
            var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
            var deviceNameBefore = this.connectionData.DeviceName;
            var networkIsReady = true;
            if (deviceInfo == null)
            {
                logger.Log(TraceLevel.Verbose, "No current device - searching for device");
                if (!string.IsNullOrEmpty(deviceNameBefore))
                {
                    this.connectionData.DeviceName = string.Empty;
                    this.eventData.EventState |= EventType.DeviceChanged;

                    if (this.connectionData.ConnectionState == State.Connected)
                    {
                        this.SendDisconnectReported(0, DisconnectReason.UserInitiated);
                    }
                }

                if (this.getDevicesDescriptionsCallsCount >= MaxGetDeviceDescriptionsCallsAfterStart)
                {
                    this.SetConnectionState("UpdateDeviceInfo", State.Stopped);
                }
                else
                {
                    // Soft reset
                    this.SetConnectionState("UpdateDeviceInfo", State.Started);
                }

                // Flags return to their starting values, so the next device begins as active, with
                // no pending enable signal and no elevated rights.
                this.deviceIsActive = true;
                this.signalForSetSoftwareEnabled = false;
                this.UpdateNetworkInfo(false); // anyway: If device is gone there is no network
                this.elevatedRightsForConnecting = false;
                this.elevatedRightsForEnteringPuk = false;

                return;
            }

            var deviceNameFromSdk = deviceInfo.Model;
            // A model name that differs in more than letter case replaces the stored device name
            // and flags DeviceChanged.
            if (!deviceNameBefore.Equals(deviceNameFromSdk, StringComparison.OrdinalIgnoreCase))
            {
                this.connectionData.DeviceName = deviceNameFromSdk;
                this.eventData.EventState |= EventType.DeviceChanged;
            }

            this.elevatedRightsForConnecting = deviceInfo.ElevatedRightsForConnecting;
            this.elevatedRightsForEnteringPuk = deviceInfo.ElevatedRightsForEnteringPuk;

            var deviceIsActiveBefore = this.deviceIsActive;
            // Busy counts as active here, along with Available. Example: going from Available to
            // Unavailable flips deviceIsActive from true to false and enters DeviceDisabled; with
            // signalForSetSoftwareEnabled set, MessageID.DeviceDisabled is also queued.
            this.deviceIsActive = deviceInfo.Status == L1DeviceStatus.Available || deviceInfo.Status == L1DeviceStatus.Busy;
            if (deviceIsActiveBefore != this.deviceIsActive)
            {
                this.eventData.EventState |= EventType.DeviceChanged;
                if (deviceIsActiveBefore)
                {
                    this.SetConnectionState("UpdateDeviceInfo", State.DeviceDisabled);
                }

                if (this.signalForSetSoftwareEnabled)
                {
                    // we ar not silent, we send notification
                    var e = MessageID.DeviceEnabled;
                    if (deviceIsActiveBefore)
                    {
                        e = MessageID.DeviceDisabled;
                    }

                    this.exceptions.Add(new QualaliaException(e));
                }
            }

            this.signalForSetSoftwareEnabled = false;

            // An inactive device has no usable network, so network data is cleared. An active one
            // re-reads the SIM first, because a blocked or PIN-locked SIM decides whether the
            // network counts as ready.
            if (!this.deviceIsActive)
            {
                logger.Log(TraceLevel.Verbose, "Device is disabled");
                networkIsReady = false;
                this.UpdateNetworkInfo(networkIsReady);
            }
            else
            {
                // If device is active we still have to update the sim data - cause of blocked sim
                this.eventData.EventState |= EventType.DeviceChanged;
                var simInfo = this.mobileDeviceAccess.SimInfo;
                networkIsReady = simInfo != null && simInfo.Status == L1SimStatus.Ready;
                this.UpdateSimInfo(false);
                this.UpdateNetworkInfo(networkIsReady);
            }
        }

        /// <summary>
        /// Turns SDK SIM status into connection state and event flags, then raises SimUpdated.
        /// Reports of an unchanged condition return early without a state change, raising
        /// SimUpdated only when identityChanged is set. Each log call passes its step label through
        /// the {0} of logPrefix.
        /// </summary>
        private void UpdateSimInfo(bool identityChanged)
        {
            string logPrefix = "UpdateSimInfo({0}): ";
            logger.Log(TraceLevel.Verbose, logPrefix + "enter;", "0");
            var previousState = this.connectionData.ConnectionState;
            logger.Log(TraceLevel.Verbose, logPrefix + "previousState = {1}", "1", previousState);

            var simInfo = this.mobileDeviceAccess.SimInfo;
            if (simInfo == null)
            {
                // we will have to trigger the state machine anyway, cause it will check elevatedRightsState in this case
                if (previousState == State.CheckingSimState)
                {
                    // A SIM already known to be missing returns here, so repeated reports do not
                    // raise SimUpdated again.
                    logger.Log(TraceLevel.Verbose, logPrefix + "SIM was missing - and it is still missing", "3");
                    logger.Log(TraceLevel.Verbose, logPrefix + "exit => no state change", "3");
                    return;
                }

                logger.Log(TraceLevel.Verbose, logPrefix + "There is no SIM", "4");
                this.SetConnectionState("UpdateSimInfo", State.CheckingSimState);

                this.eventData.EventState |= EventType.SimAbsent;
                this.eventData.EventState &= ~(EventType.WarningPin | EventType.WarningPuk);

                this.NotifyAboutSimUpdated();
                logger.Log(TraceLevel.Verbose, logPrefix + "exit => current state = {1}", "5", this.connectionData.ConnectionState);
                return;
            }

            var simStatus = simInfo.Status;
            var pinAttemptsForPin = simInfo.PinAttemptsRemaining;
            var pukAttemptsForPuk = simInfo.PukAttemptsRemaining;

            switch (simStatus)
            {
                case L1SimStatus.WaitingPin:
                    // A report counts as a repeat only when the state and both attempt counts are
                    // unchanged. Example: PinRequested with 3 PIN attempts stored and a new report
                    // of 2 falls through, stores the new counts and flags WarningPin again.
                    if (previousState == State.PinRequested && this.pinAttemptsForPinRequired == pinAttemptsForPin && this.pukAttemptsForPukRequired == pukAttemptsForPuk)
                    {
                        logger.Log(TraceLevel.Verbose, logPrefix + "PIN was required - and it is still required", "6");
                        logger.Log(TraceLevel.Verbose, logPrefix + "exit => no state change", "6");
                        if (identityChanged)
                        {
                            this.NotifyAboutSimUpdated();
                        }

                        return;
                    }

                    logger.Log(TraceLevel.Verbose, logPrefix + "PIN is required", "7");
                    this.pinAttemptsForPinRequired = pinAttemptsForPin;
                    this.pukAttemptsForPukRequired = pukAttemptsForPuk;
                    this.SetConnectionState("UpdateSimInfo(8)", State.PinRequested);

                    this.eventData.EventState |= EventType.WarningPin;
                    this.eventData.EventState &= ~EventType.SimAbsent;

                    break;

                case L1SimStatus.WaitingPuk:
                    // Same repeat test as for the PIN, against the same stored counters.
                    if (previousState == State.PinRequested && this.pinAttemptsForPinRequired == pinAttemptsForPin && this.pukAttemptsForPukRequired == pukAttemptsForPuk)
                    {
                        logger.Log(TraceLevel.Verbose, logPrefix + "PUK was required - and it is still required", "9");
                        logger.Log(TraceLevel.Verbose, logPrefix + "exit => no state change", "9");

                        if (identityChanged)
                        {
                            this.NotifyAboutSimUpdated();
                        }

                        return;
                    }

                    this.pinAttemptsForPinRequired = pinAttemptsForPin;
                    this.pukAttemptsForPukRequired = pukAttemptsForPuk;
                    // The PUK case also enters State.PinRequested, and it flags WarningPuk instead
                    // of WarningPin.
                    this.SetConnectionState("UpdateSimInfo(10)", State.PinRequested);

                    this.eventData.EventState |= EventType.WarningPuk;
                    this.eventData.EventState &= ~EventType.SimAbsent;

                    logger.Log(TraceLevel.Verbose, logPrefix + "exit => PUK is required", "11");

                    break;

                case L1SimStatus.Ready:
                    // Only states from before network search count as a fresh unlock; from any
                    // other state, such as Connected, a Ready report is a repeat. A fresh unlock
                    // starts network search, resets first-network timing and applies a RAT
                    // preference deferred by SetSelectedRadioAccessTechnology.
                    if (previousState == State.Created || previousState == State.Stopped || previousState == State.CheckingSimState
                        || previousState == State.PinRequested || previousState == State.Started || previousState == State.Selecting)
                    {
                        logger.Log(TraceLevel.Verbose, logPrefix + "SIM is unlocked - searching for network", "12");
                        this.SetConnectionState("UpdateSimInfo(13)", State.WaitingForNetwork);

                        this.networkAvailableCounter = 0;
                        tickCountFirstQueryAvailableNetworksAllowed = TickProvider.GetTickCount();
                        timeFirstQueryAvailableNetworksAllowed = DateTime.Now;
                        isFirstQueryAvailableNetworksAllowed = false;
                        if (this.pendingRatPreferrenceOnStart != PreferredWanConnection.Disabled)
                        {
                            this.SetSelectedRadioAccessTechnology(this.pendingRatPreferrenceOnStart);
                        }
                    }
                    else
                    {
                        logger.Log(TraceLevel.Verbose, logPrefix + "SIM was unlocked - and it is still unlocked", "14");
                        logger.Log(TraceLevel.Verbose, logPrefix + "exit => no state change", "14");

                        if (identityChanged)
                        {
                            this.NotifyAboutSimUpdated();
                        }

                        return;
                    }

                    break;

                // A blocked SIM enters WarningDeviceLocked and flags WarningSim; SimUpdated
                // follows below.
                case L1SimStatus.Blocked:
                    logger.Log(TraceLevel.Verbose, logPrefix + "SIM is blocked ", "15");

                    this.SetConnectionState("UpdateSimInfo(16)", State.WarningDeviceLocked);
                    this.eventData.EventState |= EventType.WarningSim;

                    break;

                // Unlisted SIM statuses keep the state but still raise SimUpdated below.
                default:
                    logger.Log(TraceLevel.Verbose, logPrefix + "SIM status = {1}", "17", simStatus);
                    logger.Log(TraceLevel.Verbose, logPrefix + "exit => no state change", "18");
                    break;
            }

            this.NotifyAboutSimUpdated();
        }

        /// <summary>
        /// Derives network fields and connection state from SDK network info. With no network info,
        /// a ready SIM plus an existing connection means the network may still be ready. Otherwise
        /// a lost network ends a live or starting connection and sends the state back to
        /// WaitingForNetwork. Signal strength reads zero whenever network info is absent.
        /// </summary>
        private void UpdateNetworkInfo(bool simIsReady)
        {
            logger.Log(TraceLevel.Info, "MobileCoreOnJalnetia.UpdateNetworkInfo;{0}", simIsReady.ToString());
            var networkInfo = this.mobileDeviceAccess.NetworkInfo;
            bool bNetworkInowIsReady = networkInfo != null;
            ConnectionType previousBearer = this.connectionData.Bearer;
            State previousState = this.connectionData.ConnectionState;
            String previousName = this.connectionData.Network;
            int previousSignalStrength = this.connectionData.SignalStrength;
            logger.Log(TraceLevel.Verbose, "+{0};{1};{2};{3}+", bNetworkInowIsReady.ToString(), previousState.ToString(), previousName, previousSignalStrength.ToString());

            if (!bNetworkInowIsReady)
            {
                var networkMayBeReady = false;
                if (simIsReady)
                {
                    var connectionInfo = this.mobileDeviceAccess.ConnectionInfo;
                    if (connectionInfo != null)
                    {
                        networkMayBeReady = true;
                    }
                }

                if (!networkMayBeReady)
                {
                    if (simIsReady)
                    {
                        var searchingForNetwork = false;
                        // Example: previousState Connected reports a NetworkChange disconnect and
                        // a bearer change to Disconnected, then enters WaitingForNetwork;
                        // WAOutOfRange stays as it is; CardRegistered falls to default and also
                        // enters WaitingForNetwork.
                        switch (previousState)
                        {
                            // if nw is lost in one of these states (we have to change back to WFN in this case
                            case State.Connected:
                            case State.WANRegistering:
                                this.SendDisconnectReported(0, DisconnectReason.NetworkChange);
                                this.SendBearerChangeReported(previousBearer, ConnectionType.Disconnected);
                                searchingForNetwork = true;
                                break;
                            case State.WaitingForNetwork:
                            case State.WANSelectingOperator:
                            case State.WAOutOfRange:
                            case State.DeviceDisabled:
                            case State.PowerDeviceDown:
                                // we are already switched off or searching for network
                                break;
                            default:
                                searchingForNetwork = true;
                                break;
                        }

                        if (searchingForNetwork)
                        {
                            logger.Log(TraceLevel.Verbose, "We are searching for network");
                            this.SetConnectionState("UpdateNetworkInfo", State.WaitingForNetwork);
                        }
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "SIM is not ready - of course network as well");
                    }

                    // there is no network to update the info
                    this.connectionData.Bearer = ConnectionType.Disconnected;
                    // Fields tied to a network are cleared here, and ConnectionStatus is then
                    // dropped from the pending flags.
                    this.connectionData.CarrierID = 0;
                    this.connectionData.CELL = string.Empty;
                    this.connectionData.LAC = string.Empty;
                    this.connectionData.Network = string.Empty;
                    this.connectionData.RNC = string.Empty;
                    this.connectionData.Roaming = false;

                    this.eventData.EventState &= ~EventType.ConnectionStatus;
                }

                // we have signal strength, independed of the other network data
                this.connectionData.SetPercentSignalStrength(0);
                // Zero signal is set and reported even when networkMayBeReady is true, so missing
                // network info always reads as no signal.
                this.SendSignalStrengthChangeReported(previousSignalStrength, this.connectionData.SignalStrength);

                this.UpdateConnectionDataInfo();

                this.UpdateConnectionStateInfo(networkMayBeReady);
            }
            else
            {
                // The first report after the SIM became ready raises FirstNetworkAvailable and,
                // once per ready cycle, NetworkAvailable with the duration computed from the tick
                // stored in UpdateSimInfo. Both counters are reset only by UpdateSimInfo.
                this.networkAvailableCounter += 1;
                logger.Log(TraceLevel.Info, "NwAvailableCounter=" + networkAvailableCounter.ToString());

                if (this.networkAvailableCounter == 1)
                {
                    DelegateHandlerProvider.AsyncInvoke(this.FirstNetworkAvailable);

                    // log FirstNetworkAvailable time
                    if (!this.isFirstQueryAvailableNetworksAllowed)
                    {
                        this.isFirstQueryAvailableNetworksAllowed = true;
                        var duration = Utilities.Duration100Millisecond(this.tickCountFirstQueryAvailableNetworksAllowed, TickProvider.GetTickCount());

                        logger.Log(TraceLevel.Verbose, "FirstNetwork duration: {0}", duration.ToString());
                        this.SendNetworkAvailable(this.timeFirstQueryAvailableNetworksAllowed, duration);
                    }
                }

                ConnectionType currentBearer = networkInfo.RadioAccessTechnology;

                this.connectionData.Bearer = currentBearer;
                this.connectionData.CarrierID = networkInfo.CarrierId;
                this.connectionData.CELL = networkInfo.CellId;
                this.connectionData.LAC = networkInfo.Lac;

                // Name lookup order: the partner profile table for positive carrier ids, then the
                // last scanned network list, then the SDK's own name.
                var networkName = this.GetNetworkNameFromCarrierId(networkInfo.CarrierId);
                if (string.IsNullOrEmpty(networkName))
                {
                    networkName = networkInfo.Name;
                }

                this.connectionData.Network = networkName;
                this.connectionData.RNC = networkInfo.RncId;

                bool roaming = networkInfo.Roaming;
                this.connectionData.Roaming = roaming;
                this.connectionData.SetMsSignalStrength(networkInfo.SignalStrength);

                this.eventData.EventState |= EventType.ConnectionStatus;

                this.SendSignalStrengthChangeReported(previousSignalStrength, this.connectionData.SignalStrength);

                // Bearer changes are reported only while a data connection is up.
                var connectionInfo = this.mobileDeviceAccess.ConnectionInfo;
                if (connectionInfo != null && connectionInfo.State == L1ConnectionState.Connected)
                {
                    this.SendBearerChangeReported(previousBearer, currentBearer);
                }

                this.UpdateConnectionDataInfo();
                this.UpdateConnectionStateInfo(true);
            }
        }

        /// <summary>
        /// Returns string.Empty when neither the profile data nor availableNetworks knows the id. A
        /// carrier id of 0 or less skips the profile lookup and goes straight to the list.
        /// </summary>
        private string GetNetworkNameFromCarrierId(int carrierId)
        {
            string result = string.Empty;

            if (carrierId > 0)
            {
                result = Galrotro.DataAccessor.ProfilesData.GetNetworkName(carrierId);
            }

            if (!string.IsNullOrEmpty(result))
            {
                logger.Log(TraceLevel.Verbose, "GetNetworkNameFromCarrierId: {0} -> {1} (partner)", carrierId.ToString(), result);
                return result;
            }

            foreach (var qualaliaNetwork in this.availableNetworks)
            {
                if (qualaliaNetwork.OperatorID == carrierId)
                {
                    result = qualaliaNetwork.Name;
                    logger.Log(TraceLevel.Verbose, "GetNetworkNameFromCarrierId: {0} -> {1} (available)", carrierId.ToString(), result);
                    return result;
                }
            }

            logger.Log(TraceLevel.Verbose, "GetNetworkNameFromCarrierId: {0} -> not found", carrierId.ToString());
            return result;
        }

        /// <summary>
        /// Copies SDK traffic counters into connectionData, with DataTransfer as their sum; a
        /// missing connection resets counters, speeds and the pending RAT flag. A counter lower
        /// than before is logged as a warning when it dropped to zero and as an error otherwise.
        /// </summary>
        private void UpdateConnectionDataInfo()
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.UpdateConnectionDataInfo");
            var connectionInfo = this.mobileDeviceAccess.ConnectionInfo;
            long previousDataDownload = this.connectionData.DataDownload;
            long previousDataUpload = this.connectionData.DataUpload;
            if (connectionInfo == null)
            {
                this.ResetConnectionDataInfo();
                return;
            }

            var currentDataDownload = connectionInfo.DataDownload;
            var currentDataUpload = connectionInfo.DataUpload;

            this.connectionData.DataDownload = currentDataDownload;
            this.connectionData.DataUpload = currentDataUpload;
            this.connectionData.DataTransfer = currentDataDownload + currentDataUpload;

            if (currentDataDownload < previousDataDownload)
            {
                TraceLevel traceLevel = currentDataDownload == 0 ? TraceLevel.Warning : TraceLevel.Error;
                logger.Log(traceLevel, "Data download is decreased: {0} -> {1}", previousDataDownload.ToString(), currentDataDownload.ToString());
                currentDataDownload = previousDataDownload;
            }

            if (currentDataUpload < previousDataUpload)
            {
                TraceLevel traceLevel = currentDataUpload == 0 ? TraceLevel.Warning : TraceLevel.Error;
                logger.Log(traceLevel, "Data upload is decreased: {0} -> {1}", previousDataUpload.ToString(), currentDataUpload.ToString());
                currentDataUpload = previousDataUpload;
            }
        }

        /// <summary>
        /// Also clears the pending RAT flag, so ReadMobileConnectionData no longer reports
        /// WaitingForNetwork once the connection is gone.
        /// </summary>
        private void ResetConnectionDataInfo()
        {
            logger.Log(TraceLevel.Verbose, "ResetConnectionDataInfo()");
            this.connectionData.DataDownload = 0;
            this.connectionData.DataTransfer = 0;
            this.connectionData.DataUpload = 0;
            this.connectionData.DownlinkSpeed = 0;
            this.connectionData.UplinkSpeed = 0;
            this.selectingRadioAccessTechnologyPending = false;
        }

        /// <summary>
        /// Full reset used on Stopped and in StartSdk: connection data, queued errors and pending
        /// event flags are all discarded.
        /// </summary>
        private void ResetData()
        {
            logger.Log(TraceLevel.Verbose, "ResetData()");
            this.connectionData.Reset();
            this.exceptions.Clear();
            this.eventData.EventState = EventType.None;
        }

        /// <summary>
        /// Maps the SDK connection state onto State. Without a connection, a ready network means
        /// registered with no data session, and an unready network leaves the state to the caller.
        /// </summary>
        private void UpdateConnectionStateInfo(bool networkIsReady)
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.UpdateConnectionStateInfo");
            var connectionInfo = this.mobileDeviceAccess.ConnectionInfo;
            var previousConnectionState = this.connectionData.ConnectionState;
            if (connectionInfo == null)
            {
                if (!networkIsReady)
                {
                    logger.Log(TraceLevel.Verbose, "Network is not ready - of course connection as well");
                    return;
                }

                logger.Log(TraceLevel.Verbose, "Connection state is reset");
                this.SetConnectionState("UpdateConnectionStateInfo", State.CardRegistered);
                return;
            }

            var connectionState = connectionInfo.State;
            var currentConnectionState = this.ConnectionStateToState(connectionState);
            // An unchanged mapped state only logs a warning; SetConnectionState would ignore it
            // anyway.
            if (previousConnectionState == currentConnectionState)
            {
                // this should never happen
                logger.Log(TraceLevel.Warning, "There was no state change, but event has arrived!");
                return;
            }

            this.SetConnectionState("UpdateConnectionStateInfo", currentConnectionState);
        }

        /// <summary>
        /// The single place where connectionData.ConnectionState changes. Device status overrides
        /// the request: an inoperable device yields Defect, and an unavailable one yields
        /// DeviceDisabled unless PowerDeviceUp was asked for. Example: requesting CardRegistered
        /// while the device is Unavailable stores DeviceDisabled. An equal state returns before any
        /// side effect; exceptions are logged, not thrown.
        /// </summary>
        private void SetConnectionState(string functionName, State newState)
        {
            var logPrefix = "newState=" + newState.ToString();
            using (new Tracer(logPrefix))
            {
                try
                {
                    var previousState = this.connectionData.ConnectionState;
                    if (this.mobileDeviceAccess.DeviceInfo != null)
                    {
                        switch (this.mobileDeviceAccess.DeviceInfo.Status)
                        {
                            case L1DeviceStatus.Inoperable:
                                newState = State.Defect;
                                break;
                            case L1DeviceStatus.Unavailable:
                                if (newState != State.PowerDeviceUp)
                                {
                                    newState = State.DeviceDisabled;
                                }

                                break;
                            default:
                                break;
                        }
                    }

                    if (previousState == newState)
                    {
                        return;
                    }

                    logger.Log(TraceLevel.Info, "{0}: state change from {1} to {2}", functionName, previousState, newState);
                    var connected = false;

                    // update connectionState
                    if (newState == State.Connected && previousState != State.WANDeregistering)
                    {
                        // Returning to Connected from WANDeregistering keeps the earlier start
                        // time and tick and sends no connect report, so the duration runs on from
                        // the original connect.
                        logger.Log(TraceLevel.Verbose, "Connection is established");
                        this.connectionData.ConnectionStarted = DateTime.Now;
                        this.connectionStartTick = TickProvider.GetTickCount();
                        connected = true;

                        // We have to set NIC data here in SDK demo apps because they have not enough rights to do that at connect
                        // Of course in OpCo apps they are set in OPCO native code (JalnetiaDeviceAccess/JalnetiaMdaService.cpp)
                        // because SDK is only able to do that if elevated rights are granted!
                        var provider = this.mobileDeviceAccessProviders.CurrentLibrary;
                        // NIC settings are pushed after connect unless one specific provider
                        // library is in use, and then only with elevated rights or when the
                        // profile asks for a manual IPv6 DNS or address.
                        if (!provider.Equals("quickstartsdk", StringComparison.OrdinalIgnoreCase))
                        {
                            var profileManual = ProfilesData.Current;
                            bool manualDnsOrIp = profileManual.UseManualDNSv6 || profileManual.UseManualIpv6Address;
                            if (this.elevatedRightsForConnecting || manualDnsOrIp)
                            {
                                this.StartSettingNicData();
                            }
                        }
                    }
                    else if (newState == State.CardRegistered)
                    {
                        // CardRegistered and Stopped both stop the NIC-setting loop; Stopped also
                        // discards all data through ResetData.
                        this.StopSettingNicData();
                    }
                    else if (newState == State.Stopped)
                    {
                        this.ResetData();
                        this.StopSettingNicData();
                    }
                    else if (newState == State.WaitingForNetwork || newState == State.WANSelectingOperator)
                    {
                        // Entering either search state restarts the 200-second search timeout.
                        this.TriggerSearchingForNetworkTimer();
                    }

                    // The new state is stored before any notification goes out, so listeners
                    // reading connection data see it.
                    this.connectionData.ConnectionState = newState;

                    this.NotifyAboutDeviceOrSimGone(newState);

                    if (connected)
                    {
                        this.SendNetworkAdapterActivated();
                        this.SendConnectReported();
                    }

                    this.SendOnMobileConStateChangeEvent(newState);

                    logger.Log(TraceLevel.Info, "SendOnMobileConStateChangeEvent done.");
                }
                catch (Exception exception)
                {
                    logger.Log(TraceLevel.Error, exception, "OnDeviceStatus");
                }
            }
        }

        /// <summary>
        /// States where the device or SIM is unusable raise DeviceOrSimGone; all other states raise
        /// nothing.
        /// </summary>
        private void NotifyAboutDeviceOrSimGone(State newState)
        {
            switch (newState)
            {
                case State.Stopped:
                case State.CheckingSimState:
                case State.PinRequested:
                case State.PukRequested:
                case State.DeviceDisabled:
                case State.Defect:
                    logger.Log(TraceLevel.Info, "NotifyAboutDeviceOrSimGone: {0}", newState);
                    DelegateHandlerProvider.AsyncInvoke(this.DeviceOrSimGone);
                    break;
            }
        }

        /// <summary>
        /// The report methods below share one gate: with reporting disabled they log an error and
        /// return without raising their event. The connect report carries bearer, roaming,
        /// operator, area code and cell from connectionData, with time-to-connect fixed at 0.
        /// </summary>
        private void SendConnectReported()
        {
            lock (this.reportingEnabledLock)
            {
                if (!this.reportingEnabled)
                {
                    logger.Log(TraceLevel.Error, "SendOnReportConnect: reporting is NOT enabled");
                    return;
                }
            }

            var bearer = this.connectionData.Bearer;
            var roaming = this.connectionData.Roaming;
            string opId = this.connectionData.CarrierID.ToString();
            ulong timeToConnect = 0ul; // not implemented
            var locationAreaCode = this.connectionData.LAC;
            var cellId = this.connectionData.CELL;

            ConnectionEstablishedEventArgs e = new ConnectionEstablishedEventArgs(bearer, roaming, opId, timeToConnect, locationAreaCode, cellId);
            DelegateHandlerProvider.SyncInvoke(this.ConnectedReported, e);
        }

        private void SendConnectingReported()
        {
            lock (this.reportingEnabledLock)
            {
                if (!this.reportingEnabled)
                {
                    logger.Log(TraceLevel.Error, "SendOnReportConnecting: reporting is NOT enabled");
                    return;
                }
            }

            DelegateHandlerProvider.AsyncInvoke(this.ConnectingReported);
        }

        /// <summary>
        /// Unlike the other reporters, the rollback is raised whether or not reporting is enabled.
        /// </summary>
        private void SendDisconnectRollback()
        {
            lock (this.reportingEnabledLock)
            {
                logger.Log(TraceLevel.Error, "Disconnect rollback....");
            }

            DelegateHandlerProvider.AsyncInvoke(this.DisconnectRollback);
        }

        /// <summary>
        /// The traffic text is empty and requestId is cast to ulong; callers pass 0 when no request
        /// started the disconnect.
        /// </summary>
        private void SendDisconnectReported(long requestId, DisconnectReason reason)
        {
            lock (this.reportingEnabledLock)
            {
                if (!this.reportingEnabled)
                {
                    logger.Log(TraceLevel.Error, "SendOnReportDisconnect: reporting is NOT enabled");
                    return;
                }
            }

            var traffic = string.Empty;

            ConnectionBrokenEventArgs e = new ConnectionBrokenEventArgs(reason, traffic, (ulong)requestId);
            DelegateHandlerProvider.SyncInvoke(this.DisconnectedReported, e);
        }

        /// <summary>
        /// Nothing is raised when the bearer is unchanged; otherwise listeners get the new bearer
        /// stamped with the current tick.
        /// </summary>
        private void SendBearerChangeReported(ConnectionType previousBearer, ConnectionType currentBearer)
        {
            lock (this.reportingEnabledLock)
            {
                if (!this.reportingEnabled)
                {
                    logger.Log(TraceLevel.Error, "SendOnReportBearerChange: reporting is NOT enabled");
                    return;
                }
            }

            if (previousBearer == currentBearer)
            {
                return;
            }

            var networkInfo = new MobileNetworkInfo
            {
                RadioAccessTechnology = currentBearer,
                CarrierChangeTicks = TickProvider.GetTickCount()
            };

            DelegateHandlerProvider.SyncInvoke<IL1MobileNetworkInfoAboutCarrier>(this.NetworkCarrierChanged, networkInfo);
        }

        /// <summary>
        /// Same pattern for signal strength: equal values raise nothing, and a change carries the
        /// new value and the current tick.
        /// </summary>
        private void SendSignalStrengthChangeReported(int previousStrength, int currentStrength)
        {
            lock (this.reportingEnabledLock)
            {
                if (!this.reportingEnabled)
                {
                    logger.Log(TraceLevel.Error, "SendOnReportSignalStrengthChange: reporting is NOT enabled");
                    return;
                }
            }

            if (previousStrength == currentStrength)
            {
                return;
            }

            logger.Log(TraceLevel.Verbose, "SignalStrengthChanged: currentStrength = {0}", currentStrength.ToString());
            var networkInfo = new MobileNetworkInfo
            {
                SignalStrength = currentStrength,
                SignalStrengthChangeTicks = TickProvider.GetTickCount()
            };

            DelegateHandlerProvider.AsyncInvoke<IL1MobileNetworkInfoAboutSignalStrength>(this.NetworkSignalStrengthChanged, networkInfo);
        }

        /// <summary>
        /// The failure data combines the NetworkLoss and SDKError flags with the current bearer,
        /// roaming, operator, area code and cell.
        /// </summary>
        private void SendConnectingFailedReported()
        {
            var logPrefix = "SendConnectingFailedReported(): ";
            logger.Log(TraceLevel.Verbose, logPrefix + "enter");

            lock (this.reportingEnabledLock)
            {
                if (!this.reportingEnabled)
                {
                    logger.Log(TraceLevel.Error, logPrefix + "exit => error: reporting is NOT enabled");
                    return;
                }
            }

            var disconnectReason = DisconnectReason.NetworkLoss | DisconnectReason.SDKError;
            ConnectingFailedData data = new ConnectingFailedData(disconnectReason, string.Empty, this.connectionData.Bearer, this.connectionData.Roaming, this.connectionData.CarrierID.ToString(), this.connectionData.LAC, this.connectionData.CELL);
            logger.Log(TraceLevel.Verbose, logPrefix + "exit => " + data.ToString());
            DelegateHandlerProvider.AsyncInvoke(this.ConnectingFailed, data);
        }

        /// <summary>
        /// Raised without checking reportingEnabled, so it fires even before the SDK reports
        /// started.
        /// </summary>
        private void SendNetworkAvailable(DateTime start, long duration)
        {
            NetworkAvailableData e = new NetworkAvailableData(start, duration);

            DelegateHandlerProvider.SyncInvoke(this.NetworkAvailable, e);
        }

        /// <summary>
        /// Search-timeout callback. If the state has left WaitingForNetwork and
        /// WANSelectingOperator within the 200 seconds, it does nothing; otherwise it returns
        /// operator selection to automatic and enters WAOutOfRange.
        /// </summary>
        private void SearchingForNetworkEnded(object ignored)
        {
            try
            {
                lock (this.informationLock)
                {
                    if (this.connectionData.ConnectionState != State.WaitingForNetwork && this.connectionData.ConnectionState != State.WANSelectingOperator)
                    {
                        logger.Log(TraceLevel.Verbose, "Searching for network has expired");
                        return;
                    }

                    logger.Log(TraceLevel.Verbose, "Searching for network is finished -> we have no network");

                    // this will auto select operator if it was manually selected before gone
                    this.SetAutomatic();
                    this.SetConnectionState("SearchingForNetworkEnded", State.WAOutOfRange);
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// One-shot timer: the period is infinite, and a second call before expiry replaces the
        /// pending due time.
        /// </summary>
        private void TriggerSearchingForNetworkTimer()
        {
            this.searchingForNetworkTimer.Change(SearchingForNetworkTimerInterval, Timeout.Infinite);
        }

        /// <summary>
        /// Overload that logs when the device is not current.
        /// </summary>
        private bool IsCurrentJalnetiaGsmDevice(string functionName, MobileDeviceOnJalnetia mobileDevice)
        {
            return this.IsCurrentJalnetiaGsmDevice(functionName, mobileDevice, true);
        }

        /// <summary>
        /// True only when a current device exists and equals mobileDevice. It reads CurrentDevice,
        /// which takes informationLock again.
        /// </summary>
        private bool IsCurrentJalnetiaGsmDevice(string functionName, MobileDeviceOnJalnetia mobileDevice, bool logSomething)
        {
            if (this.CurrentDevice == null)
            {
                if (logSomething)
                {
                    logger.Log(TraceLevel.Error, "{0}: no current device", functionName);
                }

                return false;
            }

            if (!this.currentDevice.Equals(mobileDevice))
            {
                if (logSomething)
                {
                    logger.Log(TraceLevel.Warning, "{0}: {1}", functionName, this.CurrentDevice);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts an SDK connection and returns its transaction id. The connecting report is sent
        /// only after the SDK accepts the call; if the call throws, the failure path runs and 0 is
        /// returned.
        /// </summary>
        public long Connect(ConnectionPreference connectionProfile)
        {
            logger.Log(TraceLevel.Info, "Connect(): enter => {0}", connectionProfile);
            try
            {
                long transactionId;
                this.mobileDeviceAccess.Connect(connectionProfile, out transactionId);

                this.SendConnectingReported();
                logger.Log(TraceLevel.Info, "Connect(): exit => success ({0})", transactionId.ToString());
                return transactionId;
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "Connect(): exit");
                this.OnConnectingFailed();
                return 0;
            }
        }

        /// <summary>
        /// Disconnects only from Connected; in any other state it returns long.MaxValue without
        /// calling the SDK. The lock is released before the SDK call.
        /// </summary>
        public long Disconnect()
        {
            logger.Log(TraceLevel.Info, "Disconnect(): enter");
            lock (this.informationLock)
            {
                var currentDeviceIsGsmDevice = this.connectionData.ConnectionState == State.Connected;
                if (!currentDeviceIsGsmDevice)
                {
                    logger.Log(TraceLevel.Warning, "Disconnect(): exit => error: not current device");
                    return long.MaxValue;
                }
            }

            long transactionId;
            this.mobileDeviceAccess.Disconnect(out transactionId);
            logger.Log(TraceLevel.Info, "Disconnect(): exit => success ({0})", transactionId.ToString());
            return transactionId;
        }

        /// <summary>
        /// This getter and the three after it answer only for the current device. For any other
        /// caller, or when device info is missing, they return a fallback value. The current-device
        /// check runs under informationLock and the SDK read after it.
        /// </summary>
        internal ActivityMode GetActivityStatus(MobileDeviceOnJalnetia callingDevice)
        {
            lock (this.informationLock)
            {
                if (!this.IsCurrentJalnetiaGsmDevice("GetActivityStatus", callingDevice, false))
                {
                    logger.Log(TraceLevel.Info, "GetActivityStatus: {0} not current device", callingDevice.DeviceInstanceId);
                    return ActivityMode.DeviceResetDevice;
                }
            }

            var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
            if (deviceInfo == null)
            {
                logger.Log(TraceLevel.Warning, "GetActivityStatus: current device is null");
                return ActivityMode.DeviceResetDevice;
            }

            return this.DeviceStatusToActivityMode(deviceInfo.Status);
        }

        internal string GetFirmwareVersion(MobileDeviceOnJalnetia callingDevice)
        {
            lock (this.informationLock)
            {
                if (!this.IsCurrentJalnetiaGsmDevice("GetFirmwareVersion", callingDevice, false))
                {
                    return string.Empty;
                }
            }

            var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
            if (deviceInfo == null)
            {
                logger.Log(TraceLevel.Warning, "GetFirmwareVersion: current device is null");
                return string.Empty;
            }

            return deviceInfo.FirmwareVersion;
        }

        internal string GetDriverVersion(MobileDeviceOnJalnetia callingDevice)
        {
            lock (this.informationLock)
            {
                if (!this.IsCurrentJalnetiaGsmDevice("GetDriverVersion", callingDevice, false))
                {
                    return string.Empty;
                }
            }

            var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
            if (deviceInfo == null)
            {
                logger.Log(TraceLevel.Warning, "GetDriverVersion: current device is null");
                return string.Empty;
            }

            return deviceInfo.DriverVersion;
        }

        /// <summary>
        /// Disabled is the fallback here, the same value SetSelectedRadioAccessTechnology refuses
        /// to send.
        /// </summary>
        internal PreferredWanConnection GetSelectedRadioAccessTechnology(MobileDeviceOnJalnetia callingDevice)
        {
            lock (this.informationLock)
            {
                if (!this.IsCurrentJalnetiaGsmDevice("GetSelectedRadioAccessTechnology", callingDevice, false))
                {
                    return PreferredWanConnection.Disabled;
                }
            }

            var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
            if (deviceInfo == null)
            {
                logger.Log(TraceLevel.Warning, "GetSelectedRadioAccessTechnology: current device is null");
                return PreferredWanConnection.Disabled;
            }

            return deviceInfo.SelectedRadioAccessPreference;
        }

        internal PreferredWanConnection GetSupportedRadioAccessTechnology(MobileDeviceOnJalnetia callingDevice)
        {
            lock (this.informationLock)
            {
                if (!this.IsCurrentJalnetiaGsmDevice("GetSupportedRadioAccessTechnology", callingDevice, false))
                {
                    return PreferredWanConnection.Disabled;
                }
            }

            var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
            if (deviceInfo == null)
            {
                logger.Log(TraceLevel.Warning, "GetSupportedRadioAccessTechnology: current device is null");
                return PreferredWanConnection.Disabled;
            }

            return deviceInfo.SupportedRadioAccessPreferences;
        }

        /// <summary>
        /// Starts a network scan unless one is pending or no device is current. The pending flag
        /// and the three-minute timeout are armed first. The scan uses the highest supported
        /// automatic preference up to 4G, or Automatic4G when the device reports none of those. If
        /// that differs from the current preference, the RAT change runs first and
        /// OnSelectedRadioAccessTechnologyForQueryNetworks starts the scan afterward.
        /// </summary>
        internal void QueryAvailableNetworks()
        {
            lock (this.informationLock)
            {
                if (this.queryAvailablePending || this.currentDevice == null)
                {
                    return;
                }

                this.queryAvailablePending = true;
                this.queryAvailableTimer.Change(QueryAvailableTimeout, Timeout.Infinite);
                var preferedRatForQueryNetworks = this.GetMaxSupported4GRatPreference(PreferredWanConnection.Automatic4G);
                if (this.mobileDeviceAccess.DeviceInfo.SelectedRadioAccessPreference != preferedRatForQueryNetworks)
                {
                    this.mobileDeviceAccess.SelectingRatPreferenceFinished -= this.SelectedRadioAccessTechnologyFinished;
                    this.mobileDeviceAccess.SelectingRatPreferenceFinished += this.OnSelectedRadioAccessTechnologyForQueryNetworks;
                    this.mobileDeviceAccess.SetSelectedRadioAccessPreference(preferedRatForQueryNetworks);
                    return;
                }
            }

            this.mobileDeviceAccess.QueryAvailableNetworks();
        }

        /// <summary>
        /// Disarms the timeout and clears the pending flag; called when the list arrives.
        /// </summary>
        internal void StopQueryAvailableNetworks()
        {
            lock (this.informationLock)
            {
                this.queryAvailableTimer.Change(Timeout.Infinite, Timeout.Infinite);
                this.queryAvailablePending = false;
            }
        }

        /// <summary>
        /// Selects an operator by plmn with a RAT preference. Automatic values are narrowed to the
        /// highest supported level up to the one named, or Disabled when none applies; explicit
        /// preferred values pass through. If the SDK already reports this carrier and preference,
        /// only OperatorNotChanged is flagged. Otherwise the state enters WANSelectingOperator; the
        /// RAT change is sent at once when the operator stays, or deferred to
        /// OnSelectingOperatorFinished when it changes.
        /// </summary>
        public void SelectOperator(string plmn, PreferredWanConnection preferredRadioAccess)
        {
            var operatorChanged = true;
            var ratNeedsUpdate = true;

            var ratPreference = preferredRadioAccess;
            switch (preferredRadioAccess)
            {
                case PreferredWanConnection.PreferredWan2G:
                    ratPreference = PreferredWanConnection.PreferredWan2G;
                    break;
                case PreferredWanConnection.PreferredWan3G:
                    ratPreference = PreferredWanConnection.PreferredWan3G;
                    break;
                case PreferredWanConnection.PreferredWan4G:
                    ratPreference = PreferredWanConnection.PreferredWan4G;
                    break;
                case PreferredWanConnection.Automatic:
                    ratPreference = this.GetMaxSupportedDefaultRatPreference(PreferredWanConnection.Disabled);
                    break;
                case PreferredWanConnection.Automatic4G:
                    ratPreference = this.GetMaxSupported4GRatPreference(PreferredWanConnection.Disabled);
                    break;
                case PreferredWanConnection.Automatic3G:
                    ratPreference = this.GetMaxSupported3GRatPreference(PreferredWanConnection.Disabled);
                    break;
                case PreferredWanConnection.Automatic2G:
                    ratPreference = this.GetMaxSupported2GRatPreference(PreferredWanConnection.Disabled);
                    break;
                default:
                    break;
            }

            ratNeedsUpdate = this.currentDevice.SelectedRadioAccessTechnology != ratPreference;

            var networkInfo = this.mobileDeviceAccess.NetworkInfo;
            if (networkInfo != null)
            {
                // The comparison is textual, against the decimal form of the carrier id; without
                // network info operatorChanged stays true.
                if (networkInfo.CarrierId.ToString().Equals(plmn))
                {
                    operatorChanged = false;
                }

                // anything to do?
                if (!operatorChanged && !ratNeedsUpdate)
                {
                    logger.Log(TraceLevel.Info, "SelectOperator no action");
                    this.eventData.EventState |= EventType.OperatorNotChanged;
                    return;
                }
            }

            int selectedOperatorID;
            lock (this.informationLock)
            {
                // An unparseable plmn leaves selectedOperatorID at 0, which skips the profile
                // lookup.
                int.TryParse(plmn, out selectedOperatorID);
                this.connectionData.Network = this.GetNetworkNameFromCarrierId(selectedOperatorID);
                this.SetConnectionState("SelectOperator", State.WANSelectingOperator);
            }

            this.ratPreferenceAfterNetworkSelection = PreferredWanConnection.Disabled;
            if (ratNeedsUpdate && ratPreference != PreferredWanConnection.Disabled)
            {
                this.ratPreferenceAfterNetworkSelection = ratPreference;
            }

            if (operatorChanged)
            {
                this.mobileDeviceAccess.SelectOperator(false, plmn);
            }
            else
            {
                if (this.ratPreferenceAfterNetworkSelection != PreferredWanConnection.Disabled)
                {
                    // The bearer is set before the SDK confirms. RatFrom maps only the explicit
                    // 2G, 3G and 4G preferences, so an automatic value gives Disconnected.
                    this.connectionData.Bearer = this.RatFrom(this.ratPreferenceAfterNetworkSelection);
                    this.mobileDeviceAccess.SetSelectedRadioAccessPreference(this.ratPreferenceAfterNetworkSelection);
                }
                else
                {
                    this.eventData.EventState |= EventType.OperatorNotChanged;
                }
            }
        }

        /// <summary>
        /// Explicit preferences map to bearers: 2G to Gprs, 3G to Umts, 4G to Lte; everything else
        /// to Disconnected.
        /// </summary>
        private ConnectionType RatFrom(PreferredWanConnection ratPref)
        {
            ConnectionType ratMode = ConnectionType.Disconnected;
            switch (ratPref)
            {
                case PreferredWanConnection.PreferredWan2G:
                    ratMode = ConnectionType.Gprs;
                    break;
                case PreferredWanConnection.PreferredWan3G:
                    ratMode = ConnectionType.Umts;
                    break;
                case PreferredWanConnection.PreferredWan4G:
                    ratMode = ConnectionType.Lte;
                    break;
                default:
                    break;
            }

            return ratMode;
        }

        /// <summary>
        /// The GetMaxSupported chain returns the highest automatic level the current device
        /// supports, up to the level named, or expectedPref when none is supported. Each level
        /// first asks the level below, then overrides with its own flag if supported. Example: a
        /// device supporting Automatic2G and Automatic3G, asked for 4G, yields Automatic3G.
        /// </summary>
        private PreferredWanConnection GetMaxSupportedDefaultRatPreference(PreferredWanConnection expectedPref)
        {
            expectedPref = this.GetMaxSupported4GRatPreference(expectedPref);
            if ((this.currentDevice.SupportedRadioAccessTechnology & PreferredWanConnection.Automatic) != 0)
            {
                expectedPref = PreferredWanConnection.Automatic;
            }

            return expectedPref;
        }

        /// <summary>
        /// Checks Automatic4G after the 3G level has answered.
        /// </summary>
        private PreferredWanConnection GetMaxSupported4GRatPreference(PreferredWanConnection expectedPref)
        {
            expectedPref = this.GetMaxSupported3GRatPreference(expectedPref);
            if ((this.currentDevice.SupportedRadioAccessTechnology & PreferredWanConnection.Automatic4G) != 0)
            {
                expectedPref = PreferredWanConnection.Automatic4G;
            }

            return expectedPref;
        }

        /// <summary>
        /// Checks Automatic3G after the 2G level has answered.
        /// </summary>
        private PreferredWanConnection GetMaxSupported3GRatPreference(PreferredWanConnection expectedPref)
        {
            expectedPref = this.GetMaxSupported2GRatPreference(expectedPref);
            if ((this.currentDevice.SupportedRadioAccessTechnology & PreferredWanConnection.Automatic3G) != 0)
            {
                expectedPref = PreferredWanConnection.Automatic3G;
            }

            return expectedPref;
        }

        /// <summary>
        /// Lowest level: Automatic2G if supported, else expectedPref unchanged.
        /// </summary>
        private PreferredWanConnection GetMaxSupported2GRatPreference(PreferredWanConnection expectedPref)
        {
            if ((this.currentDevice.SupportedRadioAccessTechnology & PreferredWanConnection.Automatic2G) != 0)
            {
                expectedPref = PreferredWanConnection.Automatic2G;
            }

            return expectedPref;
        }

        /// <summary>
        /// Requests a RAT preference. In order, it is ignored while a scan runs, without device
        /// info, when already selected, while another change is pending, or for Disabled. A SIM
        /// that is not ready stores the preference for UpdateSimInfo to apply. Otherwise the
        /// pending flag is set and the handler list reset so only
        /// SelectedRadioAccessTechnologyFinished receives the result.
        /// </summary>
        internal void SetSelectedRadioAccessTechnology(PreferredWanConnection rat)
        {
            lock (this.informationLock)
            {
                if (this.queryAvailablePending)
                {
                    logger.Log(TraceLevel.Warning, "SetSelectedRadioAccessTechnology query pending. Ignore {0} ", rat);
                    this.selectingRadioAccessTechnologyPending = false;
                    return;
                }

                var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
                if (deviceInfo == null)
                {
                    logger.Log(TraceLevel.Warning, "SetSelectedRadioAccessTechnology no DeviceInfo");
                    this.selectingRadioAccessTechnologyPending = false;
                    return;
                }

                if (deviceInfo.SelectedRadioAccessPreference == rat)
                {
                    logger.Log(TraceLevel.Warning, "SetSelectedRadioAccessTechnology already selected:{0} ", rat);
                    this.selectingRadioAccessTechnologyPending = false;
                    return;
                }

                if (this.selectingRadioAccessTechnologyPending)
                {
                    logger.Log(TraceLevel.Warning, "SetSelectedRadioAccessTechnology pending. Ignore {0} ", rat);
                    return;
                }

                if (rat == PreferredWanConnection.Disabled)
                {
                    logger.Log(TraceLevel.Error, "SetSelectedRadioAccessTechnology {0}", rat);
                    return;
                }

                var simIsReady = this.SimInfo != null && this.SimInfo.Status == L1SimStatus.Ready;
                if (!simIsReady)
                {
                    logger.Log(TraceLevel.Info, "SetSelectedRadioAccessTechnology pending");
                    this.pendingRatPreferrenceOnStart = rat;

                    return;
                }

                logger.Log(TraceLevel.Verbose, "SetSelectedRadioAccessTechnology {0}", rat);
                this.selectingRadioAccessTechnologyPending = true;

                // delete all other delegates that are eventually set
                this.mobileDeviceAccess.SelectingRatPreferenceFinished -= this.SelectedRadioAccessTechnologyFinished;
                this.mobileDeviceAccess.SelectingRatPreferenceFinished += this.SelectedRadioAccessTechnologyFinished;
                this.mobileDeviceAccess.SelectingRatPreferenceFinished -= this.OnSelectedRadioAccessTechnologyForQueryNetworks;
                this.mobileDeviceAccess.SelectingRatPreferenceFinished -= this.OnSelectedRadioAccessTechnologyForSelectOperator;
            }

            // Called outside informationLock, so the SDK call does not block other handlers.
            this.mobileDeviceAccess.SetSelectedRadioAccessPreference(rat);
        }

        /// <summary>
        /// Turns the device's software switch on or off. It is ignored during a power transition,
        /// and a device already in the requested state is left alone; here only Available counts as
        /// active. The power state is set under lock and the SDK call is made after releasing it.
        /// </summary>
        internal void SetSwEnabled(bool enable, bool signalEnableDisableSuccess)
        {
            lock (this.informationLock)
            {
                if (this.connectionData.ConnectionState == State.PowerDeviceDown || this.connectionData.ConnectionState == State.PowerDeviceUp)
                {
                    return;
                }

                logger.Log(TraceLevel.Info, "SetSwEnabled {0}", enable.ToString());

                this.signalForSetSoftwareEnabled = signalEnableDisableSuccess;

                var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
                this.deviceIsActive = deviceInfo != null && deviceInfo.Status == L1DeviceStatus.Available;

                // if nothing must be done
                if ((enable && this.deviceIsActive) || (!enable && !this.deviceIsActive))
                {
                    logger.Log(TraceLevel.Info, "SetSwEnabled deviceIsActive={0}", this.deviceIsActive);
                    return;
                }

                State newStateDevice = enable ? State.PowerDeviceUp : State.PowerDeviceDown;
                this.SetConnectionState("SetSwEnabled", newStateDevice);
            }

            this.mobileDeviceAccess.SetSoftwareEnabled(enable);
        }

        /// <summary>
        /// Subscribed only by Stop during a connected shutdown: reports the disconnect with reason
        /// Shutdown, then stops the SDK.
        /// </summary>
        private void OnDisconnectAtShutdown(bool success, long requestId)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnDisconnectAtShutdown");

                ConnectionBrokenEventArgs e = new ConnectionBrokenEventArgs(DisconnectReason.Shutdown, "DisconnectOnShutdown", 0ul);
                DelegateHandlerProvider.SyncInvoke(this.DisconnectedReported, e);
                this.mobileDeviceAccess.StopSdk();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Raised through NotifyAboutSimUpdated at the end of each SIM evaluation that is not a
        /// silent repeat.
        /// </summary>
        public event Action SimUpdated;

        private void NotifyAboutSimUpdated()
        {
            DelegateHandlerProvider.AsyncInvoke(this.SimUpdated);
        }

        /// <summary>
        /// Raised by SelectedRadioAccessTechnologyFinished with the preference the SDK reports.
        /// </summary>
        public event Action<PreferredWanConnection> RatPreferenceChanged;

        public IL1MobileSimInfo SimInfo
        {
            get
            {
                return this.mobileDeviceAccess.SimInfo;
            }
        }

        /// <summary>
        /// Reads and writes take informationLock. The setter ignores values that are not
        /// MobileDeviceOnJalnetia, and devices equal to the current one, so only real changes are
        /// logged.
        /// </summary>
        public IMobileDevice CurrentDevice
        {
            get
            {
                lock (this.informationLock)
                {
                    return this.currentDevice;
                }
            }

            private set
            {
                lock (this.informationLock)
                {
                    if (value == null)
                    {
                        if (this.currentDevice == null)
                        {
                            return; // there is nothing to change
                        }

                        this.currentDevice = null;
                        logger.Log(TraceLevel.Verbose, "CurrentDevice.set: current device = null! ");

                        return;
                    }

                    var newDevice = value as MobileDeviceOnJalnetia;
                    if (newDevice == null)
                    {
                        return;
                    }

                    if (this.currentDevice == null)
                    {
                        this.currentDevice = newDevice;
                        logger.Log(TraceLevel.Verbose, "CurrentDevice.set: current device = " + newDevice);

                        return;
                    }

                    if (this.currentDevice.Equals(newDevice))
                    {
                        return;
                    }

                    this.currentDevice = newDevice;
                    logger.Log(TraceLevel.Verbose, "CurrentDevice.set: current device = " + newDevice);
                }
            }
        }

        /// <summary>
        /// The caller's list is cleared before the lock is taken and filled inside it with the same
        /// wrapper objects.
        /// </summary>
        public void GetSupportedDevices(IList<IMobileDevice> supportedDevices)
        {
            if (supportedDevices == null)
            {
                throw new ArgumentNullException("supportedDevices");
            }

            supportedDevices.Clear();
            lock (this.informationLock)
            {
                foreach (var device in this.supportedDevices)
                {
                    supportedDevices.Add(device);
                }
            }
        }

        /// <summary>
        /// Asynchronous start, allowed only from a stopped SDK: Created becomes Started and the
        /// retry counter is reset, and completion arrives through OnSdkHandlerChanged.
        /// </summary>
        internal void Start()
        {
            if (this.mobileDeviceAccess.Status != SdkHandlerStatus.Stopped)
            {
                logger.Log(TraceLevel.Info, "MobileCoreOnJalnetia.Start ignored, wrong status {0}", this.mobileDeviceAccess.Status);
                return; // everything is started already
            }

            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.Start");
            lock (this.informationLock)
            {
                if (this.connectionData.ConnectionState == State.Created)
                {
                    this.SetConnectionState("Start", State.Started);
                }
            }

            this.getDevicesDescriptionsCallsCount = 0;
            this.mobileDeviceAccess.StartSdk();
        }

        /// <summary>
        /// Shutdown path. With a live connection it keeps exactly one OnDisconnectAtShutdown
        /// subscription, raises DisconnectReported with reason Shutdown and asks the SDK to
        /// disconnect; that handler then stops the SDK. Without a connection it stops the SDK
        /// directly.
        /// </summary>
        public void Stop()
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.Stop");
            if (this.connectionData.ConnectionState == State.Connected && this.CurrentDevice != null)
            {
                // see comment in this.SetConnectionState()
                // Since .Net 4 Timer and ThreadPool Threads are left when main thread left Main, calling disconnect will hang here for > 2 minutes.
                this.mobileDeviceAccess.DisconnectingFinished -= this.OnDisconnectAtShutdown;
                this.mobileDeviceAccess.DisconnectingFinished += this.OnDisconnectAtShutdown;

                ConnectionBrokenEventArgs connectionBrokenEventArgs = new ConnectionBrokenEventArgs(DisconnectReason.Shutdown, "DisconnectOnShutdown", 0ul);
                DelegateHandlerProvider.SyncInvoke(this.DisconnectReported, connectionBrokenEventArgs);

                long transactionIdAtShutdown;
                this.mobileDeviceAccess.Disconnect(out transactionIdAtShutdown);
            }
            else
            {
                this.mobileDeviceAccess.StopSdk();
            }
        }

        /// <summary>
        /// Setting the retry count to the cap stops CheckDevicesInternal retries during selection.
        /// The handle is reset under selectingDeviceLock before the SDK call, so a fast completion
        /// is not lost; after 15 seconds the wait gives up and only logs.
        /// </summary>
        public void SelectDevice(string deviceInstanceId)
        {
            if (this.mobileDeviceAccess.Status != SdkHandlerStatus.Started)
            {
                return;
            }

            this.getDevicesDescriptionsCallsCount = MaxGetDeviceDescriptionsCallsAfterStart; // the device will be selected over supported device change

            lock (this.selectingDeviceLock)
            {
                this.selectingDeviceHandle.Reset();
            }

            this.mobileDeviceAccess.SelectDevice(deviceInstanceId);
            if (!this.selectingDeviceHandle.WaitOne(15000, false))
            {
                logger.Log(TraceLevel.Error, "SelectDevice: selectDeviceHandle.WaitOne timeout");
            }
        }

        /// <summary>
        /// Clears the PIN warning and hands the SDK call to a thread-pool thread, so neither the
        /// caller nor informationLock is held while the SDK checks the PIN.
        /// </summary>
        public void EnterPin(string pin)
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.EnterPin");

            lock (this.informationLock)
            {
                if (this.CurrentDevice == null)
                {
                    logger.Log(TraceLevel.Warning, "MobileCoreOnJalnetia.EnterPin: there is no current device");
                    return;
                }

                this.CoreRemovePinRequiredEventState();
                ThreadPool.QueueUserWorkItem(this.EnterPinInThreadPool, pin);
            }
        }

        private void EnterPinInThreadPool(object parameter)
        {
            try
            {
                string str = parameter as string;
                this.mobileDeviceAccess.EnterPin(str);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Clears the PUK warning. With elevated rights the unblock goes through the service
        /// communicator; otherwise it goes straight to the SDK while informationLock is held.
        /// </summary>
        public void EnterPuk(string puk, string pin)
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.EnterPuk");

            lock (this.informationLock)
            {
                if (this.CurrentDevice == null)
                {
                    logger.Log(TraceLevel.Warning, "EnterPuk: there is no current device");
                    return;
                }

                this.CoreRemovePukRequiredEventState();
                if (this.elevatedRightsForEnteringPuk)
                {
                    this.SetPukViaService(puk, pin);
                }
                else
                {
                    this.mobileDeviceAccess.EnterPuk(puk, pin);
                }
            }
        }

        /// <summary>
        /// Returns a clone so callers cannot change internal state. While a RAT change is pending
        /// the clone reports WaitingForNetwork; Duration is filled only when connected, and the
        /// bearer is then refreshed from live network info.
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            ConnectionData connectionData;
            lock (this.informationLock)
            {
                // Device Access DLL calls this frequently (2 secs timer) to update the GUI (status bar)
                connectionData = this.connectionData.Clone();

                if (this.selectingRadioAccessTechnologyPending)
                {
                    logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.ReadMobileConnectionData: selectingRatPending simulate searching");
                    connectionData.ConnectionState = State.WaitingForNetwork;
                }
            }

            connectionData.Duration = 0;
            if (connectionData.ConnectionState == State.Connected)
            {
                connectionData.Duration = Utilities.DurationInSeconds(this.connectionStartTick);
                this.UpdateRat(connectionData);
            }

            return connectionData;
        }

        private void UpdateRat(Galrotro.Data.ConnectionData connectionData)
        {
            var networkInfo = this.mobileDeviceAccess.NetworkInfo;
            if (networkInfo != null)
            {
                connectionData.Bearer = networkInfo.RadioAccessTechnology;
            }
        }

        /// <summary>
        /// Drains pending events. The buffer gets the current network list, the queued errors and
        /// the flags, plus Error when an error collection is returned; the queue and stored flags
        /// are then cleared, so each flag and error reaches one poll only. Networks stay set for
        /// later polls.
        /// </summary>
        public Data.EventData ReadEventData()
        {
            Data.EventData eventDataBuffer;
            lock (this.informationLock)
            {
                eventDataBuffer = new Data.EventData();
                eventDataBuffer.Networks = this.eventData.Networks;

                eventDataBuffer.Errors = Data.EventData.CreateReadOnlyCollection(this.exceptions);
                this.exceptions.Clear();

                eventDataBuffer.EventState = this.eventData.EventState;
                if (eventDataBuffer.Errors != null)
                {
                    eventDataBuffer.EventState |= EventType.Error;
                    this.eventData.EventState |= EventType.Error;
                }

                if (this.eventData.EventState != EventType.None)
                {
                    logger.Log(TraceLevel.Verbose, "### ReadEventData:  EventState=" + this.eventData.EventState);
                    this.eventData.EventState = EventType.None;
                }
            }

            return eventDataBuffer;
        }

        /// <summary>
        /// Timer callback for a device re-check. It does nothing unless the SDK runs; with no
        /// current device it resets the state to Started, counts one retry and asks the SDK for
        /// device descriptions outside the lock.
        /// </summary>
        private void CheckDevicesInternal(object ignored)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.CheckDevicesInternal");
                if (this.mobileDeviceAccess.Status != SdkHandlerStatus.Started)
                {
                    return;
                }

                lock (this.informationLock)
                {
                    if (this.CurrentDevice == null)
                    {
                        // Reset connectionData
                        this.SetConnectionState("CheckDevices", State.Started);
                    }

                    this.getDevicesDescriptionsCallsCount++;
                }

                this.mobileDeviceAccess.GetDeviceDescriptions();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// External trigger for a device check: ignored while a suspend is pending; otherwise it
        /// resets the retry count and either starts the SDK when it is not running or checks at
        /// once.
        /// </summary>
        internal void CheckDevices()
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.CheckDevices");
            lock (this.informationLock)
            {
                if (this.systemSuspendPending)
                {
                    logger.Log(TraceLevel.Info, "MobileCoreOnJalnetia.CheckDevices ignored cause pending suspend");
                    return;
                }

                this.getDevicesDescriptionsCallsCount = 0;
            }

            if (this.mobileDeviceAccess.Status != SdkHandlerStatus.Started)
            {
                this.Start();
                return;
            }

            this.CheckDevicesInternal(null);
        }

        /// <summary>
        /// Synchronous start. While the SDK is stopping it waits in 10-second steps and gives up
        /// after the nineteenth. It then discards all data, starts the SDK and waits up to 10
        /// seconds for the status event; a timeout is only logged, and true is returned in every
        /// case.
        /// </summary>
        public bool StartSdk()
        {
            // wrong state for a "hidden" start Wait, give it 3 minutes max
            var waitTime = 0;
            while (this.mobileDeviceAccess.Status == SdkHandlerStatus.Stopping)
            {
                logger.Log(TraceLevel.Info, "StartSdk: Stop in progress, will try again in 10 Sec");
                this.sdkStatusChangeEvent.Reset();
                this.sdkStatusChangeEvent.WaitOne(10000, false);
                if (++waitTime > 18)
                {
                    logger.Log(TraceLevel.Info, "StartSdk: Stop still in progress, surrender.");
                    break;
                }
            }

            logger.Log(TraceLevel.Info, "StartSdk synchronously by wait!");

            this.ResetData();
            this.sdkStatusChangeEvent.Reset();
            this.mobileDeviceAccess.StartSdk();
            if (!this.sdkStatusChangeEvent.WaitOne(10000, false))
            {
                logger.Log(TraceLevel.Warning, "StartSdk: sdkStatusChangeEvent.WaitOne timeout");
            }

            this.systemSuspendPending = false;
            return true;
        }

        /// <summary>
        /// Synchronous stop that returns at once when already stopped. With disableDevice and an
        /// enabled current device it first switches the device off and waits up to 10 seconds. It
        /// then stops NIC setting and the SDK, waits up to 10 seconds and clears the current device
        /// whether or not the waits timed out.
        /// </summary>
        public bool StopSdk(bool disableDevice)
        {
            if (this.mobileDeviceAccess.Status == SdkHandlerStatus.Stopped)
            {
                return true;
            }

            if (disableDevice)
            {
                logger.Log(TraceLevel.Verbose, "SetSwDisableAndStop");
                var device = this.currentDevice;
                if (device != null)
                {
                    if (device.ActivityStatus == ActivityMode.DeviceEnabled)
                    {
                        this.swEnableChangeEvent.Reset();
                        this.SetSwEnabled(false, false); // this will send a call to the event thread and wait some
                        this.swEnableChangeEvent.WaitOne(10000, false);
                    }
                }
            }

            this.sdkStatusChangeEvent.Reset();

            this.StopSettingNicData();

            logger.Log(TraceLevel.Info, "StopSdk synchronously by wait!");
            this.mobileDeviceAccess.StopSdk();
            if (!this.sdkStatusChangeEvent.WaitOne(10000, false))
            {
                logger.Log(TraceLevel.Warning, "StopSdk: sdkStatusChangeEvent.WaitOne timeout");
            }

            this.CurrentDevice = null;
            return true;
        }

        /// <summary>
        /// Report events raised by the Send* methods above through DelegateHandlerProvider.
        /// </summary>
        public event Action<ConnectionEstablishedEventArgs> ConnectedReported;

        public event Action ConnectingReported;

        public event Action<ConnectionBrokenEventArgs> DisconnectedReported;

        public event Action<ConnectionBrokenEventArgs> DisconnectReported;

        public event Action DisconnectRollback;

        public event Action<IL1MobileNetworkInfoAboutCarrier> NetworkCarrierChanged;

        public event Action<IL1MobileNetworkInfoAboutSignalStrength> NetworkSignalStrengthChanged;

        public event Action<ConnectingFailedData> ConnectingFailed;

        public event Action<OnQueryAvailableNetworksEventArgs> OnQueryAvailableNetworks;

        /// <summary>
        /// Returns whether the event was raised: false with no subscriber or when raising throws.
        /// </summary>
        private bool SendOnQueryAvailableNetworksEvent(List<Network> networks)
        {
            using (new Tracer())
            {
                try
                {
                    if (this.OnQueryAvailableNetworks == null)
                    {
                        return false;
                    }

                    OnQueryAvailableNetworksEventArgs data = new OnQueryAvailableNetworksEventArgs(networks);
                    DelegateHandlerProvider.SyncInvoke(this.OnQueryAvailableNetworks, data);
                    return true;
                }
                catch (Exception exception)
                {
                    logger.Log(TraceLevel.Error, exception);
                    return false;
                }
            }
        }

        public event Action<IL1MobileDeviceInfoAboutStatus> DeviceStatusChanged;

        /// <summary>
        /// Raised only for a DeviceStatusChanged bit with device info present; listeners receive
        /// the SDK device info object.
        /// </summary>
        private void SendOnDeviceStatusChangeEvent(L1MobileDeviceAccessChange change)
        {
            if ((change & L1MobileDeviceAccessChange.DeviceStatusChanged) == 0)
            {
                return;
            }

            var deviceStatus = this.mobileDeviceAccess.DeviceInfo;
            if (deviceStatus == null)
            {
                return;
            }

            logger.Log(TraceLevel.Info, "DeviceStatusChanged: {0}", deviceStatus.Status);
            DelegateHandlerProvider.AsyncInvoke(this.DeviceStatusChanged, deviceStatus);
        }

        public event Action<L1MobileConState> OnMobileConStateChange;

        /// <summary>
        /// Translates State into the SDK-level enum before raising; a State value not listed raises
        /// nothing.
        /// </summary>
        private void SendOnMobileConStateChangeEvent(State state)
        {
            L1MobileConState mobileConState = L1MobileConState.Unknown;

            switch (state)
            {
                case State.Created:
                    mobileConState = L1MobileConState.Created;
                    break;
                case State.Started:
                    mobileConState = L1MobileConState.Initialized;
                    break;
                case State.Selecting:
                    mobileConState = L1MobileConState.Selecting;
                    break;
                case State.Stopped:
                    mobileConState = L1MobileConState.Stopped;
                    break;
                case State.CheckingSimState:
                    mobileConState = L1MobileConState.Checking;
                    break;
                case State.PinRequested:
                    mobileConState = L1MobileConState.Locked;
                    break;
                case State.PukRequested:
                    mobileConState = L1MobileConState.PukLocked;
                    break;
                case State.WaitingForNetwork:
                    mobileConState = L1MobileConState.WaitingForNetwork;
                    break;
                case State.WANSelectingOperator:
                    mobileConState = L1MobileConState.WanSelectingOperator;
                    break;
                case State.WAOutOfRange:
                    mobileConState = L1MobileConState.OutOfRange;
                    break;
                case State.Connected:
                    mobileConState = L1MobileConState.Ready;
                    break;
                case State.WANRegistering:
                    mobileConState = L1MobileConState.Connecting;
                    break;
                case State.WANDeregistering:
                    mobileConState = L1MobileConState.Disconnecting;
                    break;
                case State.CardRegistered:
                    mobileConState = L1MobileConState.Registered;
                    break;
                case State.DeviceDisabled:
                    mobileConState = L1MobileConState.DeviceDisabled;
                    break;
                case State.Defect:
                    mobileConState = L1MobileConState.Defect;
                    break;
                case State.PowerDeviceDown:
                    mobileConState = L1MobileConState.PowerDeviceDown;
                    break;
                case State.PowerDeviceUp:
                    mobileConState = L1MobileConState.PowerDeviceUp;
                    break;
                case State.Unknown:
                    mobileConState = L1MobileConState.Unknown;
                    break;
                default:
                    return;
            }

            logger.Log(TraceLevel.Info, "OnMobileConStateChange: {0}", mobileConState);
            DelegateHandlerProvider.AsyncInvoke(this.OnMobileConStateChange, mobileConState);
        }

        public event Action<IL1MobileConnectionInfoAboutData> NetworkAdapterActivated;

        /// <summary>
        /// Passes the SDK's current connection info to listeners after connect.
        /// </summary>
        private void SendNetworkAdapterActivated()
        {
            IL1MobileConnectionInfoAboutData connectionInfo = this.mobileDeviceAccess.ConnectionInfo;
            DelegateHandlerProvider.AsyncInvoke(this.NetworkAdapterActivated, connectionInfo);
        }

        /// <summary>
        /// Raised by NotifyAboutDeviceOrSimGone for states where the device or SIM is unusable.
        /// </summary>
        public event Action DeviceOrSimGone;

        public event Action FirstNetworkAvailable;

        public event Action<NetworkAvailableData> NetworkAvailable;

        /// <summary>
        /// Returns operator selection to automatic only when the device is in manual mode.
        /// </summary>
        public void SetAutomatic()
        {
            var deviceInfo = this.mobileDeviceAccess.DeviceInfo;
            if (deviceInfo != null && deviceInfo.OperatorSelectionMode == L1OperatorSelectionMode.Manual)
            {
                logger.Log(TraceLevel.Info, "SetAutomatic network selection mode");
                this.mobileDeviceAccess.SelectOperator(true, string.Empty);
            }
        }

        /// <summary>
        /// The counter is reset and the timer fires at once; later rounds follow every 500 ms
        /// through RestartSettingNicData.
        /// </summary>
        private void StartSettingNicData()
        {
            logger.Log(TraceLevel.Verbose, "StartSetNicData");
            this.settingNicDataCounter = 0;
            this.RestartSettingNicData(true);
        }

        /// <summary>
        /// Sends the current profile's IP, DNS and WINS settings for the current device through the
        /// communicator. It also resets the check flags: values not set manually count as already
        /// correct, and manual ones must be confirmed by IsSettingNicDataSuccessful. A null profile
        /// sends nothing and leaves the flags unchanged.
        /// </summary>
        private void SetNicData()
        {
            using (new Tracer())
            {
                try
                {
                    ConnectionPreference profile = Galrotro.DataAccessor.ProfilesData.Current;
                    if (profile == null)
                    {
                        return;
                    }

                    // WAN settings
                    NetworkAdapterConfigData networkAdapterConfigData = new NetworkAdapterConfigData();
                    networkAdapterConfigData.DeviceId = this.CurrentDevice.DeviceInstanceId;

                    // Wans.Current == null if user has switched from "Mobiles Wählbares Netz" to "Persönliches Internet"
                    if (MisaliaSettings.Profile.Wans.Current != null)
                    {
                        networkAdapterConfigData.NetworkAdapterId = MisaliaSettings.Profile.Wans.Current.NetworkAdapterId;
                        logger.Log(TraceLevel.Info, "Wans.Current.NetworkAdapterId=" + Galrotro.DataAccessor.MisaliaSettings.Profile.Wans.Current.NetworkAdapterId);
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "Wans.Current is null");
                    }

                    networkAdapterConfigData.UseManualIpAddress = profile.UseManualIpAddress;
                    networkAdapterConfigData.UseManualIpAddressV6 = profile.UseManualIpv6Address;
                    networkAdapterConfigData.IpAddress = profile.IpAddress;
                    networkAdapterConfigData.IpAddressV6 = profile.Ipv6Address;
                    networkAdapterConfigData.UseManualDns = profile.UseManualDNS;
                    networkAdapterConfigData.UseManualDnsV6 = profile.UseManualDNSv6;
                    networkAdapterConfigData.PrimaryDns = profile.PrimaryDNS;
                    networkAdapterConfigData.PrimaryDnsV6 = profile.PrimaryDNSv6;
                    networkAdapterConfigData.SecondaryDns = profile.SecondaryDNS;
                    networkAdapterConfigData.SecondaryDnsV6 = profile.SecondaryDNSv6;
                    networkAdapterConfigData.UseManualWins = profile.UseManualWINS;
                    networkAdapterConfigData.PrimaryWins = profile.PrimaryWINS;
                    networkAdapterConfigData.SecondaryWins = profile.SecondaryWINS;

                    // SetNicData Check
                    this.settingNicDataIpOk = !profile.UseManualIpAddress;
                    this.settingNicDataIpToSet = profile.IpAddress;

                    this.settingNicDataIsDnsOk = !profile.UseManualDNS;
                    this.settingNicDataDnsToSet[0] = profile.PrimaryDNS;
                    this.settingNicDataDnsToSet[1] = profile.SecondaryDNS;

                    logger.Log(TraceLevel.Verbose, "SetNicData: " + profile);

                    this.communicator.SetIpSettings(networkAdapterConfigData);
                }
                catch (Exception exception)
                {
                    logger.Log(TraceLevel.Error, exception);
                }
            }
        }

        /// <summary>
        /// One round of the NIC loop. Without a device or a ready adapter it returns false without
        /// counting, so the loop keeps polling. Otherwise it counts the round, pushes the settings
        /// and checks IP and DNS against the adapter. Example: with a manual DNS never confirmed,
        /// round 61 makes the counter 61, which exceeds 60 and ends the loop.
        /// </summary>
        private bool IsSettingNicDataSuccessful()
        {
            using (new Tracer())
            {
                try
                {
                    IMobileDevice dev = this.CurrentDevice;
                    if (dev == null)
                    {
                        logger.Log(TraceLevel.Info, "No current device, return false");
                        return false;
                    }

                    var deviceInstanceId = dev.DeviceInstanceId;
                    var networkAdapterId = MisaliaSettings.Profile.Wans.Current.NetworkAdapterId;
                    if (!this.adapterHandler.IsAdapterReadyToUse(deviceInstanceId))
                    {
                        logger.Log(TraceLevel.Info, "Adapter is not ready to use, return false");
                        return false;
                    }

                    this.settingNicDataCounter++;
                    this.SetNicData();

                    if (!this.settingNicDataIpOk)
                    {
                        logger.Log(TraceLevel.Verbose, "IP NOT OK");
                        this.settingNicDataIpOk = this.adapterHandler.IsIpOk(networkAdapterId, this.settingNicDataIpToSet);
                    }

                    if (!this.settingNicDataIsDnsOk)
                    {
                        logger.Log(TraceLevel.Verbose, "DNS NOT OK");
                        this.settingNicDataIsDnsOk = this.adapterHandler.IsDnsOk(networkAdapterId, this.settingNicDataDnsToSet);
                        logger.Log(TraceLevel.Info, "settingNicDataIsDnsOk=" + this.settingNicDataIsDnsOk);
                    }

                    if ((this.settingNicDataIpOk && this.settingNicDataIsDnsOk) || (this.settingNicDataCounter > 60))
                    {
                        logger.Log(TraceLevel.Verbose, "EndSetNicData SetCount: " + this.settingNicDataCounter);
                        return true;
                    }

                    return false;
                }
                catch (Exception exc)
                {
                    logger.Log(TraceLevel.Error, exc);
                    return false;
                }
            }
        }

        /// <summary>
        /// Timer callback: stops the loop when a round succeeds, otherwise rearms the one-shot
        /// timer for 500 ms.
        /// </summary>
        private void SettingNicDataTimerTick(object notUsed)
        {
            try
            {
                lock (this.settingNicDataLock)
                {
                    bool ready = this.IsSettingNicDataSuccessful();
                    if (ready)
                    {
                        this.StopSettingNicData();
                        return;
                    }

                    this.RestartSettingNicData(false);
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Disarming the timer ends the loop started by StartSettingNicData.
        /// </summary>
        private void StopSettingNicData()
        {
            this.settingNicDataTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void RestartSettingNicData(bool firstTime)
        {
            var waitTime = firstTime ? 0 : 500;
            this.settingNicDataTimer.Change(waitTime, Timeout.Infinite);
        }

        /// <summary>
        /// The finished handler is subscribed just before the request and removes itself when it
        /// runs.
        /// </summary>
        private void SetPukViaService(string puk, string newPin)
        {
            logger.Log(TraceLevel.Info, "MobileCoreOnJalnetia.SetPukViaService");
            this.communicator.UnblockingPinFinished += this.OnUnblockingPinFinished;
            this.communicator.UnblockPin(this.CurrentDevice.Imei.Trim(), puk, newPin); // removing the Whitespace at the beginning and at the end is needed to get the correct IMEI
        }

        /// <summary>
        /// Forwards the service result to the SDK so PUK completion is handled as it is for a
        /// direct SDK entry.
        /// </summary>
        private void OnUnblockingPinFinished(bool result)
        {
            try
            {
                this.communicator.UnblockingPinFinished -= this.OnUnblockingPinFinished; // We should call this subscribe at the ctor - but in that moment we have not IMEI so we have to un- and subscribe here
                logger.Log(TraceLevel.Info, "MobileCoreOnJalnetia.OnUnblockingPinFinished: result={0}", result);
                this.mobileDeviceAccess.TriggerEnteringPukFinished(result);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Clear the pending PIN or PUK warning so the next poll does not report a request that has
        /// already been answered.
        /// </summary>
        private void CoreRemovePinRequiredEventState()
        {
            this.eventData.EventState &= ~EventType.WarningPin;
        }

        private void CoreRemovePukRequiredEventState()
        {
            this.eventData.EventState &= ~EventType.WarningPuk;
        }
    }
}
