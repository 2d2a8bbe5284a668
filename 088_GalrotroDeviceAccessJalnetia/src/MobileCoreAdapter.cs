/*
 * Adapts a MobileCoreOnJalnetia instance and a MobileDeviceAccess instance to the
 * IL1MobileDeviceAccess interface used by higher layers. Most events and properties are forwarded
 * by subscribing callers straight onto those two objects. The connect, disconnect, carrier and
 * connect-error events are held locally instead, and are raised through the IL0DelegateHandler
 * after the adapter has adjusted their data. The private disconnectReason flags tie these
 * together: Signal, Disconnect, the core's connecting, connected and disconnect callbacks and
 * signal-strength changes each rewrite them, and DoReportDisconnected reads them to fill in a
 * reason the core left as None. ReadEventData and ReadMobileConnectionData are polled for status
 * and merge a deferred device-info refresh, stored exceptions and a latched invalid-SIM state into
 * what the core returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Action = Galrotro.Base.Contracts.Action;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Implements an Adapter for MobileCoreOnJalnetia to export a Radio Access Layer1 interface 
    /// to the upper application software.
    /// </summary>
    internal class MobileCoreAdapter
        : IL1MobileDeviceAccess
    {
        #region Member declarations

        private readonly Logger logger;
        private readonly object additionalEventLocker;
        private readonly object connectLocker;
        private readonly IL0DelegateHandler delegateHandler;
        private readonly MobileCoreOnJalnetia mobileCore;

        /// <summary>
        /// Exceptions handed out by the next ReadEventData call. While it holds any, ReadEventData
        /// merges them with the core's errors, flags PlatformInvokeFailed and then empties the
        /// list; StartSdk also empties it before each start.
        /// </summary>
        private readonly List<Exception> eventDataExceptions;

        /// <summary>
        /// Request id returned by the core's last Connect call, stored by CheckAndConnect.
        /// </summary>
        private ulong requestIdConnect;
        /// <summary>
        /// Request id returned by the core's last Disconnect call; DoReportDisconnected compares
        /// each incoming RequestId against it to tell a disconnect requested through this adapter
        /// from any other.
        /// </summary>
        private ulong requestIdDisconnect;
        /// <summary>
        /// Bit flags built up over a connection cycle. Handlers first trim the value, either by AND
        /// with MaskOfReasonCycle (keeping only the bits inside that mask) or by AND with 0xFF
        /// (keeping only the low byte), and then OR in the flag for the new step.
        /// </summary>
        private DisconnectReason disconnectReason;

        /// <summary>
        /// Built from the same mobileCore the adapter commands; it supplies the current device for
        /// commands and is asked to refresh the device and SIM selection on settings and event
        /// changes.
        /// </summary>
        private DeviceDataSynchronizer deviceDataSynchronizer;
        private readonly MobileDeviceAccess mobileDeviceAccess;
        /// <summary>
        /// Latched by Signal: CheckNoPinNoPuk sets InvalidSim and CheckEnabled sets Enabled. While
        /// it is InvalidSim, ReadMobileConnectionData reports InvalidSim in place of the core's
        /// state.
        /// </summary>
        private State invalidSimStateHolder;
        /// <summary>
        /// Handle of the background SetCurrentDeviceAndSim call started by ReadEventData; it is
        /// assigned and reset in the same places as pendingDeviceInfo.
        /// </summary>
        private IAsyncResult setCurrentAsyncResult;
        /// <summary>
        /// Holds DeviceInfoChanged while a deferred device refresh is running, so ReadEventData can
        /// hand the flag back on the first poll after the refresh completes.
        /// </summary>
        private EventType pendingDeviceInfo;

        #endregion

        #region Events

        /// <summary>
        /// Subscriptions go straight onto mobileDeviceAccess, so the adapter neither sees nor
        /// re-dispatches these notifications; the same holds for the other events forwarded to it
        /// below.
        /// </summary>
        public event Action CurrentProfileChanged
        {
            add { mobileDeviceAccess.CurrentProfileChanged += value; }
            remove { mobileDeviceAccess.CurrentProfileChanged -= value; }
        }

        public event Action AvailableProfilesChanged
        {
            add { mobileDeviceAccess.AvailableProfilesChanged += value; }
            remove { mobileDeviceAccess.AvailableProfilesChanged -= value; }
        }

        public IL1MobileProfile ProfileInfo
        {
            get { return mobileDeviceAccess.ProfileInfo; }
        }

        public void GetAvailableProfiles(IList<IL1MobileProfile> profiles)
        {
            mobileDeviceAccess.GetAvailableProfiles(profiles);
        }

        public IL1MobileSimInfo SimInfo
        {
            get 
            {
                 return mobileDeviceAccess.SimInfo;
            }
        }

        public event Action<L1MobileDeviceAccessChange> InfoChanged
        {
            add { mobileDeviceAccess.InfoChanged += value; }
            remove { mobileDeviceAccess.InfoChanged -= value; }
        }

        public IL1MobileNetworkInfo NetworkInfo
        {
            get 
            {
                return mobileDeviceAccess.NetworkInfo;
            }
        }

        public IL1MobileConnectionInfo ConnectionInfo
        {
            get 
            {
                return mobileDeviceAccess.ConnectionInfo;
            }
        }

        #endregion

        #region Dispatch control of the network carrier

        /// <summary>
        /// Handlers kept by the adapter itself; they are raised only through
        /// TriggerNetworkCarrierChanged, so delivery always passes through delegateHandler.
        /// </summary>
        private Action<IL1MobileNetworkInfoAboutCarrier> networkCarrierChanged;

        /// <summary>
        /// Occurs when new network carrier information is received.
        /// </summary>
        public event Action<IL1MobileNetworkInfoAboutCarrier> NetworkCarrierChanged
        {
            add { networkCarrierChanged += value; }
            remove { networkCarrierChanged -= value; }
        }

        private void TriggerNetworkCarrierChanged(IL1MobileNetworkInfoAboutCarrier info)
        {
            logger.Log(TraceLevel.Verbose, "TriggerNetworkCarrierChanged");
            // The delegate value at call time is passed, so subscriptions added or removed
            // afterwards do not change this dispatch.
            delegateHandler.SyncInvoke(networkCarrierChanged, info);
        }

        #endregion

        #region Dispatch notification of device connected status

        /// <summary>
        /// Forwarded to mobileCore: these subscribers are called by the core directly, with no
        /// delegateHandler step in between, unlike the locally held events.
        /// </summary>
        public event Action<IL1MobileDeviceInfoAboutStatus> DeviceStatusChanged
        {
            add { mobileCore.DeviceStatusChanged += value; }
            remove { mobileCore.DeviceStatusChanged -= value; }
        }

        public event Action<L1MobileConState> OnMobileConStateChange
        {
            add { mobileCore.OnMobileConStateChange += value; }
            remove { mobileCore.OnMobileConStateChange -= value; }
        }

        #endregion

        #region Dispatch control of ongoing available networks query

        /// <summary>
        /// Occurs when the process of querying available networks is finisehd.
        /// </summary>
        public event Action<OnQueryAvailableNetworksEventArgs> OnQueryAvailableNetworks
        {
            add { mobileCore.OnQueryAvailableNetworks += value; }
            remove { mobileCore.OnQueryAvailableNetworks -= value; }
        }

        #endregion

        #region Dispatch failure of connection establishment

        public event Action<IL1MobileConnectionInfoAboutData> NetworkAdapterActivated
        {
            add { mobileCore.NetworkAdapterActivated += value; }
            remove { mobileCore.NetworkAdapterActivated -= value; }
        }

        #endregion
   
        #region Dispatch start of connection breaking

        /// <summary>
        /// Raised by DoReportDisconnect when a disconnect starts; it carries the accumulated
        /// disconnectReason flags, not only the newly added reason.
        /// </summary>
        private Action<ConnectionBrokenEventArgs> connectionBreaking;

        public event Action<ConnectionBrokenEventArgs> ConnectionBreaking
        {
            add { connectionBreaking += value; }
            remove { connectionBreaking -= value; }
        }

        private void NotifyAboutConnectionBreaking(ConnectionBrokenEventArgs args)
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutConnectionBreaking");
            delegateHandler.SyncInvoke(connectionBreaking, args);
        }

        /// <summary>
        /// Raised through TriggerAbcErrorOnConnect, both when the core reports the error and when
        /// CheckAndConnect finds no current device.
        /// </summary>
        private Action abcErrorOnConnect;

        public event Action AbcErrorOnConnect
        {
            add { abcErrorOnConnect += value; }
            remove { abcErrorOnConnect -= value; }
        }

        #endregion

        #region Dispatch connection breaking failure

        private Action connectionBreakingFailed;

        public event Action ConnectionBreakingFailed
        {
            add { connectionBreakingFailed += value; }
            remove { connectionBreakingFailed -= value; }
        }

        private void NotifyAboutConnectionBreakingFailed()
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutConnectionBreakingFailed");
            // Uses AsyncInvoke, where the breaking, broken and established notifications use
            // SyncInvoke.
            delegateHandler.AsyncInvoke(connectionBreakingFailed);
        }

        #endregion

        #region Dispatch data connection loss

        /// <summary>
        /// Raised by DoReportDisconnected, with a reason that may have been filled in from
        /// disconnectReason when the core sent None.
        /// </summary>
        private Action<ConnectionBrokenEventArgs> connectionBroken;

        public event Action<ConnectionBrokenEventArgs> ConnectionBroken
        {
            add { connectionBroken += value; }
            remove { connectionBroken -= value; }
        }

        private void NotifyAboutConnectionBroken(ConnectionBrokenEventArgs args)
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutConnectionBroken");
            delegateHandler.SyncInvoke(connectionBroken, args);
        }

        #endregion

        #region Dispatch establishing of data connection

        /// <summary>
        /// Raised by DoReportConnected after disconnectReason has been trimmed to its low byte and
        /// marked Connected.
        /// </summary>
        private Action<ConnectionEstablishedEventArgs> connectionEstablished;

        public event Action<ConnectionEstablishedEventArgs> ConnectionEstablished
        {
            add { connectionEstablished += value; }
            remove { connectionEstablished -= value; }
        }

        private void NotifyAboutConnectionEstablished(ConnectionEstablishedEventArgs args)
        {
            logger.Log(TraceLevel.Verbose, "NotifyAboutConnectionEstablished");
            delegateHandler.SyncInvoke(connectionEstablished, args);
        }

        #endregion

        public event Action DeviceOrSimGone
        {
            add { mobileCore.DeviceOrSimGone += value; }
            remove { mobileCore.DeviceOrSimGone -= value; }
        }

        #region Dispatch first full service network available

        public event Action FirstNetworkAvailable
        {
            add { mobileCore.FirstNetworkAvailable += value; }
            remove { mobileCore.FirstNetworkAvailable -= value; }
        } 

        #endregion

        #region Dispatch network available

        public event Action<NetworkAvailableData> NetworkAvailable
        {
            add { mobileCore.NetworkAvailable += value; }
            remove { mobileCore.NetworkAvailable -= value; }
        } 

        #endregion

        #region Dispatch connecting failed

        public event Action<ConnectingFailedData> ConnectingFailed
        {
            add { mobileCore.ConnectingFailed += value; }
            remove { mobileCore.ConnectingFailed -= value; }
        } 

        #endregion

        #region Construction and setup

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileCoreAdapter"/> class.
        /// </summary>
        /// <param name="handler">The delegation handler, that manages the invocation optionally via async Invoke.</param>
        /// <param name="mobileCore">The manager of mobiles.</param>
        /// <remarks>
        /// Bind to mobileCore events. Use handler for triggering events to software on higher level.
        /// </remarks>
        internal MobileCoreAdapter(IL0DelegateHandler handler, MobileCoreOnJalnetia mobileCore, MobileDeviceAccess mobileDeviceAccess)
        {
            // All three collaborators are required; a null one throws before any field is assigned
            // or any event is subscribed.
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            if (mobileDeviceAccess == null)
            {
                throw new ArgumentNullException("mobileDeviceAccess");
            }

            this.delegateHandler = handler;
            this.mobileCore = mobileCore;
            this.mobileDeviceAccess = mobileDeviceAccess;

            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.AppServices, "MoDeAcAd");
            additionalEventLocker = new object();
            connectLocker = new object();
            // The synchronizer wraps the same mobileCore instance, so device lookups and commands
            // refer to one core.
            this.deviceDataSynchronizer = new DeviceDataSynchronizer(mobileCore);
            eventDataExceptions = new List<Exception>();

            // Changes on the WAN settings list reach Wans_PropertyChanged, which refreshes the
            // current device and SIM when the indices are updated.
            MisaliaSettings.Profile.Wans.PropertyChanged += Wans_PropertyChanged;

            disconnectReason = DisconnectReason.None;
            // Core events are bound last, after every field their handlers touch has been
            // initialised, so a callback that arrives at once finds the synchronizer, exception
            // list and reason flags ready.
            AttachToObjects();
        }

        #endregion

        #region (Un-)Subscribe for Events, Start and Stop operations

        /// <summary>
        /// Connects the core's callbacks to the handlers below. Each of those nine handlers catches
        /// and logs its own exceptions, so a failure inside the adapter is not thrown back into the
        /// core.
        /// </summary>
        private void AttachToObjects()
        {
            mobileCore.RatPreferenceChanged += RatPreferenceChanged;
            mobileCore.NetworkCarrierChanged += OnNetworkCarrierChanged;
            mobileCore.NetworkSignalStrengthChanged += OnNetworkSignalStrengthChanged;
            mobileCore.DisconnectReported += DoReportDisconnect;
            mobileCore.DisconnectRollback += DoRollbackDisconnect;
            mobileCore.DisconnectedReported += DoReportDisconnected;
            mobileCore.ConnectedReported += DoReportConnected;
            mobileCore.ConnectingReported += DoReportConnecting;
            mobileCore.AbcErrorOnConnect += OnAbcErrorOnConnect;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        /// <remarks>
        /// After successfull start occurs by this call all regarding status events.
        /// </remarks>
        internal bool StartSdk()
        {
            if (mobileCore == null)
            {
                logger.Log(TraceLevel.Warning, "StartSdk: mobileDeviceAccess == null!");
                return false;
            }

            // Stored exceptions from an earlier run are dropped, so the first ReadEventData after
            // a start reports only new ones.
            eventDataExceptions.Clear();
            bool started = mobileCore.StartSdk();
            return started;
        }

        /// <summary>
        /// Stops this instance and disables corresponding mobile modems and disone's mobileDeviceAccess profile.
        /// </summary>
        internal bool StopSdk()
        {
            if (mobileCore == null)
                return false;

            // The current WAN entry may be null; in that case disableOnExit is false and the core
            // is stopped without disabling the modem.
            var difMobile = MisaliaSettings.Profile.Wans.Current;
            var disableOnExit = difMobile != null && difMobile.DisableOnExit;

            return mobileCore.StopSdk(disableOnExit);
        }

        #endregion

        #region Event Handling

        private void RatPreferenceChanged(PreferredWanConnection ratPreference)
        {
            try
            {
                // Mirrors the core's radio access preference into the current WAN settings and
                // writes only when the value really differs; a null current entry throws, and the
                // exception ends up in the log.
                var wanMobile = MisaliaSettings.Profile.Wans.Current;

                if (wanMobile.PreferredConnection != ratPreference)
                {
                    wanMobile.PreferredConnection = ratPreference;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error,ex);
            }
        }

        void Wans_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the UpdateIndices notification triggers a refresh; every other property change
            // on the WAN settings is ignored.
            if (e.PropertyName.Equals("UpdateIndices"))
            {
                deviceDataSynchronizer.SetCurrentDeviceAndSim();
            }
        }

        private void DoReportDisconnect(ConnectionBrokenEventArgs args)
        {
            try
            {
                // Unwraps the core's event so that core-initiated disconnects take the same path
                // as disconnects requested through Disconnect.
                DoReportDisconnect(args.TickCount, args.DisconnectReason);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Shared by the core's disconnect callback and by Disconnect. It merges reason into
        /// disconnectReason and announces ConnectionBreaking with the merged flags, an empty
        /// message and request id 0.
        /// </summary>
        private void DoReportDisconnect(long ticks, DisconnectReason reason)
        {
            // cut fulfilled disconnect
            disconnectReason &= (DisconnectReason)(uint)DisconnectReason.MaskOfReasonCycle;
            // add disconnecting
            disconnectReason |= reason;
            var args = new ConnectionBrokenEventArgs(ticks, disconnectReason, String.Empty, 0);
            NotifyAboutConnectionBreaking(args);
        }

        private void DoRollbackDisconnect()
        {
            try
            {
                NotifyAboutConnectionBreakingFailed();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Keeps only the low byte of disconnectReason before adding Connected. For example, 0x0305
        /// becomes 0x05 and then Connected is OR-ed in, so a low-byte reason from earlier in the
        /// cycle survives into the connected phase.
        /// </summary>
        private void DoReportConnected(ConnectionEstablishedEventArgs args)
        {
            try
            {
                // cut second byte argument
                disconnectReason &= (DisconnectReason)0xFF;
                // add connected
                disconnectReason |= DisconnectReason.Connected;
                NotifyAboutConnectionEstablished(args);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Applies the same low-byte trim as DoReportConnected but adds Connecting and raises no
        /// event; the flag only affects what later disconnect reports carry.
        /// </summary>
        private void DoReportConnecting()
        {
            try
            {
                // cut second byte argument
                disconnectReason &= (DisconnectReason)0xFF;
                // add connecting
                disconnectReason |= DisconnectReason.Connecting;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void DoReportDisconnected(ConnectionBrokenEventArgs args)
        {
            try
            {
                // try to get something 
                DisconnectReason reason = args.DisconnectReason;
                // A disconnect counts as one requested here when its RequestId equals the id saved
                // by the last Disconnect call.
                bool requestIdIsValid = (args.RequestId == requestIdDisconnect);

                // Only a missing reason from the core is replaced; any reason the core supplies is
                // forwarded unchanged.
                if (reason==DisconnectReason.None)
                {
                    // A matching request whose flags have none of the bits tested by
                    // IsOpcodeReason gets FixedNetwork added; in every other case the accumulated
                    // flags are forwarded whole.
                    if (requestIdIsValid && !IsOpcodeReason(disconnectReason))
                    {
                        // & binds tighter than |, so this evaluates as (disconnectReason &
                        // MaskOfReasonCycle) | FixedNetwork: the cycle bits are kept and
                        // FixedNetwork is added on top.
                        reason = disconnectReason & (DisconnectReason)(uint)DisconnectReason.MaskOfReasonCycle | DisconnectReason.FixedNetwork;
                        logger.Log(TraceLevel.Verbose, "DoReportDisconnected reason {0} -> {1}", disconnectReason, reason);
                    }
                    else
                    {
                        // we have something special, forward as is
                        reason = disconnectReason;
                    }
                }
                // A new args object is built so that the reason can change, while the tick count,
                // error message and request id are passed through as received.
                var fwdArgs = new ConnectionBrokenEventArgs(args.TickCount, reason, args.ErrorMessage, args.RequestId);
                NotifyAboutConnectionBroken(fwdArgs);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnNetworkCarrierChanged(IL1MobileNetworkInfoAboutCarrier info)
        {
            try
            {
                TriggerNetworkCarrierChanged(info);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnNetworkSignalStrengthChanged(IL1MobileNetworkInfoAboutSignalStrength info)
        {
            try
            {
                int signalStrength = info.SignalStrength;

                // A strength of zero replaces the non-cycle bits with NoRadioCoverage; any other
                // strength only trims the flags to MaskOfReasonCycle.
                if (signalStrength == 0)
                {
                    // en sucht ein Netz
                    disconnectReason &= (DisconnectReason)(uint)DisconnectReason.MaskOfReasonCycle;
                    disconnectReason |= DisconnectReason.NoRadioCoverage;
                }
                else
                {
                    // cut a netwrk searching here
                    disconnectReason &= (DisconnectReason)(uint)DisconnectReason.MaskOfReasonCycle;
                    disconnectReason |= disconnectReason; 
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnAbcErrorOnConnect()
        {
            try
            {
                TriggerAbcErrorOnConnect();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }
        #endregion

        /// <summary>
        /// Maps the opcode to a reason, announces ConnectionBreaking with it and then asks the core
        /// to disconnect. The returned id is stored so that DoReportDisconnected can recognise the
        /// matching report.
        /// </summary>
        private void Disconnect(OpCode operation, IMobileDevice mobileDevice)
        {
            // Without a current device, no ConnectionBreaking is announced and the core is not
            // called.
            if (mobileDevice == null)
            {
                logger.Log(TraceLevel.Error, "Disconnect => mobileDevice = null");
                return;
            }

            DisconnectReason reason = Opcode2Reason(operation);
            long tickCount = TickProvider.GetTickCount();
            DoReportDisconnect(tickCount, reason);
            logger.Log(TraceLevel.Info, "Disconnect => call");
            requestIdDisconnect = (ulong)mobileCore.Disconnect();
        }

        /// <summary>
        /// ORs together six mask tests. Combined, the masks cover bits 0 to 3 (3|1|12|13|14|11 =
        /// 15), so the result is true exactly when any of the four lowest bits of reason is set;
        /// for example 0x04 gives true and 0x10 gives false.
        /// </summary>
        private bool IsOpcodeReason(DisconnectReason reason)
        {
            bool foreign = (((int)reason & 3) != 0); // DisconnectReason.FixedNetwork | DisconnectReason.AutoConnect;
            foreign = foreign || ((int)reason & 1) != 0; // DisconnectReason.FixedNetwork
            // wan resource stuff
            foreign = foreign || ((int)reason & 12) != 0; // DisconnectReason.WanChanged 
            foreign = foreign || ((int)reason & 13) != 0; // DisconnectReason.VpnToNetwork
            foreign = foreign || ((int)reason & 14) != 0; // DisconnectReason.NetworkToVpn
            foreign = foreign || ((int)reason & 11) != 0; // DisconnectReason.ManualNetwork

            return foreign;
        }

        /// <summary>
        /// Maps the opcodes that lead to Disconnect onto reasons. The initial FixedNetwork value is
        /// what any opcode without a case receives, for example OpCode.Disconnect when it arrives
        /// through Signal.
        /// </summary>
        private DisconnectReason Opcode2Reason(OpCode operation)
        {
            DisconnectReason reason = DisconnectReason.FixedNetwork;

            switch (operation)
            {
                case OpCode.Shutdown:
                case OpCode.VpnSuspend:
                    reason = DisconnectReason.AutoConnect;
                    break;
                case OpCode.CheckUidle:
                    reason = DisconnectReason.FixedNetwork;
                    break;
                case OpCode.SetModeHome:
                    reason = DisconnectReason.WanChanged;
                    break;
                case OpCode.SetModeRoam:
                    reason = DisconnectReason.VpnToNetwork;
                    break;
                case OpCode.Restart:
                    reason = DisconnectReason.NetworkToVpn;
                    break;
                case OpCode.SelectOperator:
                    reason = DisconnectReason.ManualNetwork;
                    break;
            }
            return reason;
        }

        #region Signal and Commands

        /// <summary>
        /// Dispatches an opcode to the core or to local state. Opcodes without a case do nothing
        /// beyond the entry log.
        /// </summary>
        public void Signal(OpCode operation, long tickCount)
        {
            logger.Log(TraceLevel.Info, "Signal(): enter => " + operation);

            IMobileDevice mobileDevice = null;
            // The current WAN entry is read once, up front, for the cases that need it; only the
            // shutdown case checks it for null.
            var profile = MisaliaSettings.Profile.Wans.Current;

            switch (operation)
            {
                // Both check opcodes only latch invalidSimStateHolder, which
                // ReadMobileConnectionData applies on later reads.
                case OpCode.CheckEnabled:
                    invalidSimStateHolder = State.Enabled;
                    break;

                case OpCode.CheckNoPinNoPuk:
                    invalidSimStateHolder = State.InvalidSim;
                    break;

                // Switching needs a current device. KeepDisabled is stored as the inverse of the
                // requested state before the core switches; for example, SetModeOff stores true
                // and calls SetSwEnabled(false, true).
                case OpCode.SetModeOff:
                case OpCode.SetModeOn:
                    {
                        mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();

                        if (mobileDevice != null)
                        {
                            bool swopOn = (operation == OpCode.SetModeOn);
                            profile.KeepDisabled = !swopOn;
                            mobileCore.SetSwEnabled(swopOn, true);
                        }
                    }
                    break;

                case OpCode.Register:
                    mobileCore.Start();
                    break;

                case OpCode.CheckDevices:
                    mobileCore.CheckDevices();
                    break;

                // Returns early without a current device; otherwise the WAN entry's preferred
                // connection is pushed to the core.
                case OpCode.CheckMode:
                    {
                        mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
                        if (mobileDevice == null)
                        {
                            logger.Log(TraceLevel.Error, "Signal => mobileDevice = null");
                            return;
                        }
                        mobileCore.SetSelectedRadioAccessTechnology(profile.PreferredConnection);
                    }
                    break;

                // UpdateStatus and CheckDevices both end in the same core call.
                case OpCode.UpdateStatus:
                    mobileCore.CheckDevices();
                    break;

                // Always requests a full query; QueryAvailableNetworks only logs the type.
                case OpCode.QueryAvailableNetworks:
                    QueryAvailableNetworks(L1NetworkQueryType.Full);
                    break;

                case OpCode.StopCheckNetwork:
                    mobileCore.StopQueryAvailableNetworks();
                    break;

                case OpCode.EnterPinReady:
                case OpCode.WriteStatus:
                    // connectLocker serialises concurrent connect requests, so that one
                    // CheckAndConnect has finished and stored its request id before another
                    // begins.
                    lock (connectLocker)
                    {
                        CheckAndConnect();
                    }
                    break;

                case OpCode.Shutdown:
                case OpCode.VpnSuspend:
                    // Stops the core directly and disables the modem when the current entry asks
                    // for it. This path does not go through Disconnect, so no disconnect reason is
                    // recorded.
                    bool keepDisabled = profile != null && profile.DisableOnExit;
                    mobileCore.StopSdk(keepDisabled);
                    break;

                case OpCode.CheckUidle:
                case OpCode.SetModeHome:
                case OpCode.SetModeRoam:
                case OpCode.Restart:
                case OpCode.Disconnect:
                case OpCode.SelectOperator:
                    // These opcodes all go through Disconnect, where Opcode2Reason turns the
                    // opcode into the reason reported to subscribers.
                    mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
                    Disconnect(operation, mobileDevice);
                    break;
            }
        }

        /// <summary>
        /// Called from Signal while connectLocker is held. Without a current device, the
        /// connect-error event is raised instead; otherwise the active profile is turned into a
        /// ConnectionPreference and the core's request id is kept.
        /// </summary>
        private void CheckAndConnect()
        {
            IMobileDevice mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
            if (mobileDevice == null)
            {
                logger.Log(TraceLevel.Error, "CheckAndConnect(): exit => mobileDevice = null");
                TriggerAbcErrorOnConnect();
                return;
            }

            logger.Log(TraceLevel.Info, "CheckAndConnect(): => " + mobileDevice);
            ConnectionPreference cPref = CopyCurrentProfile();
            requestIdConnect = (ulong)mobileCore.Connect(cPref);
        }

        private void TriggerAbcErrorOnConnect()
        {
            delegateHandler.AsyncInvoke(abcErrorOnConnect);
        }

        /// <summary>
        /// Builds a ConnectionPreference from the fields of ProfilesData.Current, read at the time
        /// of the connect request.
        /// </summary>
        private ConnectionPreference CopyCurrentProfile()
        {
            var cPref = new ConnectionPreference();
            var cProfile = ProfilesData.Current;

            cPref.Account = cProfile.Account;
            cPref.ApnName = cProfile.ApnName;
            cPref.AutoConnectToVPN = cProfile.AutoConnectToVPN;
            cPref.ConnectionBehaviour = cProfile.ConnectionBehaviour;
            cPref.HomeOpId = cProfile.HomeOpId;
            cPref.InteractivePass = cProfile.InteractivePass;
            cPref.InteractiveUser = cProfile.InteractiveUser;
            cPref.Name = cProfile.Name;
            cPref.Pass = cProfile.Pass;
            cPref.RememberPassword = cProfile.RememberPassword;
            cPref.RequestAuthentDetails = cProfile.RequestAuthentDetails;
            cPref.Security = cProfile.Security;
            cPref.SortOrder = cProfile.SortOrder;
            cPref.UseAuthentication = cProfile.UseAuthentication;
            cPref.User = cProfile.User;
            cPref.UseWebSession = cProfile.UseWebSession;
            cPref.UseManualWINS = cProfile.UseManualWINS;
            cPref.PrimaryWINS = cProfile.PrimaryWINS;
            cPref.SecondaryWINS = cProfile.SecondaryWINS;

            var pProfile = ProfilesData.Current;
            // The IPv4 address and DNS settings are carried over only when the profile uses
            // neither manual IPv6 DNS nor a manual IPv6 address; otherwise they keep the
            // ConnectionPreference defaults.
            if (!pProfile.UseManualDNSv6
             && !pProfile.UseManualIpv6Address)
            {
                cPref.IpAddress = cProfile.IpAddress;
                cPref.PrimaryDNS = cProfile.PrimaryDNS;
                cPref.SecondaryDNS = cProfile.SecondaryDNS;
                cPref.UseManualDNS = cProfile.UseManualDNS;
                cPref.UseManualIpAddress = cProfile.UseManualIpAddress;
            }
            return cPref;
        }

        #endregion

        #region Setter methods

        public void SelectOperator(int operatorID, PreferredWanConnection preferredRat)
        {
            // The numeric id is passed to the core as its decimal string; for example, 26201
            // becomes "26201".
            mobileCore.SelectOperator(Convert.ToString(operatorID), preferredRat);
        }

        public bool ChangePin(string oldPin, string newPin)
        {
            return mobileDeviceAccess.ChangePin(oldPin, newPin);
        }
       
        public void EnterPin(string pin)
        {
            logger.Log(TraceLevel.Info, string.Format("MobileCoreAdapter.EnterPin"));
            mobileCore.EnterPin(pin);
        }

        public void EnterPuk(string puk, string pin)
        {
            logger.Log(TraceLevel.Info, string.Format("MobileCoreAdapter.EnterPuk"));
            mobileCore.EnterPuk(puk, pin);
        }

        public event Action<bool> ChangingPinFinished
        {
            add { mobileDeviceAccess.ChangingPinFinished += value; }
            remove { mobileDeviceAccess.ChangingPinFinished -= value; }
        }

        public event Action<bool> TogglingPinRequestFinished
        {
            add { mobileDeviceAccess.TogglingPinRequestFinished += value; }
            remove { mobileDeviceAccess.TogglingPinRequestFinished -= value; }
        }

        public event Action<bool> EnteringPinFinished
        {
            add { mobileDeviceAccess.EnteringPinFinished += value; }
            remove { mobileDeviceAccess.EnteringPinFinished -= value; }
        }

        public event Action<bool> EnteringPukFinished
        {
            add { mobileDeviceAccess.EnteringPukFinished += value; }
            remove { mobileDeviceAccess.EnteringPukFinished -= value; }
        }

        /// <summary>
        /// Returns at once. The request runs on a thread-pool thread, with the pin and flag packed
        /// into an object array that TogglePinRequestInThreadPool unpacks in the same order.
        /// </summary>
        public void TogglePinRequest(string pin, bool enable)
        {
            ThreadPool.QueueUserWorkItem(TogglePinRequestInThreadPool, new object[] { pin, enable });
        }

        private void TogglePinRequestInThreadPool(object parameter)
        {
            // Exceptions are caught and logged here, because an exception left unhandled on a
            // thread-pool thread would otherwise end the process.
            try
            {
                var pair = parameter as object[];
                var pin = pair[0] as string;
                var enable = (bool)pair[1];
                mobileDeviceAccess.TogglePinRequest(pin, enable);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        #region Dispatcher for Status Events

        /// <summary>
        /// Post-processes the core's snapshot: the synchronizer reacts to the connection state,
        /// display strings are filled from the operator settings, and then the invalid-SIM latch is
        /// applied.
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            ConnectionData ds = mobileCore.ReadMobileConnectionData();
            deviceDataSynchronizer.Check2Update(ds.ConnectionState);
            ds.NetworkString = OpcoSettings.Profile.DisplayNames.SetNetworkString(ds);
            ds.Roaming = OpcoSettings.Profile.DisplayNames.SetRoaming(ds);

            // Once InvalidSim is latched, every read reports InvalidSim until the core shows a
            // no-SIM style state; that read returns the real state and releases the latch to
            // Enabled.
            if (invalidSimStateHolder == State.InvalidSim)
            {
                if (ResetInvalidSim(ds.ConnectionState))
                {
                    invalidSimStateHolder = State.Enabled;
                }
                else
                {
                    ds.ConnectionState = invalidSimStateHolder;
                }
            }
            return ds;
        }

        /// <summary>
        /// True for NoSim, NoSimOtherHw, NoSimPinRequired and SimAbsent; any other state keeps the
        /// latch set.
        /// </summary>
        private bool ResetInvalidSim(State state)
        {
            bool retVal = (State.NoSim == state);
            retVal |= (State.NoSimOtherHw == state);
            retVal |= (State.NoSimPinRequired == state);
            retVal |= (State.SimAbsent == state);
            return retVal;
        }

        /// <summary>
        /// Adjusts the polled event data in three steps: a SIM change refresh, a deferred
        /// device-info refresh, and the merging of stored exceptions.
        /// </summary>
        public EventData ReadEventData()
        {
            EventData eventData = mobileCore.ReadEventData();

            // detect a sim change
            if ((eventData.EventState & EventType.SimState) != 0 && 
                (eventData.EventState & EventType.InfoChange) != 0)
            {
                logger.Log(TraceLevel.Verbose, "ReadEventData(1) {0}", eventData.EventState);
                deviceDataSynchronizer.SetCurrentDeviceAndSim();
            }

            // Trace: the first DeviceInfoChanged strips the flag and starts a background refresh.
            // A repeat while that refresh runs passes through unchanged and starts nothing. A
            // repeat after the refresh completed resets the pending state and starts a new
            // refresh.
            if ((eventData.EventState & EventType.DeviceInfoChanged) != 0)
            {
                logger.Log(TraceLevel.Verbose, "ReadEventData(2) {0}", eventData.EventState);
                // let us handle the retrigger of the device info changed relativaly calm
                bool newPending = true;
                // pending already
                if (pendingDeviceInfo != EventType.None)
                {
                    logger.Log(TraceLevel.Info, "ReadEventData(3) pending DeviceInfoChanged");
                    // the async opera is already completed, reset and wait
                    if (setCurrentAsyncResult != null && setCurrentAsyncResult.IsCompleted)
                    {
                        logger.Log(TraceLevel.Info, "ReadEventData(4) reset pending DeviceInfoChanged");
                        pendingDeviceInfo = EventType.None;
                        setCurrentAsyncResult = null;
                        // and free to trigger new
                    }
                    else
                    {
                        // no new wait please
                        newPending = false;
                    }
                }
                if (newPending)
                {
                    // retrigger (normally a change of profile) changes not expected anymore
                    eventData.EventState &= ~EventType.DeviceInfoChanged;
                    logger.Log(TraceLevel.Info, "ReadEventData(5) new pending DeviceInfoChanged");

                    // BeginInvoke starts SetCurrentDeviceAndSim asynchronously and returns at
                    // once; completion is checked only through IsCompleted on later polls.
                    var mayBeChanged = new Action(deviceDataSynchronizer.SetCurrentDeviceAndSim);
                    setCurrentAsyncResult = mayBeChanged.BeginInvoke(null, null);
                    pendingDeviceInfo = EventType.DeviceInfoChanged;

                    logger.Log(TraceLevel.Info, "ReadEventData(6) async call SetCurrentDeviceAndSim");
                }
            }

            // Runs on every poll, including polls without DeviceInfoChanged, so the held flag is
            // released by the first poll after the background call has completed.
            if (pendingDeviceInfo != EventType.None
                && setCurrentAsyncResult.IsCompleted)
            {
                eventData.EventState |= pendingDeviceInfo;
                pendingDeviceInfo = EventType.None;
                setCurrentAsyncResult = null;
                logger.Log(TraceLevel.Info, "ReadEventData(7) {0}", eventData.EventState);
            }

            // add previously detetceted exceptions
            if (eventDataExceptions.Count > 0)
            {
                if (eventData.Errors != null)
                {
                    eventDataExceptions.AddRange(eventData.Errors);
                    logger.Log(TraceLevel.Info, "ReadEventData(10): eventDataExceptions {0}", eventDataExceptions.Count.ToString());
                }
                eventData.Errors = EventData.CreateReadOnlyCollection(eventDataExceptions);
                eventData.EventState |= EventType.PlatformInvokeFailed; 
                logger.Log(TraceLevel.Info, "ReadEventData(11): eventData {0}", eventData);
                eventDataExceptions.Clear();
            }

            return eventData;
        }

        /// <summary>
        /// Does nothing unless both a current device and a current WAN entry exist; exceptions are
        /// logged instead of thrown.
        /// </summary>
        public void SetAutomatic()
        {
            try
            {
                IMobileDevice mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();

                var wanMobile = MisaliaSettings.Profile.Wans.Current;
                if (mobileDevice == null || wanMobile == null)
                {
                    return;
                }
                mobileCore.SetAutomatic();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void ProhibitConnect(bool prohibit)
        {
            logger.Log(TraceLevel.Info, "ProhibitConnect: {0}", prohibit.ToString());
        }

        public void QueryAvailableNetworks(L1NetworkQueryType type)
        {
            logger.Log(TraceLevel.Info, "QueryAvailableNetworks: {0}", type);
            mobileCore.QueryAvailableNetworks();
        }

        public void SetProviderStatus(L1ProviderStatusData status)
        {
            // there is nothing to be done :o) 
        }

        public L1ProviderStatusData GetProviderStatus()
        {
            var status = new L1ProviderStatusData(L1ProviderState.NotificationValid, Guid.Empty);
            return status;
        }

        private Action<ProviderStatusChangeData> providerStatusConfirmed;

        public event Action<ProviderStatusChangeData> ProviderStatusConfirmed
        {
            add { providerStatusConfirmed += value; }
            remove { providerStatusConfirmed -= value; }
        }

        /// <summary>
        /// Asks mobileDeviceAccess to refresh its device info, then returns a new MobileDeviceInfo
        /// filled by Copy, so the returned object is not the one held by mobileDeviceAccess.
        /// </summary>
        public IL1MobileDeviceInfo GetCurrentalvoZoDeviceInfo()
        {
            mobileDeviceAccess.UpdateDeviceInfoAndAsyncInvoke(TickProvider.GetTickCount());
            var devInfo = new MobileDeviceInfo();
            devInfo.Copy(mobileDeviceAccess.DeviceInfo);
            return devInfo;
        } 

        #endregion
    }
}
