/*
 * Tracks which mobile broadband device is in use and keeps its power state, SIM security state and
 * data connection in step with events from the MWan device layer. GetDeviceManager hands out one
 * shared instance; Initialize makes it attach its MWan handlers when the SDK starts and detach
 * them when it stops. Most handlers first drop events stamped before the last port switch
 * (IsOutdated). They then update the Callbacks flag set, the connection state kept by RM, and the
 * CurDev/CurSim records. Discovery runs DetectAndProbeDevices, which matches detected hardware
 * against the stored Wans list. EstablishCurrentDevice then picks a device, and SelectComPort
 * moves MWan to its port. Power, PIN/PUK and connect/disconnect requests issue MWan calls whose
 * outcomes come back later as further events.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;

using Galrotro.Base.Contracts;
    using Action = Galrotro.Base.Contracts.Action;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.DeviceAccess.LegacyWrapper;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.SettingsManager;
using System.Collections.Generic;
using Galrotro.Common;
using Galrotro.Base.Factory;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Internal class whose state is written from MWan callbacks and from work items that the
    /// Synchronizer (SY) runs later. The order in which those calls arrive decides which device,
    /// SIM and connection state is current. Apart from the static events and the
    /// ConfigManager/Communicator properties, all state sits on the single instance created by
    /// GetDeviceManager.
    /// </summary>
    class DeviceManager
    {
        /// <summary>
        /// Upper bound for LookIfCamped in Sync_ConnectIfCamped. Each retry there is queued with a
        /// 1000 delay, so with LookIfCamped starting at 0 a connect request gets 30 delayed
        /// re-checks before it is abandoned with a faked disconnect.
        /// </summary>
        private const int MaxNStateChecks = 30;
        private const int MaxStableChecks = 10;
        /// <summary>
        /// Delay passed to SY.RequestSync for the ResumeFromStandby timeout in CallTimeoutFunction.
        /// It is in the same unit as the operator-search timeout, which is built from
        /// NetworkSearchTimeout * 1000.
        /// </summary>
        private const uint MbVisWaitAfterResume = 44000;

        private const ComPortDeselection ComPortDeselectionMethod = ComPortDeselection.Deselect;
        private const string ComPortAutoSelect = "";
        /// <summary>
        /// Port string that DeselectComPort hands to SelectComPort. Whether the switch is done
        /// directly or through an SDK reset depends on the port that is currently selected and on
        /// the CardUnstable flag, not on this value.
        /// </summary>
        private const string ComPortDeselect = "None";

        #region Singleton
        /// <summary>
        /// Lazily created by GetDeviceManager under a lock; the constructor is private, so this is
        /// the only way to get an instance.
        /// </summary>
        private static DeviceManager deviceManager = null;
        #endregion

        /// <summary>
        /// Guards Initialize so the SDK Starting/Stopped handlers are attached just once, however
        /// often Initialize is called.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Counts NetworkAvailable events since CardUnlocked last reset it to 0. The value 1
        /// selects the first-network path in NetworkAvailable (FirstNetworkAvailable, state update,
        /// one-time report); higher values take the reconnect and cleanup path.
        /// </summary>
        private int networkAvailableEvent;
        /// <summary>
        /// Set by CardDetected and cleared when GetSimStatus handles MWanEvent.UnlockCard. While it
        /// is set, a PIN2 request, and the first PUK2 request, are answered with an empty SetPin
        /// and a faked unlock instead of being shown to the user.
        /// </summary>
        private bool unlockAtStartup;
        /// <summary>
        /// Together with unlockAtStartup, lets GetSimStatus swallow one PUK2 request per card
        /// detection. CardDetected sets it to true, and GetSimStatus clears it the first time it
        /// swallows a PUK2 request.
        /// </summary>
        private bool ignorePuk2Request;
        /// <summary>
        /// Tick of the latest DetectDevices or ProbeDevices run. SearchForDevices ignores a request
        /// whose tick is older than this, so a search queued before a detection that has since
        /// completed does no extra work.
        /// </summary>
        private long tickLastDeviceDetection;
        /// <summary>
        /// Set from the giveFeedback decision in Enable/DisableCurrentWanDev, which is true only
        /// when those are called with level Unknown. While it is set, the power-change handlers
        /// post CardUpdated for the GUI; they clear it once the requested change is reported.
        /// </summary>
        private bool giveFeedbackOnPowerChange;
        /// <summary>
        /// Set when SearchForDevices is skipped because a connection is active or being set up.
        /// Disconnected checks it, runs the postponed search, and clears it.
        /// </summary>
        private bool deviceChangeUnhandled;
        /// <summary>
        /// True while EstablishCurrentDevice waits for the old device to power down before
        /// switching. RequestedPowerChange sees this flag in PowerSaveMode and calls
        /// EstablishCurrentDevice again to finish the switch.
        /// </summary>
        private bool deselectingOldDev;
        /// <summary>
        /// Tick recorded by OnComPortDeselected at every port switch; IsOutdated compares event
        /// ticks against it.
        /// </summary>
        private long comPortDeselectedTick;
        /// <summary>
        /// False from CardUnlocked until the first NetworkAvailable that reports a known
        /// operator-selection mode. That handler sets it true and sends a single NetworkAvailable
        /// report with the time taken since the unlock.
        /// </summary>
        private bool isFirstQueryAvailableNetworksAllowed;
        /// <summary>
        /// Wall-clock time of the last CardUnlocked, used as the start time in the one-time
        /// NetworkAvailable report.
        /// </summary>
        private DateTime timeFirstQueryAvailableNetworksAllowed;
        /// <summary>
        /// Tick of the last CardUnlocked. NetworkAvailable measures the delay to the first network
        /// from this tick with Utilities.Duration100Millisecond.
        /// </summary>
        private long tickCountFirstQueryAvailableNetworksAllowed;
        /// <summary>
        /// Port kept across an SDK reset. SelectComPort stores it before calling WSDK.Reset, and
        /// SelectComPortOnSdkReset reads it once the reset has happened.
        /// </summary>
        private string newPort;

        #region Initialization
        /// <summary>
        /// Private so that instances come only from GetDeviceManager. All handlers are attached
        /// later by RegisterMWanListeners, not here.
        /// </summary>
        private DeviceManager()
        {
            this.AddingWanDevice = AddingState.NotAdding;
            this.Callbacks = CallbackState.None;
            this.deviceChangeUnhandled = false;
            // Starts true so that the first PUK2 request after startup can be swallowed by
            // GetSimStatus.
            this.ignorePuk2Request = true;
            this.newPort = string.Empty;
            this.PowerChangeSeen = false;
            this.ResumeFromStandby = false;
            this.tickLastDeviceDetection = 0;
            this.unlockAtStartup = false;
            this.initialized = false;
        }

        /// <summary>
        /// Attaches RegisterMWanListeners and DeregisterMWanListeners to the SDK lifecycle on the
        /// first call only. It returns true on every call, including repeated ones.
        /// </summary>
        internal bool Initialize()
        {
            if (!this.initialized)
            {
                // The MWan handlers are attached when the SDK starts rather than here, so they are
                // bound to the MWan object available at that time and removed again on Stopped.
                WSDK.Starting += RegisterMWanListeners;
                WSDK.Stopped += DeregisterMWanListeners;
                this.initialized = true;
            }
            return true;
        }

        /// <summary>
        /// Lazy singleton accessor; the first caller creates the instance and every later caller
        /// gets the same one.
        /// </summary>
        internal static DeviceManager GetDeviceManager()
        {
            // Locks on the Type object so that two threads making the first call together cannot
            // both create an instance.
            lock (typeof(DeviceManager))
            {
                if (deviceManager == null)
                {
                    deviceManager = new DeviceManager();
                }
                return deviceManager;
            }
        }

        #endregion

        #region Core classes

        /// <summary>
        /// The core objects are read from ObraTo on every access rather than cached, so each use
        /// sees whatever instance ObraTo holds at that moment; MWan can be null, which a few
        /// methods check for.
        /// </summary>
        private static ObraTo CS { get { return ObraTo.CS; } }
        private static Synchronizer SY { get { return ObraTo.SY; } }
        private static ResourceManager RM { get { return ObraTo.RM; } }
        private static SessionManager SM { get { return ObraTo.SM; } }
        private static SmsManager SMS { get { return ObraTo.SMS; } }
        private static PhonebookManager PB { get { return ObraTo.PB; } }
        private static DeviceInfoCache DI { get { return ObraTo.DI; } }
        private static MWan MWan { get { return ObraTo.MWan; } }
        private static WanSdk WSDK { get { return ObraTo.WANSDK; } }
        private static Logger LG { get { return ObraTo.logger; } }
        /// <summary>
        /// Obtained from a static factory accessor on each use; only its ViewingAvailableMobile
        /// flag is read here, in NetworkAvailable.
        /// </summary>
        private static QueryAvailableNetworksManager QAN { get { return QueryAvailableNetworksManager.GetQueryAvailableNetworks(); } }

        /// <summary>
        /// Replaced with a new DeviceSettings each time EstablishCurrentDevice switches devices,
        /// and set to null when no device is left. Handlers that use it (NoService,
        /// DeviceInfoReady, MWanConnect, ServiceSelectionPreferenceChanged) therefore depend on a
        /// device being selected.
        /// </summary>
        internal DeviceSettings DevSettings { get; private set; }

        /// <summary>
        /// The first entry of the Wans list, present or not. CardNotDetected and DevicePowerChange
        /// read a null here as first-time startup, when no device has been stored yet.
        /// </summary>
        internal WanDevice FirstDev
        {
            get
            {
                return MisaliaSettings.Profile.Wans.FindFirst(new WanDevices.FindCriterion(delegate(WanDevice dev) { return true; }));
            }
        }

        /// <summary>
        /// The first entry in list order whose IsPresent is true. Disconnected, CardLocked and
        /// Sync_HandleUpdateIndices compare it with CurDev to notice that the list order changed
        /// and reselect.
        /// </summary>
        internal WanDevice PrefDev
        {
            get
            {
                return MisaliaSettings.Profile.Wans.FindFirst(new WanDevices.FindCriterion(delegate(WanDevice dev) { return dev.IsPresent; }));
            }
        }

        /// <summary>
        /// Written only inside this class: set to the chosen device by EstablishCurrentDevice, and
        /// set to null there or in CardNotDetected when no device remains.
        /// </summary>
        internal WanDevice CurDev { get; private set; }
        /// <summary>
        /// Set by DeviceInfoReady from the IMSI reported by DI, and cleared together with CurDev,
        /// or on NoSimDetected. Its IsCurrent flag is kept in step with this reference.
        /// </summary>
        internal SimCard CurSim { get; private set; }
        /// <summary>
        /// Cleared by Initializing, by SelectComPort and by CardDetected outside
        /// power-on/power-save. Set by the first DevicePowerChange with a known level, so that
        /// handler can tell a first report from later ones.
        /// </summary>
        internal bool PowerChangeSeen { get; set; }
        /// <summary>
        /// Retry counter for Sync_ConnectIfCamped; it is reset to 0 when the connect proceeds or is
        /// abandoned.
        /// </summary>
        internal int LookIfCamped { get; set; }

        /// <summary>
        /// Adding-device workflow state. While it is not NotAdding, SearchForDevices does nothing
        /// and EstablishCurrentDevice skips new devices whose addition is unconfirmed.
        /// UpdateWanDeviceListMDIL advances it when a known or new device is found.
        /// </summary>
        internal AddingState AddingWanDevice { get; set; }
        /// <summary>
        /// Bit set recording which callbacks have been seen, plus pending one-shot handlers. Bits
        /// are added and removed with |= and &amp;= ~, and the whole set is reset to None on card
        /// loss, SDK disable and device deselection.
        /// </summary>
        internal CallbackState Callbacks { get; private set; }
        /// <summary>
        /// Set by outside code when resuming from standby. It is cleared either when
        /// UpdateWansShowoffs sees the showoff bit, or when the ResumeFromStandby timeout runs a
        /// device search.
        /// </summary>
        internal bool ResumeFromStandby { get; set; }
        internal bool ProhibitConnect { get; set; }

        #endregion

        /// <summary>
        /// Raised by OnDeviceDeselected when the current device is dropped or replaced.
        /// DeviceDeselectedCleanup and the one-shot NetworkAvailable*Remove handlers listen to it.
        /// </summary>
        public event EventHandler<TickCountEventArgs> DeviceDeselected;

        /// <summary>
        /// Raises DeviceDeselected with a fresh TickCountEventArgs; with no subscribers it does
        /// nothing.
        /// </summary>
        internal void OnDeviceDeselected()
        {
            if (this.DeviceDeselected != null)
            {
                this.DeviceDeselected(this, new TickCountEventArgs());
            }
        }

        /// <summary>
        /// Records the switch time. SelectComPort calls this before each port change, so callbacks
        /// from the previous port that are still queued are discarded by IsOutdated.
        /// </summary>
        internal void OnComPortDeselected()
        {
            this.comPortDeselectedTick = TickProvider.GetTickCount();
        }

        /// <summary>
        /// Strict comparison against the last port switch. For example, with a switch at tick 5000,
        /// an event stamped 4990 is outdated and dropped, while an event stamped 5000 is still
        /// handled.
        /// </summary>
        internal bool IsOutdated(long tick)
        {
            if (tick < comPortDeselectedTick)
            {
                LG.Log(TraceLevel.Info, "Function {0} on queue is outdated; can be ignored", StackHandler.GetCaller());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reapplies the stored service preference to the current device through its
        /// operator-service selection settings.
        /// </summary>
        internal void ServiceSelectionPreferenceChanged()
        {
            using (new Tracer())
            {
                // With no device there is also no DevSettings, so there is nothing to apply.
                if (this.CurDev == null)
                {
                    return;
                }

                this.CurDev.PreferredConnection = DevSettings.OpServSel.SetPreferredService(this.CurDev.PreferredConnection);
            }
        }


        #region DataAccessor EventListeners

        // Synchronize listener registrations.

        private void RegisterMWanListeners(object sender, TickCountEventArgs args)
        {
            // Runs when the SDK starts. The handler list must match DeregisterMWanListeners one
            // for one, or handlers would stay attached to a stopped SDK.
            using (new Tracer())
            {
                // An exception from any += stops the remaining subscriptions; it is logged and the
                // subscription set is left partial.
                try
                {
                    MWan.Initializing += Initializing;
                    MWan.CardDetected += CardDetected;
                    MWan.CardLocked += CardLocked;
                    MWan.CardUnlocked += CardUnlocked;
                    MWan.CardNotDetected += CardNotDetected;

                    // The class listens to its own DeviceDeselected event so the session and
                    // callback flags are reset whenever the current device is dropped.
                    this.DeviceDeselected += DeviceDeselectedCleanup;

                    DI.DeviceInfoReady += DeviceInfoReady;

                    MWan.NetworkAvailable += NetworkAvailable;
                    MWan.NoService += NoService;
                    MWan.NoSimDetected += NoSimDetected;
                    MWan.SearchingForCarrier += SearchingForCarrier;
                    MWan.SetRoaming += SetRoaming;
                    MWan.Disabled += Disabled;

                    MWan.Connecting += Connecting;
                    MWan.Connected += Connected;
                    MWan.InheritedConnectionDetected += InheritedConnectionDetected;
                    MWan.Disconnecting += Disconnecting;
                    MWan.Disconnected += Disconnected;
                    MWan.DisconnectFailed += DisconnectFailed;

                    MWan.DevicePowerChange += DevicePowerChange;
                    MWan.RequestedPowerChange += RequestedPowerChange;

                    MWan.PPPStatus += PPPStatus;

                    MWan.LocationUpdate += LocationUpdate;

                    // Only the "UpdateIndices" property change is acted on, by
                    // WansPropertyChanged.
                    MisaliaSettings.Profile.Wans.PropertyChanged += WansPropertyChanged;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }

        private void DeregisterMWanListeners(object sender, TickCountEventArgs args)
        {
            // Runs when the SDK stops and removes the same handlers that RegisterMWanListeners
            // added.
            using (new Tracer())
            {
                try
                {
                    MWan.Initializing -= Initializing;
                    MWan.CardDetected -= CardDetected;
                    MWan.CardLocked -= CardLocked;
                    MWan.CardUnlocked -= CardUnlocked;
                    MWan.CardNotDetected -= CardNotDetected;

                    this.DeviceDeselected -= DeviceDeselectedCleanup;

                    DI.DeviceInfoReady -= DeviceInfoReady;

                    MWan.NetworkAvailable -= NetworkAvailable;
                    MWan.NoService -= NoService;
                    MWan.NoSimDetected -= NoSimDetected;
                    MWan.SearchingForCarrier -= SearchingForCarrier;
                    MWan.SetRoaming -= SetRoaming;
                    MWan.Disabled -= Disabled;

                    MWan.Connecting -= Connecting;
                    MWan.Connected -= Connected;
                    MWan.InheritedConnectionDetected -= InheritedConnectionDetected;
                    MWan.Disconnecting -= Disconnecting;
                    MWan.Disconnected -= Disconnected;
                    MWan.DisconnectFailed -= DisconnectFailed;

                    MWan.DevicePowerChange -= DevicePowerChange;
                    MWan.RequestedPowerChange -= RequestedPowerChange;

                    MWan.PPPStatus -= PPPStatus;

                    MWan.LocationUpdate -= LocationUpdate;

                    MisaliaSettings.Profile.Wans.PropertyChanged -= WansPropertyChanged;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }

        /// <summary>
        /// Work item for the Synchronizer. Execute casts the sender back to DeviceManager, so
        /// RequestSync has to be given this instance as the sender.
        /// </summary>
        private class HandleUpdateIndicesSyncEventArgs : SyncEventArgs
        {
            internal HandleUpdateIndicesSyncEventArgs()
                : base()
            {
            }

            public override void Execute(object sender)
            {
                var dm = (DeviceManager)sender;
                dm.Sync_HandleUpdateIndices();
            }
        }

        /// <summary>
        /// Reacts only to the "UpdateIndices" change of the Wans list. The reselection is queued
        /// through SY instead of being done inside the property-change callback.
        /// </summary>
        private void WansPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpdateIndices")
            {
                var syncArgs = new HandleUpdateIndicesSyncEventArgs();
                SY.RequestSync(this, syncArgs);
            }
        }

        /// <summary>
        /// Runs from the synchronizer after the Wans order changed, and reselects the current
        /// device unless a connection is in place.
        /// </summary>
        internal void Sync_HandleUpdateIndices()
        {
            using (new Tracer())
            {
                try
                {
                    // Reselection would switch the port under a live or starting connection, so it
                    // is skipped in Connected, ConnectingCarrier, CarrierFound and
                    // DisconnectingNoTraffic. It is also skipped when no device is present or MWan
                    // is missing.
                    if (this.PrefDev != null
                        && RM.WanConState != (State)DeviceState.Connected
                        && RM.WanConState != (State)DeviceState.ConnectingCarrier
                        && RM.WanConState != (State)DeviceState.CarrierFound
                        && RM.WanConState != (State)DeviceState.DisconnectingNoTraffic
                        && MWan != null)
                    {
                        EstablishCurrentDevice();
                    }
                    else
                    {
                        LG.Log(TraceLevel.Info, "WansPropertyChanged: Did not call EstablishCurrentDevice");
                    }
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e.Message);
                }
            }
        }

        #endregion

        #region MWan event handlers

        /// <summary>
        /// First event of a device start-up sequence. Clearing PowerChangeSeen makes the next
        /// DevicePowerChange count as the first one.
        /// </summary>
        internal void Initializing(object sender, WanEventArgs e)
        {
            using (new Tracer())
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                LG.Log(TraceLevel.Info, "======== Initializing");
                // DevicePowerChange uses the first report to restore the intended power state
                // (EnableOnStart/KeepDisabled).
                this.PowerChangeSeen = false;
            }
        }

        /// <summary>
        /// Marks the device present, resets the PIN/PUK start-up flags, and ties the detected card
        /// to a stored device, searching for devices if none is current yet.
        /// </summary>
        internal void CardDetected(object sender, CardDetectedEventArgs e)
        {
            using (new Tracer())
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                LG.Log(TraceLevel.Info, "======== CardDetected");
                // Resetting both flags lets GetSimStatus swallow the initial PIN2 and one PUK2
                // request on this card.
                CurrentInformation.DevicePresent = true;
                this.unlockAtStartup = true;
                this.ignorePuk2Request = true;
                // A wrong SDK state is only logged; handling continues.
                if (WSDK.State != SdkState.Running)
                {
                    LG.Log(TraceLevel.Error, "WanSdkState should be Running");
                }
                this.Callbacks |= CallbackState.CardDetected;
                // During power-on (Initialized) or power-save, a power change is already expected,
                // so PowerChangeSeen is kept; otherwise the next power report counts as the first.
                if (RM.WanConState != (State)DeviceState.Initialized && RM.WanConState != (State)DeviceState.PowerSaveMode)
                {
                    this.PowerChangeSeen = false;
                }
                // During power-on with no device or no port yet, stop here. DevicePowerChange runs
                // SearchForDevices once HighPower is reached.
                if (RM.WanConState == (State)DeviceState.Initialized
                    && (this.CurDev == null || this.CurDev.ComPort == string.Empty))
                {
                    return;
                }
                // CardUnstable stays set until CardLocked, NetworkAvailable, NoSimDetected or
                // SearchingForCarrier clears it. SelectComPort reads it to decide whether a port
                // switch needs an SDK reset.
                this.Callbacks |= CallbackState.CardUnstable;
                // Turns on extended error reports on the card so LogExtErrMsgs and the trace
                // filters can pick up "+CME ERROR:" replies.
                EnableExtendedErrorMessages();
                // A card reset while power-on is in progress marks the device fresh again, so the
                // selection checks do not treat it as having no SIM.
                if (this.CurDev != null && RM.WanConState == (State)DeviceState.Initialized)
                {
                    LG.Log(TraceLevel.Info, "Card reset while device is being powered on.  Mark card as fresh.");
                    this.CurDev.IsFresh = true;
                }
                // An unknown card starts a device search, which may set CurDev through
                // EstablishCurrentDevice.
                if (this.CurDev == null)
                {
                    SearchForDevices(TickProvider.GetTickCount());
                }
                // Re-checked because SearchForDevices may have set CurDev.
                if (this.CurDev != null)
                {
                    RM.WanConState = (State)DeviceState.DeviceReady;
                    DevSettings.OpServSel.Invalidate();
                    LG.Log(TraceLevel.Info, "CardDetected: a known Wan device was found");
                    // Carries over an inherited connection reported before this CardDetected;
                    // NetworkAvailable then connects straight away for such a device.
                    if ((this.Callbacks & CallbackState.InheritedConnectionDetected) == CallbackState.InheritedConnectionDetected)
                    {
                        this.CurDev.IsInheritedConnected = true;
                    }
                }
                else
                {
                    LG.Log(TraceLevel.Info, "CardDetected: an unknown Wan device was found.  CurDev remains null.");
                }
            }
        }

        /// <summary>
        /// SIM needs a PIN or PUK. Refreshes the attempt counts, keeps the device choice current,
        /// then lets GetSimStatus post the request for the GUI.
        /// </summary>
        internal void CardLocked(object sender, WanEventArgs e)
        {
            // The log line is written before the outdated check, so stale events are logged too.
            LG.Log(TraceLevel.Info, "======== CardLocked");
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    // The attempt counters are refreshed before GetSimStatus so the GUI request
                    // shows current numbers.
                    UpdatePinPukStatus();
                    this.Callbacks |= CallbackState.CardLocked;
                    // A locked card is stable; clearing CardUnstable lets a later port switch go
                    // directly to MWan.SelectDevice.
                    this.Callbacks &= ~CallbackState.CardUnstable;
                    // If there was no device and selection switched the port directly (true),
                    // events from the new port follow, so handling stops here.
                    if (this.CurDev == null && EstablishCurrentDevice())
                    {
                        return;
                    }
                    if (this.CurDev != null)
                    {
                        // The list order changed since the device was chosen; reselecting may
                        // switch ports, in which case this event belongs to the old port.
                        if (this.PrefDev != null && this.CurDev != this.PrefDev)
                        {
                            LG.Log(TraceLevel.Info, "Current device is out of date");
                            if (EstablishCurrentDevice())
                            {
                                return;
                            }
                        }
                        LG.Log(TraceLevel.Info, "Mark card as not fresh.");
                        this.CurDev.IsFresh = false;
                        // IsPresentAndConfirmedAndUsable and UpdateWansShowoffs treat "not fresh
                        // with an empty LastIMSI" as a device without a SIM. The "-" placeholder
                        // keeps a locked card from being seen as SIM-less until DeviceInfoReady
                        // stores the real IMSI.
                        if (this.CurDev.LastIMSI == string.Empty)
                        {
                            this.CurDev.LastIMSI = "-";
                        }
                    }
                    // Turns the SIM status bits into a PIN/PUK request, a fatal SIM error, or
                    // nothing.
                    GetSimStatus(e.WanEvent);
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "CardLocked");
                }
            }
        }

        /// <summary>
        /// Card removed or lost. Ends any running connection, updates state, and either reselects
        /// or drops the device and SIM. Unlike most handlers, exceptions are rethrown after
        /// logging.
        /// </summary>
        internal void CardNotDetected(object sender, WanEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== CardNotDetected: ");
                    CurrentInformation.DevicePresent = false;
                    // Remembers whether a connection was running, so a faked Disconnected can be
                    // raised after the device fields are cleared.
                    var wasConnected = false;
                    if (WSDK.State != SdkState.Running)
                    {
                        LG.Log(TraceLevel.Error, "WanSdkState should be Running");
                    }
                    // In any connected or connecting state the session is closed as lost before
                    // the state changes.
                    if (RM.WanConState == (State)DeviceState.CarrierFound
                        || RM.WanConState == (State)DeviceState.ConnectingCarrier
                        || RM.WanConState == (State)DeviceState.Connected
                        || RM.WanConState == (State)DeviceState.DisconnectingNoTraffic)
                    {
                        SM.DisconReason = DisconnectReason.Connlost;
                        SM.GetConnectionCall().ReportConnectionEnd();
                        wasConnected = true;
                    }
                    // The extended state is mapped by RM; the resulting WanConState decides the
                    // branches below.
                    RM.SetWanConState(ResourceManager.ExtState.CardNotDetected);
                    // First-time startup with a hardware-disabled card. The card is marked as
                    // having no SIM and selection is retried; if that switches ports, the rest is
                    // left to events from the new port.
                    if (this.FirstDev == null && this.CurDev != null && RM.WanConState == (State)DeviceState.HardwareDisabled)
                    {
                        LG.Log(TraceLevel.Info, "HardwareDisabled and no first device set (first-time startup).\tMark card as not fresh and reselect.");
                        this.CurDev.IsFresh = false;
                        this.CurDev.LastIMSI = string.Empty;
                        if (EstablishCurrentDevice())
                        {
                            return;
                        }
                    }
                    else if (RM.WanConState == (State)DeviceState.HardwareDisabled || RM.WanConState == (State)DeviceState.Initialized)
                    {
                        this.Callbacks = CallbackState.None;
                        return;
                    }
                    // Clears IsCurrent on both records before dropping the references, so the
                    // stored lists no longer mark them as in use.
                    if (this.CurDev != null)
                    {
                        this.CurDev.IsCurrent = false;
                    }
                    if (this.CurSim != null)
                    {
                        this.CurSim.IsCurrent = false;
                    }
                    // From here on, NoService and other handlers that use DevSettings need a new
                    // device to be selected first.
                    this.CurDev = null;
                    this.CurSim = null;
                    this.DevSettings = null;
                    CurrentInformation.RemoveSimInfo();
                    this.Callbacks = CallbackState.None;
                    // Raises a Disconnected event for the ended connection, now that the device
                    // state has been cleared.
                    if (wasConnected)
                    {
                        MWan.FakeDisconnected(true);
                    }
                    // Recomputes the showoff flags with the removed bit set, then tells listeners
                    // the card changed.
                    UpdateWansShowoffs(false, true);
                    RM.AddWanEventType(EventType.CardUpdated);
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "CardNotDetected");
                    // Rethrown to the caller, unlike the other MWan handlers, which only log.
                    throw;
                }
            }
        }

        /// <summary>
        /// Handler for this class's own DeviceDeselected event. Removes the session, clears all
        /// callback flags, and posts CardUpdated.
        /// </summary>
        internal void DeviceDeselectedCleanup(object sender, TickCountEventArgs e)
        {
            using (new Tracer())
            {
                // Runs before EstablishCurrentDevice clears CurDev, because OnDeviceDeselected is
                // raised first.
                SM.Remove();
                this.Callbacks = CallbackState.None;
                RM.AddWanEventType(EventType.CardUpdated);
            }
        }

        /// <summary>
        /// SIM unlocked. Starts timing the first network, clears the PIN/PUK counters, re-reads the
        /// SIM status, and prepares NetworkAvailable to treat its next event as the first.
        /// </summary>
        internal void CardUnlocked(object sender, FakeableWanEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== CardUnlocked");
                    // Start of the interval that NetworkAvailable reports once the first network
                    // appears with a known selection mode.
                    this.tickCountFirstQueryAvailableNetworksAllowed = TickProvider.GetTickCount();
                    this.timeFirstQueryAvailableNetworksAllowed = DateTime.Now;
                    // False means the one-time network report is still to be sent.
                    this.isFirstQueryAvailableNetworksAllowed = false;
                    // Both attempt counters are cleared now that the card accepted the code.
                    CurrentInformation.ClearPinAndPukAttempts(TickProvider.GetTickCount());
                    if (this.CurDev != null)
                    {
                        LG.Log(TraceLevel.Info, "Mark card as not fresh.");
                        this.CurDev.IsFresh = false;
                        if (this.CurDev.LastIMSI == string.Empty)
                        {
                            this.CurDev.LastIMSI = "-";
                        }
                    }
                    GetSimStatus(e.WanEvent);
                    // The next NetworkAvailable gets count 1 and takes the first-network path.
                    this.networkAvailableEvent = 0;
                    // CardLocked is cleared last, after the SIM status has been read again.
                    this.Callbacks &= ~CallbackState.CardLocked;
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "CardUnlocked");
                }
            }
        }

        /// <summary>
        /// Runs once DI has read the device details. Binds or creates the SIM record by IMSI,
        /// handles an operator change, copies device properties, and applies the service
        /// preference. The finally block posts DeviceInfoReady even on early return or error.
        /// </summary>
        private void DeviceInfoReady(object sender, TickCountEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== DeviceInfoReady: ");
                    // Without a current device nothing can be updated; the finally block still
                    // posts the event.
                    if (this.CurDev == null)
                    {
                        LG.Log(TraceLevel.Error, "DeviceInfoReady: CurDev is null");
                        return;
                    }
                    // A stored name is kept; the driver name is only a fallback.
                    if (string.IsNullOrEmpty(this.CurDev.Name))
                    {
                        this.CurDev.Name = DI.DeviceDriver;
                    }

                    // IsOpcoChanged gets the raw id string, before "0" is mapped to empty below.
                    var homeOpId = DI.HomeOprId.ToString();
                    var opcoChanged = EnvironmentData.GetInstance().Opco.IsOpcoChanged(homeOpId);
                    // An id of "0" is stored as empty, so the operator-change checks below, which
                    // need a non-empty id, are skipped.
                    if (homeOpId == "0")
                    {
                        homeOpId = string.Empty;
                    }
                    var profile = MisaliaSettings.Profile;
                    // The identification entry, looked up by modem model, decides embedded versus
                    // PC-card connectivity further down; it may be null.
                    var devId = Settings.GetSettings.GetIdentificationEntryByModel(DI.ModemModel);

                    // With no IMSI, CurSim is neither set nor replaced, and the SIM info update is
                    // skipped.
                    if (string.IsNullOrEmpty(DI.Imsi))
                    {
                        LG.Log(TraceLevel.Info, "IMSI is empty or zero.  IMSI sub-ranges won't be detected.");
                    }
                    else
                    {
                        // Looks up the stored SIM by IMSI; a null result means this SIM is new.
                        this.CurSim = profile.Sims[DI.Imsi];
                        // A new SIM is stored with a home operator id corrected against the IMSI,
                        // and the device adopts the operator profile's preferred connection.
                        if (this.CurSim == null)
                        {
                            var correctedOpId = ObraTo.OpcoIdCorrector.CorrectLongerOpCos(homeOpId, DI.Imsi);
                            this.CurSim = profile.Sims.Add(DI.Imsi, DI.IccId, correctedOpId);
                            this.CurDev.PreferredConnection = OpcoSettings.Profile.Misc.PreferredConnection;
                        }
                        // CurSim.IsCurrent and LastIMSI now refer to this SIM. A non-empty
                        // LastIMSI also makes the device pass the "has a SIM" check in selection.
                        this.CurSim.IsCurrent = true;
                        this.CurDev.LastIMSI = DI.Imsi;
                        profile.Sims.CurrentIsVerified = true;
                        if (string.IsNullOrEmpty(this.CurSim.IccId))
                        {
                            this.CurSim.IccId = DI.IccId;
                        }
                        // && binds tighter than ||, so the home operator is rewritten when it was
                        // empty, or when a non-empty id arrived and the operator changed.
                        if (string.IsNullOrEmpty(this.CurSim.HomeOpId) || !string.IsNullOrEmpty(homeOpId) && opcoChanged)
                        {
                            this.CurSim.HomeOpId = ObraTo.OpcoIdCorrector.CorrectLongerOpCos(homeOpId, DI.Imsi);
                        }
                        // Copies the security state that GetSimStatus last wrote into
                        // CurrentInformation.
                        this.CurSim.SimSecurity = CurrentInformation.Sim.Security;
                        LG.Log(TraceLevel.Info, "SIM SELECTION: {0}", this.CurSim);
                        CurrentInformation.UpdateSimInfo(homeOpId, DI.IccId, DI.Imsi, TickProvider.GetTickCount());
                    }

                    // Service modules are initialised with the changed flag, which is then
                    // cleared; an operator change below sets it again for the next initialisation.
                    MisaliaSettings.InitializeServiceModules(profile.Sims.Changed);
                    if (profile.Sims.Changed)
                    {
                        profile.Sims.Changed = false;
                    }

                    // On an operator change, a live or starting connection is dropped with reason
                    // OpcoChanged, and a Disconnected event is faked so cleanup runs.
                    if (!string.IsNullOrEmpty(homeOpId) && opcoChanged)
                    {
                        LG.Log(TraceLevel.Info, "DeviceInfoReady: OPCO change (VF_PLMN={0}) detected, OPCO={1}", EnvironmentData.GetInstance().Opco.VF_PLMN, homeOpId);
                        if (RM.WanConState == (State)DeviceState.Connected
                            || RM.WanConState == (State)DeviceState.CarrierFound
                            || RM.WanConState == (State)DeviceState.ConnectingCarrier)
                        {
                            var call = SM.GetSession().Call;
                            call.Disconnect(DisconnectReason.OpcoChanged);
                            MWan.FakeDisconnected(true);
                        }
                        // Marks the SIM list changed so the next InitializeServiceModules call (in
                        // EstablishCurrentDevice or the next DeviceInfoReady) reinitialises.
                        profile.Sims.Changed = true;
                        CurrentInformation.ClearPinAndPukAttempts(TickProvider.GetTickCount());
                    }

                    // Each property below is overwritten only when DI supplies a non-empty value,
                    // so values stored earlier survive partial reads.
                    this.CurDev.IsNdis62 = DI.WWanInterfaceType == WWanInterface.Ndis62;
                    if (!string.IsNullOrEmpty(DI.ModemRevision))
                    {
                        this.CurDev.FirmwareVersion = DI.ModemRevision;
                    }
                    if (!string.IsNullOrEmpty(DI.Imei))
                    {
                        this.CurDev.IMEI = DI.Imei;
                    }
                    if (!string.IsNullOrEmpty(DI.Manufacturer))
                    {
                        this.CurDev.Manufacturer = DI.Manufacturer;
                    }
                    if (!string.IsNullOrEmpty(DI.ModemModel))
                    {
                        this.CurDev.Model = DI.ModemModel;
                    }
                    if (!string.IsNullOrEmpty(DI.DriverVersion))
                    {
                        this.CurDev.DriverVersion = DI.DriverVersion;
                    }
                    // The identification entry wins. An embedded entry makes the device Embedded.
                    // A device stored as Embedded whose entry says otherwise becomes a PC card
                    // with the entry's connectivity.
                    if (devId != null)
                    {
                        if (devId.ConnectivityType == ConnectivityType.Embedded)
                        {
                            this.CurDev.Connectivity = ConnectivityType.Embedded;
                            this.CurDev.Type = DeviceType.Embedded;
                        }
                        else if (this.CurDev.Type == DeviceType.Embedded)
                        {
                            this.CurDev.Connectivity = devId.ConnectivityType;
                            this.CurDev.Type = DeviceType.PcCard;
                        }
                    }
                    LG.Log(TraceLevel.Verbose, "DeviceInfoReady: FriendlyName={0}{1}FW={2}, ComPort={3}", this.CurDev.Name, Environment.NewLine, DI.ModemRevision, this.CurDev.ComPort);
                    // Persists the device as the most recently used one.
                    RegistryData.WriteLastRecentlyUsedDevice(this.CurDev);
                    this.Callbacks |= CallbackState.DeviceInfoReady;
                    LG.Log(TraceLevel.Verbose, "DeviceInfoReady: AddingWanDevice is {0}", this.AddingWanDevice);
                    RM.AddWanEventType(EventType.CardUpdated);
                    // The supported RAT preferences are queried from the card only while still
                    // None, so the first successful query is kept.
                    if (this.CurDev.SuppConnPrefs == PreferredWanConnection.None)
                    {
                        this.CurDev.SuppConnPrefs = DevSettings.OpServSel.GetSupportedRATPreferences();
                    }
                    // The preferred service is applied to the card and stored back.
                    this.CurDev.PreferredConnection = DevSettings.OpServSel.SetPreferredService(this.CurDev.PreferredConnection);
                    // For a device without an inherited connection, and once an operator profile
                    // is selected, the user connection profile is written for the preferred
                    // service.
                    if (!this.CurDev.IsInheritedConnected && EnvironmentData.GetInstance().Opco.IsOpcoSelected())
                    {
                        DevSettings.UsrConnProf.SetFromDataStore(OpServSelection.Conv2ServiceType(this.CurDev.PreferredConnection));
                    }
                    LG.Log(TraceLevel.Verbose, "DeviceInfoReady: At the end of DeviceInfoReady.");
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "DeviceInfoReady");
                }
                finally
                {
                    // Posted on every path, including outdated events and failures, so waiters on
                    // DeviceInfoReady are always released.
                    RM.AddWanEventType(EventType.DeviceInfoReady);
                }
            }
        }

        /// <summary>
        /// The SDK reports the device disabled. All callback flags are replaced by WanSdkDisabled
        /// alone, and a session waiting to cancel its disconnect is marked inactive.
        /// </summary>
        internal void Disabled(object sender, WanEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== Disabled: ");
                    // The assignment to None also drops the Connected bit, so the next Connected
                    // event counts as the first one.
                    this.Callbacks = CallbackState.None;
                    this.Callbacks |= CallbackState.WanSdkDisabled;
                    var session = SM.GetSession();
                    // Several handlers share this rule: a session left in CancelDisconnect becomes
                    // Inactive when the device state moves away from connected.
                    if (session.SState == SessionState.CancelDisconnect)
                    {
                        session.SState = SessionState.Inactive;
                        LG.Log(TraceLevel.Verbose, "Disabled DATA SessionState is now Inactive.");
                    }
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "Disabled");
                }
            }
        }

        /// <summary>
        /// Registered on a network. Updates network info and the carrier id. The first event after
        /// an unlock drives state and optional connect; later events close leftover disconnects and
        /// restore the NetworkAvailable state.
        /// </summary>
        internal void NetworkAvailable(object sender, NetworkAvailableEventArgs e)
        {
            // The event fields are copied before the tracer scope opens; they are used in logging
            // and in the network info updates.
            var roaming = e.Roaming;
            var serviceType = e.ServiceType;
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    // Count 1 means the first network since CardUnlocked reset the counter.
                    this.networkAvailableEvent++;
                    LG.Log(TraceLevel.Info, "======== NetworkAvailable: ({0}): roaming={1}, rat={2}", this.networkAvailableEvent.ToString(), roaming.ToString(), serviceType);
                    // Receiving a network clears NoService and CardUnstable, and sets both the
                    // current and the "first network received" bits.
                    this.Callbacks &= ~(CallbackState.NoService | CallbackState.CardUnstable);
                    this.Callbacks |= CallbackState.NetworkAvailable;
                    this.Callbacks |= CallbackState.FirstNetworkAvailableRecd;
                    // The signal level is refreshed before the device check, so it is updated even
                    // with no current device.
                    RM.UpdateRssiManual(MWan.GetRssi());
                    // Network info and connect decisions need a device; without one, only the
                    // flags and signal level above change.
                    if (this.CurDev == null)
                    {
                        LG.Log(TraceLevel.Error, "No current device at Network Available");
                        return;
                    }
                    // Fills in a missing ICCID from DI, both on the SIM record and in
                    // CurrentInformation.
                    if (this.CurSim != null && string.IsNullOrEmpty(this.CurSim.IccId))
                    {
                        this.CurSim.IccId = DI.IccId;
                        CurrentInformation.UpdateSimInfo(DI.IccId, TickProvider.GetTickCount());
                    }
                    CurrentInformation.UpdateNetworkInfo(roaming, TickProvider.GetTickCount());
                    // The bitmask is reduced to one connection type; for example, Hsdpa together
                    // with Umts maps to Hsdpa.
                    var connectionType = ServiceType2ConnectionType(serviceType);
                    CurrentInformation.UpdateNetworkInfo(connectionType, TickProvider.GetTickCount());
                    LG.Log(TraceLevel.Verbose, "NetworkAvailable: Type={0}", connectionType);

                    // A carrier id of 0 is retried, first after 100 ms, then up to 13 times at 500
                    // ms. This blocks the calling thread for up to 6.6 s; if the id stays 0, 0 is
                    // stored.
                    var carrierId = (int)DI.CarrierId;
                    if (carrierId == 0)
                    {
                        Thread.Sleep(100);
                        carrierId = (int)DI.CarrierId;
                    }
                    if (carrierId == 0)
                    {
                        for (int attempt = 0; attempt <= 12; attempt++)
                        {
                            Thread.Sleep(500);
                            carrierId = (int)DI.CarrierId;
                            if (carrierId != 0)
                            {
                                break;
                            }
                        }
                    }
                    // Stores the carrier id and its name, then the subscriber number if the SIM
                    // reports one.
                    RM.CurrentNetwork = carrierId;
                    RM.UpdateCurrentCarrierName(carrierId);
                    StoreOwnNumber();

                    // First network after unlock. FirstNetworkAvailable listeners run, and the
                    // state moves to NetworkAvailable unless a device is being added. The method
                    // returns without the disconnect handling below.
                    if (this.networkAvailableEvent == 1)
                    {
                        FirstNetworkAvailable();
                        // While a device is being added, the connection state is left to the
                        // adding workflow.
                        if (this.AddingWanDevice == AddingState.NotAdding)
                        {
                            LG.Log(TraceLevel.Info, "NetworkAvailable: not AddingWanDevice.");
                            RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
                            LG.Log(TraceLevel.Verbose, "NetworkAvailable: ConState={0}", RM.WanConState);
                        }
                        LG.Log(TraceLevel.Verbose, "NetworkAvailable: Call MWan_GetOperatorSelectionMode");
                        var opSel = MWan.GetOperatorSelectionMode();
                        LG.Log(TraceLevel.Verbose, "NetworkAvailable: Returned from MWan_GetOperatorSelectionMode: OS={0}", opSel);
                        // A device with an inherited connection connects at once. Otherwise, only
                        // a known operator-selection mode posts the NetworkAvailable event and the
                        // one-time report.
                        if (this.CurDev.IsInheritedConnected)
                        {
                            MWanConnect();
                        }
                        else if (opSel != OperatorSelection.Unknown)
                        {
                            RM.AddWanEventType(EventType.NetworkAvailable);
                            // The elapsed time runs from CardUnlocked to this event, in the 100 ms
                            // units that Utilities.Duration100Millisecond returns.
                            if (!this.isFirstQueryAvailableNetworksAllowed)
                            {
                                this.isFirstQueryAvailableNetworksAllowed = true;
                                var data = new NetworkAvailableData(this.timeFirstQueryAvailableNetworksAllowed,
                                    Utilities.Duration100Millisecond(this.tickCountFirstQueryAvailableNetworksAllowed, TickProvider.GetTickCount()));
                                ReportingNotifications.NotifyAboutNetworkAvailable(data);
                            }
                        }
                        return;
                    }

                    // Later events: a session waiting to cancel a disconnect is closed first.
                    var session = SM.GetSession();
                    if (session.SState == SessionState.CancelDisconnect)
                    {
                        session.SState = SessionState.Inactive;
                        LG.Log(TraceLevel.Info, "DATA SessionState is now Inactive.");
                    }
                    // A network that returns while disconnecting is treated as the end of the old
                    // connection: the reason is forced to Connlost and Disconnected is faked.
                    if (RM.WanConState == (State)DeviceState.DisconnectingNoTraffic)
                    {
                        LG.Log(TraceLevel.Info, "ConState was Disconnecting, when NetworkAvailable was received.  Handle as Disconnected.");
                        if (session.Call.GetDisconReason() != DisconnectReason.Connlost)
                        {
                            LG.Log(TraceLevel.Error, "NetworkAvailable: DisconReason={0}", session.Call.GetDisconReason());
                            session.Call.UpdateDisconReason(DisconnectReason.Connlost);
                        }
                        MWan.FakeDisconnected(true);
                        return;
                    }
                    // While the available-networks view is open, the state is left unchanged.
                    if (!QAN.ViewingAvailableMobile)
                    {
                        RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
                    }
                    LG.Log(TraceLevel.Verbose, "NetworkAvailable: ConState={0}", RM.WanConState);
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "NetworkAvailable");
                }
            }
        }

        /// <summary>
        /// One-shot handler setup. The auto-reconnect handler waits for the next NetworkAvailable,
        /// and card removal or device deselection removes it. All three subscriptions are removed
        /// together by NetworkAvailableAutoReconnectRemove.
        /// </summary>
        internal void NetworkAvailableAutoReconnectAdd()
        {
            MWan.NetworkAvailable += NetworkAvailableAutoReconnect;
            MWan.CardNotDetected += NetworkAvailableAutoReconnectRemove;
            this.DeviceDeselected += NetworkAvailableAutoReconnectRemove;
        }

        /// <summary>
        /// Adapter with event-handler arguments, so the remove method can itself be attached to
        /// CardNotDetected and DeviceDeselected.
        /// </summary>
        internal void NetworkAvailableAutoReconnectRemove(object sender, EventArgs e)
        {
            NetworkAvailableAutoReconnectRemove();
        }

        /// <summary>
        /// Removes the handler and both of its removal hooks, whichever event triggered the
        /// removal.
        /// </summary>
        internal void NetworkAvailableAutoReconnectRemove()
        {
            MWan.NetworkAvailable -= NetworkAvailableAutoReconnect;
            MWan.CardNotDetected -= NetworkAvailableAutoReconnectRemove;
            this.DeviceDeselected -= NetworkAvailableAutoReconnectRemove;
        }

        /// <summary>
        /// Runs on the next NetworkAvailable after a connect was interrupted by
        /// SearchingForCarrier. It unhooks itself and retries the connect once.
        /// </summary>
        internal void NetworkAvailableAutoReconnect(object sender, NetworkAvailableEventArgs e)
        {
            var roaming = e.Roaming;
            var serviceType = e.ServiceType;
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== NetworkAvailableAutoReconnect: roaming={0}; ServiceType={1}", roaming.ToString(), serviceType);
                    LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: Removing NetworkAvailableAutoReconnect callback handler.");
                    // Unhooked before connecting, so a second NetworkAvailable cannot start a
                    // second attempt.
                    NetworkAvailableAutoReconnectRemove();
                    // Clearing the bit lets SearchingForCarrier attach the handler again if the
                    // carrier is lost once more.
                    this.Callbacks &= ~CallbackState.NetworkAvailableAutoReconnect;
                    LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: Callbacks is {0}", this.Callbacks);
                    LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: About to call MWan_Connect for an automatic reconnect attempt...");
                    // The last WAN error is reset to Ok before connecting, so a failure read later
                    // belongs to this attempt.
                    MWan.SetWanError(ErrorCode.Ok, "");
                    MWan.Connect();
                    LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect:Returned from MWan_Connect");
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "NetworkAvailableAutoReconnect");
                }
            }
        }

        /// <summary>
        /// One-shot handler used by MWanConnect after rewriting the connection profile. The connect
        /// is made on the next NetworkAvailable, and it is cancelled by card removal, deselection
        /// or Disconnected.
        /// </summary>
        internal void NetworkAvailableMakeAConnectAdd()
        {
            MWan.NetworkAvailable += NetworkAvailableMakeAConnect;
            MWan.CardNotDetected += NetworkAvailableMakeAConnectRemove;
            this.DeviceDeselected += NetworkAvailableMakeAConnectRemove;
        }

        internal void NetworkAvailableMakeAConnectRemove(object sender, EventArgs e)
        {
            NetworkAvailableMakeAConnectRemove();
        }

        internal void NetworkAvailableMakeAConnectRemove()
        {
            MWan.NetworkAvailable -= NetworkAvailableMakeAConnect;
            MWan.CardNotDetected -= NetworkAvailableMakeAConnectRemove;
            this.DeviceDeselected -= NetworkAvailableMakeAConnectRemove;
        }

        /// <summary>
        /// Makes the deferred connect on the next NetworkAvailable, unless the previous connection
        /// ended as lost, in which case a Disconnected is faked instead.
        /// </summary>
        internal void NetworkAvailableMakeAConnect(object sender, NetworkAvailableEventArgs e)
        {
            var roaming = e.Roaming;
            var serviceType = e.ServiceType;
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    // Unhooked first so the handler acts once, whichever branch follows.
                    NetworkAvailableMakeAConnectRemove();
                    LG.Log(TraceLevel.Info, "======== NetworkAvailableMakeAConnect: ({0}): roaming={1}, rat={2}", this.networkAvailableEvent.ToString(), roaming.ToString(), serviceType);
                    var call = SM.GetConnectionCall();
                    // A lost connection that is still disconnecting or idle is finished with a
                    // faked Disconnected instead of a new connect.
                    if ((RM.WanConState == (State)DeviceState.DisconnectingNoTraffic || RM.WanConState == (State)DeviceState.Idle)
                        && call.GetDisconReason() == DisconnectReason.Connlost)
                    {
                        LG.Log(TraceLevel.Info, "WanServData ConState was {0}", RM.WanConState);
                        MWan.FakeDisconnected(true);
                        return;
                    }
                    // The pending-connect bit is cleared before connecting; Disconnected also
                    // clears it.
                    this.Callbacks &= ~CallbackState.NetworkAvailableMakeAConnect;
                    // Counts this as a connection attempt, as MWanConnect does.
                    SM.failedConnectionAttempts++;
                    MWan.SetWanError(ErrorCode.Ok, "");
                    MWan.Connect();
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x);
                }
            }
        }

        /// <summary>
        /// One-shot handler that checks, on the next NetworkAvailable, that the card camped on the
        /// manually selected operator.
        /// </summary>
        internal void NetworkAvailableOpSelAdd()
        {
            MWan.NetworkAvailable += NetworkAvailableOpSel;
            MWan.CardNotDetected += NetworkAvailableOpSelRemove;
            this.DeviceDeselected += NetworkAvailableOpSelRemove;
        }

        internal void NetworkAvailableOpSelRemove(object sender, EventArgs e)
        {
            NetworkAvailableOpSelRemove();
        }

        /// <summary>
        /// Unlike the other remove methods, this one checks MWan for null; it is also called from
        /// the progress-bar timeout, which may run when MWan is missing.
        /// </summary>
        internal void NetworkAvailableOpSelRemove()
        {
            if (MWan != null)
            {
                MWan.NetworkAvailable -= NetworkAvailableOpSel;
                MWan.CardNotDetected -= NetworkAvailableOpSelRemove;
            }
            this.DeviceDeselected -= NetworkAvailableOpSelRemove;
        }

        /// <summary>
        /// Confirms a manual operator selection. On a match it cancels the pending timeout, clears
        /// the selection and unhooks itself; on a mismatch it stays attached for the next event.
        /// </summary>
        internal void NetworkAvailableOpSel(object sender, NetworkAvailableEventArgs e)
        {
            var roaming = e.Roaming;
            var serviceType = e.ServiceType;
            using (new Tracer("roaming=" + roaming.ToString() + "; ServiceType=" + serviceType.ToString()))
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    // Cancels the ManuallySelectOperator timeout queued by CallTimeoutFunction, so
                    // Sync_ProgressBarTimeout does not revert to automatic selection.
                    SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
                    var carrierId = (int)DI.CarrierId;
                    RM.UpdateCurrentCarrierName(carrierId);
                    string opcoName;
                    // A selected network of 0 is not normalised; the comparison below then matches
                    // only a carrier id of 0.
                    var selectedNetwork = RM.SelectedNetwork;
                    if (selectedNetwork != 0)
                    {
                        // Brings the selected id into the same form as the reported carrier id
                        // before comparing; the name output is not used.
                        OpcoSettings.NormalizeOpcoId(selectedNetwork, out selectedNetwork, out opcoName);
                    }
                    // A carrier id of 0 (not yet known) also counts as success. For example,
                    // selected 1234 and reported 1234 both clear the selection and unhook the
                    // handler, while a reported 5678 only logs.
                    if (carrierId == 0 || carrierId == selectedNetwork)
                    {
                        LG.Log(TraceLevel.Verbose, "NetworkAvailableOpSel: Camped on correct network");
                        RM.SelectedNetwork = 0;
                        RM.CurrentNetwork = carrierId;
                        NetworkAvailableOpSelRemove();
                    }
                    else
                    {
                        // The handler stays attached. If no matching network arrives, the timeout
                        // in Sync_ProgressBarTimeout reverts to automatic selection.
                        LG.Log(TraceLevel.Error, "NetworkAvailableOpSel: CurrentNetwork(cId={0}!= SelectedNetwork={1}).", carrierId.ToString(), selectedNetwork.ToString());
                    }
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "NetworkAvailableOpSel");
                }
            }
        }

        /// <summary>
        /// No network service. The state moves to NoNetwork and operator selection returns to
        /// automatic; this needs DevSettings, and so a selected device.
        /// </summary>
        internal void NoService(object sender, WanEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== NoService: ");
                    // Clears NetworkAvailable so Sync_ConnectIfCamped and DisconnectFromWan see
                    // that no network is present.
                    this.Callbacks &= ~CallbackState.NetworkAvailable;
                    this.Callbacks |= CallbackState.NoService;
                    RM.WanConState = (State)DeviceState.NoNetwork;
                    LG.Log(TraceLevel.Verbose, "NoService: Not adding new device, Setting ConState to NoNetwork");
                    DevSettings.OpServSel.SelectOperatorAutomatically();
                    var session = SM.GetSession();
                    if (session.SState == SessionState.CancelDisconnect)
                    {
                        session.SState = SessionState.Inactive;
                        LG.Log(TraceLevel.Verbose, "NoService:DATA SessionState is now Inactive.");
                    }
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "NoService");
                }
            }
        }

        /// <summary>
        /// No SIM in the card. The device is marked SIM-less and selection is retried, since
        /// another present device may be usable. Only if selection keeps the same port does the
        /// state become NoSim.
        /// </summary>
        internal void NoSimDetected(object sender, WanEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== NoSimDetected: ");
                    // Unlike SearchingForCarrier, NoService is not cleared here.
                    this.Callbacks &= ~(CallbackState.NetworkAvailable | CallbackState.CardUnstable);
                    // With no device yet, a selection that switches the port ends handling here;
                    // the new port's events follow.
                    if (this.CurDev == null && EstablishCurrentDevice())
                    {
                        return;
                    }
                    // Not fresh with an empty LastIMSI is the "without SIM" mark that
                    // IsPresentAndConfirmedAndUsable and UpdateWansShowoffs skip.
                    if (this.CurDev != null)
                    {
                        LG.Log(TraceLevel.Info, "Mark card as not fresh.");
                        this.CurDev.IsFresh = false;
                        this.CurDev.LastIMSI = string.Empty;
                        if (this.CurSim != null)
                        {
                            this.CurSim.IsCurrent = false;
                        }
                        this.CurSim = null;
                        CurrentInformation.RemoveSimInfo();
                    }
                    // Selection runs again, now that the SIM-less mark is set, so it may move to
                    // another device.
                    if (EstablishCurrentDevice())
                    {
                        return;
                    }
                    RM.WanConState = (State)DeviceState.NoSim;
                    RM.AddWanEventType(EventType.NoSim);
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "NoSimDetected");
                }
            }
        }

        /// <summary>
        /// PPP layer status. Reports an established PPP link, handles one specific error code for
        /// certain interfaces, fakes Disconnected when PPP drops before the connection is up, and
        /// stores the PPP error on the session call.
        /// </summary>
        private void PPPStatus(object sender, PPPStatusEventArgs e)
        {
            var error = e.Error;
            var rasStatus = e.RasStatus;
            if (IsOutdated(e.TickCount))
            {
                return;
            }
            LG.Log(TraceLevel.Info, "======== PPPStatus(cm): error={0}; rasStatus={1}", error.ToString(), rasStatus);
            // A positive error together with a disconnected RAS state triggers the connect-error
            // report.
            if (error > 0 && rasStatus == RasConnState.Disconnected)
            {
                CurrentInformation.TriggerAbcErrorOnConnect();
            }
            // PPP is up: the disconnect phase becomes ConnectedPhase, the establishment is
            // reported with duration 0, and the state moves to ConnectingCarrier until MWan raises
            // Connected.
            if (rasStatus == RasConnState.Connected)
            {
                ulong sessionDuration = 0;
                var args = new ConnectionEstablishedEventArgs(e.TickCount,
                                                              CurrentInformation.Network.RadioAccessTechnology,
                                                              CurrentInformation.Network.Roaming,
                                                              DI.CarrierId.ToString(),
                                                              sessionDuration,
                                                              CurrentInformation.Network.Lac,
                                                              CurrentInformation.Network.CellId);
                SM.DisconPhase = DisconnectReason.ConnectedPhase;
                ReportingNotifications.NotifyAboutPppConnectionEstablished(args);
                RM.WanConState = (State)DeviceState.ConnectingCarrier;
            }
            // For error 631 on an Ndis62 interface or the model string matched here, the PPP error
            // is cleared, the reason set to Connlost, and the method returns without faking
            // Disconnected or storing the error.
            if (error == 631
                && (DI.WWanInterfaceType == WWanInterface.Ndis62 || DI.ModemModel.Equals("R201") || DI.ModemModel.Equals("r201")))
            {
                SM.GetSession().Call.PppError = 0;
                SM.GetSession().Call.UpdateDisconReason(DisconnectReason.Connlost);
                return;
            }
            // PPP dropping before the Connected state is reached ends the attempt through a faked
            // Disconnected.
            if (rasStatus == RasConnState.Disconnected && RM.WanConState != (State)DeviceState.Connected)
            {
                MWan.FakeDisconnected(true);
            }
            // Stored on the session call; UpdateWanDeviceListMDIL reads a non-zero value to close
            // the session when the current device disappears.
            SM.GetSession().Call.PppError = error;
        }

        /// <summary>
        /// Reported power level of the device. Selects a device if needed, judges requested
        /// power-on/off by the current state, restores the intended level on the first report, and
        /// recomputes the showoff flags.
        /// </summary>
        internal void DevicePowerChange(object sender, DevicePowerChangeEventArgs e)
        {
            var powerLevel = e.NewLevel;
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== DevicePowerChange: powerLevel={0}", powerLevel);
                    // A pending level is not final; the final level arrives in a later event.
                    if (powerLevel == WanDevPowerLevel.Pending)
                    {
                        return;
                    }
                    // Only branches that reach UpdateWansShowoffs at the end pass these values on;
                    // early returns skip the showoff update.
                    var showoffsAdded = false;
                    var showoffsRemoved = false;
                    // With no device, a low-power report clears CardUnstable so that the port
                    // switch done by EstablishCurrentDevice goes directly to MWan.
                    if (this.CurDev == null)
                    {
                        // Hardware disabled, airplane mode, minimum power and either RF path off
                        // are treated alike here.
                        if (powerLevel == WanDevPowerLevel.HardwareDisabled
                            || powerLevel == WanDevPowerLevel.AirplaneMode
                            || powerLevel == WanDevPowerLevel.MinPower
                            || powerLevel == WanDevPowerLevel.TxRfOff
                            || powerLevel == WanDevPowerLevel.RxRfOff)
                        {
                            this.Callbacks &= ~CallbackState.CardUnstable;
                        }
                        // If selection switched the port, this event belongs to the old one; if it
                        // found no device, there is nothing to update.
                        if (EstablishCurrentDevice())
                        {
                            return;
                        }
                        if (this.CurDev == null)
                        {
                            LG.Log(TraceLevel.Error, "Got power change callback, but device is unknown (CurDev == null).  Do nowt.");
                            return;
                        }
                    }
                    else if (powerLevel == WanDevPowerLevel.HardwareDisabled)
                    {
                        // With a device present, a HardwareDisabled report is checked against the
                        // level MWan reports now; all later branches use that level.
                        powerLevel = MWan.GetPowerLevel();
                    }

                    // Captured before the state updates below, so the showoff checks compare the
                    // activity mode before this change with the new level.
                    var oldMode = this.CurDev.ActivityStatus;
                    // Initialized means a power-on was requested by EnableCurrentWanDev. Only
                    // HighPower counts as success; any other level posts the enable-failed
                    // message.
                    if (RM.WanConState == (State)DeviceState.Initialized)
                    {
                        if (powerLevel == WanDevPowerLevel.HighPower)
                        {
                            LG.Log(TraceLevel.Info, "Enable Mobile Device was successful,Power level has been set to {0}.", powerLevel);
                            RM.WanConState = (State)DeviceState.DeviceReady;
                            if (this.giveFeedbackOnPowerChange)
                            {
                                RM.AddWanEventType(EventType.CardUpdated);
                            }
                            // A device that came up without a known port is searched for now;
                            // CardDetected leaves this case to here.
                            if (this.CurDev == null || this.CurDev.ComPort == string.Empty)
                            {
                                SearchForDevices(TickProvider.GetTickCount());
                            }
                        }
                        else
                        {
                            LG.Log(TraceLevel.Error, "Error when turning power on:new power level is {0}.", powerLevel);
                            RM.AddException(new QualaliaException(MessageID.EnableDeviceFailStarted));
                        }
                        // Cleared on both outcomes, so only the change the user requested gives
                        // feedback.
                        this.giveFeedbackOnPowerChange = false;
                    }
                    else if (RM.WanConState == (State)DeviceState.PowerSaveMode)
                    {
                        // PowerSaveMode means a power-off was requested; any level other than
                        // airplane mode, minimum power or an RF path off means it failed.
                        if (powerLevel != WanDevPowerLevel.AirplaneMode
                            && powerLevel != WanDevPowerLevel.MinPower
                            && powerLevel != WanDevPowerLevel.TxRfOff
                            && powerLevel != WanDevPowerLevel.RxRfOff)
                        {
                            LG.Log(TraceLevel.Error, "Error when turning power off:new power level is {0}.", powerLevel);
                            RM.AddException(new QualaliaException(MessageID.DisableDeviceFailStarted));
                            this.giveFeedbackOnPowerChange = false;
                        }
                    }
                    else if (RM.WanConState == (State)DeviceState.HardwareDisabled && powerLevel == WanDevPowerLevel.HighPower)
                    {
                        // The value set below is later replaced by WasShowoffPoweredOn.
                        GetSimStatus(MWanEvent.PinChanged);
                        if (this.CurDev.IsShowoff == TFU.True)
                        {
                            showoffsAdded = true;
                        }
                    }
                    else if (this.CurDev.Connectivity == ConnectivityType.Embedded
                        && RM.WanConState == (State)DeviceState.HardwareDisabled
                        && powerLevel == WanDevPowerLevel.AirplaneMode)
                    {
                        EnableCurrentWanDev(powerLevel);
                    }
                    else if (this.CurDev.Connectivity == ConnectivityType.Embedded
                        && RM.WanConState != (State)DeviceState.HardwareDisabled)
                    {
                        if (powerLevel == WanDevPowerLevel.MinPower || powerLevel == WanDevPowerLevel.HardwareDisabled)
                        {
                            RM.WanConState = (State)DeviceState.HardwareDisabled;
                            WasShowoffPoweredOff(powerLevel, oldMode, out showoffsRemoved);
                        }
                    }

                    // A hardware-disabled level is stable (CardUnstable cleared). On first-time
                    // startup the device is marked SIM-less and selection retried, ending here if
                    // the port switched.
                    if (powerLevel == WanDevPowerLevel.HardwareDisabled)
                    {
                        this.Callbacks &= ~CallbackState.CardUnstable;
                        if (this.FirstDev == null)
                        {
                            LG.Log(TraceLevel.Info, "Power level is {0}.No first device set (first-time startup).Mark card as not fresh and reselect.", powerLevel);
                            this.CurDev.IsFresh = false;
                            this.CurDev.LastIMSI = string.Empty;
                            if (EstablishCurrentDevice())
                            {
                                return;
                            }
                        }
                    }
                    else if (RM.WanConState == (State)DeviceState.HardwareDisabled)
                    {
                        this.Callbacks |= CallbackState.CardUnstable;
                    }

                    LG.Log(TraceLevel.Info, "Power level is {0}.", powerLevel);
                    // Records the level as not requested, so an airplane-mode report after the
                    // first may be read as software or hardware disable.
                    UpdatePowerLevel(powerLevel, false);
                    // Compares the captured activity mode with the new level to decide whether a
                    // visible device came up.
                    WasShowoffPoweredOn(powerLevel, oldMode, out showoffsAdded);

                    // First means no known level since the last reset of PowerChangeSeen
                    // (Initializing, SelectComPort, or CardDetected).
                    var firstPowerChange = !this.PowerChangeSeen;
                    // Unknown does not count as seen, so the next known level is still handled as
                    // the first.
                    if (powerLevel != WanDevPowerLevel.Unknown)
                    {
                        this.PowerChangeSeen = true;
                    }
                    // On the first report of a reduced level, a device set to enable on start and
                    // not kept disabled is powered up. For example, AirplaneMode on first report
                    // with EnableOnStart true and KeepDisabled false calls EnableCurrentWanDev and
                    // returns.
                    if (firstPowerChange && this.CurDev.EnableOnStart && !this.CurDev.KeepDisabled
                        && powerLevel != WanDevPowerLevel.Unknown
                        && powerLevel != WanDevPowerLevel.HighPower
                        && powerLevel != WanDevPowerLevel.HardwareDisabled)
                    {
                        EnableCurrentWanDev(powerLevel);
                        return;
                    }
                    // An Unsupported level, or a first report of MinPower or a single RF-off
                    // level, is pushed back to the intended state: disabled for KeepDisabled
                    // devices or MinPower, enabled otherwise.
                    if (powerLevel == WanDevPowerLevel.Unsupported
                        || firstPowerChange
                            && powerLevel != WanDevPowerLevel.Unknown
                            && powerLevel != WanDevPowerLevel.HardwareDisabled
                            && powerLevel != WanDevPowerLevel.AirplaneMode
                            && powerLevel != WanDevPowerLevel.HighPower)
                    {
                        LG.Log(TraceLevel.Info, "DevicePowerChange:Unsupported power state,switch back to intended state.");
                        // For example, a first MinPower report with EnableOnStart false reaches
                        // here and calls DisableCurrentWanDev.
                        if (this.CurDev.KeepDisabled || powerLevel == WanDevPowerLevel.MinPower)
                        {
                            DisableCurrentWanDev(powerLevel, false);
                        }
                        else
                        {
                            EnableCurrentWanDev(powerLevel);
                        }
                    }
                    // A device meant to stay disabled is stable at any level below full power.
                    if (powerLevel != WanDevPowerLevel.HighPower && this.CurDev.KeepDisabled)
                    {
                        this.Callbacks &= ~CallbackState.CardUnstable;
                    }
                    // Recomputes the showoff flags with any added or removed bit found above.
                    UpdateWansShowoffs(showoffsAdded, showoffsRemoved);
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "DevicePowerChange");
                }
            }
        }

        /// <summary>
        /// Result of a power change requested through MWan.PowerLevel. Completes power-on/off
        /// feedback, drives the two-step TxRf/RxRf power-off, and finishes a device switch waiting
        /// on deselectingOldDev.
        /// </summary>
        internal void RequestedPowerChange(object sender, RequestedPowerChangeEventArgs e)
        {
            var result = e.Result;
            var newLevel = e.NewLevel;
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    // Set when a power-off of the old device has ended, successfully or not;
                    // EstablishCurrentDevice is then called again after the power level is
                    // recorded.
                    var establishDevice = false;
                    LG.Log(TraceLevel.Info, "======== RequestedPowerChange: ");
                    // On success only HighPower in Initialized, or any level in PowerSaveMode,
                    // changes state; the level is then recorded as requested.
                    if (result == WanResult.Ok)
                    {
                        if (newLevel == WanDevPowerLevel.HighPower)
                        {
                            if (RM.WanConState == (State)DeviceState.Initialized)
                            {
                                LG.Log(TraceLevel.Info, "Enable Mobile Device was successful, Power level has been set to {0}.", newLevel);
                                RM.WanConState = (State)DeviceState.DeviceReady;
                                if (this.giveFeedbackOnPowerChange)
                                {
                                    RM.AddWanEventType(EventType.CardUpdated);
                                }
                            }
                        }
                        else
                        {
                            // First step of an RF power-off: once TxRf is off, RxRf is requested.
                            // The early return skips the feedback clear at the end, so feedback is
                            // still given on the second step.
                            if (RM.WanConState == (State)DeviceState.PowerSaveMode && newLevel == WanDevPowerLevel.TxRfOff)
                            {
                                LG.Log(TraceLevel.Info, "TxRf successfully turned off by DisableCurrentWanDev, now turn RxRf off from RequestedPowerChange.");
                                MWan.PowerLevel = WanDevPowerLevel.RxRfOff;
                                return;
                            }
                            // Power-off completed. Feedback is given if requested, the card is
                            // stable again, and a pending device switch continues.
                            if (RM.WanConState == (State)DeviceState.PowerSaveMode)
                            {
                                LG.Log(TraceLevel.Info, "Disable Mobile Device was successful, Power level has been set to {0}.", newLevel);
                                if (this.giveFeedbackOnPowerChange)
                                {
                                    RM.AddWanEventType(EventType.CardUpdated);
                                }
                                this.Callbacks &= ~CallbackState.CardUnstable;
                                if (this.deselectingOldDev)
                                {
                                    establishDevice = true;
                                }
                            }
                        }
                        // Recorded as requested, so an airplane-mode level maps directly to
                        // SwHardwareDisabled in UpdatePowerLevel.
                        UpdatePowerLevel(newLevel, true);
                        if (establishDevice)
                        {
                            EstablishCurrentDevice();
                        }
                    }
                    else
                    {
                        // Failed power-off still continues a pending device switch, so selection
                        // does not stay blocked on deselectingOldDev.
                        if (RM.WanConState == (State)DeviceState.PowerSaveMode)
                        {
                            LG.Log(TraceLevel.Error, "Error when turning power off:new power level is {0}." + Environment.NewLine + "Error reason: {1}", newLevel, result);
                            RM.AddException(new QualaliaException(MessageID.DisableDeviceFailStarted));
                            this.Callbacks &= ~CallbackState.CardUnstable;
                            if (this.deselectingOldDev)
                            {
                                establishDevice = true;
                            }
                        }
                        else if (RM.WanConState == (State)DeviceState.Initialized)
                        {
                            LG.Log(TraceLevel.Error, "Error when turning power on:new power level is {0}." + Environment.NewLine + "Error reason: {1}", newLevel, result);
                            RM.AddException(new QualaliaException(MessageID.EnableDeviceFailStarted));
                        }
                        else
                        {
                            LG.Log(TraceLevel.Error, "Error when setting power level: new power level is {0}." + Environment.NewLine + "Error reason: {1}", newLevel, result);
                        }
                        // On failure the reported level is recorded as not requested.
                        UpdatePowerLevel(newLevel, false);
                        if (establishDevice)
                        {
                            EstablishCurrentDevice();
                        }
                    }
                    // Feedback is given once per request, whatever the outcome.
                    this.giveFeedbackOnPowerChange = false;
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "RequestedPowerChange");
                }
            }
        }

        /// <summary>
        /// The card lost the network and is searching. Unless a connection is up, the network flags
        /// are cleared and the state moves to SearchingCarrier. A connect that was in progress gets
        /// an auto-reconnect handler for the next NetworkAvailable.
        /// </summary>
        internal void SearchingForCarrier(object sender, SearchingForCarrierEventArgs e)
        {
            var simPinChecked = e.SimPinChecked;
            using (new Tracer(simPinChecked))
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== SearchingForCarrier: simPinChecked={0}", simPinChecked.ToString());
                    // A search reported while connected is ignored; flags and state stay as they
                    // are.
                    if (RM.WanConState == (State)DeviceState.Connected)
                    {
                        LG.Log(TraceLevel.Info, "Got SFC while Connected.");
                        return;
                    }
                    // Unlike NoService, the NoService bit is cleared here too, so a later
                    // Sync_ConnectIfCamped waits for NetworkAvailable.
                    this.Callbacks &= ~(CallbackState.NetworkAvailable | CallbackState.NoService | CallbackState.CardUnstable);
                    // As in the other handlers, a selection that switches the port ends handling
                    // here.
                    if (this.CurDev == null && EstablishCurrentDevice())
                    {
                        return;
                    }
                    var session = SM.GetSession();
                    if (session.SState == SessionState.CancelDisconnect)
                    {
                        session.SState = SessionState.Inactive;
                        LG.Log(TraceLevel.Verbose, "SearchingForCarrier:DATA SessionState is now Inactive.");
                    }
                    var conState = RM.WanConState;
                    // A connect in progress is retried on the next NetworkAvailable. The
                    // NetworkAvailableAutoReconnect bit keeps the handler from being attached
                    // twice.
                    if (conState == (State)DeviceState.CarrierFound || conState == (State)DeviceState.ConnectingCarrier)
                    {
                        LG.Log(TraceLevel.Verbose, "SearchingForCarrier: when state was Connecting");
                        if ((this.Callbacks & CallbackState.NetworkAvailableAutoReconnect) == 0)
                        {
                            LG.Log(TraceLevel.Verbose, "SearchingForCarrier: Adding NetworkAvailableAutoReconnect handler.");
                            this.Callbacks |= CallbackState.NetworkAvailableAutoReconnect;
                            NetworkAvailableAutoReconnectAdd();
                        }
                    }
                    else if (conState != (State)DeviceState.Connected)
                    {
                        // Any state other than the connecting ones and Connected becomes
                        // SearchingCarrier.
                        RM.WanConState = (State)DeviceState.SearchingCarrier;
                    }
                    // The event's own tick is passed, not the current tick used by most other
                    // updates.
                    CurrentInformation.UpdateNetworkInfo(-113, e.TickCount);
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "SearchingForCarrier");
                }
            }
        }

        /// <summary>
        /// Updates only the roaming flag in CurrentInformation; no connection state changes.
        /// </summary>
        internal void SetRoaming(object sender, SetRoamingEventArgs e)
        {
            var roaming = e.Roaming;
            if (IsOutdated(e.TickCount))
            {
                return;
            }
            LG.Log(TraceLevel.Info, "======== SetRoaming: roaming={0}; ConState={1}", roaming.ToString(), RM.WanConState);
            CurrentInformation.UpdateNetworkInfo(roaming, e.TickCount);
        }

        /// <summary>
        /// The flag is set on the current session call for its first traffic report.
        /// </summary>
        internal void Connecting(object sender, WanEventArgs e)
        {
            if (IsOutdated(e.TickCount))
            {
                return;
            }
            LG.Log(TraceLevel.Info, "======== Connecting ");
            // Set on the connection call; nothing in this class reads it back.
            SM.GetConnectionCall().FirstTxRx = true;
        }

        /// <summary>
        /// Connection up, or its radio technology changed. The Connected callback bit tells the two
        /// apart.
        /// </summary>
        internal void Connected(object sender, ConnectedEventArgs e)
        {
            try
            {
                // Unlike most handlers, an outdated Connected is also logged at Info level.
                if (IsOutdated(e.TickCount))
                {
                    LG.Log(TraceLevel.Info, "======== Connected: outdated");
                    return;
                }
                var carrier = e.CarrierDescription;
                var serviceType = e.ServiceType;
                // The bit is set by MWanConnectedFirst and cleared only when Callbacks is reset to
                // None, so being "first" depends on the last reset (Disabled, CardNotDetected,
                // deselection).
                var first = (this.Callbacks & CallbackState.Connected) == 0;
                LG.Log(TraceLevel.Info, "======== Connected:Carrier={0}, RAT={1}, first={2}", carrier, serviceType, first ? "true" : "false");
                // An inherited connection is now a real one, so CardDetected no longer marks the
                // device as inherited.
                this.Callbacks &= ~CallbackState.InheritedConnectionDetected;
                var bearer = ServiceType2ConnectionType(serviceType);
                // First: state, session and connection reports. Later: carrier-change report only.
                if (first)
                {
                    MWanConnectedFirst(e.TickCount, bearer);
                }
                else
                {
                    MwanConnectedSecond(e.TickCount, bearer);
                }
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "Connected");
            }
        }

        /// <summary>
        /// An existing connection was found on the device. The device is marked as inheriting it,
        /// and a connect is made when the state is idle or searching.
        /// </summary>
        internal void InheritedConnectionDetected(object sender, InheritedConnectionDetectedEventArgs e)
        {
            var inheritFlags = e.InheritFlags;
            using (new Tracer(inheritFlags))
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        LG.Log(TraceLevel.Info, "======== InheritedConnectionDetected: outdated");
                        return;
                    }
                    // The carrier and technology are read from DI, not from the event, and are
                    // used only for logging.
                    var carrier = DI.CarrierName;
                    var serviceType = (ServiceType)(int)DI.ServiceType;
                    ServiceType2ConnectionType(serviceType);
                    LG.Log(TraceLevel.Info, "======== InheritedConnectionDetected:Carrier=" + carrier + ", RAT=" + serviceType);
                    // CardDetected reads this bit so that a device selected later is also marked
                    // inheriting.
                    this.Callbacks |= CallbackState.InheritedConnectionDetected;
                    if (this.CurDev == null)
                    {
                        LG.Log(TraceLevel.Error, "No current device.");
                    }
                    else
                    {
                        this.CurDev.IsInheritedConnected = true;
                    }
                    // In other states, NetworkAvailable connects the inheriting device when it
                    // next arrives.
                    if (RM.WanConState == (State)DeviceState.Idle || RM.WanConState == (State)DeviceState.SearchingCarrier)
                    {
                        LG.Log(TraceLevel.Info, "Try Connect because ConState=" + RM.WanConState);
                        MWanConnect();
                    }
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "InheritedConnectionDetected");
                }
            }
        }

        /// <summary>
        /// Only logs; the state change happens in Disconnected.
        /// </summary>
        internal void Disconnecting(object sender, WanEventArgs e)
        {
            if (IsOutdated(e.TickCount))
            {
                return;
            }
            LG.Log(TraceLevel.Info, "======== Disconnecting");
        }

        /// <summary>
        /// Connection ended, for real or faked. Closes the session once, reports the end, handles
        /// suspend and exit reasons, and then runs a postponed device search, a reselection, or a
        /// port refresh.
        /// </summary>
        internal void Disconnected(object sender, FakeableWanEventArgs e)
        {
            using (new Tracer("IsFaked=" + e.IsFaked.ToString()))
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== Disconnected: ConState is {0}", RM.WanConState);
                    var session = SM.GetSession();
                    // A missing session id is only logged; handling continues.
                    if (session.SessionID == Guid.Empty)
                    {
                        LG.Log(TraceLevel.Error, "Disconnected: No WAN/DATA session");
                    }
                    // A session already inactive was closed earlier, for example by a faked
                    // Disconnected followed by the real one, so the second event does nothing.
                    if (session.SState == SessionState.Inactive)
                    {
                        LG.Log(TraceLevel.Verbose, "session Inactive");
                        return;
                    }
                    // Marked inactive first, so a later duplicate Disconnected returns at the
                    // check above.
                    session.SState = SessionState.Inactive;
                    // A deferred connect set up by MWanConnect is dropped together with its
                    // handler further down.
                    this.Callbacks &= ~CallbackState.NetworkAvailableMakeAConnect;
                    // While the synchronizer is suspended, the reason becomes Suspend.
                    if (SY.RunState == SyncRunState.Suspend)
                    {
                        session.Call.UpdateDisconReason(DisconnectReason.Suspend);
                    }
                    // An Exit reason powers the device down if it is set to disable on exit.
                    if (session.Call.GetDisconReason() == DisconnectReason.Exit)
                    {
                        PowerDownOnDeselect(false);
                    }
                    // The end is reported after the reason has been adjusted above.
                    session.Call.ReportConnectionEnd();
                    // Removes a pending MakeAConnect handler so it does not reconnect after this
                    // disconnect.
                    NetworkAvailableMakeAConnectRemove();
                    if (this.CurDev != null)
                    {
                        LG.Log(TraceLevel.Verbose, "CurDev={0}{1}", this.CurDev.Name, this.CurDev.ActivityStatus);
                    }
                    else
                    {
                        LG.Log(TraceLevel.Verbose, "No Current device");
                    }
                    // RM chooses the state after disconnect before any device work below.
                    RM.UpdateWanConStateAtDisconnect();
                    // Runs a device search postponed while connected. If it picked another device,
                    // that selection owns the port and nothing more is done here.
                    if (this.deviceChangeUnhandled)
                    {
                        var oldDev = this.CurDev;
                        SearchForDevices(e.TickCount);
                        this.deviceChangeUnhandled = false;
                        if (this.CurDev != oldDev)
                        {
                            return;
                        }
                    }
                    // If the preferred device changed while connected, reselect. Otherwise make
                    // sure MWan is still on the current device's port, or deselect if there is
                    // none.
                    if (this.PrefDev != null && this.CurDev != this.PrefDev)
                    {
                        LG.Log(TraceLevel.Info, "Device order changed");
                        EstablishCurrentDevice();
                    }
                    else
                    {
                        UpdateComPort();
                    }
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "Disconnected");
                }
            }
        }

        /// <summary>
        /// A disconnect request failed. Unless the connection is still up, a Disconnected is faked
        /// so the session is closed.
        /// </summary>
        internal void DisconnectFailed(object sender, DisconnectFailedEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== DisconnectFailed: ConState is {0}", RM.WanConState);
                    // If still Connected, the connection stays as it is and nothing is faked.
                    if (RM.WanConState != (State)DeviceState.Connected)
                    {
                        MWan.FakeDisconnected(true);
                    }
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "DisconnectFailed");
                }
            }
        }

        /// <summary>
        /// First Connected event. Marks the connection up, starts its clock, activates the session,
        /// then sends connection and network reports. Report failures are logged without undoing
        /// the state.
        /// </summary>
        private void MWanConnectedFirst(long tickCount, ConnectionType bearer)
        {
            using (new Tracer("ServiceType=" + bearer.ToString()))
            {
                try
                {
                    LG.Log(TraceLevel.Info, "Connected first callback");
                    // Later Connected events take the carrier-change path until Callbacks is
                    // reset.
                    this.Callbacks |= CallbackState.Connected;
                    CurrentInformation.ConnectionStarted = DateTime.Now;
                    CurrentInformation.StartTicks = TickProvider.GetTickCount();
                    SM.DisconPhase = DisconnectReason.ConnectedPhase;
                    // During manual operator selection, the carrier name is refreshed to the one
                    // actually in use.
                    if (DevSettings.OpServSel.OnManualOperatorSelection)
                    {
                        RM.UpdateCurrentCarrierName((int)DI.CarrierId);
                    }
                    RM.WanConState = (State)DeviceState.Connected;
                    // The NetworkAdapterActivated listeners are invoked through
                    // DelegateHandlerProvider.SyncInvoke with the current connection data.
                    DelegateHandlerProvider.SyncInvoke<IL1MobileConnectionInfoAboutData>(NetworkAdapterActivated, CurrentInformation.Connection);
                    var session = SM.GetSession();
                    session.SState = SessionState.Active;
                    // Reporting errors are contained here, so the state and session set above stay
                    // in effect.
                    try
                    {
                        ulong sessionDuration = 0;
                        var args = new ConnectionEstablishedEventArgs(tickCount,
                                                                      bearer,
                                                                      CurrentInformation.Network.Roaming,
                                                                      DI.CarrierId.ToString(),
                                                                      sessionDuration,
                                                                      CurrentInformation.Network.Lac,
                                                                      CurrentInformation.Network.CellId);
                        ReportingNotifications.NotifyAboutConnectionEstablished(args);
                        CurrentInformation.UpdateNetworkInfo(bearer, TickProvider.GetTickCount());
                        StoreOwnNumber();
                    }
                    catch (Exception x)
                    {
                        LG.Log(TraceLevel.Error, x, "Connected");
                    }
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "MWanConnectedFirst");
                    // Only errors from the state updates before the inner try reach here; they are
                    // rethrown to Connected, which logs them.
                    throw;
                }
            }
        }

        /// <summary>
        /// Connection stays up but its radio technology changed; the change is reported with the
        /// event tick and stored.
        /// </summary>
        private void MwanConnectedSecond(long tickCount, ConnectionType bearer)
        {
            ReportingNotifications.NotifyAboutNetworkCarrierChanged(new MobileNetworkInfo { RadioAccessTechnology = bearer, CarrierChangeTicks = tickCount });
            CurrentInformation.UpdateNetworkInfo(bearer, TickProvider.GetTickCount());
        }


        /// <summary>
        /// Synchronizer work item that retries Sync_ConnectIfCamped. It carries the reconnect flag
        /// between delayed runs.
        /// </summary>
        private class ConnectIfCampedSyncEventArgs : SyncEventArgs
        {
            private bool reconnect;

            internal ConnectIfCampedSyncEventArgs(bool reconnect)
                : base()
            {
                this.reconnect = reconnect;
            }

            public override void Execute(object sender)
            {
                var dm = (DeviceManager)sender;
                dm.Sync_ConnectIfCamped(this.reconnect);
            }
        }

        /// <summary>
        /// Connects once the card is on a network. It polls the NetworkAvailable bit through
        /// 1000-delayed synchronizer retries, up to MaxNStateChecks, then gives up with a faked
        /// Disconnected.
        /// </summary>
        internal void Sync_ConnectIfCamped(bool reconnect)
        {
            using (var respectTracer = new Tracer(reconnect))
            {
                try
                {

                    // No network yet and retries left: count this check and queue another after
                    // the delay. For example, LookIfCamped 29 becomes 30 and is queued; the next
                    // run abandons.
                    if ((Callbacks & CallbackState.NetworkAvailable) == 0 && LookIfCamped < MaxNStateChecks)
                    {
                        respectTracer.WriteTraceLine("There is no network, wait 1 second and try again.");
                        LookIfCamped++;
                        SyncEventArgs syncArgs = new ConnectIfCampedSyncEventArgs(reconnect);
                        SY.RequestSync(this, syncArgs, 1000);
                    }
                    else if ((Callbacks & CallbackState.NetworkAvailable) == CallbackState.NetworkAvailable)
                    {
                        // Reset so the next connect request starts counting from zero.
                        LookIfCamped = 0;
                        respectTracer.WriteTraceLine("Current network state is Camped, proceed to Connect.");
                        // The actual connect is made by the session's call object.
                        SM.GetSession().Call.ConnectToWan(reconnect);
                    }
                    else if (LookIfCamped == MaxNStateChecks)
                    {
                        // Retries used up without a network. The counter is reset and the attempt
                        // ends through a faked Disconnected.
                        LookIfCamped = 0;
                        respectTracer.WriteTraceLine("After " + MaxNStateChecks.ToString() + " checks, we are still not camped on a network. Connect attempt will be abandoned.");
                        MWan.FakeDisconnected(true);
                    }
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e.Message);
                }
            }
        }

        /// <summary>
        /// Rescans for devices unless a device is being added or a newer detection already ran.
        /// While a connection is up or starting, the scan is postponed to Disconnected.
        /// </summary>
        internal void SearchForDevices(long tick)
        {
            using (new Tracer())
            {
                try
                {
                    // A tick older than the last detection means the scan it asks for has already
                    // happened.
                    if ((this.AddingWanDevice != AddingState.NotAdding)
                        || tick < this.tickLastDeviceDetection)
                    {
                        return;
                    }

                    // Scanning can change the port, so it is done only outside the connected and
                    // connecting states.
                    if (RM.WanConState != (State)DeviceState.Connected
                        && RM.WanConState != (State)DeviceState.CarrierFound
                        && RM.WanConState != (State)DeviceState.ConnectingCarrier
                        && RM.WanConState != (State)DeviceState.DisconnectingNoTraffic)
                    {
                        LG.Log(TraceLevel.Info, "ConState is {0}, therefore we will search for devices added or removed.", RM.WanConState);
                        // SearchingDevice marks the scan in progress; UpdateWanDeviceListMDIL sets
                        // the state after the scan in its finally block.
                        RM.WanConState = (State)DeviceState.SearchingDevice;
                        // Unknown new devices are not probed in this scan, and PC card is the type
                        // given to devices added by it.
                        DetectAndProbeDevices(ProbeMethod.ExcludeAllNewDevices, DeviceType.PcCard);
                        // Without MWan no port can be selected, so selection is skipped.
                        if (MWan != null)
                        {
                            EstablishCurrentDevice();
                        }
                        else
                        {
                            LG.Log(TraceLevel.Info, "EstablishCurrentDevice did not run because MWan==null");
                        }
                    }
                    else
                    {
                        LG.Log(TraceLevel.Info, "ConState is {0}, therefore we do not search for devices. Exiting search.", RM.WanConState);
                        // Disconnected reads this flag and runs the search then.
                        this.deviceChangeUnhandled = true;
                    }
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }

        /// <summary>
        /// Synchronizer work item that runs Sync_ProgressBarTimeout with the action it was queued
        /// for.
        /// </summary>
        private class ProgressBarTimeoutSyncEventArgs : SyncEventArgs
        {
            private ProgressBarAction action;

            internal ProgressBarTimeoutSyncEventArgs(ProgressBarAction action)
                : base()
            {
                this.action = action;
            }

            public override void Execute(object sender)
            {
                var dm = (DeviceManager)sender;
                dm.Sync_ProgressBarTimeout(this.action);
            }

        }

        /// <summary>
        /// Runs when a progress-bar timeout queued by CallTimeoutFunction expires without being
        /// cancelled.
        /// </summary>
        internal void Sync_ProgressBarTimeout(ProgressBarAction action)
        {
            using (var tb = new Tracer(action))
            {

                try
                {
                    switch (action)
                    {
                        case ProgressBarAction.ManuallySelectOperator:

                            {
                                // The selected operator was not reached in time, and
                                // NetworkAvailableOpSel did not cancel this timeout.
                                tb.WriteTraceLine("Not registered on selected network at timeout. WanConState=" + RM.WanConState.ToString());

                                // get registered carrier
                                RM.UpdateCurrentCarrierName((int) DI.CarrierId);

                                // Drops the one-shot operator check before switching back to
                                // automatic selection, so it cannot act on the automatic network.
                                NetworkAvailableOpSelRemove();
                                // Returns to automatic operator selection; the carrier name is
                                // refreshed before and after the switch.
                                DevSettings.OpServSel.SelectOperatorAutomatically();

                                // get registered carrier
                                RM.UpdateCurrentCarrierName((int) DI.CarrierId);

                                // Restores the RAT preference chosen in the GUI and posts the
                                // timeout message.
                                DevSettings.OpServSel.UseGuiRATPreference();
                                RM.AddException(new QualaliaException(MessageID.NetworkSearchTimeoutExpired));
                            }
                            break;
                        case ProgressBarAction.ResumeFromStandby:
                            // Still waiting after resume, so no showoff was found in the meantime;
                            // scan for devices now. UpdateWansShowoffs clears ResumeFromStandby
                            // earlier if a showoff appears first.
                            if (ResumeFromStandby)
                            {
                                tb.WriteTraceLine("M3 ResumeFromStandby period timed out, detecting devices...");
                                ResumeFromStandby = false;
                                SearchForDevices(TickProvider.GetTickCount());
                            }
                            break;
                        // Actions without a case here only log.
                        default:
                            tb.WriteTraceLine("Progress bar type not supported, do nothing");
                            break;

                    }
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e.Message);
                }
            }
        }


        /// <summary>
        /// Queues the delayed timeout for a progress-bar action. The operator search and the resume
        /// wait use their own delay kinds, so SY.CancelSyncRequest can cancel them by kind.
        /// </summary>
        internal void CallTimeoutFunction(ProgressBarAction action)
        {
            // Disposed in the finally block instead of a using statement; the effect is the same.
            var tb = new Tracer(action);
            try
            {
                SyncEventArgs syncArgs = new ProgressBarTimeoutSyncEventArgs(action);
                UInt32 timeout = 0;

                switch (action)
                {
                    case ProgressBarAction.ManuallySelectOperator:
                        // The feature setting is multiplied by 1000 for the delay; for example, 90
                        // becomes 90000.
                        timeout = (UInt32)(OpcoSettings.Profile.Features.NetworkSearchTimeout * 1000);
                        SY.RequestSync(this, syncArgs, timeout, SyncDelayKind.ManualSelectOperator);
                        break;

                    case ProgressBarAction.ResumeFromStandby:
                        timeout = MbVisWaitAfterResume;
                        SY.RequestSync(this, syncArgs, timeout, SyncDelayKind.ResumeFromStandby);
                        break;

                    default:
                        // Other actions are queued with delay 0 and no kind;
                        // Sync_ProgressBarTimeout only logs them.
                        SY.RequestSync(this, syncArgs, timeout);
                        break;
                }
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e.Message);
            }
            finally
            {
                tb.Dispose();
            }
        }



        // Returns "true" if current device is disabled or changed; in that case, "this" may have been disposed (!)
        internal bool EstablishCurrentDevice()
        {
            // Picks the device in three steps: first usable present device, else the current one
            // if still present, else the first present one. It then raises deselection, powers
            // down the old device if required, resets per-device state, and switches the port.
            using (new Tracer())
            {
                var retVal = false;
                var skipNewDevice = false;
                WanDevice selDev = null;

                // While a device is being added, or a new device is still unconfirmed, new devices
                // are left out unless they are already current.
                switch (this.AddingWanDevice)
                {
                    case AddingState.Adding:
                    case AddingState.KnownDeviceInserted:
                    case AddingState.NewDeviceNotConfirmed:
                        skipNewDevice = true;
                        break;
                    case AddingState.NotAdding:
                    case AddingState.NewDeviceConfirmed:
                        break;
                    default:
                        break;
                }

                if (skipNewDevice)
                {
                    LG.Log(TraceLevel.Info, "ECD: skipNewDevice is true.");
                }

                var wans = MisaliaSettings.Profile.Wans;

                // Both filters take the "addition confirmed" argument as the inverse of
                // skipNewDevice.
                var pr_conf_u_C = new WanDevices.FindCriterion(delegate(WanDevice dev) { return this.IsPresentAndConfirmedAndUsable(dev, !skipNewDevice); });
                var pr_conf_C = new WanDevices.FindCriterion(delegate(WanDevice dev) { return this.IsPresentAndConfirmed(dev, !skipNewDevice); });

                // retVal starts false, so this first step always runs; each later step runs only
                // if the ones before found nothing.
                if (!retVal)
                {
                    // List order is the preference, so the first usable present device wins.
                    selDev = wans.FindFirst(pr_conf_u_C);
                    if (selDev != null)
                    {
                        retVal = true;
                        LG.Log(TraceLevel.Info, "Select first usable device on WAN list: {0}, {1}", selDev.Name, selDev.ComPort);
                    }
                }
                if (!retVal)
                {
                    // Keeps the current device if it is still present, even if it is unusable,
                    // rather than jumping to another unusable one.
                    selDev = wans.Current;
                    if (selDev != null && selDev.IsPresent)
                    {
                        retVal = true;
                        LG.Log(TraceLevel.Info, "The current device is still present but unusable; keep it selected: {0}, {1}", selDev.Name, selDev.ComPort);
                    }
                }
                if (!retVal)
                {
                    // Last resort: a present, confirmed device even without a SIM or while
                    // unusable.
                    selDev = wans.FindFirst(pr_conf_C);
                    if (selDev != null && selDev.IsPresent)
                    {
                        retVal = true;
                        LG.Log(TraceLevel.Info, "Select first present (but unusable) device on WAN list: {0}, {1}", selDev.Name, selDev.ComPort);
                    }
                }

                // No device qualifies: deselection is raised, records cleared, the state set to
                // card-not-detected, and the port deselected. The method returns false.
                if (!retVal)
                {
                    LG.Log(TraceLevel.Info, "No active device was found.");
                    if (this.CurDev != null)
                    {
                        // Raised before CurDev is cleared, so DeviceDeselected subscribers still
                        // see the old device.
                        OnDeviceDeselected();

                        // at DevDeselected time, is this still the current device?
                        this.CurDev.IsCurrent = false;

                        this.CurDev = null;
                        if (this.CurSim != null)
                        {
                            this.CurSim.IsCurrent = false;
                            this.CurSim = null;
                        }
                        this.DevSettings = null;
                        CurrentInformation.RemoveSimInfo();

                    }
                    RM.SetWanConState(ResourceManager.ExtState.CardNotDetected);
                    // Flags still set mean a card was seen and then disappeared; this is only
                    // logged.
                    if (this.Callbacks != CallbackState.None)
                    {
                        LG.Log(TraceLevel.Info, "We have received CardDetected, but then the device was removed.");
                    }
                    // Moves MWan off the old port. Its return value is ignored and false is
                    // returned.
                    DeselectComPort();
                    return false;
                }

                // Port MWan has now; SelectComPort compares it with the new device's first port.
                var selectedComPort = MWan.SelectedDevice;
                LG.Log(TraceLevel.Info, "selectedComPort is {0}", selectedComPort);

                // Before leaving a device set to disable on exit, its power-down is started. If
                // one is pending, the method returns false and RequestedPowerChange calls back
                // when it completes.
                if (this.CurDev != null && this.CurDev != selDev && !this.deselectingOldDev)
                {
                    LG.Log(TraceLevel.Info, "CurDev!=null && CurDev!=daDev && !deselectingOldDev");
                    // The flag stays true only when DisableCurrentWanDev actually started a power
                    // change.
                    this.deselectingOldDev = PowerDownOnDeselect(false);
                    if (this.deselectingOldDev)
                    {
                        LG.Log(TraceLevel.Info, "deselectingOldDev");
                        return false;
                    }
                }
                // Reached after any power-down has finished, or when none was needed, so the flag
                // is cleared for the next switch.
                this.deselectingOldDev = false;
                // Raised for a replaced device here; the removal case raised it in the no-device
                // branch above.
                if (this.CurDev != null && this.CurDev != selDev)
                {
                    OnDeviceDeselected();
                    LG.Log(TraceLevel.Info, "Raised DeviceDeselected event");
                    // We can't get PowerChange and other messages about the old device after DeviceDeselected.
                    // This should only happen for a device other than the first one.
                }

                // On a new or changed device, fresh DeviceSettings are created and the SIM state
                // is set to unknown until SIM events arrive. RM gets CurrentDevice or ChangeDevice
                // accordingly.
                if (this.CurDev == null || this.CurDev != selDev)
                {
                    ResourceManager.ExtState state;
                    if (this.CurDev == null)
                    {
                        state = ResourceManager.ExtState.CurrentDevice;
                    }
                    else
                    {
                        state = ResourceManager.ExtState.ChangeDevice;
                    }

                    // selDev is non-null here, because every path that leaves it null has already
                    // returned.
                    this.CurDev = selDev;
                    this.CurDev.IsCurrent = true;

                    this.DevSettings = new DeviceSettings();

                    long tickCount = TickProvider.GetTickCount();
                    CurrentInformation.UpdateSimInfo(L1SimStatus.Unknown, tickCount);
                    CurrentInformation.UpdateSimInfo(SimSecurity.Unknown, tickCount);
                    //	Other information (IMSI) re-initialised when SIM available

                    RM.SetWanConState(state);
                }

                LG.Log(TraceLevel.Info, "DEVICE SELECTION: {0}", this.CurDev);

                var profile = MisaliaSettings.Profile;

                // Runs on every call, not only when the device changed; the SIM changed flag is
                // passed and then cleared.
                MisaliaSettings.InitializeServiceModules(profile.Sims.Changed);
                LG.Log(TraceLevel.Verbose, "Initialised Service modules");
                if (profile.Sims.Changed)
                {
                    profile.Sims.Changed = false;
                }

                // A new device whose addition was just confirmed forces the port selection even if
                // MWan is already on that port.
                var forceComConfig = selDev.IsNew && AddingWanDevice == AddingState.NewDeviceConfirmed;
                // The stored port may list several ports separated by ';'; only the first is
                // selected. For example, "COM5;COM7" selects COM5.
                var serv_port = this.CurDev.ComPort.Split(new char[] { ';' });
                var forceReset = false;
                if (forceComConfig)
                {
                    forceReset = true;
                }
                // The result is true only when MWan.SelectDevice was called directly, meaning
                // events now come from the new port.
                return SelectComPort(selectedComPort, serv_port[0], forceReset);
            }
        }

        /// <summary>
        /// Rejects null and absent devices. A new device passes only if it is already current, or
        /// if its addition counts as confirmed.
        /// </summary>
        private bool IsPresentAndConfirmed(WanDevice daDev, bool confirmedDeviceAddition)
        {
            if (daDev == null)
            {
                return false;
            }
            if (!daDev.IsPresent)
            {
                LG.Log(TraceLevel.Info, "Device not present; skip it: {0}", daDev.Name);
                return false;
            }
            // IsCurrent is tested first, so the current device stays selectable while its addition
            // is still unconfirmed.
            if (!daDev.IsCurrent && !confirmedDeviceAddition && daDev.IsNew)
            {
                LG.Log(TraceLevel.Info, "New device, but addition not confirmed; skip it: {0}", daDev.Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds two checks to IsPresentAndConfirmed: the device must not be marked SIM-less, and if
        /// current it must not be Unusable.
        /// </summary>
        private bool IsPresentAndConfirmedAndUsable(WanDevice daDev, bool confirmedDeviceAddition)
        {
            if (!IsPresentAndConfirmed(daDev, confirmedDeviceAddition))
            {
                return false;
            }

            // Not fresh with an empty LastIMSI is the SIM-less mark set by NoSimDetected and
            // first-time startup; a fresh device passes whatever its IMSI.
            if (!daDev.IsFresh && daDev.LastIMSI == string.Empty)
            {
                LG.Log(TraceLevel.Info, "Device without SIM; skip it: {0}", daDev.Name);
                return false;
            }

            // A device that is not current passes here without an ActivityStatus check.
            if (!daDev.IsCurrent)
            {
                return true;
            }
            if (daDev.ActivityStatus == ActivityMode.Unusable)
            {
                LG.Log(TraceLevel.Info, "Device not usable; skip it: {0}", daDev.Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switches MWan to a port. Returns true only when SelectDevice was called directly; it
        /// returns false when nothing changed, or when the switch is deferred to an SDK reset.
        /// </summary>
        private bool SelectComPort(string currentPort, string port, bool force)
        {
            using (new Tracer("Currentport=" + currentPort + ";NewPort=" + port + ";force=" + force.ToString()))
            {
                // Same port and no force: nothing happens, and PowerChangeSeen and the deselect
                // tick stay as they are.
                if (currentPort == port && !force)
                {
                    LG.Log(TraceLevel.Info, "Already on correct port, return.");
                    return false;
                }
                // The device on the new port starts with a fresh first-power-change check.
                this.PowerChangeSeen = false;
                // From now on, events stamped before this tick are dropped by IsOutdated.
                OnComPortDeselected();
                // A direct switch is made when the current port is not a "COM..." name or the card
                // is stable. A COM port with CardUnstable set goes through an SDK reset instead.
                if (!currentPort.StartsWith("COM") || (Callbacks & CallbackState.CardUnstable) == 0)
                {
                    // A reset already in progress also routes the switch through WSDK.Reset.
                    if (WSDK.State != SdkState.Resetting)
                    {
                        MWan.SelectDevice(port);
                        return true;
                    }
                }
                // Stored for SelectComPortOnSdkReset, which selects the port once the reset
                // happens.
                this.newPort = port;
                // Returns false because events from the new port are not yet expected.
                WSDK.Reset(SelectComPortOnSdkReset);
                return false;
            }
        }

        /// <summary>
        /// Callback from WSDK.Reset. It selects the stored port on the MWan instance given by the
        /// reset rather than the static accessor.
        /// </summary>
        private bool SelectComPortOnSdkReset(MWan mwan)
        {
            mwan.SelectDevice(this.newPort);
            return true;
        }

        /// <summary>
        /// Selects the fixed deselect port string; the result is not used.
        /// </summary>
        internal void DeselectComPort()
        {
            var port = ComPortDeselect;
            SelectComPort(MWan.SelectedDevice, port, false);
        }

        /// <summary>
        /// Makes sure MWan is on the current device's full stored port string, or deselects when no
        /// device is current.
        /// </summary>
        internal void UpdateComPort()
        {
            if (this.CurDev == null)
            {
                DeselectComPort();
            }
            else
            {
                SelectComPort(MWan.SelectedDevice, CurDev.ComPort, false);
            }
        }

        /// <summary>
        /// Reads the SIM status bits and turns them into a GUI request or state, then into the PIN
        /// security value. It stores security on the SIM record and posts CardUpdated; the
        /// resulting security value is returned.
        /// </summary>
        private SimSecurity GetSimStatus(MWanEvent wanEvent)
        {
            using (new Tracer(wanEvent))
            {
                // With no SIM info there is nothing to read, so the hardware is marked unavailable
                // and NotPresent is returned.
                if (CurrentInformation.Sim == null)
                {
                    LG.Log(TraceLevel.Warning, "GetSimStatus({0}): SimSettings is null", wanEvent);
                    RM.WanConState = (State)DeviceState.HardwareUnavailable;
                    return SimSecurity.NotPresent;
                }

                // After an unlock, the start-up swallowing of PIN2/PUK2 requests ends and the SIM
                // is marked ready before the bits are read.
                if (wanEvent == MWanEvent.UnlockCard)
                {
                    unlockAtStartup = false;
                    CurrentInformation.UpdateSimInfo(L1SimStatus.Ready, TickProvider.GetTickCount());
                    RM.UpdateWanConStateAtCardUnlocked();
                }

                // Bit mask read from the card; the checks below test individual bits in a fixed
                // order.
                var secSta = MWan.GetSimStatusBm();

                // After a PIN change, a status with no PUK or lock bit returns Unknown without
                // touching state; ChangePin then decides from the attempt counters.
                if (wanEvent == MWanEvent.ChangePin && (secSta & SimStatus.SIM_PUK_1) == 0 && (secSta & SimStatus.SIM_PUK_2) == 0 && (secSta & SimStatus.SIM_LOCKED) == 0)
                {
                    LG.Log(TraceLevel.Info, "ChangePin failed: SimStatusBm=" + secSta.ToString("X"));
                    return SimSecurity.Unknown;
                }

                // Priority order: PUK1, then PIN1, then PIN2, then PUK2, then locked. Only the
                // first bit found is acted on.
                if ((secSta & SimStatus.SIM_PUK_1) != 0)
                {
                    LG.Log(TraceLevel.Info, "PUK1 request (->GUI)");
                    CurrentInformation.UpdateSimInfo(L1SimStatus.Puk1, TickProvider.GetTickCount());
                    RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                    RM.AddWanEventType(EventType.Puk1Request);

                }
                else if ((secSta & SimStatus.SIM_PIN_1) != 0)
                {
                    // PIN1 required: the GUI is asked for the PIN.
                    CurrentInformation.UpdateSimInfo(L1SimStatus.Pin1, TickProvider.GetTickCount());
                    RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                    RM.AddWanEventType(EventType.PinRequest);

                }
                else if ((secSta & SimStatus.SIM_PIN_2) != 0)
                {
                    // A PIN2 request is never shown to the user. During start-up it is answered
                    // with empty codes and a faked unlock, so the card continues as unlocked.
                    if (this.unlockAtStartup)
                    {
                        LG.Log(TraceLevel.Info, "ignore PIN2 request (initial)");
                        MWan.SetPin("", "");
                        LG.Log(TraceLevel.Info, "Returned from MWan.SetPin.");
                        MWan.FakeCardUnlocked(false);
                    }
                    else
                    {
                        LG.Log(TraceLevel.Info, "ignore PIN2 request ({0})", wanEvent);
                    }
                }
                else if ((secSta & SimStatus.SIM_PUK_2) != 0)
                {
                    // The first PUK2 request during start-up is swallowed the same way. A later
                    // one is shown only when it follows PinChanged, and is otherwise ignored.
                    if (this.unlockAtStartup && this.ignorePuk2Request)
                    {
                        LG.Log(TraceLevel.Info, "ignore PUK2 request (first, initial)");
                        MWan.SetPin("", "");
                        LG.Log(TraceLevel.Info, "Returned from MWan.SetPin.");
                        this.ignorePuk2Request = false;
                        MWan.FakeCardUnlocked(false);
                    }
                    else if (wanEvent == MWanEvent.PinChanged)
                    {
                        LG.Log(TraceLevel.Info, "PUK2 request (->GUI)");
                        CurrentInformation.UpdateSimInfo(L1SimStatus.Puk2, TickProvider.GetTickCount());
                        RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                        RM.AddWanEventType(EventType.Puk2Request);
                    }
                    else
                    {
                        LG.Log(TraceLevel.Info, "ignore PUK2 request ({0})", wanEvent);
                    }
                }
                else if ((secSta & SimStatus.SIM_LOCKED) != 0)
                {
                    // A locked SIM without a PIN/PUK bit is treated as fatal.
                    RM.AddWanEventType(EventType.SimFatalError);
                    RM.WanConState = (State)DeviceState.SimFatalError;
                    LG.Log(TraceLevel.Warning, "Sim locked, unknown (0x{0})", secSta.ToString("X"));
                }

                // PIN Security
                if ((secSta & SimStatus.PIN_CHECKED) != 0)
                {
                    // Security order: PIN checked, then not initialised, then not available; with
                    // none of these bits set, security is Off.
                    CurrentInformation.UpdateSimInfo(SimSecurity.On, TickProvider.GetTickCount());

                }
                else if ((secSta & SimStatus.PIN_NOT_INIT) != 0)
                {
                    CurrentInformation.UpdateSimInfo(SimSecurity.NotInitialized, TickProvider.GetTickCount());

                }
                else if ((secSta & SimStatus.PIN_NOT_AVAIL) != 0)
                {
                    CurrentInformation.UpdateSimInfo(SimSecurity.NotPresent, TickProvider.GetTickCount());

                }
                else
                {
                    CurrentInformation.UpdateSimInfo(SimSecurity.Off, TickProvider.GetTickCount());

                }
                // Keeps the stored SIM record's security in step with CurrentInformation.
                if (CurSim != null)
                {
                    CurSim.SimSecurity = CurrentInformation.Sim.Security;
                }

                RM.AddWanEventType(EventType.CardUpdated);
                // Writes the SIM status derived from the same bits again; the value written there
                // is the one left in CurrentInformation.
                SendOnSimStatusEvent(secSta);
                LG.Log(TraceLevel.Info, "simStatusBm={0}, SimSettings.SimSecurity={1}", secSta.ToString("X"), CurrentInformation.Sim.Security);
                // Returns the security value, which ChangeSimSecurity uses to judge whether its
                // request took effect.
                return CurrentInformation.Sim.Security;
            }
        }

        /// <summary>
        /// Shortens a device name by cutting off a trailing number, together with the word before
        /// it or a '#'. For example, "Modem #2" becomes "Modem" and "Foo Modem 3" becomes "Foo". A
        /// name without trailing digits, including an empty one, is returned unchanged.
        /// </summary>
        private static string MakeFriendlierName(string name)
        {
            int i;
            int nameLen = name.Length;
            char[] nameChars = name.ToCharArray();

            // After the loop, i points just past the last non-digit, so chars [i, nameLen) are the
            // trailing digits.
            for (i = nameLen; i > 0; i--)
            {
                // Loop backwards over sequence of digits
                if (!Char.IsDigit(nameChars[i - 1]))
                    break;
            }
            // i equal to the length means no trailing digits.
            if (i == nameLen)
                return name; // There are no digits at the end, so don't shorten it

            // "name #n": drop the '#' and the separators before it, and keep the rest.
            if (i > 0 && nameChars[i - 1] == '#')
            {
                i--;
                while (i > 0 && Char.IsSeparator(nameChars[i - 1]))
                {
                    i--;
                }
                return name.Substring(0, i);
            }
            // Otherwise, drop the separators, the word before the number, and the separators
            // before that word.
            while (i > 0 && Char.IsSeparator(nameChars[i - 1]))
            {
                i--;
            }
            // Walks back over the word before the number, which is removed.
            while (i > 0 && !Char.IsSeparator(nameChars[i - 1]))
            {
                i--;
            }
            while (i > 0 && Char.IsSeparator(nameChars[i - 1]))
            {
                i--;
            }

            // A '-' left at the end is removed with the separators before it; for example, "Foo -
            // Port 3" becomes "Foo".
            if (i > 0 && nameChars[i - 1] == '-')
            {
                i--;
                while (i > 0 && Char.IsSeparator(nameChars[i - 1]))
                {
                    i--;
                }
            }
            // name contains characters from nameChars[0] up to (but not including) nameChars[i]
            return name.Substring(0, i);
        }

        /// <summary>
        /// Removes a trailing " (COMn)" with at least one digit. For example, "Foo (COM12)" becomes
        /// "Foo", while "Foo (COM)" and names without ')' are returned unchanged.
        /// </summary>
        private static string StripComPort(string name)
        {
            int i;
            int nameLen = name.Length;
            char[] nameChars = name.ToCharArray();

            // Only names ending in ')' are examined.
            if (nameLen > 0 && nameChars[nameLen - 1] == ')')
            {
                // Same backward digit scan as in MakeFriendlierName, starting before the ')'.
                for (i = nameLen - 1; i > 0; i--)
                {
                    // Loop backwards over sequence of digits
                    if (!Char.IsDigit(nameChars[i - 1]))
                        break;
                }
                // Requires at least one digit (i < nameLen - 1) and exactly "(COM" right before
                // the digits.
                if (i < nameLen - 1 && i >= 4 && nameChars[i - 4] == '(' && nameChars[i - 3] == 'C' && nameChars[i - 2] == 'O' && nameChars[i - 1] == 'M')
                {
                    i -= 4;
                    while (i > 0 && Char.IsSeparator(nameChars[i - 1]))
                    {
                        i--;
                    }
                    // name contains characters from nameChars[0] up to (but not including) nameChars[i]
                    return name.Substring(0, i);
                }
            }
            // If name doesn't match the pattern, just return name
            return name;
        }

        /// <summary>
        /// Decides whether a detected device and a stored WanDevice are the same hardware. It tries
        /// port plus hardware id, port plus shortened name, name-prefix rules, and finally name
        /// plus hardware id with COM suffixes removed. The first rule that holds returns true.
        /// </summary>
        private static bool DevicesAreEqual(MDeviceInfo diDev, WanDevice daiDev)
        {
            int i;

            // The detected and the stored name are compared after shortening.
            var devName = diDev.FriendlyName;
            var name = daiDev.Name;
            var comPort = diDev.CommPort;
            // The stored port can hold several ports separated by ';'; the detected port must
            // equal one of them.
            var daiDevComPort = daiDev.ComPort.Split(new char[] { ';' });
            var hwId = diDev.ParentInstanceId;
            var stordHwId = daiDev.DeviceId;

            // Without a parent instance id, the first hardware id is used.
            if (string.IsNullOrEmpty(hwId) && diDev.HardwareId != null && diDev.HardwareId[0] != null)
            {
                hwId = diDev.HardwareId[0];
            }

            // A detected device without a name never matches.
            if (string.IsNullOrEmpty(devName))
            {
                LG.Log(TraceLevel.Verbose, "DevicesAreEqual: Not equal, name NULL or empty");
                return false;
            }

            LG.Log(TraceLevel.Verbose, "DevicesAreEqual: 1: name:{0};id:{1};Comport:{2}", devName, hwId, comPort);

            // Both names lose trailing numbers, so "Modem #2" and "Modem #3" compare equal.
            devName = MakeFriendlierName(devName);
            name = MakeFriendlierName(name);
            LG.Log(TraceLevel.Verbose, "DevicesAreEqual: FriendlierName: 1:{0};2:{1}", devName, name);

            bool comEqual = false;
            // An empty detected port never counts as equal.
            if ((!String.IsNullOrEmpty(comPort)) && (daiDevComPort != null) && (daiDevComPort.Length > 0))
            {
                foreach (string port in daiDevComPort)
                {
                    if (port.Equals(comPort))
                    {
                        comEqual = true;
                        break;
                    }
                }
            }

            // An empty stored DeviceId makes this true for any hardware id, since every string
            // starts with the empty string.
            bool hwIdIsPrefix = hwId.StartsWith(stordHwId);

            // Same port and a hardware id that starts with the stored id is the strongest match.
            if (comEqual && hwIdIsPrefix)
            {
                LG.Log(TraceLevel.Verbose, "DevicesAreEqual: equal com port and hwId");
                return true;
            }
            // Same port and the same shortened name also match.
            if ((comEqual) && (devName.Equals(name)))
            {
                LG.Log(TraceLevel.Verbose, "DevicesAreEqual: equal com port and name");
                return true;
            }

            // situation 1a
            if ((daiDevComPort == null && comPort != null) || (comEqual && name.Length < devName.Length))
            {
                // After the swap, name holds the longer one and devName the shorter, so devName
                // can be tested as a prefix of name below.
                string tmpName = name;
                name = devName;
                devName = tmpName;
                // With no stored ports, the detected port is ignored so the name test below can
                // run.
                if (daiDevComPort == null || daiDevComPort.Length == 0)
                {
                    comPort = null;
                }
            }

            // Name-prefix rules apply only when the ports match or the port is to be ignored.
            if (comPort == null || comEqual)
            {
                // For example, name "Foo (COM4)" with devName "Foo" leaves post "(COM4)".
                if (name.StartsWith(devName))
                {
                    i = devName.Length;
                    while (i < name.Length && Char.IsWhiteSpace(name, i))
                    {
                        i++;
                    }
                    // Text of the longer name after the shared prefix and any whitespace.
                    string post = name.Substring(i);
                    // If devmon and daDev match as far as their +ICC names, they are equal
                    if (post == string.Empty)
                    {
                        LG.Log(TraceLevel.Verbose, "DevicesAreEqual: equal com port and name");
                        return true;
                    }
                    // If names match as far as the start of the com port, and com ports match, they are equal
                    if (post.StartsWith("(COM") && post.EndsWith(")"))
                    {
                        // Scans the digits after "(COM"; reaching the last index means all of them
                        // are digits before the ')'. For "(COM4)", i stops at 5, which is the
                        // length minus 1, so the names match.
                        for (i = 4; i < post.Length - 1; i++)
                        {
                            if (!Char.IsDigit(post, i))
                                break;
                        }
                        // An empty number, as in "(COM)", also passes: the scan starts at 4, which
                        // is already the length minus 1.
                        if (i == post.Length - 1)
                        {
                            LG.Log(TraceLevel.Verbose, "DevicesAreEqual: equal com port and name");
                            return true;
                        }
                    }
                }
            }

            //Same com port could be presented with different name caused by lauching software before inserting hardware
            //so we need to do more inspection to judge if one device is connected to two ports or two devices are connected to the same port

            if (!comEqual)
            {
                // Different ports: the names must be equal after removing COM suffixes and the
                // hardware id must match. For example, "Foo (COM3)" and "Foo (COM9)" with matching
                // ids are equal.
                devName = StripComPort(devName);
                name = StripComPort(name);
                if (name == devName)
                {
                    if (hwIdIsPrefix)
                    {
                        LG.Log(TraceLevel.Verbose, "DevicesAreEqual: equal name and hwId");
                        return true;
                    }
                }
            }

            LG.Log(TraceLevel.Verbose, "DevicesAreEqual: Not equal finally");
            return false;
        }

        /// <summary>
        /// Detects devices, finds the supported ones, and passes them to UpdateWanDeviceListMDIL.
        /// The detection list is disposed at the end.
        /// </summary>
        internal void DetectAndProbeDevices(ProbeMethod probing, DeviceType dt)
        {
            Logger logger = LG;
            // Detect current port and devices plugged into it
            MDeviceInfoList devInfoList;
            using (var _TRACE = new Tracer())
            {
                // A Registry result is retried: with 3 allowed, the post-decrement test passes for
                // 3, 2 and 1, so DetectDevices runs at most 4 times.
                const int maxNonOkResults = 3; // Number of non-Ok results allowed
                // Counts down the retries left for the Registry result.
                var nonOkCount = maxNonOkResults;
                WanResult wanResult;
                TraceLevel tLev;
                do
                {
                    tLev = System.Diagnostics.TraceLevel.Info;

                    devInfoList = new MDeviceInfoList();
                    // A new list is created for each attempt.
                    wanResult = devInfoList.DetectDevices();
                    // Stamped after each detection, so SearchForDevices requests older than this
                    // are skipped.
                    tickLastDeviceDetection = TickProvider.GetTickCount();
                    if (wanResult != WanResult.Ok) tLev = System.Diagnostics.TraceLevel.Error;
                    logger.Log(tLev, "DetectDevices: {0}", wanResult);
                } while (wanResult == WanResult.Registry && nonOkCount-- > 0);

                // Any other non-Ok result, or a Registry result left after the retries, ends the
                // run without updating the device list.
                if (wanResult == WanResult.Ok)
                {
                    // Find which of the plugged-in devices are supported
                    if (devInfoList.DeviceCount != 0)
                    {
                        // With zero devices, FindSupportedDevices is skipped and wanResult stays
                        // Ok, so the update still runs and can mark stored devices as not present.
                        wanResult = devInfoList.FindSupportedDevices();
                        if (wanResult != WanResult.Ok) tLev = System.Diagnostics.TraceLevel.Error;
                        logger.Log(tLev, "FindSupportedDevices: {0}", wanResult);
                    }
                    if (wanResult == WanResult.Ok)
                    {
                        UpdateWanDeviceListMDIL(devInfoList, probing, dt);
                    }
                }
                // Disposed after the update; the list is not used afterwards.
                devInfoList.Dispose();
            }
        }

        /// <summary>
        /// Runs on a detection result. It probes the selected devices, and matches each valid
        /// detected device to a stored WanDevice, updating it or adding a new one. Stored devices
        /// not seen are marked NotPresent, and the list is reordered. The finally block updates
        /// state and posts CardUpdated.
        /// </summary>
        internal void UpdateWanDeviceListMDIL(MDeviceInfoList devInfoList, ProbeMethod probing, DeviceType dt)
        {
            Logger logger = LG;
            using (new Tracer(devInfoList.DeviceCount.ToString() + " devices"))
            {
                try
                {
                    // DecideProbing marks which devices need probing and returns their count; with
                    // a count of 0, ProbeDevices is not called.
                    if (DecideProbing(ref devInfoList, probing) != 0)
                    {
                        // Probe these selected devices
                        var lev = TraceLevel.Info;
                        logger.Log(lev, "Before ProbeDevices, supported={0}", devInfoList.SupportedDevices);
                        // Probing can fill in support status and ports that are read below.
                        var wr = devInfoList.ProbeDevices();
                        // Stamped again so requests queued during probing count as already served.
                        tickLastDeviceDetection = TickProvider.GetTickCount();
                        if (wr == WanResult.Ok)
                        {
                            lev = System.Diagnostics.TraceLevel.Info;
                        }
                        else
                        {
                            lev = TraceLevel.Error;
                        }
                        LG.Log(lev, "ProbeDevices returns {0}, supported={1}", wr, devInfoList.SupportedDevices);
                    }

                    // Log device info
                    var logInfo = new string[devInfoList.DeviceCount + 1];
                    // Header row of the table logged after the loop, one line per detected device.
                    logInfo[0] = "DevClass\tSupp  Rem   Probe Compl Ext.Probe   Rim   Dis COM   Name";

                    // Declared outside the loop, so a device that is not both disabled and
                    // supported logs the previous device's value in its "Dis" column.
                    bool devDisabled = false;
                    for (int i = 0; i < (long)(ulong)devInfoList.DeviceCount; i++)
                    {
                        // If enabled status changes later, device will be found again ("_3" instead of "_2",
                        // meaning that Supported=false and Removed=true)
                        var diDev = devInfoList[i];
                        // A null port is treated as empty throughout.
                        var comPort = diDev.CommPort ?? string.Empty;

                        // A supported device flagged as disabled is checked in the configuration
                        // manager. If it is really disabled, it is marked invalid and skipped by
                        // the rest of this update.
                        if (diDev.DeviceDisabled && diDev.Supported)
                        {
                            devDisabled = !IsDeviceEnabled(diDev.DeviceInstanceId, diDev.NicInstanceId);
                            if (devDisabled)
                            {
                                diDev.Invalid = true;
                            }
                        }

                        // The row is built before the filters below, so skipped devices are logged
                        // too.
                        logInfo[i + 1] = diDev.DeviceClass.ToString().PadRight(11)
                            + diDev.Supported.ToString().PadRight(6)
                            + diDev.Removed.ToString().PadRight(6)
                            + diDev.RequiresProbe.ToString().PadRight(6)
                            + diDev.ProbeCompleted.ToString().PadRight(6)
                            + diDev.ExtendedProbe.ToString().PadRight(6)
                            + diDev.ExtendedProbeCompleted.ToString().PadRight(6)
                            + diDev.RimProbe.ToString().PadRight(6)
                            + diDev.DeviceDisabled.ToString().Substring(0, 1)
                            + '/'
                            + devDisabled.ToString().Substring(0, 1)
                            + ' '
                            + comPort.PadRight(6)
                            + diDev.FriendlyName;
                        // Invalid, removed or nameless entries are skipped.
                        if (diDev.Invalid || diDev.Removed || string.IsNullOrEmpty(diDev.FriendlyName))
                        {
                            continue;
                        }
                        // An unsupported device that has a port is not a WAN modem here; one
                        // without a port may still be embedded.
                        if (!diDev.Supported && comPort != string.Empty)
                        {
                            continue;
                        }
                        // Devices whose probe or extended probe has not finished are skipped until
                        // a later scan.
                        if (diDev.RequiresProbe && !diDev.ProbeCompleted)
                        {
                            continue;
                        }
                        if (diDev.ExtendedProbe && !diDev.ExtendedProbeCompleted)
                        {
                            continue;
                        }

                        WanDevice daiDev = null;
                        Boolean devPresent = false;
                        // The first stored device that DevicesAreEqual accepts is updated, and the
                        // loop stops with break in every branch. If none matches, a new entry is
                        // created after the loop.
                        foreach (WanDevice tdev in MisaliaSettings.Profile.Wans)
                        {
                            if (DevicesAreEqual(diDev, tdev))
                            {
                                LG.Log(TraceLevel.Verbose, "UpdateWanDeviceMDIL: N={0},Model={1} found", tdev.Name, tdev.Model);
                                // The showoff status is computed once per stored device, while it
                                // is still Null.
                                if (tdev.IsShowoff == TFU.Null)
                                {
                                    UpdateIsShowoff(tdev);
                                }
                                daiDev = tdev;

                                devPresent = daiDev.IsPresent;
                                // A supported but blocked device shows the DeviceBlocked message
                                // once; IsRejectedShown is reset when the device is seen
                                // unblocked.
                                if (diDev.Supported)
                                {
                                    // Blocked here means the driver flag is set while the
                                    // configuration manager reports the device as enabled.
                                    if (diDev.DeviceDisabled && !devDisabled && !daiDev.IsRejectedShown)
                                    {
                                        RM.AddException(new QualaliaException(MessageID.DeviceBlocked));
                                        daiDev.IsRejectedShown = true;
                                        diDev.Invalid = true;
                                    }
                                    else
                                    {
                                        daiDev.IsRejectedShown = false;
                                    }
                                }

                                // A stored device that was absent and is now detected counts as
                                // reinserted: it is marked fresh and, unless embedded, moved to
                                // the top of the list.
                                if (!devPresent)
                                {
                                    //card reinserted here
                                    if (this.AddingWanDevice == AddingState.Adding)
                                    {
                                        this.AddingWanDevice = AddingState.KnownDeviceInserted;
                                    }
                                    LG.Log(TraceLevel.Info, "Mark card as fresh: {0}; ActivityStatus={1};IsCurrent={2}", daiDev.Name, daiDev.ActivityStatus, daiDev.IsCurrent.ToString());
                                    daiDev.IsFresh = true;
                                    // Moving it to the top makes it the preferred device for
                                    // EstablishCurrentDevice.
                                    if (daiDev.Connectivity != ConnectivityType.Embedded)
                                    {
                                        MisaliaSettings.Profile.Wans.MoveDeviceToTop(daiDev.Id);
                                    }
                                    LG.Log(TraceLevel.Info, "temp#1: daiDev= {0}; ActivityStatus={1};IsCurrent={2}", daiDev.Name, daiDev.ActivityStatus, daiDev.IsCurrent.ToString());
                                }
                                // An embedded device stored without a port takes the detected one
                                // and becomes Active.
                                if (daiDev.Type == DeviceType.Embedded && daiDev.ComPort == String.Empty && comPort != String.Empty)
                                {
                                    LG.Log(TraceLevel.Info, "temp#HP only!: daiDev= {0}; ActivityStatus={1};IsCurrent={2}", daiDev.Name, daiDev.ActivityStatus, daiDev.IsCurrent.ToString());
                                    daiDev.ComPort = comPort;
                                    daiDev.ActivityStatus = ActivityMode.Active;
                                    if (daiDev.IsShowoff == TFU.Null)
                                    {
                                        UpdateIsShowoff(daiDev);
                                    }
                                    if (daiDev.DriverVersion == String.Empty)
                                    {
                                        LG.Log(TraceLevel.Error, "UpdateWanDeviceListMDIL-2: no DriverVersion");
                                    }
                                    break;
                                }
                                // The current device on the same port, or with no port reported,
                                // keeps its state unless it was NotPresent.
                                if (daiDev.IsCurrent && (comPort == daiDev.ComPort || comPort == string.Empty))
                                {
                                    LG.Log(TraceLevel.Info, "ActivityStatus of current device is: {0} {1}", daiDev.ActivityStatus, daiDev.Name);
                                    if (daiDev.ActivityStatus != ActivityMode.NotPresent)
                                    {
                                        break;
                                    }
                                }
                                LG.Log(TraceLevel.Info, "temp#2: daiDev= {0}; ActivityStatus={1};IsCurrent={2}", daiDev.Name, daiDev.ActivityStatus, daiDev.IsCurrent.ToString());
                                // An embedded device that is not current and shows no port is set
                                // to automatic port selection.
                                if (!daiDev.IsCurrent && daiDev.Type == DeviceType.Embedded && comPort == string.Empty)
                                {
                                    daiDev.ComPort = comPort;
                                    LG.Log(TraceLevel.Info, "{0} comPort set Empty to force automatic device detection.", daiDev.Name);
                                    daiDev.ActivityStatus = ActivityMode.COMAutoSelect;
                                    break;
                                }
                                LG.Log(TraceLevel.Verbose, "temp#3: daiDev= {0}; ActivityStatus={1};IsCurrent={2}", daiDev.Name, daiDev.ActivityStatus, daiDev.IsCurrent.ToString());
                                // A device whose port changed takes the new port.
                                if (comPort != daiDev.ComPort && !string.IsNullOrEmpty(comPort))
                                {
                                    LG.Log(TraceLevel.Verbose, "temp#4: daiDev= {0}; ActivityStatus={1};IsCurrent={2};ComPort={3}", daiDev.Name, daiDev.ActivityStatus, daiDev.IsCurrent.ToString(), daiDev.ComPort);
                                    daiDev.ComPort = comPort;
                                }
                                LG.Log(TraceLevel.Verbose, "temp#5: daiDev= {0}; ActivityStatus={1};IsCurrent={2};ComPort={3}", daiDev.Name, daiDev.ActivityStatus, daiDev.IsCurrent.ToString(), daiDev.ComPort);
                                // A fresh device is marked NotActive until it is selected.
                                if (daiDev.IsFresh)
                                {
                                    daiDev.ActivityStatus = ActivityMode.NotActive;
                                }
                                LG.Log(TraceLevel.Info, "temp#6: daiDev= {0}; ActivityStatus={1};IsCurrent={2}", daiDev.Name, daiDev.ActivityStatus, daiDev.IsCurrent.ToString());
                                break;
                            }
                        }
                        //dev not in persistent store; create and initialize entry
                        if (daiDev == null)
                        {
                            // No stored match: the identification entry for the name decides
                            // whether the device counts as embedded and supplies manufacturer and
                            // power options.
                            var settings = Settings.GetSettings;
                            var devId = settings.GetIdentificationEntry(diDev.FriendlyName);
                            var isEmbedded = devId != null && devId.ConnectivityType == ConnectivityType.Embedded;
                            LG.Log(TraceLevel.Info, "{0}: isEmbedded: {1}", diDev.FriendlyName, isEmbedded.ToString());

                            // A new entry is created for supported devices, devices with a port,
                            // and embedded ones; anything else is ignored.
                            if (diDev.Supported || comPort != string.Empty || isEmbedded)
                            {
                                // New stored device with a new id; the fields below are filled
                                // before selection can see it.
                                daiDev = MisaliaSettings.Profile.Wans.Add(Guid.NewGuid());
                                // A new supported but blocked device shows the DeviceBlocked
                                // message at once.
                                if (diDev.Supported && diDev.DeviceDisabled && !devDisabled)
                                {
                                    RM.AddException(new QualaliaException(MessageID.DeviceBlocked));
                                    daiDev.IsRejectedShown = true;
                                    diDev.Invalid = true;
                                }
                                // The parent instance id becomes the hardware id, or empty when
                                // there is none.
                                if (string.IsNullOrEmpty(diDev.ParentInstanceId))
                                {
                                    daiDev.HardwareID = string.Empty;
                                }
                                else
                                {
                                    daiDev.HardwareID = diDev.ParentInstanceId;
                                }
                                daiDev.Name = diDev.FriendlyName;
                                daiDev.ComPort = comPort;
                                var driverVer = diDev.DriverVer;
                                if (string.IsNullOrEmpty(driverVer))
                                {
                                    driverVer = string.Empty;
                                }
                                daiDev.DriverVersion = driverVer;
                                if (devId != null)
                                {
                                    daiDev.Manufacturer = devId.Manufacturer;
                                }
                                // With a port the device starts NotActive; without one it starts
                                // in automatic port selection.
                                if (comPort != string.Empty)
                                {
                                    daiDev.ActivityStatus = ActivityMode.NotActive;
                                    if (string.IsNullOrEmpty(daiDev.DriverVersion))
                                    {
                                        LG.Log(TraceLevel.Error, "UpdateWanDeviceListMDIL-1: no DriverVersion");
                                    }
                                }
                                else
                                {
                                    daiDev.ActivityStatus = ActivityMode.COMAutoSelect;
                                }
                                LG.Log(TraceLevel.Info, "Mark new card as fresh: {0}", daiDev.Name);
                                daiDev.IsFresh = true;
                                // The identification entry supplies the default power behaviour on
                                // start and exit.
                                if (devId != null)
                                {
                                    LG.Log(TraceLevel.Info, devId);
                                    daiDev.EnableOnStart = devId.EnableOnStart;
                                    daiDev.DisableOnExit = devId.DisableOnExit;
                                }

                                // The operator feature PowerOn overrides the entry and enables the
                                // device on start.
                                if (OpcoSettings.Profile.Features.PowerOn)
                                {
                                    daiDev.EnableOnStart = true;
                                }
                                // A new device is never kept disabled at first.
                                daiDev.KeepDisabled = false;

                                // Embedded devices are typed Embedded and the hardware data is
                                // flagged; others get the type passed in by the caller.
                                if (isEmbedded)
                                {
                                    daiDev.Type = DeviceType.Embedded;
                                    daiDev.Connectivity = ConnectivityType.Embedded;

                                    // Resolved through BaseFactory; the flag is set on the
                                    // instance the factory returns.
                                    var hwdata = BaseFactory.GetInstanceOf<IHardwareData>();
                                    hwdata.IsEmbedded = true;
                                }
                                else
                                {
                                    daiDev.Type = dt;
                                }
                                // Name, manufacturer and type are set above, so the showoff rules see them.
                                UpdateIsShowoff(daiDev);
                                // A new device found while adding makes the addition unconfirmed,
                                // so EstablishCurrentDevice skips it until it is confirmed.
                                if (this.AddingWanDevice == AddingState.Adding || AddingWanDevice == AddingState.KnownDeviceInserted)
                                {
                                    this.AddingWanDevice = AddingState.NewDeviceNotConfirmed;
                                }
                                LG.Log(TraceLevel.Verbose, "{0}: added to Wans: {1}, {2}", diDev.FriendlyName, daiDev.Id, daiDev);
                            }
                        }
                    }
                    // The table is logged after all devices are handled, so it shows flags such as
                    // Invalid as set during this pass.
                    foreach (string li in logInfo)
                    {
                        LG.Log(TraceLevel.Info, li);
                    }

                    foreach (WanDevice daDev in MisaliaSettings.Profile.Wans)
                    {
                        LG.Log(TraceLevel.Info, "{0}: New ActivityStatus is {1}", daDev.Name, daDev.ActivityStatus);
                    }

                    // Second pass over the stored devices: any device with no valid, supported (or
                    // port-less) detected match is marked NotPresent and not fresh.
                    foreach (WanDevice daDev in MisaliaSettings.Profile.Wans)
                    {
                        // Assumed removed until a detected entry proves otherwise.
                        var removed = true;
                        for (int i = 0; i < (long)(ulong)devInfoList.DeviceCount; i++)
                        {
                            MDeviceInfo diDev = devInfoList[i];
                            string comPort = diDev.CommPort ?? string.Empty;
                            // Entries marked invalid during this pass, such as blocked devices, do
                            // not keep a stored device present.
                            if (!diDev.Invalid
                                && !diDev.Removed
                                && DevicesAreEqual(diDev, daDev))
                            {
                                // A match that is unsupported but has a port leaves the device
                                // marked removed.
                                if (!diDev.Supported && comPort != string.Empty)
                                    break;
                                removed = false;
                                break;
                            }
                        }
                        if (removed == true)
                        {
                            // If the removed device is current and a PPP error is pending, the
                            // queued disconnection-error work is cancelled and the session is
                            // closed as lost.
                            if (daDev.IsCurrent && (SM.GetConnectionCall().PppError != 0))
                            {
                                SY.CancelSyncRequest(SyncDelayKind.GetDisconnectionError);
                                SM.GetConnectionCall().UpdateDisconReason(DisconnectReason.Connlost);
                                SM.GetConnectionCall().ReportConnectionEnd();
                            }
                            // NotPresent here makes IsPresent false, which PrefDev and the
                            // selection filters rely on.
                            daDev.ActivityStatus = ActivityMode.NotPresent;
                            LG.Log(TraceLevel.Info, "{0}: Mark card as not fresh.", daDev.Name);
                            daDev.IsFresh = false;
                        }
                        // An embedded device that is not present is marked Unusable, and the
                        // current device, whichever it is, is marked fresh.
                        if (daDev.Type == DeviceType.Embedded && !daDev.IsPresent)
                        {
                            daDev.ActivityStatus = ActivityMode.Unusable;
                            if (this.CurDev != null)
                            {
                                this.CurDev.IsFresh = true;
                            }
                        }

                    }
                    foreach (WanDevice daDev in MisaliaSettings.Profile.Wans)
                    {
                        LG.Log(TraceLevel.Info, "{0}: New ActivityStatus is {1}", daDev.Name, daDev.ActivityStatus);
                    }

                    // Reorders and filters the list according to the product's vendor rules.
                    PreferQualaliaLiteDevice();
                }
                finally
                {
                    // Runs even on exceptions, so the state leaves SearchingDevice after every
                    // scan.
                    RM.UpdateWanConStateAfterDevSearch();
                    RM.AddWanEventType(EventType.CardUpdated);
                }
            }
        }

        /// <summary>
        /// True only when at least one id is given and every given id resolves to an enabled node.
        /// Any exception is replaced by a new Exception("IsDeviceEnabled").
        /// </summary>
        private bool IsDeviceEnabled(string devId, string nicId)
        {
            //if NiC is disabled return false
            //if none is disabled return true
            //if one or more of the devices are disabled return false

            var retVal = true;

            try
            {
                // Both ids null means nothing can be checked, and the device counts as disabled.
                retVal = (devId != null || nicId != null);

                // The NIC is checked only if the device node passed.
                if (retVal
                    && devId != null)
                {
                    retVal = IsNodeEnabled(devId);
                }
                if (retVal
                    && nicId != null)
                {
                    retVal = IsNodeEnabled(nicId);
                }
            }
            catch
            {
                // The original exception is not kept as the inner exception.
                throw new Exception("IsDeviceEnabled");
            }
            return retVal;
        }

        /// <summary>
        /// Queries the Windows Configuration Manager through the ConfigManager wrapper. A node that
        /// cannot be located, or whose status cannot be read, counts as disabled.
        /// </summary>
        private bool IsNodeEnabled(string node)
        {
            var retVal = false;
            int iDevNode;

            // ConfigManager has to be set by outside code before this runs.
            if (ConfigManager.CliCmLocateDevNode(node, out iDevNode))
            {
                var pulStatus = default(Boolean);
                var pulNodeProb = default(Win32CmProb);
                // The status flag decides whether the problem code is looked at.
                if (ConfigManager.CliCmGetDevNodeStatus(iDevNode, ref pulStatus, ref pulNodeProb))
                {
                    // With the flag set, the node counts as enabled unless its problem code is one
                    // of the two disabled codes.
                    if (pulStatus)
                    {
                        retVal = pulNodeProb != Win32CmProb.Disabled && pulNodeProb != Win32CmProb.DisableAbsolute;
                    }
                    else
                    {
                        // With the flag clear, the node counts as enabled.
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Marks the detected devices that ProbeDevices should probe and returns how many there
        /// are. It skips finished, invalid and non-modem entries, and applies rules for unsupported
        /// devices, devices sharing a product id, current devices and new devices.
        /// </summary>
        private int DecideProbing(ref MDeviceInfoList devInfoList, ProbeMethod probing)
        {
            int devCount = 0;
            // With no stored devices, probing becomes Complete even if the caller asked to exclude
            // new devices.
            if (MisaliaSettings.Profile.Wans.Count == 0)
            {
                probing = ProbeMethod.Complete;
            }
            LG.Log(TraceLevel.Info, "Probing method is: {0}", probing);
            for (int i = 0; i < (long)(ulong)devInfoList.DeviceCount; i++)
            {
                var diDev = devInfoList[i];
                // Nothing to decide for invalid, removed or already-probed entries, or for
                // supported ones that need no probe.
                if (diDev.Invalid || diDev.Removed || diDev.ProbeCompleted || (diDev.Supported && !diDev.RequiresProbe))
                {
                    continue;
                }
                // Only named modems are probed; probe flags on other entries are cleared.
                if (diDev.DeviceClass != WanDevClass.Modem || string.IsNullOrEmpty(diDev.FriendlyName))
                {
                    diDev.RequiresProbe = false;
                    diDev.ExtendedProbe = false;
                    LG.Log(TraceLevel.Info, "Probing suppressed for non-modem device {0}", diDev.FriendlyName);
                    continue;
                }
                // A supported device needing a probe that shares its port with the entry that the
                // helper below recognises counts once, and the scan ends at once. Later entries
                // keep their current flags and are not counted.
                if (diDev.RequiresProbe && diDev.Supported && IsBlackberry3rdPort(devInfoList, diDev))
                {
                    devCount++;
                    break;
                }


                // With Complete probing, every unsupported modem is marked for probing, unless a
                // supported device shares its instance-id prefix up to "PID_" and four more
                // characters.
                if (probing == ProbeMethod.Complete)
                {
                    if (!diDev.Supported)
                    {
                        diDev.RequiresProbe = true;
                        // Compared in upper case; a missing instance id gives an empty string,
                        // which has no "PID_".
                        var prdId = string.IsNullOrEmpty(diDev.DeviceInstanceId) ? string.Empty : diDev.DeviceInstanceId.ToUpper();
                        //PID_6000 OR PID_7000
                        var index = prdId.IndexOf("PID_");
                        // Requires four characters after "PID_".
                        if (index != -1 && prdId.Length >= (index + 8))
                        {
                            // For example, "USB\VID_AAAA&PID_1234&MI_02\X" becomes
                            // "USB\VID_AAAA&PID_1234".
                            prdId = prdId.Substring(0, index + 8);
                            for (int modemIndex = 0; modemIndex < (long)(ulong)devInfoList.DeviceCount; modemIndex++)
                            {
                                //the second modem device should be excluded from probing as well
                                if (devInfoList[modemIndex].Supported && devInfoList[modemIndex].DeviceInstanceId.ToUpper().StartsWith(prdId))
                                {
                                    LG.Log(TraceLevel.Info, "Ericsson check#1: Probing suppressed for second modem device {0}", diDev.FriendlyName);
                                    diDev.RequiresProbe = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                // A stored match decides too: the current device is never probed, and an
                // unsupported known device is probed.
                var found = false;
                foreach (WanDevice daDev in MisaliaSettings.Profile.Wans)
                {
                    if (DevicesAreEqual(diDev, daDev))
                    {
                        found = true;
                        if (daDev.IsCurrent)
                        {
                            diDev.RequiresProbe = false;
                            LG.Log(TraceLevel.Info, "Suppressed probing of current device {0}", diDev.FriendlyName);
                        }
                        else if (!diDev.Supported)
                        {
                            // Overrides the shared-prefix exclusion above for known unsupported
                            // devices.
                            diDev.RequiresProbe = true;
                        }
                        break;
                    }
                }
                LG.Log(TraceLevel.Verbose, "{0} not found!", diDev.FriendlyName);
                // In ExcludeAllNewDevices mode, devices not in the stored list are not probed, so
                // SearchForDevices does not probe unknown hardware.
                if (probing == ProbeMethod.ExcludeAllNewDevices && !found && diDev.RequiresProbe)
                {
                    diDev.RequiresProbe = false;
                    LG.Log(TraceLevel.Info, "New device excluded from probing and detection: {0}", diDev.FriendlyName);
                }

                // An unsupported device whose identification entry says no probe is needed is
                // dropped from probing.
                if (!diDev.Supported)
                {
                    var settings = Settings.GetSettings;
                    DeviceIdentification idEntry = null;
                    // The identification entry is looked up only for devices still marked for
                    // probing.
                    if (diDev.RequiresProbe)
                    {
                        idEntry = settings.GetIdentificationEntry(diDev.FriendlyName);
                    }
                    if (idEntry != null && idEntry.NoProbeRequired)
                    {
                        diDev.RequiresProbe = false;
                        LG.Log(TraceLevel.Info, "Ericsson check#2: Unsupported device excluded from probing: {0}", diDev.FriendlyName);
                    }

                    if (diDev.RequiresProbe)
                    {
                        LG.Log(TraceLevel.Info, "Unsupported device included in probing: {0}", diDev.FriendlyName);
                    }
                }

                // Counts every device left marked for probing.
                if (diDev.RequiresProbe)
                {
                    devCount++;
                }
            }
            LG.Log(TraceLevel.Info, "Call ProbeDevices to probe {0} devices", devCount.ToString());

            // Returned count; UpdateWanDeviceListMDIL calls ProbeDevices only when it is not 0.
            return devCount;
        }

        /// <summary>
        /// True when another detected entry uses the same non-null port and its name contains the
        /// fixed virtual-serial-port string tested below.
        /// </summary>
        private bool IsBlackberry3rdPort(MDeviceInfoList devInfoList, MDeviceInfo diDev)
        {
            var retVal = false;
            for (int loopIndex = 0; loopIndex < (long)(ulong)devInfoList.DeviceCount; loopIndex++)
            {
                MDeviceInfo diTmpDev = devInfoList[loopIndex];
                if (diTmpDev != diDev)
                {
                    // Entries without a port never match.
                    if (diTmpDev.CommPort != null && diTmpDev.CommPort == diDev.CommPort)
                    {
                        if (diTmpDev.FriendlyName.Contains("RIM Virtual Serial Port"))
                        {
                            LG.Log(TraceLevel.Info, "Probe RIM standard modem: {0},{1}", diDev.FriendlyName, diDev.CommPort);
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Fills the tri-state IsShowoff once, while it is Null. Professional products show every
        /// device, embedded devices never show, and others show if no known vendor keyword is found
        /// or the keyword is in the product vendor string.
        /// </summary>
        private void UpdateIsShowoff(WanDevice dev)
        {
            using(new Tracer("WANDev=" + dev.Name.ToString()))
            {
                try
                {
                    // An already decided value is kept; callers check for Null before calling too.
                    if (dev.IsShowoff != TFU.Null)
                    {
                        return;
                    }

                    // The professional product shows every device.
                    if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
                    {
                        dev.IsShowoff = TFU.True;
                        return;
                    }

                    // Embedded devices are never showoffs outside the professional product.
                    if (dev.Type == DeviceType.Embedded)
                    {
                        dev.IsShowoff = TFU.False;
                        return;
                    }

                    string vmf;
                    // The manufacturer is matched in lower case, with the device name as the
                    // fallback.
                    if (!String.IsNullOrEmpty(dev.Manufacturer))
                    {
                        vmf = dev.Manufacturer.ToLower();
                    }
                    else
                    {
                        vmf = dev.Name.ToLower();
                    }

                    // The first keyword found is mapped to the vendor's canonical spelling, which
                    // is then searched in the product vendor string; unknown vendors give null.
                    if (vmf.Contains("welterex"))
                        vmf = "Welterex";
                    else if (vmf.Contains("option"))
                        vmf = "Option";
                    else if (vmf.Contains("galvorio"))
                        vmf = "Galvorio";
                    else if (vmf.Contains("samsung"))
                        vmf = "Samsung";
                    else if (vmf.Contains("sierra"))
                        vmf = "Sierra";
                    else if (vmf.Contains("zte"))
                        vmf = "ZTE";
                    else if (vmf.Contains("seiko"))
                        vmf = "Seiko";
                    else 
                        vmf = null;

                    // Unknown vendor: showoff. Known vendor: showoff only if the product's vendor
                    // string contains that canonical name. For example, a keyword mapped to "X"
                    // with vendor string "YZ" gives False.
                    if (String.IsNullOrEmpty(vmf) || EnvironmentData.GetInstance().Product.Vendor.Contains(vmf))
                    {
                        dev.IsShowoff = TFU.True;
                    }
                    else
                    {
                        dev.IsShowoff = TFU.False;
                    }

                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e, "UpdateIsShowoff");
                }
                finally
                {
                    LG.Log(TraceLevel.Info, "dev.IsShowoff=" + dev.IsShowoff);
                }
            }

        }

        /// <summary>
        /// Recomputes the Wans showoff flags: present if some present, usable showoff has a SIM,
        /// plus the added/removed bits passed in. Listeners are notified only if the flags differ
        /// from before.
        /// </summary>
        internal void UpdateWansShowoffs(bool showoffsAdded, bool showoffsRemoved)
        {
            var wans = MisaliaSettings.Profile.Wans;
            // Snapshot taken before the reset, for the change check at the end.
            var oldVisDevs = wans.Showoffs;

            // Cleared first, so the added and removed bits last only until the next call.
            MisaliaSettings.Profile.Wans.ResetShowoffs();

            using(new Tracer())
            {
                bool visdev = false;

                // The loop stops at the first qualifying device.
                foreach (var device in wans)
                {
                    // Only present, usable devices with IsShowoff True count.
                    if (device.IsShowoff == TFU.True && device.IsPresent && device.ActivityStatus != ActivityMode.Unusable)
                    {
                        // Devices marked SIM-less are skipped, with the same test used in
                        // selection.
                        if (!device.IsFresh && device.LastIMSI == string.Empty)
                        {
                            LG.Log(TraceLevel.Info, "Skipping device w'out SIM");
                            continue;
                        }
                        wans.Showoffs |= VisibilityInfo.ShowoffsPresent;
                        LG.Log(TraceLevel.Info, "Showoff {0} is Present", device.Name);
                        visdev = true;
                        break;
                    }
                }
                // No qualifying device clears the present bit.
                if (!visdev)
                {
                    wans.Showoffs &= ~VisibilityInfo.ShowoffsPresent;
                    LG.Log(TraceLevel.Info, "No Showoffs Present");
                }
                // Added and removed bits come from the caller, for example DevicePowerChange or
                // CardNotDetected.
                if (showoffsAdded == true)
                {
                    wans.Showoffs |= VisibilityInfo.ShowoffAdded;
                }
                if (showoffsRemoved == true)
                {
                    wans.Showoffs |= VisibilityInfo.ShowoffRemoved;
                }

                LG.Log(TraceLevel.Info, "ShowoffsPresent={0}", VisibilityInfo.ShowoffsPresent & wans.Showoffs);
                LG.Log(TraceLevel.Info, "ShowoffAdded={0}", VisibilityInfo.ShowoffAdded & wans.Showoffs);
                LG.Log(TraceLevel.Info, "ShowoffRemoved={0}", VisibilityInfo.ShowoffRemoved & wans.Showoffs);

                //Resume from standby M3 requirement is that until we have
                //visibility, wait 44 secs and check for a showoff at the end
                //of that timer
                if (ResumeFromStandby)
                {
                    // While resuming from standby, the method returns before notifying unless the
                    // flag with value 4 is set; without that flag the resume timeout stays in
                    // effect.
                    if ((4 & (int)wans.Showoffs) == 0)
                        return;

                    LG.Log(TraceLevel.Info, "M3 ResumeFromStandby period terminated because a showoff was found.");
                    // The flag ends the resume wait, so Sync_ProgressBarTimeout will not search
                    // when the timeout fires.
                    ResumeFromStandby = false;
                }

                // Listeners are notified only when the flags changed since the snapshot.
                if (oldVisDevs != wans.Showoffs)
                    wans.NotifyShowoffsChanged();
            }
        }

        /// <summary>
        /// Sets showoffsRemoved when the current showoff device, formerly active or auto-selecting,
        /// goes to a radio-off level after the first network was received. Errors reset the flag.
        /// </summary>
        internal void WasShowoffPoweredOff(WanDevPowerLevel p, ActivityMode oldMode, out bool showoffsRemoved)
        {
            using(new Tracer("PwrLevel=" + p.ToString() + ";oldActMode=" + oldMode.ToString()))
            {
                try
                {
                    showoffsRemoved = false;
                    // The showoff status is computed first if still Null.
                    if (this.CurDev.IsShowoff == TFU.Null)
                    {
                        UpdateIsShowoff(this.CurDev);
                    }

                    // Non-showoff devices never set the flag.
                    if (this.CurDev.IsShowoff != TFU.True)
                    {
                        LG.Log(TraceLevel.Info, "At PowerChange, a showoff was not added");
                        return;
                    }

                    // Only a device that was in use (Active or COMAutoSelect) can disappear from
                    // view.
                    switch (oldMode)
                    {
                        case ActivityMode.COMAutoSelect:
                        case ActivityMode.Active:
                            if (p == WanDevPowerLevel.HardwareDisabled || p == WanDevPowerLevel.AirplaneMode || p == WanDevPowerLevel.RxRfOff || p == WanDevPowerLevel.TxRfOff)
                            {
                                // Before any network was received, the device was never shown, so
                                // nothing counts as removed.
                                if ((Callbacks & CallbackState.FirstNetworkAvailableRecd) == CallbackState.FirstNetworkAvailableRecd)
                                {
                                    LG.Log(TraceLevel.Info, "setting showoffsremoved to true");
                                    showoffsRemoved = true;
                                }
                            }
                            break;
                        default:
                            //There is no showoff to be removed
                            break;
                    }
                    LG.Log(TraceLevel.Info, "At PowerChange, showoffsRemoved=" + showoffsRemoved.ToString());
                }
                catch (Exception e)
                {
                    showoffsRemoved = false;
                    LG.Log(TraceLevel.Error, e, "WasShowoffPoweredOff");
                }
            }
        }

        /// <summary>
        /// Sets showoffsAdded when the current showoff device moves from an inactive mode to full
        /// power or a radio-off level.
        /// </summary>
        internal void WasShowoffPoweredOn(WanDevPowerLevel p, ActivityMode oldMode, out bool showoffsAdded)
        {
            showoffsAdded = false;
            if (this.CurDev.IsShowoff == TFU.Null)
            {
                UpdateIsShowoff(this.CurDev);
            }

            if (this.CurDev.IsShowoff != TFU.True)
            {
                showoffsAdded = false;
                LG.Log(TraceLevel.Info, "At PowerChange, a showoff was not added");
                return;
            }
            // Old modes NotPresent, Unusable and NotActive can yield an added showoff; Active and
            // COMAutoSelect cannot.
            switch (oldMode)
            {
                case ActivityMode.NotPresent:
                case ActivityMode.Unusable:
                case ActivityMode.NotActive:
                    // For example, old mode NotActive and level HighPower sets the flag.
                    if (p == WanDevPowerLevel.HighPower || p == WanDevPowerLevel.AirplaneMode || p == WanDevPowerLevel.RxRfOff || p == WanDevPowerLevel.TxRfOff)
                    {
                        showoffsAdded = true;
                    }
                    break;
                case ActivityMode.COMAutoSelect:
                case ActivityMode.Active:
                default:
                    //No showoff can be added
                    showoffsAdded = false;
                    break;
            }
            LG.Log(TraceLevel.Info, "At PowerChange, showoffsAdded=" + showoffsAdded.ToString());
        }

        /// <summary>
        /// For non-professional products, removes the devices that the vendor rules below reject,
        /// moves an embedded first entry to the end of the list, and moves the package vendor's
        /// first matching device to the top.
        /// </summary>
        private void PreferQualaliaLiteDevice()
        {
            // The professional product keeps the list as it is.
            if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
            {
                return;
            }
            String driverpackage = EnvironmentData.GetInstance().Product.Vendor;

            using(new Tracer(driverpackage))
            {
                // Rejected devices are collected first and removed afterwards, so the list is not
                // changed while it is being enumerated.
                IList<WanDevice> unSupDevList = new List<WanDevice>();
                foreach (WanDevice an_itemNIC in MisaliaSettings.Profile.Wans)
                {
                    // The three rules test a vendor keyword in the name or the manufacturer
                    // against the package vendor string; a device can be added to the removal list
                    // by more than one rule.
                    if (an_itemNIC.Name.Contains("Welterex") && !driverpackage.Contains("Welterex"))
                        unSupDevList.Add(an_itemNIC);
                    if (an_itemNIC.Connectivity == ConnectivityType.Embedded && an_itemNIC.Manufacturer.Contains("Sierra"))
                        unSupDevList.Add(an_itemNIC);
                    if (an_itemNIC.Connectivity == ConnectivityType.Embedded && an_itemNIC.Manufacturer.Contains("Welterex") && !driverpackage.Contains("Welterex"))
                        unSupDevList.Add(an_itemNIC);
                }

                LG.Log(TraceLevel.Info, "QUALALIALite Package is {0}", driverpackage);
                // Removed devices come back as new entries when detected again.
                foreach (WanDevice an_itemNIC in unSupDevList)
                {
                    LG.Log(TraceLevel.Info, "Removing unsupported {0}", an_itemNIC.Name);
                    //Device will be added back when connected next time
                    MisaliaSettings.Profile.Wans.Remove(an_itemNIC);
                }

                // With fewer than two devices there is nothing to reorder.
                if (MisaliaSettings.Profile.Wans.Count < 2)
                    return;

                // An embedded first entry goes to the end, so an external device becomes
                // preferred.
                if (MisaliaSettings.Profile.Wans[0].Connectivity == ConnectivityType.Embedded)
                {
                    WanDevice toBeMoved = MisaliaSettings.Profile.Wans[0];
                    MisaliaSettings.Profile.Wans[0].Remove();
                    MisaliaSettings.Profile.Wans.AddAtEndOfList(toBeMoved);
                }
                // The first vendor keyword found in the package string decides which device is
                // moved to the top.
                if (driverpackage.Contains("Option"))
                {
                    PutMyDevFirst("Option");
                }
                else if (driverpackage.Contains("Welterex"))
                {
                    PutMyDevFirst("Welterex");
                }
                else if (driverpackage.Contains("Galvorio"))
                {
                    PutMyDevFirst("Galvorio");
                }
                else if (driverpackage.Contains("ZTE"))
                {
                    PutMyDevFirst("ZTE");
                }
            }
        }

        /// <summary>
        /// Moves the first non-embedded device whose name contains the keyword to the top. If the
        /// first device in the list already matches, nothing changes. For example, with [A,
        /// B(keyword, embedded), C(keyword)], C is moved to index 0.
        /// </summary>
        private void PutMyDevFirst(String mfrName)
        {
            int devCount = 0;
            foreach (WanDevice an_itemNIC in MisaliaSettings.Profile.Wans)
            {
                // Matching embedded devices are passed over.
                if (an_itemNIC.Name.Contains(mfrName))
                {
                    // devCount 0 means the first entry matches, which is already the top.
                    if (devCount == 0)
                    {
                        return;
                    }
                    // Returns right after changing the list, so the enumeration does not continue
                    // over the changed list.
                    if (an_itemNIC.Connectivity != ConnectivityType.Embedded)
                    {
                        MisaliaSettings.Profile.Wans.Remove(an_itemNIC);
                        MisaliaSettings.Profile.Wans.Insert(0, an_itemNIC);
                        LG.Log(TraceLevel.Info, "{0} was moved to top of wanDevList by M3", an_itemNIC.Name);
                        return;
                    }
                }
                devCount++;
            }
        }

        /// <summary>
        /// Marks the stored devices fresh, so the "without SIM" test stops excluding them until SIM
        /// events update them.
        /// </summary>
        internal void FreshenDevices()
        {
            using(new Tracer())
            {
                MisaliaSettings.Profile.Wans.SetIsFresh();
            }
        }

        /// <summary>
        /// Splits the cell identity into radio technology and cell id and stores them with the area
        /// code. There is no outdated check, so updates from a previous port are stored too.
        /// </summary>
        internal void LocationUpdate(object sender, LocationUpdateEventArgs lArgs)
        {
            using (new Tracer())
            {
                try
                {
                    uint cellId, rat;

                    // DecodeCellIdentity returns both parts from the single reported value.
                    MWan.DecodeCellIdentity(lArgs.CellId, out rat, out cellId);

                    LG.Log(TraceLevel.Info, "======== LocationUpdate: LAC={0}; CELL={1}", lArgs.Lac.ToString(), cellId.ToString());

                    // All three values are stored as strings with the event's own tick.
                    CurrentInformation.UpdateNetworkInfo(cellId.ToString(),
                                                lArgs.Lac.ToString(),
                                                rat.ToString(),
                                                lArgs.TickCount);
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }
        #endregion

        /// <summary>
        /// Sends the AT command that turns on numeric "+CME ERROR:" replies, which the
        /// extended-error filters and LogExtErrMsgs look for.
        /// </summary>
        private void EnableExtendedErrorMessages()
        {
            using (new Tracer())
            {
                MWan.SendRawData("AT+CMEE=1\r");
            }
        }

        /// <summary>
        /// Turns interface tracing on for any WanInterfaceTrace level above 0 and returns whether
        /// it is on.
        /// </summary>
        internal bool EnableInterfaceTrace()
        {
            var tracingLevel = Settings.GetSettings.Intern.WanInterfaceTrace;
            var enabled = tracingLevel > 0;
            IntfcTraceConfig.Tracing(enabled);

            return enabled;
        }

        /// <summary>
        /// Attaches trace filters by WanInterfaceTrace level: 1 selected SMS, phonebook and update
        /// events; 2 and above all of them; 1–2 also AT+CMEE commands and error replies; 3 all
        /// commands and replies; 4 device monitoring. Each call adds another subscription.
        /// </summary>
        internal void ConfigureInterfaceTrace()
        {
            int tracingLevel = Settings.GetSettings.Intern.WanInterfaceTrace;
            // Level 1 traces only the listed SMS and phonebook events and hides frequent update
            // events.
            if (tracingLevel == 1)
            {
                MWan.TraceFilterSmsEvt += TraceUsefulSmsEvents;
                MWan.TraceFilterPbEvt += TraceUsefulPbEvents;
                MWan.TraceFilterUpdEvt += TraceRareUpdateEvents;
            }
            else if (tracingLevel >= 2)
            {
                // Levels 2 and higher trace every SMS, phonebook and update event.
                MWan.TraceFilterSmsEvt += TraceAllSmsEvents;
                MWan.TraceFilterPbEvt += TraceAllPbEvents;
                MWan.TraceFilterUpdEvt += TraceAllUpdateEvents;
            }

            // Levels 1 and 2 also trace the extended-error enable command and "+CME ERROR:"
            // replies.
            if (tracingLevel >= 1 && tracingLevel < 3)
            {
                MWan.TraceFilterDataTx += TraceExtErrMsgEnable;
                MWan.TraceFilterDataRx += TraceExtErrMsgs;
            }
            else if (tracingLevel == 3)
            {
                // Level 3 traces every command and reply, with no reply flagged as an error.
                MWan.TraceFilterDataTx += TraceAllCommands;
                MWan.TraceFilterDataRx += TraceAllResponses;
            }
            else if (tracingLevel == 4)
            {
                // Level 4 adds device-monitor tracing and turns on device data tracing below.
                MWan.TraceFilterDevMon += TraceDeviceMonitoringNormally;
            }
            // Device data tracing is on only at level 4.
            MWanDeviceData.Tracing = tracingLevel == 4;
            // Extended error replies are logged at every level, including 0.
            MWan.DeviceMonitorRx += LogExtErrMsgs;
        }

        /// <summary>
        /// Removes every filter ConfigureInterfaceTrace can attach, whatever level was used, and
        /// turns device data tracing off.
        /// </summary>
        internal void ResetInterfaceTrace()
        {
            MWan.TraceFilterDataTx -= TraceExtErrMsgEnable;
            MWan.TraceFilterDataRx -= TraceExtErrMsgs;
            MWan.TraceFilterDataTx -= TraceAllCommands;
            MWan.TraceFilterDataRx -= TraceAllResponses;
            MWan.TraceFilterDevMon -= TraceDeviceMonitoringNormally;
            MWan.TraceFilterSmsEvt -= TraceUsefulSmsEvents;
            MWan.TraceFilterPbEvt -= TraceUsefulPbEvents;
            MWan.TraceFilterSmsEvt -= TraceAllSmsEvents;
            MWan.TraceFilterPbEvt -= TraceAllPbEvents;
            MWan.TraceFilterUpdEvt -= TraceRareUpdateEvents;
            MWan.TraceFilterUpdEvt -= TraceAllUpdateEvents;
            // Turned off together with the filters.
            MWanDeviceData.Tracing = false;
            MWan.DeviceMonitorRx -= LogExtErrMsgs;
        }

        // Service access callbacks

        private bool TraceExtErrMsgEnable(object sender, TraceFilterDataTxEventArgs e) { return e.Command.StartsWith("AT+CMEE"); }

        /// <summary>
        /// Traces only "+CME ERROR:" replies and flags them as errors for the trace output.
        /// </summary>
        private bool TraceExtErrMsgs(object sender, TraceFilterDataRxEventArgs e)
        {
            var isError = e.Response.StartsWith("+CME ERROR:");
            // The flag is set on the event args for the caller to read.
            e.IsErrResponse = isError;
            return isError;
        }
        /// <summary>
        /// Logs extended error replies from the device monitor at Verbose level.
        /// </summary>
        private void LogExtErrMsgs(object sender, DeviceMonitorRxEventArgs e)
        {
            if (e.Received.StartsWith("+CME ERROR:"))
            {
                LG.Log(TraceLevel.Verbose, "Extended Error Message: {0}", e.Received);
            }
        }

        private bool TraceAllCommands(object sender, TraceFilterDataTxEventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Traces every reply; the error flag is cleared, so at level 3 no reply is marked as an
        /// error.
        /// </summary>
        private bool TraceAllResponses(object sender, TraceFilterDataRxEventArgs e)
        {
            e.IsErrResponse = false;
            return true;
        }

        private bool TraceDeviceMonitoringNormally(object sender, TraceFilterDevMonEventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Trace filter: true means trace. Only list changes and read completions are traced.
        /// </summary>
        private bool TraceUsefulSmsEvents(object sender, TraceFilterSmsEvtEventArgs e)
        {
            switch (e.Event)
            {
                case WanSmsEvent.HandleListChange:
                case WanSmsEvent.LocalReadComplete:
                case WanSmsEvent.RemoteReadComplete:
                case WanSmsEvent.ReadComplete:
                    return true;
                default:
                    return false;
            }
        }
        private bool TraceAllSmsEvents(object sender, TraceFilterSmsEvtEventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Only phonebook reads and changes are traced.
        /// </summary>
        private bool TraceUsefulPbEvents(object sender, TraceFilterPbEvtEventArgs e)
        {
            switch (e.Event)
            {
                case WanPbEvents.ReadPhonebook:
                case WanPbEvents.Changed:
                    return true;
                default:
                    return false;
            }
        }
        private bool TraceAllPbEvents(object sender, TraceFilterPbEvtEventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Signal-level and ready-status updates are suppressed; all other update events are
        /// traced.
        /// </summary>
        private bool TraceRareUpdateEvents(object Sender, TraceFilterUpdEvtEventArgs e)
        {
            switch (e.Event)
            {
                case UpdateEvents.RssiBer:
                case UpdateEvents.GetReadyStatus:
                    return false;
                default:
                    return true;
            }
        }
        private bool TraceAllUpdateEvents(object sender, TraceFilterUpdEvtEventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Reduces the service bitmask to one connection type: the most capable technology bit set
        /// wins. For example, Lte with Umts gives Lte, and Hsupa with Hsdpa gives Hspa. A mask
        /// without a known bit gives Gprs and logs a warning.
        /// </summary>
        private static ConnectionType ServiceType2ConnectionType(ServiceType serviceType)
        {
            ConnectionType connectionType;
            // Tested in order from most to least capable, so lower bits are ignored when a higher
            // one is set.
            if ((serviceType & ServiceType.Lte) != 0)
            {
                connectionType = ConnectionType.Lte;
            }
            else if ((serviceType & ServiceType.HspaPlus) != 0)
            {
                connectionType = ConnectionType.HspaPlus;
            }
            else if ((serviceType & ServiceType.Hsupa) != 0 && (serviceType & ServiceType.Hsdpa) != 0)
            {
                // Both HSPA directions together are reported as combined HSPA; a single direction
                // keeps its own type.
                connectionType = ConnectionType.Hspa;
            }
            else if ((serviceType & ServiceType.Hsupa) != 0)
            {
                connectionType = ConnectionType.Hsupa;
            }
            else if ((serviceType & ServiceType.Hsdpa) != 0)
            {
                connectionType = ConnectionType.Hsdpa;
            }
            else if ((serviceType & ServiceType.Umts) != 0)
            {
                connectionType = ConnectionType.Umts;
            }
            else if ((serviceType & ServiceType.Edge) != 0)
            {
                connectionType = ConnectionType.Edge;
            }
            else if ((serviceType & ServiceType.Gprs) != 0)
            {
                connectionType = ConnectionType.Gprs;
            }
            else if ((serviceType & ServiceType.Cdma) != 0)
            {
                connectionType = ConnectionType.Cdma;
            }
            else if ((serviceType & ServiceType.Gsm) != 0)
            {
                connectionType = ConnectionType.Gsm;
            }
            else
            {
                // Fallback for an empty or unknown mask, logged with the mask in hexadecimal.
                connectionType = ConnectionType.Gprs;
                LG.Log(TraceLevel.Warning, "unknown service type {0}", serviceType.ToString("X"));
            }
            return connectionType;
        }

        /// <summary>
        /// Stores the subscriber number from DI on the current SIM when one is present. The number
        /// must be at least two characters long and consist only of '+' and digits.
        /// </summary>
        internal void StoreOwnNumber()
        {
            using (var tracer = new Tracer())
            {
                // With no current SIM there is nowhere to store the number.
                if (this.CurSim == null)
                {
                    tracer.WriteTraceLine("Current SIM is null");
                    return;
                }
                var subNumber = DI.SubNumber;
                // A single character is treated the same as an empty number.
                if (string.IsNullOrEmpty(subNumber) || subNumber.Length <= 1)
                {
                    tracer.WriteTraceLine("DI.SubNumber is empty");
                    return;
                }
                // For example, "+123" passes and "12-3" does not.
                var isPhoneNumber = CheckStringIsPhoneNumber(subNumber, subNumber.Length);
                if (isPhoneNumber)
                {
                    UpdatePhoneNumInSIMData();
                }
            }
        }

        /// <summary>
        /// Checks the first iLen characters against '+' and the digits; iLen must not exceed the
        /// string's length. An empty range gives true.
        /// </summary>
        private bool CheckStringIsPhoneNumber(string sStr, int iLen)
        {
            const string allowedChars = "+0123456789";
            var isPhoneNumber = true;
            // Stops at the first other character.
            for (int i = 0; i < iLen; i++)
            {
                // Each character is checked as a one-character substring of the allowed set.
                if (!allowedChars.Contains(sStr.Substring(i, 1)))
                {
                    isPhoneNumber = false;
                    break;
                }
            }
            return isPhoneNumber;
        }

        /// <summary>
        /// Writes the ICCID and number to CurrentInformation. A stored number that matches is only
        /// marked verified; a missing or different one is replaced by its international form.
        /// Requires CurSim to be set, which StoreOwnNumber checks.
        /// </summary>
        internal void UpdatePhoneNumInSIMData()
        {
            using (new Tracer())
            {
                try
                {
                    // CurrentInformation is updated before the SIM record is compared.
                    CurrentInformation.UpdateSimInfo(DI.IccId, DI.SubNumber, TickProvider.GetTickCount());
                    if (string.IsNullOrEmpty(this.CurSim.IccId))
                    {
                        this.CurSim.IccId = DI.IccId;
                    }
                    // An identical stored number only marks the SIM verified; no CardUpdated is
                    // posted.
                    if (!string.IsNullOrEmpty(this.CurSim.OwnNumber))
                    {
                        // Exact ordinal comparison with the number from DI.
                        if (string.Equals(this.CurSim.OwnNumber, DI.SubNumber))
                        {
                            MisaliaSettings.Profile.Sims.CurrentIsVerified = true;
                            return;
                        }
                        LG.Log(TraceLevel.Warning, "DI.SubNumber != CurSim.OwnNumber: {0} != {1}", DI.SubNumber, this.CurSim.OwnNumber);
                    }
                    // The stored number is converted to international form using the operator's
                    // SMSC prefixes, then the SIM is marked verified and the GUI is told.
                    this.CurSim.OwnNumber = Tools.GetInternationalPhoneNumber(DI.SubNumber,
                                                                             OpcoSettings.Profile.OpcoData.SmscPhonePrefix,
                                                                             OpcoSettings.Profile.OpcoData.SmscTrunkPrefix);
                    MisaliaSettings.Profile.Sims.CurrentIsVerified = true;
                    RM.AddWanEventType(EventType.CardUpdated);
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x, "UpdatePhoneNumberInSIMData");
                }
            }
        }

        /// <summary>
        /// Maps the status bits to one SIM status in the order PIN1, PUK1, failure, ready, and
        /// writes it to CurrentInformation. With none of these bits set, the status is Unknown.
        /// </summary>
        private void SendOnSimStatusEvent(SimStatus wanSdkStatus)
        {
            var simStatus = L1SimStatus.Unknown;
            // Here PIN1 is tested before PUK1, the reverse of GetSimStatus.
            if ((wanSdkStatus & SimStatus.SIM_PIN_1) != 0)
            {
                simStatus = L1SimStatus.Pin1;
            }
            else if ((wanSdkStatus & SimStatus.SIM_PUK_1) != 0)
            {
                simStatus = L1SimStatus.Puk1;
            }
            else if ((wanSdkStatus & SimStatus.SIM_FAILURE) != 0)
            {
                simStatus = L1SimStatus.Invalid;
            }
            else if ((wanSdkStatus & SimStatus.SIM_READY) != 0)
            {
                simStatus = L1SimStatus.Ready;
            }
            LG.Log(TraceLevel.Info, "OnSimStatus:simStatus={0}", simStatus);
            CurrentInformation.UpdateSimInfo(simStatus, TickProvider.GetTickCount());
        }

        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without a null check.
        /// </summary>
        internal static event Action FirstNetworkAvailable = delegate { };
        /// <summary>
        /// Raised by MWanConnectedFirst through SyncInvoke with the current connection data.
        /// </summary>
        internal static event Action<IL1MobileConnectionInfoAboutData> NetworkAdapterActivated = delegate { };

        /// <summary>
        /// Set from outside; IsNodeEnabled reads it, so it must be assigned before device detection
        /// checks blocked devices.
        /// </summary>
        internal static IWin32Cfgmgr32Dll ConfigManager { private get; set; }
        /// <summary>
        /// Set from outside; SetPukViaService uses it for the PUK fallback.
        /// </summary>
        internal static IL0ProcessToServiceCommunicator Communicator { private get; set; }

        /// <summary>
        /// Starts a disconnect and, only when a real MWan.Disconnect was issued, reports the
        /// connection as breaking with the given reason. Errors are logged and rethrown.
        /// </summary>
        internal void DisconnectFromWan(DisconnectReason reason)
        {
            using (new Tracer(reason.ToString()))
            {
                try
                {
                    // False means no connection was up, or the end was faked, so no breaking
                    // report is sent.
                    var connected = DisconnectFromWan();
                    if (connected == false)
                    {
                        return;
                    }

                    var session = String.Empty;
                    ulong callDuration = 0;
                    // The report carries an empty session string and duration 0.
                    var eventArg = new ConnectionBrokenEventArgs(reason,
                                                               session,
                                                               callDuration);

                    ReportingNotifications.NotifyAboutConnectionBreaking(eventArg);
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Cancels a pending auto-reconnect. If a connection is up or starting, the state moves to
        /// DisconnectingNoTraffic and the disconnect is requested; it returns true only when
        /// MWan.Disconnect was called.
        /// </summary>
        private bool DisconnectFromWan()
        {
            using (var _TRACE = new Tracer())
            {
                // A pending auto-reconnect would reconnect right after this disconnect, so it is
                // removed first.
                if ((this.Callbacks & CallbackState.NetworkAvailableAutoReconnect) != 0)
                {
                    _TRACE.WriteTraceLine("Taking NetworkAvailableAutoReconnect callback handler off.");
                    _TRACE.WriteTraceLine("Progress bar timed out: WanConState was " + RM.WanConState.ToString());
                    NetworkAvailableAutoReconnectRemove();
                    this.Callbacks &= ~CallbackState.NetworkAvailableAutoReconnect;
                }

                // Only Connected, ConnectingCarrier and CarrierFound are disconnected; other
                // states return false with no change.
                if (RM.WanConState == (State)DeviceState.Connected
                    || RM.WanConState == (State)DeviceState.ConnectingCarrier
                    || RM.WanConState == (State)DeviceState.CarrierFound)
                {
                    // Set before disconnecting, so NetworkAvailable and PPPStatus treat the
                    // teardown as a disconnect.
                    RM.WanConState = (State)DeviceState.DisconnectingNoTraffic;

                    SM.GetSession();
                    // Without the NetworkAvailable bit, no connect was sent and no Disconnected
                    // callback will come, so one is faked.
                    if ((this.Callbacks & CallbackState.NetworkAvailable) == 0)
                    {
                        _TRACE.WriteTraceLine("Call Disconnected here, because we have not yet sent the Connect call, therefore we won't get a Disconnected callback.");
                        MWan.FakeDisconnected(true);
                        return false;
                    }
                    // The last WAN error is reset before disconnecting, so any error read later
                    // belongs to this disconnect.
                    MWan.SetWanError(ErrorCode.Ok, "");
                    MWan.Disconnect();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Starts a connection. A dirty connection profile is rewritten first, and the connect is
        /// then deferred to the next NetworkAvailable. Otherwise MWan.Connect is called now, unless
        /// the last connection was lost and is still being torn down. Requires a current device.
        /// </summary>
        internal bool MWanConnect()
        {
            
            using (var _TRACE = new Tracer())
            {
                try
                {
                    bool retVal = true;
                    ConnectionCall callSpecs = SM.GetSession().Call;
                    // Only devices without an inherited connection rewrite a dirty profile.
                    if (this.CurDev.IsInheritedConnected == false && DevSettings.UsrConnProf.IsDirty)
                    {
                        ServiceType srvType = OpServSelection.Conv2ServiceType(ProfilesData.ReadPreferredWanConnection());
                        retVal = DevSettings.UsrConnProf.SetFromDataStore(srvType);
                        if (retVal)
                        {
                            // The connect is made by NetworkAvailableMakeAConnect on the next
                            // NetworkAvailable; true means it is scheduled.
                            NetworkAvailableMakeAConnectAdd();
                            return true;
                        }
                        else
                        {
                            LG.Log(TraceLevel.Error, "MWanConnect: UsrConnProf was not set successfully");
                            LG.Log(TraceLevel.Info, "Connection Attempt abandoned.");
                            // A profile that cannot be written ends the attempt with
                            // ConnectionModeFail and a faked Disconnected.
                            SM.GetSession().Call.UpdateDisconReason(DisconnectReason.ConnectionModeFail);
                            MWan.FakeDisconnected(true);
                            return false;
                        }
                    }
                    //clear CurDev inheritedconnect flag
                    this.CurDev.IsInheritedConnected = false;

                    // While a lost connection is disconnecting or idle, no new connect is started
                    // and false is returned.
                    if (RM.WanConState == (State)(DeviceState.DisconnectingNoTraffic)
                        || RM.WanConState == (State)(DeviceState.Idle))
                    {
                        if (callSpecs.GetDisconReason() == DisconnectReason.Connlost)
                        {
                            return false;
                        }
                    }

                    LG.Log(TraceLevel.Info, "About to call MWan.Connect...");
                    // Counted before connecting, as in NetworkAvailableMakeAConnect.
                    SM.failedConnectionAttempts++;
                    MWan.SetWanError(ErrorCode.Ok, "");
                    // Returns MWan's result for the connect request.
                    return MWan.Connect();
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the last error code and text from MWan and traces them.
        /// </summary>
        internal ErrorCode GetLastWanError(out string description)
        {
            using (var _TRACE = new Tracer())
            {
                ErrorCode err = ErrorCode.Ok;

                err = MWan.GetLastWanError(out description);

                _TRACE.WriteTraceLine("MWanErrorCode=" + err.ToString() + ", description=" + description);
                return err;
            }
        }

        /// <summary>
        /// At exit, a connected session is closed with reason Exit; the Disconnected handler then
        /// powers the device down if configured.
        /// </summary>
        internal void DisconnectOnExit(object sender, AtExitEventArgs e)
        {
            if (RM.WanConState == (State)DeviceState.Connected)
            {
                ObraTo.Disconnect(DisconnectReason.Exit);
            }
        }

        /// <summary>
        /// At exit, lets the exit logic wait for the disconnect: the waiter is attached to both the
        /// success and the failure event.
        /// </summary>
        internal void WaitForDisconnectOnExit(object sender, AtExitEventArgs e)
        {
            if (RM.WanConState == (State)DeviceState.Connected)
            {
                EventHandler<EventArgs> waitHandler = e.Waiter;
                // The waiter is attached to MWan events by method reference.
                MWan.Disconnected += waitHandler.Invoke;
                MWan.DisconnectFailed += waitHandler.Invoke;
            }
        }

        /// <summary>
        /// Powers the current device up. Returns true when a power-on is in progress or was just
        /// requested, and false when the device is already at full power or has no power
        /// management. Level Unknown marks a user request: KeepDisabled is cleared, the level is
        /// read from MWan, and feedback is given.
        /// </summary>
        internal bool EnableCurrentWanDev(WanDevPowerLevel currentLevel)
        {
            using (var _TRACE = new Tracer(currentLevel.ToString()))
            {
                var giveFeedback = false;

                // Callers pass Unknown for a user request and the reported level for automatic
                // restores.
                if (currentLevel == WanDevPowerLevel.Unknown)
                {
                    this.CurDev.KeepDisabled = false;
                    currentLevel = MWan.PowerLevel;
                    giveFeedback = true;
                }

                // The current level is recorded as requested before deciding.
                UpdatePowerLevel(currentLevel, true);

                // Already at full power: nothing to do, with a success message for a user request.
                if (currentLevel == WanDevPowerLevel.HighPower)
                {
                    LG.Log(TraceLevel.Info, "EnableCurrentWanDev: device was already on full power");
                    if (giveFeedback)
                    {
                        RM.AddException(new QualaliaException(MessageID.EnableDeviceSuccessStarted));
                    }
                    return false;
                }
                else if (RM.WanConState == (State)DeviceState.Initialized)
                {
                    LG.Log(TraceLevel.Info, "EnableCurrentWanDev: device is already being enabled");
                    return true;
                }
                else if (currentLevel == WanDevPowerLevel.Unknown)
                {
                    // Still Unknown after reading from MWan means the device does not support
                    // power management.
                    LG.Log(TraceLevel.Info, "EnableCurrentWanDev: Device doesn't support power management.");
                    return false;
                }
                else
                {
                    LG.Log(TraceLevel.Info, "EnableCurrentWanDev: about to set power to Full.");
                    // Initialized marks the pending power-on, so DevicePowerChange and
                    // RequestedPowerChange can judge its outcome.
                    RM.WanConState = (State)DeviceState.Initialized;
                    // Stored so the power-change handlers give feedback only for user requests.
                    this.giveFeedbackOnPowerChange = giveFeedback;
                    // The result arrives as RequestedPowerChange and DevicePowerChange events.
                    MWan.PowerLevel = WanDevPowerLevel.HighPower;
                    // A failed property set posts the enable-failed message, but the method still
                    // returns true.
                    if (!MWan.PropertySetSuccessfully)
                    {
                        _TRACE.WriteErrorLine("set PowerLevel failed.");
                        RM.AddException(new QualaliaException(MessageID.EnableDeviceFailStarted));
                    }
                    // Marked unstable until the power change settles, so a port switch in the
                    // meantime uses the SDK reset path.
                    Callbacks |= CallbackState.CardUnstable;
                    return true;
                }
            }
        }

        /// <summary>
        /// Powers the current device down, preferring airplane mode, then TxRf off, then the
        /// RxRf-capable path. With checkOnly, nothing changes and the result only says whether a
        /// power-down would start. Level Unknown marks a user request, as in EnableCurrentWanDev.
        /// </summary>
        internal bool DisableCurrentWanDev(WanDevPowerLevel currentLevel, Boolean checkOnly)
        {
            using (new Tracer(currentLevel + ", " + checkOnly))
            {
                var retVal = false;
                var giveFeedback = false;
                // A user request sets KeepDisabled so the device stays off on later first power
                // reports.
                if (currentLevel == WanDevPowerLevel.Unknown)
                {
                    if (!checkOnly)
                    {
                        this.CurDev.KeepDisabled = true;
                        giveFeedback = true;
                    }
                    currentLevel = MWan.PowerLevel;
                }
                // With checkOnly, even the level is not recorded.
                if (!checkOnly)
                {
                    UpdatePowerLevel(currentLevel, true);
                }

                // A reduced level returns early if the device is already disabled (false) or being
                // disabled (true); other reduced levels continue.
                switch (currentLevel)
                {
                    case WanDevPowerLevel.Unknown:
                    case WanDevPowerLevel.MinPower:
                    case WanDevPowerLevel.TxRfOff:
                    case WanDevPowerLevel.RxRfOff:
                        // A reduced level in SwHardwareDisabled counts as already off.
                        if (RM.WanConState == (State)DeviceState.SwHardwareDisabled)
                        {
                            LG.Log(TraceLevel.Info, "DisableCurrentWanDev: device was already disabled");
                            return false;
                        }
                        else if (RM.WanConState == (State)DeviceState.PowerSaveMode)
                        {
                            // PowerSaveMode means a power-down is already pending.
                            LG.Log(TraceLevel.Info, "DisableCurrentWanDev: device is already being disabled");
                            return true;
                        }
                        break;
                    // Airplane mode or hardware-disabled is already off; it returns false with a
                    // success message for a user request.
                    case WanDevPowerLevel.AirplaneMode:
                    case WanDevPowerLevel.HardwareDisabled:
                        LG.Log(TraceLevel.Info, "DisableCurrentWanDev: device was already disabled");
                        if (giveFeedback)
                        {
                            RM.AddException(new QualaliaException(MessageID.DisableDeviceSuccessStarted));
                        }
                        return false;
                    default:
                        break;
                }

                // The device's supported levels decide the method used.
                var supportedLevels = MWan.SupportedPowerLevels;

                // Stored only for a real request, so a check leaves the feedback flag alone.
                if (!checkOnly)
                {
                    this.giveFeedbackOnPowerChange = giveFeedback;
                }
                // Airplane mode is preferred when supported; PowerSaveMode marks the power-down as
                // pending for RequestedPowerChange.
                if ((supportedLevels & WanDevPowerLevel.AirplaneMode) != 0)
                {
                    if (!checkOnly)
                    {
                        LG.Log(TraceLevel.Info, "DisableCurrentWanDev: turn radio off.");
                        RM.WanConState = (State)DeviceState.PowerSaveMode;
                        MWan.PowerLevel = WanDevPowerLevel.AirplaneMode;
                        if (!MWan.PropertySetSuccessfully)
                        {
                            LG.Log(TraceLevel.Error, "set PowerLevel failed.");
                            RM.AddException(new QualaliaException(MessageID.DisableDeviceFailStarted));
                        }
                        Callbacks |= CallbackState.CardUnstable;
                    }

                    // True also in checkOnly mode: a power-down would start.
                    retVal = true;
                }
                else if ((supportedLevels & WanDevPowerLevel.TxRfOff) != 0 && (currentLevel & WanDevPowerLevel.TxRfOff) == 0)
                {
                    // TxRf off is used when airplane mode is not supported and the current level
                    // does not already have TxRf off. RequestedPowerChange then turns RxRf off as
                    // a second step.
                    if (!checkOnly)
                    {
                        LG.Log(TraceLevel.Info, "DisableCurrentWanDev: turn TxRf off.");
                        RM.WanConState = (State)DeviceState.PowerSaveMode;
                        MWan.PowerLevel = WanDevPowerLevel.TxRfOff;
                        if (!MWan.PropertySetSuccessfully)
                        {
                            LG.Log(TraceLevel.Error, "set PowerLevel failed.");
                            RM.AddException(new QualaliaException(MessageID.DisableDeviceFailStarted));
                        }
                        Callbacks |= CallbackState.CardUnstable;
                    }
                    retVal = true;
                }
                else if ((supportedLevels & WanDevPowerLevel.RxRfOff) != 0)
                {
                    // Reached when airplane mode is unsupported and either TxRf off is unsupported
                    // or already in effect, while RxRf off is supported.
                    if (!checkOnly)
                    {
                        LG.Log(TraceLevel.Info, "DisableCurrentWanDev: turn RxRf off.");
                        RM.WanConState = (State)DeviceState.PowerSaveMode;
                        MWan.PowerLevel = WanDevPowerLevel.TxRfOff;
                        if (!MWan.PropertySetSuccessfully)
                        {
                            LG.Log(TraceLevel.Error, "set PowerLevel failed.");
                            RM.AddException(new QualaliaException(MessageID.DisableDeviceFailStarted));
                        }
                        Callbacks |= CallbackState.CardUnstable;
                    }
                    retVal = true;
                }
                else
                {
                    // No supported way to power down: a real request posts the failure message and
                    // clears the feedback flag.
                    if (!checkOnly)
                    {
                        LG.Log(TraceLevel.Info, "DisableCurrentWanDev: device could not be disabled.  supportedLevels = "
                                    + supportedLevels + ". CurrentLevel = " + currentLevel);
                        RM.AddException(new QualaliaException(MessageID.DisableDeviceFailStarted));
                        this.giveFeedbackOnPowerChange = false;
                    }
                    retVal = false;
                }
            
                return retVal;
            }
        }

        /// <summary>
        /// Starts or checks the power-down of a current device configured to disable on exit.
        /// Devices with unknown level, or already in airplane mode or hardware-disabled, are left
        /// alone and give false.
        /// </summary>
        internal bool PowerDownOnDeselect(Boolean checkOnly)
        {
            // Devices without DisableOnExit are never powered down here.
            if (this.CurDev != null && this.CurDev.DisableOnExit)
            {
                WanDevPowerLevel level = MWan.PowerLevel;
                // An unknown level means no power management, so nothing to do.
                if (level == WanDevPowerLevel.Unknown)
                {
                    return false;
                }

                if (level != WanDevPowerLevel.AirplaneMode && level != WanDevPowerLevel.HardwareDisabled)
                {
                    // The known level is passed on, so DisableCurrentWanDev does not treat this as
                    // a user request and sets no KeepDisabled or feedback.
                    return this.DisableCurrentWanDev(level, checkOnly);
                }
            }
            return false;
        }

        /// <summary>
        /// At-exit handler for a real power-down; errors are logged and rethrown.
        /// </summary>
        internal void PowerDownOnDeselect(object sender, AtExitEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    // The result is not used here; WaitForPowerDownOnDeselect decides whether to
                    // wait.
                    PowerDownOnDeselect(false);
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x);
                    throw;
                }
            }
        }

        /// <summary>
        /// At-exit handler that checks, without acting, whether a power-down will start. If so, the
        /// exit waiter is attached to RequestedPowerChange so exit waits for the result.
        /// </summary>
        internal void WaitForPowerDownOnDeselect(object sender, AtExitEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    // checkOnly true changes no state.
                    bool wantNotificationOfNextPowerChange = PowerDownOnDeselect(true);
                    if (wantNotificationOfNextPowerChange)
                    {
                        // Attached before the real power-down handler runs, so its
                        // RequestedPowerChange event is not missed.
                        MWan.RequestedPowerChange += e.Waiter.Invoke;
                    }
                }
                catch (Exception x)
                {
                    LG.Log(TraceLevel.Error, x);
                    throw;
                }
            }
        }

        /// <summary>
        /// Maps a power level to the connection state, using the first bit found in the order
        /// hardware-disabled, airplane, full power, minimum power, both RF paths off, unsupported.
        /// For example, TxRfOff alone matches none of these and leaves the state unchanged.
        /// </summary>
        internal void UpdatePowerLevel(WanDevPowerLevel level, bool requested)
        {
            using (var _TRACE = new Tracer(level.ToString() + ", " + requested.ToString()))
            {
                // Unknown levels never change the state.
                if (level == WanDevPowerLevel.Unknown)
                {
                    return;
                }
                // Hardware-disabled outranks every other bit.
                if ((level & WanDevPowerLevel.HardwareDisabled) != 0)
                {
                    RM.WanConState = (State)DeviceState.HardwareDisabled;
                    return;
                }
                // Airplane mode that was requested, or reported before the first power change, is
                // a software disable. An unrequested one after the first is ambiguous and goes to
                // RM as SwOrHwDisabled.
                if ((level & WanDevPowerLevel.AirplaneMode) != 0)
                {
                    // RequestedPowerChange and EnableCurrentWanDev pass requested true;
                    // DevicePowerChange passes false.
                    if (this.PowerChangeSeen && !requested)
                    {
                        _TRACE.WriteTraceLine("Not first PowerChange & PowerChange was not requested, therefore might be HardwareDisabled.");
                        RM.SetWanConState(ResourceManager.ExtState.SwOrHwDisabled);
                    }
                    else
                    {
                        RM.WanConState = (State)DeviceState.SwHardwareDisabled;
                    }
                    return;
                }
                // Full power and minimum power are mapped by RM through extended states.
                if ((level & WanDevPowerLevel.HighPower) != 0)
                {
                    RM.SetWanConState(ResourceManager.ExtState.FullPower);
                    return;
                }
                if ((level & WanDevPowerLevel.MinPower) != 0)
                {
                    RM.SetWanConState(ResourceManager.ExtState.MinPower);
                    return;
                }
                // Only both RF paths off count as disabled; a single RF-off bit is not mapped.
                if ((level & WanDevPowerLevel.RxRfOff) != 0 && (level & WanDevPowerLevel.TxRfOff) != 0)
                {
                    RM.WanConState = (State)DeviceState.SwHardwareDisabled;
                    return;
                }
                // Unsupported is mapped only when no earlier bit matched.
                if ((level & WanDevPowerLevel.Unsupported) != 0)
                {
                    RM.SetWanConState(ResourceManager.ExtState.UnsupportedPower);
                }
            }
        }

        /// <summary>
        /// Switches SIM PIN security on or off. Success is judged by the security read back from
        /// the card, not only by the MWan result. For example, asking for on and reading On gives
        /// true, while reading Off gives false.
        /// </summary>
        internal bool ChangeSimSecurity(string pinValue, bool bSecurity)
        {
            using (var _TRACE = new Tracer(bSecurity.ToString()))
            {

                bool retVal = false;
                try
                {
                    // The MWan result stands only when the read-back value is Unknown or another
                    // unlisted value.
                    retVal = MWan.SetSimSecurity(pinValue, bSecurity);

                    // Re-reads the SIM status as an event without special handling.
                    SimSecurity si = GetSimStatus(MWanEvent.Unknown);
                    // NotPresent or NotInitialized is a failure whatever was asked.
                    switch (si)
                    {
                        case SimSecurity.NotPresent:
                        case SimSecurity.NotInitialized:
                            retVal = false;
                            break;
                        // On matches only a request to turn security on, and Off only a request to
                        // turn it off.
                        case SimSecurity.On:
                            retVal = bSecurity; //Asked to turn ON
                            break;
                        case SimSecurity.Off:
                            retVal = !bSecurity; //Asked to turn OFF
                            break;
                        default:
                            break;
                    };
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                    retVal = false;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Changes PIN1 or PIN2. On failure, after a 500 ms wait, the SIM status and attempt
        /// counters are re-read. The SIM may then be escalated to a PUK request or marked fatally
        /// blocked. Returns MWan's result; exceptions give false.
        /// </summary>
        internal bool ChangePin(string newvalue, string oldvalue, bool isPin2)
        {
            using (var tracer = new Tracer(isPin2))
            {

                try
                {
                    var retVal = false;
                    // The SIM status bit passed tells MWan which PIN to change.
                    if (isPin2)
                    {
                        retVal = MWan.ChangePin(newvalue, oldvalue, SimStatus.SIM_PIN_2);
                    }
                    else
                    {
                        retVal = MWan.ChangePin(newvalue, oldvalue, SimStatus.SIM_PIN_1);
                    }

                    // Only a failed change needs the follow-up checks.
                    if (!retVal)
                    {
                        //wait until PinStatus is updated
                        Thread.Sleep(500);

                        // The ChangePin event makes GetSimStatus return early when no PUK or lock
                        // bit is set.
                        GetSimStatus(MWanEvent.ChangePin);
                        // The attempt counters decide the escalation below.
                        UpdatePinPukStatus();

                        var simInfo = CurrentInformation.Sim;
                        // Escalation is judged only while the SIM still reads Ready; other states
                        // were already handled by GetSimStatus.
                        if (simInfo.Status == L1SimStatus.Ready)
                        {

                            // && binds tighter than ||: return plainly while attempts remain for
                            // the PIN that was changed.
                            if (simInfo.PinAttemptsRemaining > 0 && !isPin2 || simInfo.Pin2AttemptsRemaining > 0 && isPin2)
                            {
                                return retVal;
                            }
                            else if (simInfo.PukAttemptsRemaining > 0 && simInfo.PinAttemptsRemaining < 1)
                            {
                                // PIN1 attempts used up with PUK1 attempts left: ask for PUK1.
                                CurrentInformation.UpdateSimInfo(L1SimStatus.Puk1, TickProvider.GetTickCount());
                                RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                                RM.AddWanEventType(EventType.Puk1Request);
                                return retVal;
                            }
                            else if (simInfo.Puk2AttemptsRemaining > 0 && simInfo.Pin2AttemptsRemaining < 1)
                            {
                                // PIN2 attempts used up with PUK2 attempts left: ask for PUK2.
                                CurrentInformation.UpdateSimInfo(L1SimStatus.Puk2, TickProvider.GetTickCount());
                                RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                                RM.AddWanEventType(EventType.Puk2Request);
                                return retVal;
                            }
                            else if (simInfo.PinAttemptsRemaining < 1 && simInfo.PukAttemptsRemaining == 0)
                            {
                                // No PIN1 and no PUK1 attempts left: the SIM is marked invalid and
                                // fatal.
                                CurrentInformation.UpdateSimInfo(L1SimStatus.Invalid, TickProvider.GetTickCount());
                                RM.WanConState = (State)DeviceState.SimFatalError;
                                RM.AddWanEventType(EventType.SimFatalError);
                                return retVal;
                            }
                        }
                    }
                    return retVal;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Enters PIN1 when the SIM is waiting for it. A rejected PIN refreshes the counters and
        /// asks again; other states or PIN2 requests are only logged.
        /// </summary>
        internal void EnterPin(string pin, Boolean isPin2)
        {
            using (var _TRACE = new Tracer(isPin2))
            {

                try
                {
                    if (this.CurDev == null)
                    {
                        _TRACE.WriteErrorLine("CurDev == null");
                        return;
                    }

                    // Only PIN1 is accepted here.
                    if (CurrentInformation.Sim.Status == L1SimStatus.Pin1 && !isPin2)
                    {
                        // Marked unstable before entering the PIN, so a port switch during the
                        // unlock goes through an SDK reset.
                        Callbacks |= CallbackState.CardUnstable;
                        // A rejected PIN raises a new PIN request with the updated attempt count.
                        if (!MWan.SetPin(pin, ""))
                        {
                            UpdatePinPukStatus();
                            RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                            RM.AddWanEventType(EventType.PinRequest);
                        }
                    }
                    else
                    {
                        _TRACE.WriteErrorLine("default: SimLockState=" + CurrentInformation.Sim.Status + ", isPin2=" + isPin2);
                    }
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }

        /// <summary>
        /// Enters PUK1 or PUK2 with a new PIN when the SIM is waiting for that PUK; other
        /// combinations are only logged.
        /// </summary>
        internal void EnterPuk(string puk, string pin, Boolean isPuk2)
        {
            using (var _TRACE = new Tracer(isPuk2))
            {

                try
                {
                    if (this.CurDev == null)
                    {
                        _TRACE.WriteErrorLine("CurDev == null");
                        return;
                    }

                    // PUK1 goes through SetPuk, which can fall back to the service path.
                    if (CurrentInformation.Sim.Status == L1SimStatus.Puk1 && !isPuk2)
                    {
                        Callbacks |= CallbackState.CardUnstable;
                        // The PUK entry is handed to SetPuk with the new PIN.
                        SetPuk(puk, pin);
                    }
                    else if (CurrentInformation.Sim.Status == L1SimStatus.Puk2 && isPuk2)
                    {
                        // For PUK2, MWan.SetPin takes the new PIN first and the PUK second;
                        // failure asks for PUK2 again.
                        if (!MWan.SetPin(pin, puk))
                        {
                            UpdatePinPukStatus();
                            RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                            RM.AddWanEventType(EventType.Puk2Request);
                        }
                    }
                    else
                    {
                        _TRACE.WriteErrorLine("default: SimLockState=" + CurrentInformation.Sim.Status + ", isPuk2=" + isPuk2.ToString());
                    }
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }

        /// <summary>
        /// Tries the PUK directly through MWan. If that fails and the OS version check passes, it
        /// retries through the service communicator, whose result arrives later in
        /// OnUnblockingPinFinished.
        /// </summary>
        private void SetPuk(string puk, string newPin)
        {
            LG.Log(TraceLevel.Info, "*DmW* SetPuk(): Enter;");

            // On failure, this step has already raised a PUK1 request before the fallback runs.
            bool isSuccessful = SetPukViaOBRIDEX(puk, newPin);

            // The fallback depends only on the OS check and the direct result.
            if (OsVersionHandler.IsGreaterThanVista() && !isSuccessful)
            {
                SetPukViaService(puk, newPin);
            }
        }

        /// <summary>
        /// Sends the PUK and new PIN through MWan.SetPin, new PIN first. On failure it refreshes
        /// the counters and asks for PUK1 again.
        /// </summary>
        private bool SetPukViaOBRIDEX(string puk, string newPin)
        {
            LG.Log(TraceLevel.Info, "*DmW* SetPukViaOBRIDEX(): Enter;");

            // Returns MWan's result so SetPuk can decide on the fallback.
            bool isSuccessful = MWan.SetPin(newPin, puk);
            if (!isSuccessful)
            {
                UpdatePinPukStatus();
                RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                RM.AddWanEventType(EventType.Puk1Request);

                LG.Log(TraceLevel.Warning, "*DmW* SetPukViaOBRIDEX(): MWan.SetPin = false;");
            }

            return isSuccessful;
        }

        /// <summary>
        /// Sends the unblock request to the service with the trimmed IMEI of the current device;
        /// the result comes back through UnblockingPinFinished.
        /// </summary>
        private void SetPukViaService(string puk, string newPin)
        {
            LG.Log(TraceLevel.Info, "*DmW* SetPukViaService(): Enter;");

            // Subscribed before the request, so a quick answer is not missed.
            Communicator.UnblockingPinFinished += OnUnblockingPinFinished;
            // CurDev must be set here; EnterPuk checks it before SetPuk runs.
            Communicator.UnblockPin(CurDev.IMEI.Trim(), puk, newPin);
        }

        /// <summary>
        /// Result of the service unblock. The handler detaches itself, so each request gets one
        /// answer; a failure asks for PUK1 again.
        /// </summary>
        private void OnUnblockingPinFinished(bool result)
        {
            // Detached first, so another request attaches it fresh.
            Communicator.UnblockingPinFinished -= OnUnblockingPinFinished;

            LG.Log(TraceLevel.Info, "*DmW* OnUnblockingPinFinished arrived. Result = " + result);

            // Success needs no action here.
            if (!result)
            {
                UpdatePinPukStatus();
                RM.WanConState = (State)DeviceState.SimPinOrPukRequired;
                RM.AddWanEventType(EventType.Puk1Request);
            }
        }

        /// <summary>
        /// Copies the four attempt counters from MWan into CurrentInformation; errors are only
        /// logged.
        /// </summary>
        internal void UpdatePinPukStatus()
        {
            using (new Tracer())
            {
                try
                {
                    // Read once, so the log line and the stored counters agree.
                    var wps = MWan.PinStatus;
                    LG.Log(TraceLevel.Info, WpsToString(wps));
                    // The counters are passed in the order PIN1, PIN2, PUK1, PUK2.
                    CurrentInformation.UpdateSimInfo(wps.Pin1AttemptsRemaining,
                                             wps.Pin2AttemptsRemaining,
                                             wps.Puk1AttemptsRemaining,
                                             wps.Puk2AttemptsRemaining,
                                             TickProvider.GetTickCount());
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }


        /// <summary>
        /// Formats the counters for logging, for example "Attempts Remaining Pin1=3 Pin2=3 Puk1=10
        /// Puk2=10".
        /// </summary>
        internal string WpsToString(WanPinStatus wps)
        {
            string s = "Attempts Remaining Pin1=";
            s += wps.Pin1AttemptsRemaining.ToString() + " Pin2=" + wps.Pin2AttemptsRemaining.ToString() + " Puk1=" + wps.Puk1AttemptsRemaining.ToString() + " Puk2=" + wps.Puk2AttemptsRemaining.ToString();
            return s;
        }

        /// <summary>
        /// Passes a fixed value of 60 to MWan's no-service disconnect setting.
        /// </summary>
        internal void SetNoServiceDisconnect()
        {
            using (new Tracer())
            {
                MWan.SetNoServiceDisconnect(60);
            }
        }

        private enum ComPortDeselection
        {
            Deselect = 0,
            KeepSelected = 1,
            AutoSelect = 2,
        }

    }//class
}//namespace
