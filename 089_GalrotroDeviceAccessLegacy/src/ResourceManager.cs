/*
 * Keeps the mobile WAN connection state in one shared instance and turns it into outgoing events.
 * Raw states, and the extended inputs in ExtState, pass through SetWanConState. That method checks
 * each one against the current state, maps it to a final State, stores it in CurrentInformation
 * and then raises the connection-state and device-status events. Initialize must run first: it
 * hooks the SDK Starting and Stopped events, which in turn attach and detach the signal,
 * throughput and device-info handlers. Pending event flags and collected exceptions share one
 * lock, and ReadEventData hands them out as a snapshot and then clears the pending flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Galrotro;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.LegacyWrapper;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Resource Manager
    /// </summary>
    internal class ResourceManager
    {
        /// <summary>
        /// Extra inputs for SetWanConState beside the plain State values. The WanConState setter
        /// casts a State to this type, so any value that matches none of these members reaches the
        /// default branch and is treated as a plain State.
        /// </summary>
        internal enum ExtState
        {
            //non-consolidated states

            CurrentDevice = unchecked(0x16),
            ChangeDevice = unchecked(0x17),
            NetworkAvailable = unchecked(0x18),
            CardUnlocked = unchecked(0x19),
            CardNotDetected = unchecked(0x1A),
            SwOrHwDisabled = unchecked(0x1B),
            FullPower = unchecked(0x1C),
            MinPower = unchecked(0x1D),
            UnsupportedPower = unchecked(0x1E)
        };

        #region MANAGED ACCESSORS
        /// <summary>
        /// Each accessor reads the matching ObraTo member on every access and keeps no copy of its
        /// own.
        /// </summary>
        private static ObraTo CS { get { return ObraTo.CS; } }
        private static Synchronizer SY { get { return ObraTo.SY; } }
        private static DeviceManager DM { get { return ObraTo.DM; } }
        private static SessionManager SM { get { return ObraTo.SM; } }
        private static DeviceInfoCache DI { get { return ObraTo.DI; } }

        private static MWan MWan { get { return ObraTo.MWan; } }
        private static Logger LG { get { return ObraTo.logger; } }
        #endregion

        /// <summary>
        /// The shared instance, created on first use by GetResourceManager.
        /// </summary>
        private static ResourceManager resourceManager = null;

        /// <summary>
        /// Creates the instance lazily while holding a lock on the type object, so threads that
        /// race on the first call still all get the same instance.
        /// </summary>
        internal static ResourceManager GetResourceManager()
        {

            //	monitor for multithreading
            lock(typeof(ResourceManager)) {

                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager();
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        private ResourceManager()
        {
            this.initialized = false;
            this.wanEventData = new EventData();

            this.SelectedNetwork = 0;
            // int.MinValue marks that no current network has been set yet, while SelectedNetwork
            // starts at 0.
            this.CurrentNetwork = int.MinValue;

            this.exceptions = new List<Exception>();
        }


        /// <summary>
        /// Initialize
        /// </summary>
        /// <returns>success</returns>
        internal  bool Initialize()
        {
            // Only the first call subscribes, so repeated calls add no duplicate handlers; the
            // result is true in every case.
            if (!this.initialized)
            {
                // The MWan and DeviceInfoCache listeners are not attached here: they are attached
                // when the SDK raises Starting and removed when it raises Stopped.
                ObraTo.WANSDK.Starting += new EventHandler<TickCountEventArgs>(this.RegisterMWanListeners);
                ObraTo.WANSDK.Stopped += new EventHandler<TickCountEventArgs>(this.DeregisterMWanListeners);
                this.initialized = true;
            }

            return true;
        }


        private bool initialized;

        /// <summary>
        /// The getter reads CurrentInformation rather than a field. The setter goes through
        /// SetWanConState, so an assignment can be refused or mapped to another state, and reading
        /// the property straight after a set may return the old value.
        /// </summary>
        internal State WanConState
        {
            get
            {
                return CurrentInformation.ConnectionState;
            }
            set
            {
                this.SetWanConState((ExtState)value);
            }
        }
        internal int SelectedNetwork { get; set; }
        internal int CurrentNetwork { get; set; }

        /// <summary>
        /// Pending event flags, ORed in by AddWanEventType and cleared by ReadEventData, both under
        /// lockEventType.
        /// </summary>
        private EventData wanEventData;

        /// <summary>
        /// to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Empty;
        }


        internal EventData WanEventData
        {
            get { return this.wanEventData; }
        }


        /// <summary>
        /// SetWanConState
        /// </summary>
        /// <param name="extState">extState</param>
        internal void SetWanConState(ExtState extState)
        {
            // allow starts as true, so every case without its own rule accepts the change.
            // newActivityMode stays Undefined unless a power case sets it, and Undefined means no
            // activity update later on.
            State newState = State.Undefined;
            ActivityMode newActivityMode = ActivityMode.Undefined;
            Boolean allow = true;

	        // transform extended states
            State oldState = CurrentInformation.ConnectionState;
            // While the card is locked, every input except CardNotDetected and CardUnlocked is
            // refused, because a delayed callback must not override the lock.
            if (oldState == State.CardLocked && extState != ExtState.CardNotDetected && extState != ExtState.CardUnlocked)
                allow = false; // the (m)Wan-callback may arrive delayed
            else
            {
	        // Extended inputs are mapped to a concrete State here, and each case also decides
	        // whether the change is allowed from oldState.
	        switch (extState)
	        {
            case ExtState.CurrentDevice:
		        newState = State.Device;
				// A current-device report is accepted only while no device has been established
				// yet, i.e. from Init, NoDevice or Undefined.
				allow = (oldState == State.Init || oldState == State.NoDevice || oldState == State.Undefined);
		        break;
            case ExtState.ChangeDevice:
		        newState = State.Device;
				allow = (oldState != State.Search);
		        break;
            case ExtState.NetworkAvailable:
		        newState = State.Ready;
                // The simulation hook runs before the allow check, so it runs even when the change
                // is refused afterwards.
                if (Simulation.IsEnabled())
                    Simulation.Simulate();
				allow = (oldState == State.Closed ||
					oldState == State.NoNetwork ||
					oldState == State.NotRegistered ||
					oldState == State.RegisterError ||
					oldState == State.Search ||
					oldState == State.NotReady);
                break;
            case ExtState.CardUnlocked:
		        newState = State.NotRegistered;
		        allow = true; // at least, the Wan-callback may arrive delayed
	            break;
            case ExtState.CardNotDetected:
		        // With no current device, break leaves allow at true, so NoDevice is accepted from
		        // any state that passed the lock guard.
		        if (DM.CurDev == null)
		        {
			        newState = State.NoDevice;
			        break;
		        }
		        // With a device present, a non-embedded device gives NoDevice and an embedded one
		        // gives NoModem. Either result is refused while the state is NoDeviceDriver.
		        if (DM.CurDev.Type != DeviceType.Embedded)
			        newState = State.NoDevice;
		        else
			        newState = State.NoModem;
				allow = (oldState != State.NoDeviceDriver);
		        break;
	        case ExtState.SwOrHwDisabled:
		        // NoModem is chosen only for an embedded device with a non-empty ComPort when the
		        // state is not already NoModem. For example, an embedded device already in NoModem
		        // gets NotReady instead, and so does a missing device.
		        if(DM.CurDev != null && DM.CurDev.Type == DeviceType.Embedded && DM.CurDev.ComPort != String.Empty && oldState != State.NoModem )
			        newState = State.NoModem;
		        else
			        newState = State.NotReady;
		        break;
	        case ExtState.FullPower:
                // Example: old NoModem gives Search with activity Idle. Old Ready stays Ready with
                // activity Idle, which still counts as a change later because an activity mode is
                // set.
                if (oldState == State.NoModem || oldState == State.NotReady)
					newState = State.Search;
				else
					newState = oldState;
                newActivityMode = ActivityMode.Idle;
		        break;
	        case ExtState.MinPower:
		        // The state is kept and the activity mode becomes Updating, but not while
		        // NotReady.
		        newState = oldState;
                newActivityMode = ActivityMode.Updating;
				allow = !(oldState == State.NotReady);
		        break;
	        case ExtState.UnsupportedPower:
		        newState = oldState;
                newActivityMode = ActivityMode.Updating;
		        break;
	        default:
                // Any value that is not an ExtState member is a plain State passed through the
                // WanConState setter, and the inner switch applies the entry rules for that target
                // state.
                newState = (State)extState;

                switch (newState)
	            {
	            case State.Undefined:
	            case State.Init:
			        break;
	            case State.Device:
		            // Device is entered only from Init or NoDevice. Search needs Device,
		            // NoDeviceDriver or NoModem. NotRegistered and RegisterError are blocked from
		            // the listed states. Closed is reached only from Open, CancelledConnect or
		            // Reject.
		            allow = (oldState == State.Init || oldState == State.NoDevice);
		            break;
	            case State.Search:
		            allow = ((oldState == State.Device) ||
                         (oldState == State.NoDeviceDriver) ||
                         (oldState == State.NoModem));
		            break;
	            case State.NotRegistered:
		            allow = !(oldState == State.OperatorSelection ||
                         oldState == State.NotReady ||
                         oldState == State.NoModem ||
                         oldState == State.RegisterError);
		            break;
	            case State.RegisterError:
		            allow = !(oldState == State.OperatorSelection ||
                         oldState == State.NotReady ||
                         oldState == State.NoModem);
		            break;
	            case State.Closed:
		            allow = (oldState == State.Open ||
                         oldState == State.CancelledConnect ||
                         oldState == State.Reject);
		            break;
	            case State.NoDevice:
	            case State.InitializingModem:
	            case State.SimNotDetected:
	            case State.CardLocked:
	            case State.NoNetwork:
	            case State.Open:
	            case State.Ready:
	            case State.CancelledConnect:
	            case State.NotReady:
	            case State.NoModem:
	            case State.OperatorSelection:
	            case State.NoDeviceDriver:
	            case State.limited_service:
	            case State.Reject:
	            case State.ReInit:
			        break;
	            default:
		            break;
	            }// end switch(newState)
            break;
	        }// end switch(extState)
            }

            // A plain State passes through unchanged, so this logs only mapped inputs. A refused
            // CardLocked case leaves newState at Undefined, so it is logged here as refused.
            if ( (int)newState != (int)extState)
            {
                if (allow)
                {
                    LG.Log(TraceLevel.Info, "#-# SetWanConState(" + extState +
                            " transformed to " + newState + ")");
                }
                else
                {
                    LG.Log(TraceLevel.Info, "#-# SetWanConState(" + extState +
                            " refused)");
                }
            }

            // Repeating the same state with no activity change is a no-op. The power inputs still
            // get through because they set an activity mode.
            if (oldState == newState && newActivityMode == ActivityMode.Undefined)
				allow = false;

            LG.Log(TraceLevel.Info, "#-# SetWanConState(" + newState +
                    "): old=" + oldState +
                    ", change=" + allow.ToString());
            if(!allow)
                return;
			// Entering NoModem, NoDevice or NotReady first drops the network-available operator
			// selection and cancels any pending manual operator-selection sync.
			switch(newState)
			{
			case State.NoModem:
			case State.NoDevice:
			case State.NotReady:
	            DM.NetworkAvailableOpSelRemove();
                SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
				break;
			}

            // The state is stored before the event and the notification, so listeners reading
            // WanConState already see newState.
            CurrentInformation.ConnectionState = newState;
            this.SendOnMobileConStateEvent(newState);
			CS.NotifyAboutDeviceOrSimGone(this.WanConState);

            // Changing to Open or Reject records an unexpected-state disconnect phase for the
            // current call, and CancelledConnect records a user abort. UpdateRssi later refines
            // these phases.
            switch(newState)
			{
            case State.Open:
            case State.Reject:
                SM.GetConnectionCall().UpdateDisconPhase(DisconnectReason.UnexpectedState);
                break;
            case State.CancelledConnect:
                SM.GetConnectionCall().UpdateDisconPhase(DisconnectReason.UserAbort);
                break;
            default:
			    break;
			}

			bool isNetworkAvailable = false;
            L1ConnectionState connectionState = L1ConnectionState.Idle;
            // Without a current device, network info is reset to not available and Idle, and the
            // method returns before any activity-mode update. This drops any mode set by a power
            // input.
            if (DM.CurDev == null)
            {
			    CurrentInformation.UpdateNetworkAndConnectionInfo(isNetworkAvailable, connectionState);
			    return;
            }

            // Maps the final state to an activity mode, network availability and an L1 connection
            // state. States that need no mapping (Undefined through Search, and default) keep
            // whatever activity mode the first switch set.
            switch (newState)
            {
            case State.Undefined:
            case State.Init:
            case State.Device:
            case State.Search:
                break;

            case State.NoDevice:
                newActivityMode = ActivityMode.NotPresent;
                break;

            case State.NotRegistered:
            case State.RegisterError:
            case State.NoNetwork:
                newActivityMode = ActivityMode.Idle;
                break;

            case State.Open:
                newActivityMode = ActivityMode.Idle;
                isNetworkAvailable = true;
                connectionState = L1ConnectionState.WaitingForDialUpNetworking;
                break;

            case State.Ready:
                newActivityMode = ActivityMode.Idle;
                isNetworkAvailable = true;
                connectionState = L1ConnectionState.Ready;
                break;

            case State.CancelledConnect:
            case State.Reject:
                newActivityMode = ActivityMode.Idle;
                isNetworkAvailable = true;
                connectionState = L1ConnectionState.ErrorUnexpected;
                break;

            case State.Closed:
                newActivityMode = ActivityMode.Idle;
                isNetworkAvailable = true;
                connectionState = L1ConnectionState.Disconnected;
                break;

            case State.NotReady:
                newActivityMode = ActivityMode.Plugin;
                break;

            case State.NoModem:
                newActivityMode = ActivityMode.Pending;
                break;

            default:
                break;

            }

		    CurrentInformation.UpdateNetworkAndConnectionInfo(isNetworkAvailable, connectionState);

            // The device-status event is raised only when the device's mode actually changes.
            // DeviceStateChanged is flagged whenever a mode was determined, even if it is
            // unchanged.
            if (newActivityMode != ActivityMode.Undefined)
            {
			    ActivityMode oldStatus = DM.CurDev.ActivityStatus;
			    DM.CurDev.ActivityStatus = newActivityMode;
                if (oldStatus != newActivityMode)
				    this.SendOnDeviceStatusEvent(newActivityMode);
                this.AddWanEventType(EventType.DeviceStateChanged);
            }
        }


        /// <summary>
        /// UpdateWanConStateAtDisconnect
        /// </summary>
        internal void UpdateWanConStateAtDisconnect()
        {
            // Returns a state left over from a connection attempt to an idle-network state. Each
            // assignment goes through SetWanConState and its rules.
            LG.Log(TraceLevel.Info, "WanConState is " + this.WanConState);
			switch(this.WanConState)
			{
            case State.Open:
            case State.CancelledConnect:
            case State.Closed:
            case State.Reject:
                // The NetworkAvailable callback flag takes priority over NoService, and if neither
                // bit is set the state falls back to NotRegistered.
                if ((DM.Callbacks & CallbackState.NetworkAvailable) != 0)
                    this.WanConState = State.Ready;
                else if ((DM.Callbacks & CallbackState.NoService) != 0)
                    this.WanConState = State.NoNetwork;
                else
                    this.WanConState = State.NotRegistered;
				break;
			case State.Ready:
				break;
			}
        }

        /// <summary>
        /// UpdateWanConStateAfterDevSearch
        /// </summary>
        internal void UpdateWanConStateAfterDevSearch()
        {
            // Count of present WAN devices from the profile settings, compared below against 0 and
            // 1.
            int present = Galrotro.DataAccessor.MisaliaSettings.Profile.Wans.PresentDevices;

            switch(this.WanConState)
            {
            case State.Undefined:
            case State.Init:
            case State.Device:
            case State.NoDevice:
                // From the states before a device is found, one present device asks for Search.
                // The setter still applies its rule that Search is entered only from Device,
                // NoDeviceDriver or NoModem.
                if(present > 0)
                    this.WanConState = State.Search;
                break;
            case State.NoModem:
                // NoModem needs more than one present device before Search is asked for, so a
                // single present device leaves it unchanged.
                if(present > 1)
                    this.WanConState = State.Search;
                break;
            case State.NoDeviceDriver:
            case State.limited_service:
            case State.ReInit:
                break;
            case State.Search:
            case State.InitializingModem:
            case State.SimNotDetected:
            case State.CardLocked:
            case State.NotRegistered:
            case State.RegisterError:
            case State.NoNetwork:
            case State.Open:
            case State.Ready:
            case State.CancelledConnect:
            case State.Closed:
            case State.NotReady:
            case State.OperatorSelection:
            case State.Reject:
                // From any active state, a device count of zero asks for NoDevice. If the state is
                // CardLocked, the lock guard in SetWanConState refuses this request.
                if(present == 0)
                    this.WanConState = State.NoDevice;
                break;
            } //switch
        }


        /// <summary>
        /// UpdateWanConStateAtCardUnlocked
        /// </summary>
        internal void UpdateWanConStateAtCardUnlocked()
        {
            switch(this.WanConState)
            {
            case State.Init:
            case State.Device:
            case State.Search:
            case State.NoDevice:
            case State.InitializingModem:
            case State.SimNotDetected:
            case State.CardLocked:
            case State.ReInit:
                // Only the early states move on. CardUnlocked maps to NotRegistered and is exempt
                // from the lock guard, so CardLocked changes to NotRegistered here.
                this.SetWanConState(ResourceManager.ExtState.CardUnlocked);
                break;

            case State.NotRegistered:
            case State.RegisterError:
            case State.NoNetwork:
            case State.Open:
            case State.Ready:
            case State.CancelledConnect:
            case State.Closed:
            case State.NotReady:
            case State.NoModem:
            case State.OperatorSelection:
            case State.NoDeviceDriver:
            case State.Reject:
                LG.Log(TraceLevel.Info, "UpdateWanConStateAtCardUnlocked:Old state=" + this.WanConState.ToString() + ";don't change ConState");
                break;

            default:
                break;
            }
        }

        /// <summary>
        /// One lock guards wanEventData flags, the exceptions list and the snapshot in
        /// ReadEventData.
        /// </summary>
        private object lockEventType = new object();

        /// <summary>
        /// AddEventType
        /// </summary>
        /// <param name="ev">eventType</param>
        internal void AddWanEventType(EventType ev)
        {
            lock (this.lockEventType)
            {
                LG.Log(TraceLevel.Verbose, "### AddEventType ev=" + ev);
                // Flags accumulate by OR until ReadEventData reads and clears them, so the same
                // type added twice is delivered once.
                this.WanEventData.EventState |= ev;
            }
        }

        private List<Exception> exceptions;

        /// <summary>
        /// AddException
        /// </summary>
        /// <param name="ex">Exception</param>
        internal void AddException(Exception ex)
        {
            lock (this.lockEventType)
            {
                LG.Log(TraceLevel.Verbose, "### AddException: ex=" + ex.ToString());
                // Exceptions build up in this list and ReadEventData does not clear it.
                this.exceptions.Add(ex);

                QualaliaException qualaliaException = ex as QualaliaException;
                // A card-locked error additionally triggers the error-on-connect handling in
                // CurrentInformation.
                if (qualaliaException != null && qualaliaException.Id == MessageID.E_CARDLOCKED)
                {
                    CurrentInformation.TriggerAbcErrorOnConnect();
                }
            }
        }

        private void RegisterMWanListeners(object sender, TickCountEventArgs args)
        {
            // Runs when the SDK raises Starting, so these handlers are active only between
            // Starting and Stopped.
            DI.DeviceInfoReady += new EventHandler<TickCountEventArgs>(this.DeviceInfoReady);

            MWan.UpdateRssi += new EventHandler<UpdateRssiEventArgs>(this.UpdateRssi);
            MWan.UpdTxRxBytesEx += new EventHandler<UpdTxRxBytesExEventArgs>(this.UpdateThroughputEx);
        }


        private void DeregisterMWanListeners(object sender, TickCountEventArgs args)
        {
			// Unsubscribing with a new delegate works because delegates compare equal when they
			// have the same target and method.
			DI.DeviceInfoReady -= new EventHandler<TickCountEventArgs>(this.DeviceInfoReady);
			MWan.UpdateRssi -= new EventHandler<UpdateRssiEventArgs>(this.UpdateRssi);
            MWan.UpdTxRxBytesEx -= new EventHandler<UpdTxRxBytesExEventArgs>(this.UpdateThroughputEx);
        }

        /// <summary>
        /// Handles the UpdateRssi event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e">UpdateRssiEventArgs</param>
        private void UpdateRssi(object sender, UpdateRssiEventArgs e)
        {
            int rssi = e.Value;
            int strength = e.Percent;

            // Events whose tick count DM reports as outdated are dropped before any update.
            if (DM.IsOutdated(e.TickCount))
                return;

			CurrentInformation.UpdateNetworkInfo(rssi, e.TickCount);
            LG.Log(TraceLevel.Verbose, "======== UpdateRssi: value=" + rssi.ToString() + ", percent="
				+ strength.ToString() + ", ms=" + CurrentInformation.Network.SignalStrength.ToString());

            // A 0 percent signal during an unexpected-state or user-abort disconnect phase refines
            // the reason to its via-signal form. A suspended sync picks the user-abort form, and
            // any other run state picks the unexpected-hangup form.
            if (strength == 0)
            {
                if (SM.DisconPhase == DisconnectReason.UnexpectedState || SM.DisconPhase == DisconnectReason.UserAbort)
                {
                    if (SY.RunState == SyncRunState.Suspend)
                        SM.DisconReason = DisconnectReason.UserAbortViaSignal;
                    else
                        SM.DisconReason = DisconnectReason.UnexpectedHangupViaSignal;
                }
            }
        }


        /// <summary>
        /// Called to update signal strength indicator in manual mode, i.e. without Sync
        /// </summary>
        /// <param name="value">the value to be updated</param>
		internal void UpdateRssiManual(int value)
        {
			// Same update as UpdateRssi, but it stamps the current tick and skips the outdated
			// check and the disconnect-reason logic.
			CurrentInformation.UpdateNetworkInfo(value, TickProvider.GetTickCount());
			LG.Log(TraceLevel.Verbose, "======== UpdateRssiManual: value=" + value.ToString() + ", ms=" + CurrentInformation.Network.SignalStrength.ToString());
        }

        /// <summary>
		/// Handles the UpdTxRxBytesEx event
		/// </summary>
		/// <param name="sender">object that raised the event</param>
		/// <param name="e">UpdTxRxBytesExEventArgs</param>
        private void UpdateThroughputEx(object sender, UpdTxRxBytesExEventArgs e)
		{
            if (DM.IsOutdated(e.TickCount))
                return;

            ConnectionCall call = SM.GetConnectionCall();

            // The first counter event of a call sets the baseline. The raw counters are taken as
            // the base only if TxBytes is above 3000, and otherwise both bases are 0.
            if (call.FirstTxRx)
            {
                call.FirstTxRx = false;
                call.TxBase = 0;
                call.RxBase = 0;
                if (e.TxBytes > 3000)					// check for valid counter
                {
                    call.TxBase = e.TxBytes;
                    call.RxBase = e.RxBytes;
                }
            }

            ulong tx = e.TxBytes;
            ulong rx = e.RxBytes;

            // Counters are reported relative to the base. For example, bases 5000/8000 and later
            // raw values 6200/9500 give 1200 and 1500. A raw value below its base is passed on
            // unchanged rather than going below zero.
            if (tx >= call.TxBase)
                tx -= call.TxBase;
            if (rx >= call.RxBase)
                rx -= call.RxBase;

            // rx comes before tx in this call, and the ulong to long casts assume the counters
            // stay within long range.
            CurrentInformation.UpdateConnectionInfo((long)rx, (long)tx, e.TickCount);		// Note: Txsent is swapped for modem
		}


        /// <summary>
        /// Handles the DeviceInfoReady event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        private void DeviceInfoReady(object sender, TickCountEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount))
                return;

            // The sender is cast to DeviceInfoCache, so this handler relies on being raised by
            // DeviceInfoCache.
            CurrentInformation.UpdateDeviceInfo(((DeviceInfoCache)sender).DeviceDriver, e.TickCount);
            LG.Log(TraceLevel.Info, "======== DeviceInfoReady(rm):" + CurrentInformation.Device.Model);
        }


        #region MOBILEDEVICE EVENTS

        /// <summary>
        /// Starts with a no-op handler, so raising the event needs no null check as long as only
        /// added handlers are removed.
        /// </summary>
        private static Action<IL1MobileDeviceInfoAboutStatus> deviceStatusChanged = args => { };
        internal static event Action<IL1MobileDeviceInfoAboutStatus> DeviceStatusChanged
        {
            add
            {
                Action<IL1MobileDeviceInfoAboutStatus> tmp = deviceStatusChanged;
                Action<IL1MobileDeviceInfoAboutStatus> prevValue;

                // Lock-free add: a new combined delegate is built and swapped in only if the field
                // still holds the value that was read. If another thread changed it in between,
                // the loop retries with the value just returned.
                do
                {
                    prevValue = tmp;
                    Action<IL1MobileDeviceInfoAboutStatus> newValue = (Action<IL1MobileDeviceInfoAboutStatus>)Delegate.Combine(prevValue, value);
                    tmp = Interlocked.CompareExchange(ref deviceStatusChanged, newValue, prevValue);
                }
                while (tmp != prevValue);
            }
            remove
            {
                Action<IL1MobileDeviceInfoAboutStatus> tmp = deviceStatusChanged;
                Action<IL1MobileDeviceInfoAboutStatus> prevValue;

                // Same compare-and-swap loop as add, using Delegate.Remove, so concurrent add and
                // remove calls cannot lose each other's change.
                do
                {
                    prevValue = tmp;
                    Action<IL1MobileDeviceInfoAboutStatus> newValue = (Action<IL1MobileDeviceInfoAboutStatus>)Delegate.Remove(prevValue, value);
                    tmp = Interlocked.CompareExchange(ref deviceStatusChanged, newValue, prevValue);
                }
                while (tmp != prevValue);
            }
        }

        internal void SendOnDeviceStatusEvent(ActivityMode status)
        {
            L1DeviceStatus deviceStatus = L1DeviceStatus.Unknown;
            
			// Idle maps to Connected, Pending to Pending and Plugin to Plugin. Undefined and
			// Updating keep Unknown but are still sent; NotPresent sends nothing.
			switch (status)
			{
			case ActivityMode.Idle:
				deviceStatus = L1DeviceStatus.Connected;
				break;
			case ActivityMode.Pending:
				deviceStatus = L1DeviceStatus.Pending;
				break;
			case ActivityMode.NotPresent:
				return; // handeled in NotifyAboutDeviceOrSimGone
			case ActivityMode.Plugin:
				deviceStatus = L1DeviceStatus.Plugin;
				break;
			case ActivityMode.Undefined:
				break;
			case ActivityMode.Updating:
				break;
			}
            
			LG.Log(TraceLevel.Info, "OnDeviceStatus:deviceStatus={0}", deviceStatus);

            MobileDeviceInfo status2 = new MobileDeviceInfo();
            status2.Status = deviceStatus;
            status2.StatusChangeTicks = TickProvider.GetTickCount();
            // Runs the subscribers on the calling thread, which in SetWanConState is whichever
            // thread changed the state.
            deviceStatusChanged(status2);
        }

        private static Action<L1MobileConState> mobileConStateChange = args => { };
        internal static event Action<L1MobileConState> OnMobileConStateChange
        {
            add
            {
                Action<L1MobileConState> tmp = mobileConStateChange;
                Action<L1MobileConState> prevValue;

                do
                {
                    prevValue = tmp;
                    Action<L1MobileConState> newValue = (Action<L1MobileConState>)Delegate.Combine(prevValue, value);
                    tmp = Interlocked.CompareExchange(ref mobileConStateChange, newValue, prevValue);
                }
                while (tmp != prevValue);
            }
            remove
            {
                Action<L1MobileConState> tmp = mobileConStateChange;
                Action<L1MobileConState> prevValue;

                do
                {
                    prevValue = tmp;
                    Action<L1MobileConState> newValue = (Action<L1MobileConState>)Delegate.Remove(prevValue, value);
                    tmp = Interlocked.CompareExchange(ref mobileConStateChange, newValue, prevValue);
                }
                while (tmp != prevValue);
            }
        }

        internal void SendOnMobileConStateEvent(State state)
        {
            L1MobileConState mobileConState = L1MobileConState.Undefined;
			// Most states map by name to the L1 value. Ready, ReInit, limited_service and unlisted
			// values return without raising the event, so changes to those states are not
			// published here.
			switch(state)
			{
            case State.Init:
                mobileConState = L1MobileConState.Init;
                break;
            case State.Device:
                mobileConState = L1MobileConState.Device;
                break;
            case State.Search:
                mobileConState = L1MobileConState.Search;
                break;
            case State.NoDevice:
                mobileConState = L1MobileConState.NoDevice;
                break;
            case State.InitializingModem:
                mobileConState = L1MobileConState.InitializingModem;
                break;
            case State.SimNotDetected:
                mobileConState = L1MobileConState.SimNotDetected;
                break;
            case State.CardLocked:
                mobileConState = L1MobileConState.CardLocked;
                break;
            case State.NotRegistered:
                mobileConState = L1MobileConState.NotRegistered;
                break;
            case State.RegisterError:
                mobileConState = L1MobileConState.RegisterError;
                break;
            case State.NoNetwork:
                mobileConState = L1MobileConState.NoNetwork;
                break;
            case State.Open:
                mobileConState = L1MobileConState.Open;
                break;
            case State.CancelledConnect:
                mobileConState = L1MobileConState.CancelledConnect;
                break;
            case State.Closed:
                mobileConState = L1MobileConState.Closed;
                break;
            case State.NotReady:
                mobileConState = L1MobileConState.NotReady;
                break;
            case State.NoModem:
                mobileConState = L1MobileConState.NoModem;
                break;
            case State.OperatorSelection:
                mobileConState = L1MobileConState.OperatorSelection;
                break;
            case State.NoDeviceDriver:
                mobileConState = L1MobileConState.NoDeviceDriver;
                break;
            case State.limited_service:
                return;
            case State.Reject:
                mobileConState = L1MobileConState.Reject;
                break;
            case State.Undefined:
                mobileConState = L1MobileConState.Undefined;
                break;
            case State.Ready:
            case State.ReInit:
                return;
            default:
                return;
            }

		    LG.Log(TraceLevel.Info, "OnMobileConStateChange:mobileConState={0}", mobileConState);
            mobileConStateChange(mobileConState);
        }

        #endregion // MOBILEDEVICE EVENTS

        #region NETPC ACCESSORS


        /// <summary>
        /// ReadEventData
        /// </summary>
        /// <returns>EventData</returns>
        internal EventData ReadEventData()
        {
            // Returns null until Initialize has run, and also when the snapshot fails (see the
            // catch below).
            if (!this.initialized)
                return null;

            EventData ev = new EventData();

            try
            {
                lock(this.lockEventType)
				{
                    // The network list is handed over as the same object, while errors are wrapped
                    // in a read-only collection built from the accumulated exceptions.
                    ev.Networks = WanEventData.Networks;
                    ev.Errors = EventData.CreateReadOnlyCollection(this.exceptions);
					ev.EventState = this.WanEventData.EventState;

					// if we have errors we always have to update the current profile as its errorstate may have changed
					if (ev.Errors != null)
					{
						ev.EventState |= EventType.ProfileUpdated;
						// take over profilUpdated also into WanEventData because of special case in ClearWanEventData():
						// due to MobileDeviceManager.GetCurrentCallStateL
						this.wanEventData.EventState |= EventType.ProfileUpdated;
					}

					if (this.WanEventData.EventState != EventType.UnSpecified)
					{
						LG.Log(TraceLevel.Verbose, "### ReadEventData: ConState={0}, EventState={1}",
								WanConState, this.WanEventData.EventState);
					}

					// Clearing the pending flags under the lock means each flag added by
					// AddWanEventType reaches exactly one ReadEventData caller.
					this.WanEventData.EventState = EventType.UnSpecified;
				}
            }
            catch(Exception ex)
            {
                LG.Log(TraceLevel.Verbose, ex, "ReadEventData");
                return null;
            }

            return ev;
        }

        /// <summary>
		/// Update CurrentCarrierName with Id and Name in one call to avoid thread inconsistencies
        /// </summary>
        internal void UpdateCurrentCarrierName(int cId)
        {
            // The carrier name comes from the device info cache, and the caller supplies the id;
            // both go to CurrentInformation with the current tick.
            string cName = DI.CarrierName;

            CurrentInformation.UpdateNetworkInfo(cId, cName, TickProvider.GetTickCount());
        }

        #endregion
    }
}
