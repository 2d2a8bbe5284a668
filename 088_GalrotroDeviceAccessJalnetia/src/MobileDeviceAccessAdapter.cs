/*
 * Adapts a mobile-device access layer to the connection-services interfaces. Some event
 * subscriptions are forwarded straight to the attached device-access and reporting objects;
 * reporting callbacks are raised again as this adapter's own events through the delegate handler
 * passed to the constructor. AttachToObjects must run after the constructor and before Signal, the
 * forwarding event accessors or the read methods are used, since these dereference the attached
 * objects. Signal turns operation codes into device calls. ReadMobileConnectionData and
 * ReadEventData are polled, and they patch the device's answers with state kept here: an
 * invalid-SIM hold, a deferred device-info flag, queued extra events and queued errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;

using Action = Galrotro.Base.Contracts.Action;
using Timer = System.Timers.Timer;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class MobileDeviceAccessAdapter :
        IL1MobileConnectionServices,
        IMobileDeviceAccessExtras
    {
        /// <summary>
        /// Interval in milliseconds for queryAvailableTimer. 180000 ms is 3 minutes of waiting for
        /// a network scan answer before a NO_NETWORKS_FOUND error is queued.
        /// </summary>
        private const double QueryAvailableTimeout = 180000.0;

        private readonly Logger logger;
        /// <summary>
        /// Guards writes to additionalEvents. SelectWan adds flags there, and ReadEventData merges
        /// and resets them.
        /// </summary>
        private readonly object additionalEventLocker;

        /// <summary>
        /// True from the start of a QueryAvailable scan until its answer arrives in ReadEventData,
        /// the timer fires or DisQueryAvailable cancels. While it is true, a second scan is not
        /// started.
        /// </summary>
        private bool queryAvailablePending;

        /// <summary>
        /// Required by the constructor. Every event declared here without accessors is raised
        /// through it.
        /// </summary>
        private readonly IL0DelegateHandler delegateHandler;

        /// <summary>
        /// Null until AttachToObjects and again after DetachFromObjects. Only StartSdk and StopSdk
        /// check it; the forwarding event accessors and the other public methods dereference it
        /// directly.
        /// </summary>
        private IMobileDeviceAccess mobileDeviceAccess;
        private IAbcNotifier abcNotifier;

        private IMobileDeviceReporting mobileDeviceReporting;
        /// <summary>
        /// Event flags to be ORed into the next ReadEventData result and then cleared.
        /// </summary>
        private EventType additionalEvents;
        /// <summary>
        /// Errors queued by the scan timeout and by ShowMessage. ReadEventData hands them out once
        /// and clears the list, and StartSdk discards any left over.
        /// </summary>
        private readonly List<Exception> eventDataExceptions;
        /// <summary>
        /// No SynchronizingObject is set, so Elapsed is raised on a thread-pool thread.
        /// </summary>
        private readonly Timer queryAvailableTimer;

        private ulong requestIdConnect;
        /// <summary>
        /// Request id returned by the last Disconnect call. DoReportDisconnected compares it with
        /// the report's id to recognize the answer to that request.
        /// </summary>
        private ulong requestIdDisconnect;
        /// <summary>
        /// Two-part bit field. Disconnect and signal updates clear the low byte (they keep mask
        /// 0xFF00) before ORing in their reason. Connect updates clear the high byte (they keep
        /// mask 0x00FF) before ORing in theirs. Each kind of update therefore overwrites its own
        /// part and leaves the other part as it was.
        /// </summary>
        private DisconnectReason disconnectReason;

        private readonly DeviceDataSynchronizer deviceDataSynchronizer;

        /// <summary>
        /// Set to SimInvalid by the OnSIMInvalid signal. ReadMobileConnectionData then reports that
        /// state instead of the device's state until ResetInvalidSim accepts the device state.
        /// </summary>
        private State invalidSimStateHolder;
        /// <summary>
        /// Handle of the background SetCurrentDeviceAndSim call started by ReadEventData. It is
        /// non-null exactly while pendingDeviceInfo is not Unknown.
        /// </summary>
        private IAsyncResult setCurrentAsyncResult;
        /// <summary>
        /// Unknown when no background resync is outstanding. Holds DeviceInfoChanged while that
        /// flag is being held back from the caller.
        /// </summary>
        private EventType pendingDeviceInfo;

        /// <summary>
        /// Constant true; no state of the adapter affects it.
        /// </summary>
        public bool NeedsThroughputCorrectionForVpn
        {
            get
            {
                return true;
            }
        }

        #region Server to client events

        /// <summary>
        /// Subscriptions are stored on the attached mobileDeviceAccess, not here. Adding or
        /// removing a handler before AttachToObjects throws NullReferenceException, and handlers
        /// added stay on the old object after DetachFromObjects. The other events with accessors
        /// below work the same way.
        /// </summary>
        public event Action<L1DeviceStatus> OnDeviceStatusChange
        {
            add
            {
                mobileDeviceAccess.OnDeviceStatusChange += value;
            }
            remove
            {
                mobileDeviceAccess.OnDeviceStatusChange -= value;
            }
        }

        public event Action<IEnumerable<IL1NetworkDescription>> OnQueryAvailableNetworks
        {
            add
            {
                mobileDeviceAccess.OnQueryAvailableNetworks += value;
            }
            remove
            {
                mobileDeviceAccess.OnQueryAvailableNetworks -= value;
            }
        }

        public event Action<L1SimStatus> OnSimStatus
        {
            add
            {
                mobileDeviceAccess.OnSimStatus += value;
            }
            remove
            {
                mobileDeviceAccess.OnSimStatus -= value;
            }
        }

        public event Action<ThroughputChangedEventArgs> NetworkAdapterActivated
        {
            add
            {
                mobileDeviceAccess.NetworkAdapterActivated += value;
            }
            remove
            {
                mobileDeviceAccess.NetworkAdapterActivated -= value;
            }
        }

        /// <summary>
        /// Events without accessors are raised by the NotifyAbout methods through delegateHandler.
        /// This one comes from the reporting BearerChangeReported callback.
        /// </summary>
        public event Action<BearerChangedEventArgs> BearerChanged;

        /// <summary>
        /// Raised before a disconnect, both from Disconnect and from the reporting
        /// DisconnectReported callback, and carries the merged disconnectReason.
        /// </summary>
        public event Action<ConnectionBrokenEventArgs> ConnectionBreaking;

        /// <summary>
        /// Raised when the reporting object signals DisconnectRollback.
        /// </summary>
        public event Action ConnectionBreakingFailed;

        /// <summary>
        /// Raised after a disconnect. A reason the device left as Unknown has been replaced by
        /// DoReportDisconnected.
        /// </summary>
        public event Action<ConnectionBrokenEventArgs> ConnectionBroken;

        public event Action<ConnectionEstablishedEventArgs> ConnectionEstablished;

        public event Action DeviceOrSimGone
        {
            add
            {
                mobileDeviceAccess.DeviceOrSimGone += value;
            }
            remove
            {
                mobileDeviceAccess.DeviceOrSimGone -= value;
            }
        }

        public event Action FirstNetworkAvailable
        {
            add
            {
                mobileDeviceAccess.FirstNetworkAvailable += value;
            }
            remove
            {
                mobileDeviceAccess.FirstNetworkAvailable -= value;
            }
        }

        public event Action<LocationChangedEventArgs> LocationChanged;

        public event Action<ConnectionEstablishedEventArgs> PppConnectionEstablished;

        public event Action<RoamingChangedEventArgs> RoamingChanged;

        public event Action<ThroughputChangedEventArgs> ThroughputChanged;

        public event Action<NetworkAvailableData> NetworkAvailable
        {
            add
            {
                mobileDeviceAccess.NetworkAvailable += value;
            }
            remove
            {
                mobileDeviceAccess.NetworkAvailable -= value;
            }
        }

        /// <summary>
        /// Forwarded to mobileDeviceReporting rather than mobileDeviceAccess, so it needs that
        /// object to be attached.
        /// </summary>
        public event Action<ConnectingFailedData> ConnectingFailed
        {
            add
            {
                mobileDeviceReporting.ConnectingFailed += value;
            }
            remove
            {
                mobileDeviceReporting.ConnectingFailed -= value;
            }
        }

        public event Action<UiConnectingData> UiConnecting;

        public event Action<bool> UiDisconnecting;

        public event Action<SmsReceivedData> SmsReceived
        {
            add
            {
                mobileDeviceAccess.SmsReceived += value;
            }
            remove
            {
                mobileDeviceAccess.SmsReceived -= value;
            }
        }
        #endregion

        /// <summary>
        /// Only the handler is required here; the device objects are supplied later through
        /// AttachToObjects. Subscribing to the profile's Wans PropertyChanged lets index updates
        /// resynchronize the current device and SIM.
        /// </summary>
        internal MobileDeviceAccessAdapter(IL0DelegateHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            delegateHandler = handler;
            abcNotifier = null;
            mobileDeviceAccess = null;
            mobileDeviceReporting = null;
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeskLight, "MoDeAcAd");
            additionalEventLocker = new object();
            deviceDataSynchronizer = new DeviceDataSynchronizer();

            eventDataExceptions = new List<Exception>();
            MisaliaSettings.Profile.Wans.PropertyChanged += Wans_PropertyChanged;

            queryAvailablePending = false;
            queryAvailableTimer = new Timer(QueryAvailableTimeout);
            queryAvailableTimer.Elapsed += queryAvailableTimer_Elapsed;

            // Start with no recorded cause; later updates OR flags into this value.
            disconnectReason = DisconnectReason.Unknown;
        }

        /// <summary>
        /// All three arguments are checked before any field is set, so a null argument leaves the
        /// adapter unchanged.
        /// </summary>
        internal void AttachToObjects(IAbcNotifier abcNotifier, IMobileDeviceAccess mobileDeviceAccess, IMobileDeviceReporting mobileDeviceReporting)
        {
            if (abcNotifier == null)
            {
                throw new ArgumentNullException("abcNotifier");
            }

            if (mobileDeviceAccess == null)
            {
                throw new ArgumentNullException("mobileDeviceAccess");
            }

            if (mobileDeviceReporting == null)
            {
                throw new ArgumentNullException("mobileDeviceReporting");
            }

            this.abcNotifier = abcNotifier;

            this.mobileDeviceAccess = mobileDeviceAccess;
            deviceDataSynchronizer.AttachToObjects(this.mobileDeviceAccess);

            // The device's radio-access preference is written back to the current WAN profile by
            // RatPreferenceChanged.
            this.mobileDeviceAccess.RatPreferenceChanged += RatPreferenceChanged;

            this.mobileDeviceReporting = mobileDeviceReporting;
            // Each reporting callback either updates the disconnectReason bookkeeping or is raised
            // again as one of this adapter's own events.
            this.mobileDeviceReporting.DisconnectReported += DoReportDisconnect;
            this.mobileDeviceReporting.DisconnectRollback += DoRollbackDisconnect;
            this.mobileDeviceReporting.DisconnectedReported += DoReportDisconnected;
            this.mobileDeviceReporting.ConnectedReported += DoReportConnected;
            this.mobileDeviceReporting.ConnectingReported += DoReportConnecting;
            this.mobileDeviceReporting.RoamingChangeReported += DoReportRoamingChange;
            this.mobileDeviceReporting.BearerChangeReported += DoReportBearerChange;
            this.mobileDeviceReporting.ThroughputReported += DoReportThroughput;
            this.mobileDeviceReporting.SignalStrengthChanged += OnSignalStrengthChanged;
        }

        /// <summary>
        /// Clears the references, so StartSdk and StopSdk return false afterwards.
        /// </summary>
        internal void DetachFromObjects()
        {
            abcNotifier = null;
            mobileDeviceAccess = null;
            deviceDataSynchronizer.DetachFromObjects();
            if (mobileDeviceReporting != null)
            {
                mobileDeviceReporting.DisconnectReported -= DoReportDisconnect;
                mobileDeviceReporting.DisconnectRollback -= DoRollbackDisconnect;
                mobileDeviceReporting.DisconnectedReported -= DoReportDisconnected;
                mobileDeviceReporting.ConnectedReported -= DoReportConnected;
                mobileDeviceReporting.ConnectingReported -= DoReportConnecting;
                mobileDeviceReporting.RoamingChangeReported -= DoReportRoamingChange;
                mobileDeviceReporting.BearerChangeReported -= DoReportBearerChange;
                mobileDeviceReporting.ThroughputReported -= DoReportThroughput;
                mobileDeviceReporting.SignalStrengthChanged -= OnSignalStrengthChanged;
                mobileDeviceReporting = null;
            }
        }

        /// <summary>
        /// Logs a warning and returns false when no device access is attached. Errors queued during
        /// an earlier run are dropped before the start.
        /// </summary>
        internal bool StartSdk()
        {
            if (mobileDeviceAccess == null)
            {
                logger.Log(TraceLevel.Warning, "StartSdk: mobileDeviceAccess == null!");
                return false;
            }

            eventDataExceptions.Clear();

            bool result = mobileDeviceAccess.StartSdk();

            //	To update the ABC icon always (at least once) when starting the SDK:
            abcNotifier.UpdateState();

            return result;
        }

        internal bool StopSdk()
        {
            if (mobileDeviceAccess == null)
            {
                return false;
            }

            // With no current WAN profile, disableOnExit is false.
            WanDevice current = MisaliaSettings.Profile.Wans.Current;
            bool disableOnExit = (current != null) && current.DisableOnExit;
            return mobileDeviceAccess.StopSdk(disableOnExit);
        }

        /// <summary>
        /// A value is written only when it differs, so the profile is not touched when the device
        /// repeats the preference it already has.
        /// </summary>
        private void RatPreferenceChanged(PreferredWanConnection ratPreference)
        {
            WanDevice current = MisaliaSettings.Profile.Wans.Current;
            if (current.PreferredConnection != ratPreference)
            {
                logger.Log(TraceLevel.Verbose, "RatPreferenceChanged: {0}", ratPreference);
                current.PreferredConnection = ratPreference;
            }
        }

        /// <summary>
        /// Reacts only to the property name UpdateIndices; other Wans property changes are ignored.
        /// </summary>
        private void Wans_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("UpdateIndices"))
            {
                SetCurrentDeviceAndSim();
            }
        }

        /// <summary>
        /// Ends a scan that got no answer in time. The pending flag is cleared so QueryAvailable
        /// may start another scan, and a NO_NETWORKS_FOUND error is queued for the next
        /// ReadEventData.
        /// </summary>
        private void queryAvailableTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            logger.Log(TraceLevel.Verbose, "QueryAvailable timout at: {0}", e.SignalTime.ToLongTimeString());
            queryAvailablePending = false;
            queryAvailableTimer.Stop();

            eventDataExceptions.Add(new QualaliaException(MessageID.NO_NETWORKS_FOUND));
        }

        private void DoReportDisconnect(ConnectionBrokenEventArgs args)
        {
            DoReportDisconnect(args.TickCount, args.DisconnectReason);
        }

        private void DoReportDisconnect(long ticks, DisconnectReason reason)
        {
            // Keeps the high byte and puts the new reason in the low byte. Example: a stored
            // 0x0105 becomes 0x0100, and ORing in a reason of 0x02 gives 0x0102.
            disconnectReason = (disconnectReason & (DisconnectReason)0xFF00);
            disconnectReason = disconnectReason | reason;

            // The event carries an empty error message and request id 0.
            ConnectionBrokenEventArgs args = new ConnectionBrokenEventArgs(ticks, disconnectReason, string.Empty, 0ul);
            NotifyAboutConnectionBreaking(args);
        }

        private void DoRollbackDisconnect()
        {
            NotifyAboutConnectionBreakingFailed();
        }

        private void DoReportConnected(ConnectionEstablishedEventArgs args)
        {
            // Keeps the low byte, which holds the last disconnect-side cause, and replaces the
            // high byte. Example: a stored 0x0305 becomes 0x0005 before Connected is ORed in.
            disconnectReason = (disconnectReason & (DisconnectReason)0x00FF);
            disconnectReason = disconnectReason | DisconnectReason.Connected;

            NotifyAboutConnectionEstablished(args);
        }

        /// <summary>
        /// Records only the state change; no event is raised for connecting.
        /// </summary>
        private void DoReportConnecting()
        {
            disconnectReason = (disconnectReason & (DisconnectReason)0x00FF);
            disconnectReason = disconnectReason | DisconnectReason.ConnectPressed;
        }

        /// <summary>
        /// Fills in a reason the device reported as Unknown; known reasons pass through unchanged.
        /// If the report answers the last Disconnect request and the stored value holds no opcode
        /// reason, the low byte is replaced with DisconnectPressed. Otherwise the whole stored
        /// value is used.
        /// </summary>
        private void DoReportDisconnected(ConnectionBrokenEventArgs args)
        {
            DisconnectReason reason = args.DisconnectReason;
            bool isRequestId = (args.RequestId == requestIdDisconnect);
            if ( reason == DisconnectReason.Unknown)
            {
                if (isRequestId && !IsOpcodeReason(disconnectReason))
                {
                    //	set Disconnect pressed
                    reason = disconnectReason;
                    reason = (reason & (DisconnectReason)0xFF00);
                    reason = reason | DisconnectReason.DisconnectPressed;
                    logger.Log(TraceLevel.Verbose, "DoReportDisconnected reason {0} -> {1}", disconnectReason, reason);
                }
                else
                {
                    reason = disconnectReason;
                }
            }

            // A new args object carries the chosen reason. The tick count, message and request id
            // are copied from the report.
            ConnectionBrokenEventArgs args2 = new ConnectionBrokenEventArgs(args.TickCount, reason, args.ErrorMessage, args.RequestId);
            NotifyAboutConnectionBroken(args2);
        }

        private void DoReportRoamingChange(RoamingChangedEventArgs args)
        {
            NotifyAboutRoamingChanged(args);
        }

        private void DoReportBearerChange(BearerChangedEventArgs args)
        {
            NotifyAboutBearerChanged(args);
        }

        private void DoReportThroughput(ThroughputChangedEventArgs args)
        {
            NotifyAboutThroughputChanged(args);
        }

        /// <summary>
        /// A strength of zero records SignalWeak as the low-byte cause, so a later Unknown
        /// disconnect that does not answer a request is reported as SignalWeak. Any other strength
        /// replaces the low byte with Unknown.
        /// </summary>
        private void OnSignalStrengthChanged(int signalStrength)
        {
            if (signalStrength == 0)
            {
                disconnectReason = (disconnectReason & (DisconnectReason)0xFF00);
                disconnectReason = disconnectReason | DisconnectReason.SignalWeak;
            }
            else
            {
                disconnectReason = (disconnectReason & (DisconnectReason)0xFF00);
                disconnectReason = disconnectReason | DisconnectReason.Unknown;
            }
        }

        /// <summary>
        /// Called from Wans_PropertyChanged, and from ReadEventData both directly and on a
        /// thread-pool thread through BeginInvoke.
        /// </summary>
        private void SetCurrentDeviceAndSim()
        {
            deviceDataSynchronizer.SetCurrentDeviceAndSim();
        }

        /// <summary>
        /// Raises ConnectionBreaking with the opcode's reason before asking the device to
        /// disconnect. The returned request id is kept so DoReportDisconnected can recognize the
        /// answer.
        /// </summary>
        private void Disconnect(OpCode operation, IMobileDevice mobileDevice)
        {
            if (mobileDevice == null)
            {
                logger.Log(TraceLevel.Error, "Disconnect => mobileDevice = null");
                return;
            }

            DisconnectReason reason = Opcode2Reason(operation);
            DoReportDisconnect(TickProvider.GetTickCount(), reason);

            logger.Log(TraceLevel.Info, "Disconnect => call");
            requestIdDisconnect = mobileDevice.Disconnect();
        }

        /// <summary>
        /// True when either of the two lowest bits is set or one of the named opcode flags is set.
        /// DoReportDisconnected uses it to keep an opcode cause rather than overwrite it with
        /// DisconnectPressed.
        /// </summary>
        private bool IsOpcodeReason(DisconnectReason reason)
        {
            bool res = ((int)reason & 0x03) != 0;
            res = res || (((int)reason & (int)DisconnectReason.SdkStopped) != 0);
            res = res || (((int)reason & (int)DisconnectReason.DisconnectButton) != 0);
            res = res || (((int)reason & (int)DisconnectReason.Power) != 0);
            res = res || (((int)reason & (int)DisconnectReason.Airplane) != 0);
            res = res || (((int)reason & (int)DisconnectReason.Shutdown) != 0);
            return res;
        }

        /// <summary>
        /// Opcodes not listed fall back to DisconnectPressed; OnSuspended, which Signal routes
        /// here, is one of them. Example: DisconnectAirplaneMode gives Airplane.
        /// </summary>
        private DisconnectReason Opcode2Reason(OpCode operation)
        {
            DisconnectReason reason = DisconnectReason.DisconnectPressed;
            switch (operation)
            {
                case OpCode.OnExit:
                case OpCode.OnShutdown:
                    reason = DisconnectReason.SdkStopped;
                    break;

                case OpCode.DisconnectRequest:
                    reason = DisconnectReason.DisconnectPressed;
                    break;

                case OpCode.DisconnectAirplaneMode:
                    reason = DisconnectReason.Airplane;
                    break;

                case OpCode.DisconnectPowerState:
                    reason = DisconnectReason.Power;
                    break;

                case OpCode.DisconnectShutDown:
                    reason = DisconnectReason.Shutdown;
                    break;

                case OpCode.DisconnectButton:
                    reason = DisconnectReason.DisconnectButton;
                    break;
            }
            return reason;
        }

        /// <summary>
        /// Merges one flag into AdditionalEvents through the property, so the write happens under
        /// additionalEventLocker.
        /// </summary>
        private void AddAdditionalEvent(EventType Event)
        {
            EventType Events = AdditionalEvents;
            Events |= Event;
            AdditionalEvents = Events;
        }

        /// <summary>
        /// Only the setter takes the lock. ReadEventData reads the field directly and resets it
        /// under the same lock.
        /// </summary>
        private EventType AdditionalEvents
        {
            get
            {
                return additionalEvents;
            }
            set
            {
                lock (additionalEventLocker)
                {
                    additionalEvents = value;
                }           
            }
        }

        #region IL1MobileConnectionServices Members

        /// <summary>
        /// Dispatches an operation code. Codes without a case are ignored.
        /// </summary>
        public void Signal(OpCode operation, long tickCount)
        {
            logger.Log(TraceLevel.Info, "Signal => " + operation);

            IMobileDevice mobileDevice = null;
            WanDevice current = MisaliaSettings.Profile.Wans.Current;

            switch (operation)
            {
                // A removed SIM only records NoSim, which ReadMobileConnectionData never
                // overrides. An invalid SIM also clears the synchronizer's current SIM and makes
                // that method report SimInvalid.
                case OpCode.OnSIMRemoved:
                    invalidSimStateHolder = State.NoSim;
                    break;

                case OpCode.OnSIMInvalid:
                    invalidSimStateHolder = State.SimInvalid;
                    deviceDataSynchronizer.SetNoCurrentSim();
                    break;

                // KeepDisabled is saved in the profile so that StartSignal does not re-enable a
                // device the user turned off.
                case OpCode.DisableAdapter:
                case OpCode.EnableAdapter:
                    mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
                    if (mobileDevice != null)
                    {
                        bool enabled = (operation == OpCode.EnableAdapter);
                        current.KeepDisabled = !enabled;
                        mobileDevice.SetSwEnabled(enabled, true);
                    }
                    break;

                // Starts the device access, the reporting and the notifier in that order. It then
                // software-enables the current device only if the profile has enable-on-start set
                // and the device was not left disabled.
                case OpCode.StartSignal:
                    mobileDeviceAccess.Start();
                    mobileDeviceReporting.Start();
                    abcNotifier.Start();
                    mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
                    if (mobileDevice == null)
                    {
                        logger.Log(TraceLevel.Info, "Signal => mobileDevice = null");
                    }
                    else
                    {
                        current = MisaliaSettings.Profile.Wans.Current;
                        if (current != null && !current.KeepDisabled && current.EnableOnStart)
                        {
                            mobileDevice.SetSwEnabled(true, true);
                        }
                    }
                    break;

                case OpCode.ProcessDevChanges:
                    mobileDeviceAccess.CheckDevices();
                    abcNotifier.UpdateState();
                    break;

                case OpCode.SetRadioPreference:
                    mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
                    if (mobileDevice == null)
                    {
                        logger.Log(TraceLevel.Error, "Signal => mobileDevice = null");
                        break;
                    }
                    mobileDevice.SelectedRadioAccessTechnology = current.PreferredConnection;
                    break;

                case OpCode.CheckDevices:
                    mobileDeviceAccess.CheckDevices();
                    break;

                // At most one scan runs at a time: a pending scan or a missing device drops the
                // request. The flag and the timer are set before the scan starts, so an answer
                // arriving early still finds a pending scan and stops the timer in ReadEventData.
                case OpCode.QueryAvailable:
                    mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
                    if (queryAvailablePending || mobileDevice == null)
                    {
                        break;
                    }
                    queryAvailablePending = true;
                    queryAvailableTimer.Start();
                    mobileDevice.QueryAvailableNetworks();
                    break;
                   
                // Cancels the wait. ReadEventData then filters out any late answer, because no
                // scan is pending.
                case OpCode.DisQueryAvailable:
                    queryAvailableTimer.Stop();
                    queryAvailablePending = false;
                    break;

                // Both connect codes take the same path.
                case OpCode.ConnectRequest:
                case OpCode.DoConnect:
                    CheckAndConnect();
                    break;

                // Exit and shutdown stop the SDK directly, taking disable-on-exit from the
                // profile, and do not go through Disconnect.
                case OpCode.OnExit:
                case OpCode.OnShutdown:
                    bool disableOnExit = (current != null) && current.DisableOnExit;
                    mobileDeviceAccess.StopSdk(disableOnExit);
                    break;

                // Suspension and every disconnect opcode go through Disconnect, which turns the
                // opcode into a reason with Opcode2Reason.
                case OpCode.OnSuspended:
                case OpCode.DisconnectRequest:
                case OpCode.DisconnectAirplaneMode:
                case OpCode.DisconnectPowerState:
                case OpCode.DisconnectShutDown:
                case OpCode.DisconnectButton:
                    mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
                    if (mobileDevice == null)
                    {
                        logger.Log(TraceLevel.Error, "Signal => mobileDevice = null");
                        break;
                    }
                    Disconnect(operation, mobileDevice);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Without a current device, the notifier is told that the connect failed. Otherwise the
        /// device connects with the current profile's preferences and the returned request id is
        /// stored.
        /// </summary>
        private void CheckAndConnect()
        {
            IMobileDevice current = deviceDataSynchronizer.GetCurrentalvoZoDevice();
            if (current == null)
            {
                abcNotifier.ErrorOnConnect();
                logger.Log(TraceLevel.Error, "Signal => mobileDevice = null");
                return;
            }

            logger.Log(TraceLevel.Info, "Signal => mobileDevice = " + current);

            ConnectionPreference ConnectionPreferences = ProfilesData.Current;

            requestIdConnect = current.Connect(ConnectionPreferences);
        }

        public SwitchStatus SwitchImsi(ImsiType imsiType)
        {
            throw new NotImplementedException();
        }


        #endregion

        #region IMobileConnectionServices2 Members

        public void AddWanDeviceSelected(ConnectivityType ct, DeviceType dt)
        {
            //	nothing to do...
        }

        /// <summary>
        /// Does nothing without both a current device and a WAN profile. The operator id is passed
        /// as its decimal string. When the device accepts the selection, Updated is queued for the
        /// next ReadEventData.
        /// </summary>
        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            IMobileDevice mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
            WanDevice current = MisaliaSettings.Profile.Wans.Current;
            if ((mobileDevice == null) || (current == null))
            {
                return;
            }

            bool selectOperatorCalled = mobileDevice.SelectOperator(operatorID.ToString(), current.PreferredConnection);
            if (selectOperatorCalled)
            {
                AddAdditionalEvent(EventType.Updated);
            }
        }

        /// <summary>
        /// Goes straight to the device access, without the current-device check that ChangePin and
        /// SetIsPinRequested make. The PIN itself is not logged.
        /// </summary>
        public void EnterPin(string pin, bool isPin2)
        {
            logger.Log(TraceLevel.Info, "EnterPin: PIN called");

            mobileDeviceAccess.EnterPin(pin, isPin2);
        }

        public void EnterPuk(string puk, string pin, bool isPuk2)
        {
            logger.Log(TraceLevel.Info, "EnterPuk: PUK called");

            mobileDeviceAccess.EnterPuk(puk, pin, isPuk2);
        }

        /// <summary>
        /// Returns false when there is no current device; otherwise returns the device access
        /// result.
        /// </summary>
        public bool ChangePin(string oldPin, string newPin, bool isPin2)
        {
            IMobileDevice mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();

            if (mobileDevice == null)
            {
                logger.Log(TraceLevel.Error, "ChangePin() => no current device!");
                return false;
            }

            return mobileDeviceAccess.ChangePin(oldPin, newPin, isPin2);
        }

        public bool SetIsPinRequested(string pin, bool request)
        {
            IMobileDevice mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();

            if (mobileDevice == null)
            {
                logger.Log(TraceLevel.Error, "SetIsPinRequested() => no current device!");
                return false;
            }

            return mobileDeviceAccess.SetIsPinRequested(pin, request);
        }

        /// <summary>
        /// After the read, the synchronizer may update from the reported state, and the display
        /// network string is filled in. While an invalid SIM is held, the reported state is
        /// replaced with SimInvalid. Once the device reports a state that ResetInvalidSim accepts,
        /// the hold ends (set to NoSim) and that state is returned.
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            ConnectionData data = mobileDeviceAccess.ReadMobileConnectionData();

            deviceDataSynchronizer.Check2Update(data.ConnectionState);
            data.NetworkString = OpcoSettings.Profile.DisplayNames.SetNetworkString(data);
            if (invalidSimStateHolder == State.SimInvalid)
            {
                if (ResetInvalidSim(data.ConnectionState))
                {
                    invalidSimStateHolder = State.NoSim;
                }
                else
                {
                    data.ConnectionState = invalidSimStateHolder;
                }
            }
            return data;
        }

        /// <summary>
        /// States after which an invalid-SIM report no longer applies: switched off, no coverage,
        /// no device, or a SIM problem pending.
        /// </summary>
        private bool ResetInvalidSim(State state)
        {
            bool result = state == State.SwitchOff;
            result = result || (state == State.NoCoverage);
            result = result || (state == State.NoDevice);
            result = result || (state == State.SimProlemPending);
            return result;
        }

        /// <summary>
        /// Polled for events and adjusts the device's flags before returning them. It resyncs
        /// device and SIM, defers DeviceInfoChanged until a background resync finishes, hides
        /// network lists nobody asked for, and adds queued events and errors.
        /// </summary>
        public EventData ReadEventData()
        {
            EventData eventData = mobileDeviceAccess.ReadEventData();

            // A SIM or signal change resynchronizes device and SIM on the calling thread before
            // returning.
            if (((int)eventData.EventState & (int)EventType.SimStatusChanged) != 0 ||
                ((int)eventData.EventState & (int)EventType.SignalChanged) != 0)
            {
                logger.Log(TraceLevel.Verbose, "ReadEventData(1) {0}", eventData.EventState.ToString());
                //	Sim Removed or Signal Changed
                SetCurrentDeviceAndSim();
            }

            // DeviceInfoChanged is held back while SetCurrentDeviceAndSim runs in the background.
            // If an earlier run is still going, the new flag passes through unchanged. If that run
            // has finished, a new run starts.
            if (((int)eventData.EventState & (int)EventType.DeviceInfoChanged) != 0)
            {
                logger.Log(TraceLevel.Verbose, "ReadEventData(2) {0}", eventData.EventState.ToString());
                bool mayPass = true;
                if (pendingDeviceInfo != EventType.Unknown)
                {
                    logger.Log(TraceLevel.Info, "ReadEventData(3) pending DeviceInfoChanged");
                    if ((setCurrentAsyncResult != null) && setCurrentAsyncResult.IsCompleted)
                    {
                        logger.Log(TraceLevel.Info, "ReadEventData(4) reset pending DeviceInfoChanged");
                        pendingDeviceInfo = EventType.Unknown;
                        setCurrentAsyncResult = null;
                    }
                    else
                    {
                        mayPass = false;
                    }
                }

                if (mayPass)
                {
                    // The flag is removed now. The check below puts it back once the background
                    // call completes, which is often on a later poll.
                    eventData.EventState = eventData.EventState & ~EventType.DeviceInfoChanged;
                    logger.Log(TraceLevel.Info, "ReadEventData(5) new pending DeviceInfoChanged");
                    Action action = SetCurrentDeviceAndSim;
                    // Delegate BeginInvoke runs the call on a thread-pool thread and is supported
                    // only on .NET Framework.
                    setCurrentAsyncResult = action.BeginInvoke(null, null);
                    pendingDeviceInfo = EventType.DeviceInfoChanged;

                    logger.Log(TraceLevel.Info, "ReadEventData(6) async call SetCurrentDeviceAndSim");  
                }
            }
            
            // Example: poll 1 sees DeviceInfoChanged, strips it and starts the resync. Poll 2
            // finds the resync completed and returns DeviceInfoChanged even if the device did not
            // report it again. setCurrentAsyncResult is never null here, because it is set and
            // cleared together with pendingDeviceInfo.
            if ((pendingDeviceInfo != EventType.Unknown) && setCurrentAsyncResult.IsCompleted)
            {
                //	"repair" the DeviceInfoChanged flag:
                eventData.EventState = eventData.EventState | pendingDeviceInfo;
                pendingDeviceInfo = EventType.Unknown;
                setCurrentAsyncResult = null;
                logger.Log(TraceLevel.Info, "ReadEventData(7) {0}", eventData.EventState.ToString());

            }

            // Network lists are passed on only when a scan was requested. Any list ends the wait
            // and stops the timer.
            if (((int)eventData.EventState & (int)EventType.AvailableNetworksChanged) != 0)
            {
                if (!queryAvailablePending)
                {
                    eventData.EventState = eventData.EventState & ~EventType.AvailableNetworksChanged;
                }
                queryAvailablePending = false;
                queryAvailableTimer.Stop();
            }

            // Queued flags are merged into the result and then cleared.
            if (additionalEvents != EventType.Unknown)
            {
                logger.Log(TraceLevel.Info, "ReadEventData(8): additionalEvents {0}", additionalEvents.ToString());
                eventData.EventState = eventData.EventState | additionalEvents;
                lock (additionalEventLocker)
                {
                    additionalEvents = EventType.Unknown;
                }
            }

            // Queued errors come first, followed by the device's own errors. A read-only
            // collection built from the combined list replaces the device errors, and
            // ErrorsChanged is set. When nothing is queued, the device errors pass through
            // untouched.
            if (eventDataExceptions.Count > 0)
            {
                if (eventData.Errors != null)
                {
                    eventDataExceptions.AddRange(eventData.Errors);
                    logger.Log(TraceLevel.Info, "ReadEventData(9): eventDataExceptions {0}", eventDataExceptions.Count);
                }
                eventData.Errors = EventData.CreateReadOnlyCollection(eventDataExceptions);
                eventData.EventState = eventData.EventState | EventType.ErrorsChanged;
                logger.Log(TraceLevel.Info, "ReadEventData(10): eventData {0}", eventData.ToString());
                eventDataExceptions.Clear();
            }

            return eventData;
        }

        /// <summary>
        /// Queues the exception for the next ReadEventData instead of showing it. A failure while
        /// queuing is written to the tracer.
        /// </summary>
        public void ShowMessage(Exception genericEx)
        {
            using (Tracer tracer = new Tracer(genericEx))
            {
                try
                {
                    eventDataExceptions.Add(genericEx);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex.ToString());
                }
            }
        }
        #endregion

        /// <summary>
        /// The notify methods raise this adapter's events through delegateHandler and pass it the
        /// event field even when the event has no subscribers. All use SyncInvoke except
        /// ConnectionBreakingFailed, which uses AsyncInvoke.
        /// </summary>
        private void NotifyAboutBearerChanged(BearerChangedEventArgs args)
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutBearerChanged");
            delegateHandler.SyncInvoke(BearerChanged, args);
        }

        private void NotifyAboutRoamingChanged(RoamingChangedEventArgs args)
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutRoamingChanged");
            delegateHandler.SyncInvoke(RoamingChanged, args);
        }

        private void NotifyAboutConnectionEstablished(ConnectionEstablishedEventArgs args)
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutConnectionEstablished");
            delegateHandler.SyncInvoke(ConnectionEstablished, args);
        }

        private void NotifyAboutConnectionBreaking(ConnectionBrokenEventArgs args)
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutConnectionBreaking");
            delegateHandler.SyncInvoke(ConnectionBreaking, args);
        }

        private void NotifyAboutConnectionBroken(ConnectionBrokenEventArgs args)
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutConnectionBroken");
            delegateHandler.SyncInvoke(ConnectionBroken, args);
        }

        private void NotifyAboutThroughputChanged(ThroughputChangedEventArgs args)
        {
            delegateHandler.SyncInvoke(ThroughputChanged, args);
        }

        private void NotifyAboutConnectionBreakingFailed()
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutConnectionBreakingFailed");
            delegateHandler.AsyncInvoke(ConnectionBreakingFailed);
        }

        #region IL0MobileConnectionServices Members

		/// <summary>
		/// Requires a current device and a WAN profile, although the call itself goes to the device
		/// access.
		/// </summary>
		public void SetAutomatic()
		{
            IMobileDevice mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
            WanDevice current = MisaliaSettings.Profile.Wans.Current;
            if ((mobileDevice == null) || (current == null))
            {
                return;
            }
            mobileDeviceAccess.SetAutomatic();  
		}

        /// <summary>
        /// The reason is only logged.
        /// </summary>
        public void SetExitReason(CloseReason reason)
        {
            logger.Log(TraceLevel.Info, "SetExitReason: {0}", reason);
        }

        /// <summary>
        /// The flag is only logged.
        /// </summary>
        public void SetResume(bool isResume)
        {
            logger.Log(TraceLevel.Info, "SetResume: {0}", isResume);
        }

		#endregion
	}
}
