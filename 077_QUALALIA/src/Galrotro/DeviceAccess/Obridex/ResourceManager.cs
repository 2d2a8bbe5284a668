/*
 * Holds one shared record of the wireless WAN connection: its state, signal strength, traffic
 * counters, the scanned operator list and pending event flags that callers poll. Initialize hooks
 * the SDK's Starting and Stopped events, and those attach and detach the RSSI,
 * connection-statistics and device-info callbacks that write into wanServData and connStats. The
 * WanConState setter routes each requested state through SetWanConState, which checks it against
 * the current state before storing it, adjusting the device activity status and raising event
 * flags. ReadConnectionData and ReadEventData build snapshots for callers, and ReadEventData
 * clears the accumulated flags under lockEventType. HandleOperatorInfo turns a scan result into a
 * filtered, sorted and deduplicated network list.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.NetworkInformation;

using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;
using Galrotro.Vpn;

using InterfaceWrapper = QUALALIA.ConnectionServices.InterfaceWrapper;

#endregion

namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// class ResourceManager
    /// </summary>
    internal class ResourceManager
    {
        /// <summary>
        /// The single instance, created on first call to GetResourceManager and shared by every
        /// caller after that.
        /// </summary>
        private static ResourceManager resourceManager;

        /// <summary>
        /// Values 21 to 30 name external events rather than connection states. Any other value
        /// reaching SetWanConState falls to the default branch, which casts it back to State, so
        /// the WanConState setter can pass ordinary State values through the same method.
        /// </summary>
        internal enum ExtState
        {
            CurrentDevice           = 21,
            ChangeDevice            = 22,
            NetworkAvailable        = 23,
            CardUnlocked            = 24,
            CardNotDetected         = 25,
            SwOrHwDisabled          = 26,
            FullPower               = 27,
            MinPower                = 28,
            UnsupportedPower        = 29,
            InUse                   = 30
        }

        #region Members

        // initializing object
        private bool initialized;

        /// <summary>
        /// State captured when ViewingAvailableMobile is switched on; it keeps the
        /// WanConnectionIdle start value until then.
        /// </summary>
        private State previousState = State.WanConnectionIdle;

        // Networks stuff
        private InterfaceWrapper.WwanWrapper.ConnectStatsEx connStats;

        // settings referring to network
        private Network currentNetwork;
        /// <summary>
        /// Set and read only through the ViewingAvailableMobile property; setting it to true also
        /// records the current connection state in previousState.
        /// </summary>
        private bool viewingAvailableMobile;
        /// <summary>
        /// Index of the network chosen by the caller; starts at 0 and is stored without any range
        /// check against Networks.
        /// </summary>
        private Int32 selectedNetwork;
        /// <summary>
        /// Latest filtered scan result. HandleOperatorInfo replaces its contents, ReadWanNetworks
        /// copies it for event data, UpdateCurrentCarrierName searches it by operator ID and
        /// ToString lists it. None of these accesses take lockEventType.
        /// </summary>
        private readonly List<Network> Networks;

        // /////////////////////////////////////////////////////////////////////////// //
        // ALL data needed for Connection Services

        // Global mutex object used to protect most of the members of this class.
        private object lockEventType = new object();

        // helper grouping many members to display connection status
        // related strings in UI components
        private ConnectionData wanServData;

        // helper grouping all members that actually represents events and notifications
        private EventData wanEventData;

        // helper member to count connection duration
        private Int64 startTicks;

        // Should contain any exceptions that are live in the QUALALIA framework.
        private List<Exception> exceptions;

        // /////////////////////////////////////////////////////////////////////////// //


        // Contains NIC information of VPN. If the VPN appears, an NIC object is created.
        // Using this NIC object the connection duration and so the transferred data can be
        // determined.
        public NetworkInterface Nic { get; set; }

        // These properties store the base values of the VPN. Connection duration and transferred
        // data is always counted from this base value.
        // At VPN activation or deactivation these values will be set again.
        public Int64 TransmittedBase { get; set; }
        /// <summary>
        /// ReadConnectionData subtracts these bases from the NIC's IPv4 counters. For example,
        /// BytesReceived 50,000 with ReceivedBase 20,000 is reported as 30,000 received bytes.
        /// </summary>
        public Int64 ReceivedBase { get; set; }

        /// <summary>
        /// Set from outside and read only here. ReadConnectionData calls it without a null check
        /// whenever the state is or leaves Connected, so it must be assigned before the first read.
        /// </summary>
        internal static ISpeedCalculator SpeedCalculator { private get; set; }

        #endregion
        #region Accessors

        /// <summary>
        /// These accessors forward to ObraTo's static members on every read, so they return
        /// whatever ObraTo holds at call time rather than a copy taken at construction.
        /// </summary>
        private static ObraTo CS
        {
            get { return ObraTo.CS; }
        }

        private static Synchronizer SY
        {
            get { return ObraTo.SY; }
        }

        private static DeviceManager DM
        {
            get { return ObraTo.DM; }
        }

        private static SessionManager SM
        {
            get { return ObraTo.SM; }
        }

        private static DeviceInfoCache DI
        {
            get { return ObraTo.DI; }
        }

        private static InterfaceWrapper.WwanWrapper.MWan MWan
        {
            get { return ObraTo.MWan; }
        }

        private static Logger LG
        {
            get { return ObraTo.logger; }
        }

        #endregion

        /// <summary>
        /// Method to create an instance of a class where all values are set to a default value.
        /// </summary>
        /// <returns>An instance of ResourceManager</returns>
        internal static ResourceManager GetResourceManager()
        {
            // Locking on the type object means two threads calling at once cannot both see null
            // and build two instances.
            lock (typeof(ResourceManager))
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager();
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// Private, so instances come only from GetResourceManager. initialized starts false, which
        /// makes ReadEventData return null until Initialize runs.
        /// </summary>
        private ResourceManager()
        {
            initialized = false;
            wanServData = new ConnectionData();
            wanEventData = new EventData();
            Networks = new List<Network>();
            currentNetwork = new Network();
            selectedNetwork = 0;
            exceptions = new List<Exception>();
        }

        /// <summary>
        /// Can be called repeatedly: the initialized flag stops the Starting and Stopped handlers
        /// from being added twice. Returns true in every case. The SDK callbacks are not attached
        /// here but later, when the SDK raises Starting.
        /// </summary>
        internal bool Initialize()
        {
            if (!initialized)
            {
                ObraTo.WANSDK.Starting += RegisterMWanListeners;
                ObraTo.WANSDK.Stopped += DeregisterMWanListeners;
                initialized = true;
            }

            return true;
        }

        #region Properties

        /// <summary>
        /// The setter casts the State to ExtState and hands it to SetWanConState, so an assignment
        /// may be transformed or refused. Reading the property straight after a set does not
        /// necessarily return the assigned value.
        /// </summary>
        internal State WanConState
        {
            get
            {
                return wanServData.ConnectionState;
            }
            set
            {
                SetWanConState((ExtState)value);
            }
        }

        internal Int32 SelectedNetwork
        {
            get
            {
                return selectedNetwork;
            }
            set
            {
                selectedNetwork = value;
            }
        }

        internal Network CurrentNetwork
        {
            get
            {
                return currentNetwork;
            }
            set
            {
                currentNetwork = value;
            }
        }

        internal Boolean ViewingAvailableMobile
        {
            get
            {
                return viewingAvailableMobile;
            }
            set
            {
                viewingAvailableMobile = value;
                // The state is recorded only when viewing is switched on; switching it off leaves
                // previousState as it was.
                if (value)
                {
                    previousState = WanConState;
                }
            }
        }

        internal State PreviousState
        {
            get
            {
                return previousState;
            }
        }

        /// <summary>
        /// Holds the most recent statistics after UpdateConnectionStatsEx has subtracted the
        /// per-connection base, and ReadConnectionData zeroes it while not connected.
        /// </summary>
        internal InterfaceWrapper.WwanWrapper.ConnectStatsEx ConnStats
        {
            get
            {
                return connStats;
            }
            set
            {
                connStats = value;
            }
        }

        #endregion

        /// <summary>
        /// Produces one line per network in Networks, each ending with a newline; an empty list
        /// gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string sResult = string.Empty;
            foreach (Network network in Networks)
            {
                sResult += network.ToString() + System.Environment.NewLine;
            }
            return sResult;
        }

        #region Accessors (Xml style)

        /// <summary>
        /// Returns the live shared object rather than a copy, so callers that change its fields
        /// change the state this class reports.
        /// </summary>
        internal ConnectionData WanServData
        {
            get
            {
                return wanServData;
            }
        }

        internal EventData WanEventData
        {
            get
            {
                return wanEventData;
            }
        }

        /// <summary>
        /// Tick value that ReadConnectionData passes to Utilities.DurationInSeconds to compute the
        /// duration of a Connected or Disconnecting session.
        /// </summary>
        internal Int64 StartTicks
        {
            get
            {
                return startTicks;
            }
            set
            {
                startTicks = value;
            }
        }
        #endregion

        #region Status handling functions

        /// <summary>
        /// Sets the wwan connection state of this instance.
        /// </summary>
        internal void SetWanConState(ResourceManager.ExtState extState)
        {
            Logger lg = LG;
            State state = wanServData.ConnectionState;
            State newState = State.WanConnectionIdle;
            ActivityMode newActivityMode = ActivityMode.Undefined;
            // Starts true, so cases that never assign it (SwOrHwDisabled, InUse, UnsupportedPower,
            // and plain states the inner switch does not list) are accepted, unless the same-state
            // check below turns them down.
            bool bChangeNeeded = true;

            // While the stored state is InUseByDCP and the current device still reports
            // InUseByDCP, every request is rejected before any evaluation, including a repeated
            // InUse.
            if (state == State.InUseByDCP)
            {
                if (DM.CurDev != null)
                {
                    if (DM.CurDev.ActivityStatus == ActivityMode.InUseByDCP)
                    {
                        lg.Log(TraceLevel.Info, "Refuse new WanConState because current device is In Use by DCP.");
                        return;
                    }
                }
            }

            // NoCard can be left only through CardNotDetected. Any other request is refused, and
            // newState keeps its WanConnectionIdle start value, which is why the log line reports
            // a refusal.
            if (state == State.NoCard && extState != ResourceManager.ExtState.CardNotDetected)
            {
                bChangeNeeded = false;
            }
            else
            {
                switch (extState)
                {
                    // Example: CurrentDevice while Initializing becomes InterfaceCheckReady and is
                    // accepted. The same event while Idle is refused.
                    case ResourceManager.ExtState.CurrentDevice:
                        newState = State.InterfaceCheckReady;
                        bChangeNeeded = (state == State.Initializing ||
                                         state == State.NoWlmSession ||
                                         state == State.WanConnectionIdle);
                        break;

                    case ResourceManager.ExtState.ChangeDevice:
                        newState = State.InterfaceCheckReady;
                        bChangeNeeded = (state != State.WaitCardInit);
                        break;

                    // The simulation hook runs whenever this event arrives, even when the move to
                    // Idle is then refused because the current state is not one of the listed
                    // ones.
                    case ResourceManager.ExtState.NetworkAvailable:
                        newState = State.Idle;

                        if (Simulation.IsEnabled())
                        {
                            Simulation.Simulate();
                        }

                        bChangeNeeded = (state == State.OperatorSearching ||
                                         state == State.NoNetwork ||
                                         state == State.ManualSearchRequested ||
                                         state == State.Disconnecting ||
                                         state == State.WaitCardInit ||
                                         state == State.SwitchedOffNoFunds);
                        break;

                    case ResourceManager.ExtState.CardUnlocked:
                        newState = State.OperatorSearching;
                        bChangeNeeded = (state != State.PowerNotAvailable &&
                                         state != State.SwitchedOffNoFunds &&
                                         state != State.FullPower);
                        break;

                    // With no current device the result is NoWlmSession and bChangeNeeded stays
                    // true. With a device, a serial device maps to FullPower and any other type to
                    // NoWlmSession, and both are refused while the state is PowerAvailable.
                    case ResourceManager.ExtState.CardNotDetected:
                        if (DM.CurDev == null)
                        {
                            newState = State.NoWlmSession;
                        }
                        else
                        {
                            newState = (DM.CurDev.Type == DeviceType.ObridexSerial ) ? State.FullPower : State.NoWlmSession;
                            bChangeNeeded = (state != State.PowerAvailable);
                        }
                        break;

                    case ResourceManager.ExtState.SwOrHwDisabled:
                        // Example: a serial device with a non-empty ComPort in state Idle goes to
                        // FullPower. The same device already in FullPower, or any non-serial
                        // device, goes to SwitchedOffNoFunds. DM.CurDev is read without a null
                        // check here.
                        newState = (DM.CurDev.Type == DeviceType.ObridexSerial
                                    && DM.CurDev.ComPort != string.Empty
                                    && state != State.FullPower) ?
                                    State.FullPower : State.SwitchedOffNoFunds;
                        
                        break;

                    case ResourceManager.ExtState.FullPower:
                        // Only FullPower or SwitchedOffNoFunds move on to WaitCardInit; other
                        // states stay where they are. The Connected activity mode keeps the
                        // same-state check below from discarding the call, so the device activity
                        // can still be updated.
                        if (state == State.FullPower ||
                            state == State.SwitchedOffNoFunds)
                        {
                            newState = State.WaitCardInit;
                        }
                        else
                        {
                            newState = state;
                        }
                        newActivityMode = ActivityMode.Connected;
                        break;

                    case ResourceManager.ExtState.MinPower:
                        // The state is kept and only the activity mode changes. Refused in
                        // SwitchedOffNoFunds so that a switched-off device is not marked as
                        // power-saving.
                        newState = state;
                        newActivityMode = ActivityMode.InPowerSaveMode;
                        bChangeNeeded = (state != State.SwitchedOffNoFunds);
                        break;

                    case ResourceManager.ExtState.UnsupportedPower:
                        // Same as MinPower, but with no state that refuses it.
                        newState = state;
                        newActivityMode = ActivityMode.InPowerSaveMode;
                        break;

                    case ResourceManager.ExtState.InUse:
                        // The only case that sets InUseByDCP. Its activity mode is not in the
                        // mapping switch further down, so InUseByDCP is what gets written to the
                        // device.
                        newState = State.InUseByDCP;
                        newActivityMode = ActivityMode.InUseByDCP;
                        break;

                    default:
                        // Ordinary State values come through here unchanged. Only the five states
                        // below have entry conditions; any other state is accepted from any
                        // current state, apart from the NoCard and InUseByDCP guards above.
                        newState = (State)extState;
                        switch (newState)
                        {
                            case State.InterfaceCheckReady:
                                bChangeNeeded = (state == State.Initializing ||
                                                 state == State.NoWlmSession);
                                break;

                            case State.WaitCardInit:
                                bChangeNeeded = (state == State.InterfaceCheckReady ||
                                                 state == State.PowerAvailable ||
                                                 state == State.FullPower);
                                break;

                            case State.OperatorSearching:
                                bChangeNeeded = (state != State.PowerNotAvailable &&
                                                 state != State.SwitchedOffNoFunds &&
                                                 state != State.FullPower &&
                                                 state != State.ManualSearchRequested);
                                break;

                            case State.ManualSearchRequested:
                                bChangeNeeded = (state != State.PowerNotAvailable &&
                                                 state != State.SwitchedOffNoFunds &&
                                                 state != State.FullPower);
                                break;

                            case State.Disconnecting:
                                bChangeNeeded = (state == State.Connected ||
                                                 state == State.Connecting ||
                                                 state == State.Configuring);
                                break;
                        }
                        break;
                }
            }

            // Only ExtState events can differ from their cast, so plain states passed through
            // unchanged produce no log entry here and appear only in the summary line below.
            if (newState != (State)extState)
            {
                if (bChangeNeeded)
                {
                    lg.Log(TraceLevel.Info, "#-# SetWanConState(" + extState.ToString() + " transformed to " + newState.ToString() + ")");
                }
                else
                {
                    lg.Log(TraceLevel.Info, "#-# SetWanConState(" + extState.ToString() + " refused)");
                }
            }

            // Rewriting the current state without an activity change would only repeat
            // notifications, so the call ends. Power events escape this check because they always
            // set an activity mode.
            if (state == newState && newActivityMode == ActivityMode.Undefined)
            {
                bChangeNeeded = false;
            }

            lg.Log(TraceLevel.Info, "#-# SetWanConState(" + newState.ToString() + "): old=" + state + ", change=" + bChangeNeeded.ToString());

            if (!bChangeNeeded)
            {
                return;
            }

            // Before the state is stored, entering a switched-off or no-session state removes the
            // network-available operator selection and cancels any pending manual operator-select
            // sync.
            switch (newState)
            {
                case State.FullPower:
                case State.NoWlmSession:
                case State.SwitchedOffNoFunds:
                    DM.NetworkAvailableOpSelRemove();
                    SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
                    break;

                default:
                    break;
            }

            // The state is stored first so that the notification and the getter see the new value.
            wanServData.ConnectionState = newState;
            CS.NotifyAboutDeviceOrSimGone(WanConState);

            // The disconnect phase on the active connection call follows the state: Connected and
            // Configuring use one reason, Connecting uses the request reason.
            switch (newState)
            {
                case State.Connected:
                case State.Configuring:
                    SM.GetConnectionCall().UpdateDisconPhase(DisconnectReason.RuntimeConDisconnect);
                    break;

                case State.Connecting:
                    SM.GetConnectionCall().UpdateDisconPhase(DisconnectReason.RuntimeConDisconnectReq);
                    break;
            }

            // The activity update below needs a device, and it is skipped while the device is
            // marked InUseByDCP so that status is never overwritten.
            if (DM.CurDev == null)
            {
                return;
            }

            if (DM.CurDev.ActivityStatus == ActivityMode.InUseByDCP)
            {
                return;
            }

            // This mapping overrides any mode chosen above. Example: MinPower while Connected
            // first picks InPowerSaveMode, then newState Connected replaces it with
            // ActivityMode.Connected.
            switch (newState)
            {
                case State.NoWlmSession:
                    newActivityMode = ActivityMode.NoConnection;
                    break;

                case State.SwitchedOffNoFunds:
                    newActivityMode = ActivityMode.SwitchedOffNoSim;
                    break;

                case State.FullPower:
                    newActivityMode = ActivityMode.SwitchedOff;
                    break;

                case State.OperatorSearching:
                case State.ManualSearchRequested:
                case State.NoNetwork:
                case State.Connected:
                case State.Idle:
                case State.Connecting:
                case State.Disconnecting:
                case State.Configuring:
                    newActivityMode = ActivityMode.Connected;
                    break;
            }

            // The device-info flag is raised only when an activity mode was actually written, and
            // ReadEventData later passes it on.
            if (newActivityMode != ActivityMode.Undefined)
            {
                DM.CurDev.ActivityStatus = newActivityMode;
                AddWanEventType(EventType.WAN_DEVICE_INFO_COMPLETE);
            }
        }

        /// <summary>
        /// Updates the WanConState after disconnection.
        /// </summary>
        internal void UpdateWanConStateAtDisconnect()
        {
            // Each assignment below goes through SetWanConState, so its entry rules still apply.
            LG.Log(TraceLevel.Info, "WanConState is " + WanConState);

            if (DM.CurDev != null)
            {
                if (DM.CurDev.ActivityStatus == ActivityMode.InUseByDCP)
                {
                    // A device in DCP use keeps or returns to InUseByDCP instead of an idle state.
                    // When the stored state is already InUseByDCP, the guard in SetWanConState
                    // refuses this write.
                    WanConState = State.InUseByDCP;
                    return;
                }
            }

            switch (WanConState)
            {
                case State.Connecting:
                case State.Configuring:
                case State.Connected:
                case State.Disconnecting:
                    #region Initial state (no connection)

                    // The callback flags are tested in order, and the first match wins. Example:
                    // with both NetworkAvailable and NoService set, the result is Idle; with
                    // neither set, the result is OperatorSearching.
                    if ((DM.Callbacks & CallbackState.NetworkAvailable) == CallbackState.NetworkAvailable)
                    {
                        WanConState = State.Idle;
                    }
                    else if ((DM.Callbacks & CallbackState.NoService) == CallbackState.NoService)
                    {
                        WanConState = State.NoNetwork;
                    }
                    else
                    {
                        WanConState = State.OperatorSearching;
                    }

                    #endregion
                    break;

                // Idle, and every state not listed, is left untouched.
                case State.Idle:

                    break;
            }
        }

        /// <summary>
        /// Updates the WanConState after device search.
        /// </summary>
        internal void UpdateWanConStateAfterDevSearch()
        {
            // The number of present devices comes from the stored profile, not from a live
            // enumeration.
            Int32 nrOfPresentDevices = MisaliaSettings.Profile.Wans.PresentDevices;

            switch (WanConState)
            {
                case State.WanConnectionIdle:
                case State.Initializing:
                case State.InterfaceCheckReady:
                case State.NoWlmSession:
                    #region

                    // Through SetWanConState, WaitCardInit is accepted only from
                    // InterfaceCheckReady, PowerAvailable or FullPower, so from this group it
                    // takes effect only in InterfaceCheckReady.
                    if (nrOfPresentDevices > 0)
                    {
                        WanConState = State.WaitCardInit;
                    }

                    #endregion

                    break;

                case State.FullPower:
                    #region

                    // A FullPower device needs a second device present to move on. Example: 2
                    // present devices go to WaitCardInit, while 1 leaves FullPower as it is.
                    if (nrOfPresentDevices > 1)
                    {
                        WanConState = State.WaitCardInit;
                    }

                    #endregion

                    break;

                case State.WaitCardInit:
                case State.NoCard:
                case State.Idle:
                case State.NoNetwork:
                case State.OperatorSearching:
                case State.ManualSearchRequested:
                case State.Connecting:
                case State.Configuring:
                case State.Connected:
                case State.Disconnecting:
                case State.SwitchedOffNoFunds:
                case State.WaitCardDetect:
                case State.PowerNotAvailable:
                case State.ActivateCheckReady:
                    #region

                    // When no devices are left, an active state falls back to NoWlmSession. This
                    // does not happen from NoCard, which SetWanConState leaves only on
                    // CardNotDetected.
                    if (nrOfPresentDevices == 0)
                    {
                        WanConState = State.NoWlmSession;
                    }

                    #endregion

                    break;
            }
        }

        #endregion

        /// <summary>
        /// Flags are OR-ed in and build up under the shared lock until ReadEventData hands them out
        /// and clears them.
        /// </summary>
        internal void AddWanEventType(EventType ev)
        {
            lock (lockEventType)
            {
                LG.Log(TraceLevel.Verbose, "### AddEventType ev=" + ev.ToString());
                WanEventData.EventState |= ev;
            }
        }

        /// <summary>
        /// Exceptions are appended under the same lock that ReadEventData uses when it copies them
        /// into the event snapshot.
        /// </summary>
        internal void AddException(Exception ex)
        {
            lock (lockEventType)
            {
                LG.Log(TraceLevel.Verbose, "### AddException: ex=" + ex.ToString());
                exceptions.Add(ex);
            }
        }

        #region Handlers for the callbacks of the Wwan SDK

        /// <summary>
        /// Registers the following callbacks: DeviceInfoReady, UpdateRssi,
        /// UpdateConnectionStatsEx.
        /// </summary>
        private void RegisterMWanListeners(object sender, TickCountEventArgs args)
        {
            // Runs on the SDK Starting event. DeregisterMWanListeners removes these same three
            // delegates on Stopped.
            DI.DeviceInfoReady += DeviceInfoReady;
            MWan.UpdateRssi += UpdateRssi;
            MWan.UpdateConnectionStatsEx += UpdateConnectionStatsEx;
        }

        private void DeregisterMWanListeners(object sender, TickCountEventArgs args)
        {
            DI.DeviceInfoReady -= DeviceInfoReady;
            MWan.UpdateRssi -= UpdateRssi;
            MWan.UpdateConnectionStatsEx -= UpdateConnectionStatsEx;
        }

        /// <summary>
        /// This method saves the updated signal strength from the callback
        /// in fields that are readable from GUI.
        /// </summary>
        private void UpdateRssi(object sender, InterfaceWrapper.WwanWrapper.UpdateRssiEventArgs e)
        {
            Int32 value = e.Value;
            Int32 percent = e.Percent;

            // Callbacks with an outdated tick count are dropped, so late events from a previous
            // device or session cannot overwrite current values.
            if (DM.IsOutdated(e.TickCount))
            {
                return;
            }

            // The dBm value is stored here, and the percentage read back through SignalStrength is
            // derived from it by ConnectionData.
            WanServData.SetDbmSignalStrength(value);

            LG.Log(TraceLevel.Verbose, "======== UpdateRssi: value=" + value.ToString() + ", percent=" + percent.ToString() + "/"+ WanServData.SignalStrength);

            // Zero signal while the disconnect phase holds one of two specific values records why
            // the link may drop: no-service when sync is suspended, otherwise no-signal.
            if (percent == 0)
            {
                if ((int)SM.DisconPhase == 0x00002000 || (int)SM.DisconPhase == 0x00001000)
                {
                    if (SY.RunState == SyncRunState.Suspend)
                    {
                        SM.DisconReason = DisconnectReason.RuntimeNoServiceOccur;
                    }
                    else
                    {
                        SM.DisconReason = DisconnectReason.RuntimeNoSignal;
                    }
                }
            }
        }

        /// <summary>
        /// Stores a given dBm value the same way, but without the outdated-tick check or any
        /// disconnect-reason update.
        /// </summary>
        internal void UpdateRssiManual(int value)
        {
            WanServData.SetDbmSignalStrength(value);

            LG.Log(TraceLevel.Verbose, "======== UpdateRssiManual: value=" + value.ToString() + ", percent=" + WanServData.SignalStrength.ToString());
        }
        
        /// <summary>
        /// This method saves the updated connection statistics from the callback
        /// in fields that are readable from GUI.
        /// </summary>
        private void UpdateConnectionStatsEx(object sender, InterfaceWrapper.WwanWrapper.UpdateConnectionStatsExEventArgs e)
        {
            InterfaceWrapper.WwanWrapper.ConnectStatsEx connStatsEx = e.ConnectStatsEx;

            // Stale statistics are ignored, as in UpdateRssi.
            if (DM.IsOutdated(e.TickCount))
            {
                return;
            }

            ConnectionCall cc = SM.GetConnectionCall();
            // The first sample of a connection fixes the base. Example: a first sample with 10,000
            // bytes sent and 40,000 received sets both bases, so a later 12,500 sent is reported
            // as 2,500. A first sample of 3,000 bytes sent or fewer leaves both bases at 0, and
            // the raw counters are reported.
            if (cc.FirstTxRx)
            {
                cc.FirstTxRx = false;
                cc.TxBase = 0;
                cc.RxBase = 0;
                // Avoid (only for debug and factory actions) the setting of baseValues for all
                // transferred byte from zeros.
                if (connStatsEx.BytesTransmitted > 3000)
                {
                    cc.TxBase = connStatsEx.BytesTransmitted;
                    cc.RxBase = connStatsEx.BytesReceived;
                }
            }

            connStats = connStatsEx;
            // The base is subtracted only when the counter has not fallen below it; otherwise the
            // raw counter is kept.
            if(connStats.BytesTransmitted >= cc.TxBase)
                connStats.BytesTransmitted -= cc.TxBase;
            if(connStats.BytesReceived >= cc.RxBase)
                connStats.BytesReceived -= cc.RxBase;
            

            // The adjusted counters and the callback's tick count go out in a throughput
            // notification.
            ThroughputChangedEventArgs e3G = new ThroughputChangedEventArgs(e.TickCount, connStats.BytesReceived, connStats.BytesTransmitted);

            ReportingNotifications.NotifyAboutThroughputChanged(e3G);
        }

        private void DeviceInfoReady(object sender, TickCountEventArgs e)
        {
            // Skipped for outdated ticks, like the other SDK callbacks.
            if (DM.IsOutdated(e.TickCount))
            {
                return;
            }

            // The sender is cast to DeviceInfoCache, and its DeviceDriver value becomes the device
            // name shown in connection data.
            WanServData.DeviceName = ((DeviceInfoCache)sender).DeviceDriver;
            LG.Log(TraceLevel.Info, "======== DeviceInfoReady(rm):" + WanServData.DeviceName);
        }

        /// <summary>
        /// Converts an array of <see cref="InterfaceWrapper.WwanWrapper.MOperatorInfo"/> to a list of <see cref="Network"/> objects.
        /// </summary>
        /// <param name="opInfoArray">The array of <see cref="InterfaceWrapper.WwanWrapper.MOperatorInfo"/> to be converted.</param>
        internal void HandleOperatorInfo(InterfaceWrapper.WwanWrapper.MOperatorInfo[] opInfoArray)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    Network network;
                    List<Network> networks = new List<Network>();
                    Int32 i = 0;
                    // Exceptions from here on are caught at the end and logged, so a failed
                    // conversion leaves the earlier Networks contents and raises no scan-complete
                    // flag.
                    tracer.WriteTraceLine("Number of networks found = " + opInfoArray.Length.ToString());

                    for (i = 0; i < opInfoArray.Length; i++)
                    {
                        // Entries with operator ID 0 are skipped and never reach the list.
                        if (opInfoArray[i].OperatorId != 0)
                        {
                            network = new Network();
                            // Convert numeric operatorID to operatorID as found in opco entry
                            Int32 dummy = 0;
                            string dummyStr = string.Empty;
                            // The normalized integer ID is what locates a partner name. When it is
                            // positive and a partner name exists, that name replaces the
                            // operator's LongName.
                            OpcoIdState state = OpcoSettings.NormalizeOpcoId(opInfoArray[i].OperatorId, out dummy, out dummyStr);
                            string partnerName = string.Empty;
                            if (dummy > 0)
                            {
                                partnerName = Opcos.List.GetPartnerName(dummy);
                            }

                            if (partnerName != string.Empty)
                            {
                                network.Name = partnerName;
                            }
                            else
                            {
                                network.Name = opInfoArray[i].LongName;
                            }

                            network.OperatorID = opInfoArray[i].OperatorId;

                            LG.Log(TraceLevel.Verbose, "HandleOperatorInfo:Name=" + opInfoArray[i].LongName + ";Status=" + opInfoArray[i].Status + ";OpID=" + network.OperatorID + ";AccessTech=" + opInfoArray[i].AccessTech);

                            // The raw ID is normalized again to get its state. An ID the opco
                            // settings mark Forbidden gets NetworkStatus.None, whatever status the
                            // device reported.
                            state = OpcoSettings.NormalizeOpcoId(network.OperatorID, out dummy, out dummyStr);
                            if(state == OpcoIdState.Forbidden)
                            {
                               network.Status = NetworkStatus.None;
                            }
                            else
                            {
                                switch (opInfoArray[i].Status)
                                {
                                    case InterfaceWrapper.WwanWrapper.OpInfoStat.Available:
                                        network.Status = NetworkStatus.Available;
                                        break;

                                    case InterfaceWrapper.WwanWrapper.OpInfoStat.Current:
                                        network.Status = NetworkStatus.Current;
                                        break;

                                    case InterfaceWrapper.WwanWrapper.OpInfoStat.Forbidden:
                                        network.Status = NetworkStatus.Forbidden;
                                        break;

                                    case InterfaceWrapper.WwanWrapper.OpInfoStat.Unknown:
                                    default:
                                        network.Status = NetworkStatus.Default;
                                        break;
                                }
                            }



                            // Unknown access technology counts as Gsm. Any value that is not
                            // mapped gets ConnectionType.Default and an error trace line.
                            switch (opInfoArray[i].AccessTech)
                            {
                                case InterfaceWrapper.WwanWrapper.OpInfoAct.G2 :
                                case InterfaceWrapper.WwanWrapper.OpInfoAct.G2C :
                                case InterfaceWrapper.WwanWrapper.OpInfoAct.Unknown :
                                    network.Bearer = ConnectionType.Gsm;
                                    break;

                                case InterfaceWrapper.WwanWrapper.OpInfoAct.UtranW:
                                case InterfaceWrapper.WwanWrapper.OpInfoAct.HsdpaT:
                                case InterfaceWrapper.WwanWrapper.OpInfoAct.HsUpaT :
                                case InterfaceWrapper.WwanWrapper.OpInfoAct.HsDpaUpaT :
                                    network.Bearer = ConnectionType.WCdma;
                                    break;

                                default:
                                    tracer.WriteErrorLine("case Default: " + opInfoArray[i].AccessTech.ToString());
                                    network.Bearer = ConnectionType.Default;
                                    break;
                            }

                            networks.Add(network);
                        }
                    }
                    // Networks is replaced only after the whole array has been converted, so a
                    // failure part way through does not leave it half-filled.
                    tracer.WriteTraceLine("Number of networks copied into Network objects=" + networks.Count.ToString());
                    // Clear
                    Networks.Clear();

                    // Adding items into the networks collection
                    foreach (Network tmpNetwork in networks)
                    {
                        Networks.Add(tmpNetwork);
                    }
                    
                    // Clean up not required RAT
                    // Read current RAT service selection preference
                    int e = networks.Count - 1;
                    // The preference read here drives both the bearer filter and the sort order
                    // used below.
                    PreferredWanConnection servicePref = ProfilesData.ReadPreferredWanConnection();
                    tracer.WriteTraceLine("RAT service selection preference is " + servicePref.ToString());
                    tracer.WriteTraceLine("Before filtering out unwanted networks, we have " + Networks.Count.ToString() + " networks");
                    // Remove networks of the not required RAT
                     switch (servicePref)
                    {
                        // Removal runs from the last index down, so earlier indices stay valid.
                        // Under a 2G or 3G preference, networks with a Default bearer are removed
                        // as well.
                        case PreferredWanConnection.Value_02_GSM:
		                    // Remove all but 2G networks
		                    for (; e >= 0; e--)
		                    {
		                         if(Networks[e].Bearer != ConnectionType.Gsm)
		                         {
			                         Networks.Remove(Networks[e]);
		                         }
                            }
                            break;
                        case PreferredWanConnection.Value_03_3G:
                            // Remove all but 3G networks
                            for (; e >= 0; e--)
                            {
                                if(Networks[e].Bearer != ConnectionType.WCdma)
                                {
                                    Networks.Remove(Networks[e]);
                                }
                            }
                            break;

                            

                        case PreferredWanConnection.Value_00_Auto :
                        default:
                            break;
                    }
                    tracer.WriteTraceLine("After filtering out unwanted networks, we have " + Networks.Count.ToString() + " networks");

                    // Clean up duplicates entries in list
                    ResourceManager.NetworksComparer comp = new ResourceManager.NetworksComparer(servicePref);
                    // Sorting places identical entries next to each other, which the duplicate
                    // pass below relies on.
                    Networks.Sort(comp);
                    // Now iterate through the list and discard non-required GSM / 3G twin networks
                    for (i = Networks.Count; --i > 0;)
                    {
                        if (Networks[i].Bearer == Networks[i - 1].Bearer &&
                            Networks[i].Name == Networks[i - 1].Name && 
                            Networks[i].OperatorID == Networks[i - 1].OperatorID &&
                            Networks[i].Status == Networks[i - 1].Status)
                        {
                            Networks.RemoveAt(i);
                        }
                    }


                    // Event data gets a copy, so later changes to Networks do not alter a snapshot
                    // a caller already holds.
                    WanEventData.Networks = new ReadOnlyCollection<Network>(ReadWanNetworks());

                    // Raises the scan-complete flag that ReadEventData hands to the caller.
                    AddWanEventType(EventType.WLAN_SCAN_COMPLETE);
                }
                catch (Exception ex)
                {
                    // Errors are logged only; no exception is added to the exception list.
                    LG.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Creates new entity that is the same copy of WanNetworks.
        /// </summary>
        /// <returns></returns>
        private List<Network> ReadWanNetworks()
        {
            List<Network> entity = new List<Network>();
            Network network;

            foreach(Network nw in Networks)
            {
                // Each network is rebuilt from its four fields, so changes made to the copies do
                // not reach Networks.
                network = new Network(nw.OperatorID, nw.Name, nw.Bearer, nw.Status);

                entity.Add(network);
            }

            return entity;
        }

        #endregion

        #region Event and data reading functions

        internal ConnectionData ReadConnectionData()
        {
            Int64 bytesReceived = 0;
            Int64 bytesTransmitted = 0;

            ConnectionData wcd = new ConnectionData();

            // A ConnectionStarted in year 1 or earlier, such as the default DateTime, counts as
            // never started. The snapshot then shows the current time and zero duration.
            if ((WanConState != State.Connected && WanConState != State.Disconnecting) || wanServData.ConnectionStarted.Year <= 1)
            {
                wcd.ConnectionStarted = DateTime.Now;
                wcd.Duration = 0;
            }
            else
            {
                wcd.ConnectionStarted = wanServData.ConnectionStarted;
                wcd.Duration = Utilities.DurationInSeconds(StartTicks);
            }
            wcd.ConnectionState = WanConState;
            wcd.DeviceName = wanServData.DeviceName;

            // Callers see Configuring as Connecting; the stored state is not changed.
            if (wcd.ConnectionState == State.Configuring)
            {
                wcd.ConnectionState = State.Connecting;
            }

            if (WanConState == State.Connected)
            {
                VpnHandler vpnHandler = VpnHandler.GetInstance;

                // With the VPN indicator on, the NIC is dropped, and traffic comes from the device
                // statistics instead.
                if (Nic != null && vpnHandler.VpnStatus == VpnIndicator.On)
                {
                    Nic = null;
                    LG.Log(TraceLevel.Info, "VpnIndicator is On. Use device data.");
                }

                if (Nic != null)
                {
                    try
                    {
                        // NIC counters are read relative to the bases recorded at VPN activation
                        // or deactivation.
                        IPv4InterfaceStatistics ipv4Stat = (IPv4InterfaceStatistics)Nic.GetIPv4Statistics();
                        bytesReceived = ipv4Stat.BytesReceived - ReceivedBase;
                        bytesTransmitted = ipv4Stat.BytesSent - TransmittedBase;
                    }
                    catch (Exception e)
                    {
                        // If the NIC can no longer be read, both counts stay 0 and Nic is not
                        // cleared. The decrease check below then substitutes the previous values.
                        LG.Log(TraceLevel.Warning, "No access to NIC, connection probably gone");
                    }
                }

                // Without a NIC, the base-adjusted device statistics from UpdateConnectionStatsEx
                // are used.
                if (Nic == null)
                {
                    bytesReceived = (Int64)connStats.BytesReceived;
                    bytesTransmitted = (Int64)connStats.BytesTransmitted;
                }

                Int64 oldRecv = SpeedCalculator.OldDLBytes;
                Int64 oldSend = SpeedCalculator.OldULBytes;

                // Reported traffic never decreases. If either counter is lower than before, both
                // are replaced by the previous values. Example: old 5,000/800 and new 4,000/900
                // give 5,000/800. Only all-zero readings are logged as warnings; anything else is
                // logged as an error.
                if (bytesReceived < oldRecv || bytesTransmitted < oldSend)
                {
                    TraceLevel traceLevel = TraceLevel.Warning;
                    if (bytesReceived != 0 || bytesTransmitted != 0)
                    {
                        traceLevel = TraceLevel.Error;
                    }
                    LG.Log(traceLevel, "ReadServiceData: bytesReceived decreased. Old=" + oldRecv + " New=" + bytesReceived.ToString() + Environment.NewLine
                         + " bytesTransmitted decreased. Old=" + oldSend + " New=" + bytesTransmitted.ToString());
                    bytesReceived = oldRecv;
                    bytesTransmitted = oldSend;
                }

                // DataTransfer is the sum of received and transmitted bytes.
                wcd.DataTransfer = bytesReceived + bytesTransmitted;
                Int64 downSpeed; 
                Int64 upSpeed;
                // The speed calculation differs by counter source: CalculateSpeed for device
                // statistics, CalculateEx for NIC counters.
                if (Nic == null)
                {
                    SpeedCalculator.CalculateSpeed(bytesReceived, bytesTransmitted, out downSpeed, out upSpeed);
                }
                else
                {
                    SpeedCalculator.CalculateEx(bytesReceived, bytesTransmitted, out downSpeed, out upSpeed);
                }

                wcd.DownlinkSpeed = downSpeed;
                wcd.UplinkSpeed = upSpeed;

                // Update current wanservice data
                wanServData.DownlinkSpeed = wcd.DownlinkSpeed;
                wanServData.UplinkSpeed = wcd.UplinkSpeed;
                wanServData.DataTransfer = wcd.DataTransfer;
            }
            else
            {
                // Outside Connected, the speed measurement and the stored statistics are reset, so
                // the next connection starts counting from zero.
                SpeedCalculator.ResetMeasurement();
                connStats.BytesReceived = 0;
                connStats.BytesTransmitted = 0;
                connStats.ConnectDuration = 0;
            }

            wcd.Roaming = wanServData.Roaming;
            wcd.SignalStrength = wanServData.SignalStrength;
            wcd.SignalBar = wanServData.SignalBar;

            wcd.Bearer = wanServData.Bearer;
            wcd.Network = wanServData.Network;
            // The display-name settings may adjust the snapshot's network string after the copy.
            OpcoSettings.Profile.DisplayNames.SetNetworkString(wcd);
            wcd.InternationalRoaming = wanServData.InternationalRoaming;
            // Location and cell values come from DM's last recorded values, not from wanServData.
            wcd.LAC = DM.SLastLAC;
            wcd.RNC = DM.SLastRNC;
            wcd.CELL = DM.SLastCellId;
            wcd.CarrierID = wanServData.CarrierID;

            return wcd;
        }

        internal EventData ReadEventData()
        {
            // Before Initialize there is nothing to report, and callers get null rather than an
            // empty object.
            if (!initialized)
            {
                return null;
            }

            EventData wes = new EventData();

            // Copying and clearing share one lock, so a flag added by AddWanEventType between the
            // two cannot be lost.
            lock (lockEventType)
            {
                wes.Networks = WanEventData.Networks;
                wes.Errors = EventData.CreateReadOnlyCollection(exceptions);
                wes.EventState = WanEventData.EventState;

                // Whenever the error collection is non-null, both the snapshot and the stored
                // state get WAN_EXCEPTION.
                if (wes.Errors != null)
                {
                    wes.EventState |= EventType.WAN_EXCEPTION;
                    wanEventData.EventState |= EventType.WAN_EXCEPTION;
                }

                // Logs only when some flag is pending. The stored flags are then reset to
                // EventNone, so the next read reports only events raised after this one.
                if (WanEventData.EventState != 0)
                {
                    LG.Log(TraceLevel.Verbose, "### ReadEventData: ConState=" + WanConState.ToString() + ", EventState=" + WanEventData.EventState.ToString());
                }

                // Clear
                WanEventData.EventState = EventType.EventNone;

                return wes;
            }
        }

        #endregion

        /// <summary>
        /// Stores the carrier ID, then takes the first name it finds from these sources in order:
        /// the profile's network name (only for IDs above 0), the display-name table keyed by the
        /// ID's string form, a scanned network with the same operator ID, and finally
        /// DI.CarrierName.
        /// </summary>
        internal void UpdateCurrentCarrierName(int cId)
        {                                                                      
            string cIdStr = cId.ToString();
            LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName:CarrierID=" + cIdStr);
            String bestName = string.Empty;
            // Update current CID
            wanServData.CarrierID = (int)cId;
            if (cId > 0)
            {
                bestName = ProfilesData.GetNetworkName(cId);
            }
            if (!string.IsNullOrEmpty(bestName))
            {
                wanServData.Network = bestName;
                return;
            }
            else if (OpcoSettings.Profile.DisplayNames.NetworkName.Exists(cIdStr))
            {
                wanServData.Network = OpcoSettings.Profile.DisplayNames.NetworkName[cIdStr].Val;
                LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: Network= " + wanServData.Network);
            }
            else
            {
                bool bNameFound = false;
                LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: " + cIdStr + " not found!");
                // Try to find out the name from the names of networks
                foreach (Network nw in Networks)
                {
                    if (nw.OperatorID == cId)
                    {
                        LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: Name from network resource list. Name=" + nw.Name);
                        wanServData.Network = nw.Name;
                        bNameFound = true;
                        break;
                    }
                }
                // If that doesn't work...
                if (!bNameFound)
                {
                    // We don't know the carrier name
                    LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: We will use DI.CarrierName=" + DI.CarrierName);
                    wanServData.Network = DI.CarrierName;
                }

            }
        }

        /// <summary>
        /// Class to sort networks
        /// Networks are first sorted by status, then by Name (so same networks are adjacent),
        /// next category is whether the network is 3G or 2G.
        /// </summary>
        private class NetworksComparer : IComparer<Network>
        {
            /// <summary>
            /// The service preference decides whether Gsm or WCdma wins when two entries differ
            /// only in bearer.
            /// </summary>
            PreferredWanConnection servSelPref;

            internal NetworksComparer(PreferredWanConnection servSelPref)
            {
                this.servSelPref = servSelPref;
            }

            /// <summary>
            /// Orders entries by ascending Status value, then puts names containing the
            /// home-operator marker first, then sorts by name, then by bearer. Entries that differ
            /// only in bearer end up next to each other for the duplicate pass.
            /// </summary>
            public int Compare(Network x, Network y)
            {
                // The same object always compares equal, as IComparer requires.
                if (object.ReferenceEquals(x, y))
                {
                  return 0;
                }
                // Status compares by the numeric value of the enum, with lower values first.
                if(x.Status != y.Status)
                {
                    if (x.Status > y.Status)
                    {
                        return 1;
                    }
                    return -1;
                }
                // Try to move all home operator entries to the beginning of list
                if (x.Name.Contains("xamplenet"))
                {
                    if (!y.Name.Contains("xamplenet"))
                    {
                        return -1;
                    }
                }
                else 
                {
                    if (y.Name.Contains("xamplenet"))
                    {
                        return 1;
                    }
                }

                // string.CompareTo uses culture-sensitive comparison with the current culture.
                int val = x.Name.CompareTo(y.Name);
                if(val != 0)
                {
                    return val;
                }

                if (x.Bearer != y.Bearer)
                {
                    // Under the 2G preference, a Gsm entry comes before its twin on any other
                    // bearer.
                    if (x.Bearer == ConnectionType.Gsm || y.Bearer == ConnectionType.Gsm)
                    {
                        // If connection mode is 2G ... prefer 2G nw
                        if (servSelPref == PreferredWanConnection.Value_02_GSM)
                        {
                            if (x.Bearer == ConnectionType.Gsm)
                            {
                                return -1;
                            }
                            else if (y.Bearer == ConnectionType.Gsm)
                            {
                                return 1;
                            }
                        }
                    }
               
                    // Handling of 3G and CA with same OpCo
                    if (x.Bearer == ConnectionType.WCdma)
                    {
                      // Otherwise the order is WCdma, then Gsm, then other bearers. Example: A/Gsm
                      // and A/WCdma under Auto sort with WCdma first.
                      return -1;
                    }
                    else if (y.Bearer == ConnectionType.WCdma)
                    {
                        return 1;
                    }
                    else if (x.Bearer == ConnectionType.Gsm)
                    {
                        return -1;
                    }
                    else if (y.Bearer == ConnectionType.Gsm)
                    {
                        return 1;
                      }
                }
                // Reached when all compared fields match, or when the bearers differ but neither
                // is WCdma or Gsm.
                return 0;
            }
        }
    }
}
