/*
 * Tracks the state of the mobile WAN connection and prepares the network, connection and event
 * data that callers read from it. A single shared instance is created on first use. Initialize
 * ties it to the SDK's start and stop events, so that device info, signal strength and byte
 * counters feed into its fields while the SDK runs. Requests for a new state, whether plain State
 * values or the extra ExtState codes, all pass through SetWanConState. That method decides whether
 * the change is allowed and then updates the voice handler, the disconnect phase and the device
 * activity mode. Event flags and exceptions are collected under one lock and handed out, then
 * cleared, by ReadEventData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.SettingsManager;
using Galrotro.DataAccessor;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.DeviceAccess;
using Galrotro.DeviceAccess.Internals;

namespace QUALALIA.ConnectionServices
{
    /// <summary>
    /// Every caller gets the same instance from GetResourceManager. The constructor is private, so
    /// no other instance can be made, and all state below is shared by everyone who reads or writes
    /// the connection.
    /// </summary>
    class ResourceManager
    {
        #region Instance

        /// <summary>
        /// Stays null until the first call to GetResourceManager and is never reset after that.
        /// </summary>
        private static ResourceManager resourceManager = null;

        /// <summary>
        ///     To create a ResourceManager Singleton
        /// </summary>
        internal static ResourceManager GetResourceManager()
        {
            // Locking on the type object makes the null check and the creation a single step, so
            // two threads arriving at once cannot each build an instance.
            lock (typeof(ResourceManager))  //To lock the resource until its serviced
            {
                if (null == resourceManager)
                {
                    resourceManager = new ResourceManager();  //To get the ResourceManager Instance
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// Guards the event flags in wanEventData and the exceptions list. AddWanEventType,
        /// AddException and ReadEventData all take this lock.
        /// </summary>
        private object lockEventType = new Object();
        /// <summary>
        /// Holds the connection state captured when ViewingAvailableMobile was last set to true,
        /// and Unknown until then.
        /// </summary>
        private Galrotro.Data.State previousState = Galrotro.Data.State.Unknown;

        #endregion

        // ------------------------------------------------------------
        #region Construction

        private ResourceManager()
        {
            // Leaves initialized false, so ReadEventData returns null until Initialize has run.
            // selectedNetwork starts at 0, which selects the first found network.
            initialized = false;

            wanServData = new ConnectionData();
            wanEventData = new EventData();
            Networks = new List<Network>();
            currentNetwork = new Network();
            selectedNetwork = 0;  // select first found network by default
            exceptions = new List<Exception>();

            speedCalculator = new SpeedCalculator();
        }

        /// <summary>
        /// Each of these static accessors reads the matching shared service from ObraTo on every
        /// use, so this class never caches the services itself.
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

        private static MWan MWan
        {
            get { return ObraTo.MWan; }
        }

        private static Galrotro.LogEngine.Logger LG
        {
            get { return ObraTo.logger; }
        }

        /// <summary>
        /// Safe to call more than once. The initialized flag stops the handlers from being added
        /// twice, and the method returns true either way.
        /// </summary>
        internal bool Initialize()
        {
            if (initialized == false)
            {
                // The listeners are not attached here. They are attached when the SDK raises
                // Starting and detached on Stopped, so device events are only handled between
                // those two points.
                ObraTo.WANSDK.Starting += new EventHandler<CsEventArgs> (RegisterMWanListeners);
                ObraTo.WANSDK.Stopped += new EventHandler<CsEventArgs>(DeregisterMWanListeners);

                initialized = true;
            }
            return true;
        }

        #endregion

        // ------------------------------------------------------------
        #region Wan state and properties

        internal Galrotro.Data.State WanConState
        {
            get
            {
                return wanServData.ConnectionState;
            }
            set
            {
                // The State value is cast to ExtState. SetWanConState then takes its default
                // branch for any number it does not name, so plain states get the transition rules
                // listed there.
                SetWanConState ((ExtState)value);
            }
        }

        internal int SelectedNetwork
        {
            set
            {
                selectedNetwork = value;
            }
            get
            {
                return selectedNetwork;
            }
        }

        internal Network CurrentNetwork
        {
            set
            {
                currentNetwork = value;
            }
            get
            {
                return currentNetwork;
            }
        }

        /// <summary>
        /// Setting this to true also saves the current WanConState in previousState, which can be
        /// read back later through PreviousState. Setting it to false leaves previousState
        /// unchanged.
        /// </summary>
        internal bool ViewingAvailableMobile
        {
            set
            {
                viewingAvailableMobile = value;
                if (value == true)
                {
                    previousState = this.WanConState;
                }
            }
            get
            {
                return viewingAvailableMobile;
            }
        }

        internal Galrotro.Data.State PreviousState
        {
            get
            {
                return previousState;;
            }
        }

        internal ConnectStatsEx ConnStats
        {
            set
            {
                connStats = value;
            }
            get
            {
                return connStats;
            }
        }

        #endregion

        // ------------------------------------------------------------
        #region ToString and other properties

        public override String ToString ()
        {
            // Builds one line per entry in Networks and ends each line with a newline. An empty
            // list gives an empty string.
            String result = String.Empty;
            
            foreach (Network n in Networks )
                result += (n).ToString() + Environment.NewLine;

            return result;
        }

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
        /// Holds the tick count at which the connection started. ReadConnectionData turns it into a
        /// duration in seconds through Utilities.DurationInSeconds.
        /// </summary>
        internal long StartTicks
        {
            set
            {
                startTicks = value;
            }
            get
            {
                return startTicks;
            }
        }
        #endregion

        // ------------------------------------------------------------
        #region Wan interface

        internal enum ExtState
        {
            /// <summary>
            /// These codes count up from 21. SetWanConState maps each named code to a real State,
            /// and it handles any other number as a State value.
            /// </summary>
            CurrentDevice = 21,
            ChangeDevice,
            NetworkAvailable,
            CardUnlocked,
            CardNotDetected,
            SwOrHwDisabled,
            FullPower,
            MinPower,
            UnsupportedPower,
            InUse
        }

        /// <summary>
        /// Decides whether to move to a new state and, if so, applies the side effects that belong
        /// to it. A refused request only writes log lines. Note that the WanConState setter calls
        /// back into this method, so the getter reads the state as it stands on entry.
        /// </summary>
        internal void SetWanConState(ExtState extState)
        {
            Galrotro.Data.State newState = Galrotro.Data.State.Unknown;
            ActivityMode activityMode = ActivityMode.None;
            bool doChange = true;
            Galrotro.LogEngine.Logger lg = LG;

            // While the state is Error8002 and the current device is marked InUse, every request
            // is refused. This blocks all changes until that mark is cleared.
            if (this.wanServData.ConnectionState == Galrotro.Data.State.Error8002           &&
                DM.CurDev != null                                                           &&
                DM.CurDev.ActivityStatus == ActivityMode.InUse                               )
            {
                lg.Log (TraceLevel.Info,
                    "Refuse new WanConState because current device is In Use by DCP.");
                return;
            }

            // An Error state can only be left through CardNotDetected. Every other request keeps
            // doChange false, and newState stays at its initial Unknown.
            if (this.wanServData.ConnectionState == Galrotro.Data.State.Error
                && extState != ExtState.CardNotDetected)
            {
                doChange = false;
            }
            else
            switch (extState)
            {
                // A change to ChangingNetwork is accepted only from Idle, NotAvailable or Unknown.
                case ExtState.CurrentDevice:
                    // Select device
                    newState = Galrotro.Data.State.ChangingNetwork;
                    switch (this.wanServData.ConnectionState)
                    {
                        case Galrotro.Data.State.Idle:
                        case Galrotro.Data.State.NotAvailable:
                            doChange = true;
                            break;

                        default:
                            doChange = this.wanServData.ConnectionState == Galrotro.Data.State.Unknown;
                            break;
                    } // end switch WanConState
                    break;

                // Requests ChangingNetwork from any state except CardUnlocked.
                case ExtState.ChangeDevice:
                    newState = Galrotro.Data.State.ChangingNetwork;
                    doChange = (this.wanServData.ConnectionState != Galrotro.Data.State.CardUnlocked);
                    break;

                // The simulation hook runs whenever simulation is enabled, even if the state
                // change is refused below.
                case ExtState.NetworkAvailable:
                    // start searching for network
                    newState = Galrotro.Data.State.SearchNetwork;
                    if (Simulation.IsEnabled())
                    {
                        Simulation.Simulate();
                    }

                    // SearchNetwork is accepted only from the five states listed here or from
                    // CardBlockingInvalid.
                    switch (this.wanServData.ConnectionState)
                    {
                        case Galrotro.Data.State.RoamingWantToDisconnectWlanShown:
                        case Galrotro.Data.State.NoService:
                        case Galrotro.Data.State.Disconnected:
                        case Galrotro.Data.State.Connecting:
                        case Galrotro.Data.State.CardUnlocked:
                            doChange = true;
                            break;

                        default:
                            doChange = this.wanServData.ConnectionState == Galrotro.Data.State.CardBlockingInvalid;
                            break;
                    } // end switch WanConState

                    break;

                // Moves to Disconnected unless the card is not available, or is blocked or
                // invalid.
                case ExtState.CardUnlocked:
                    newState = Galrotro.Data.State.Disconnected;
                    switch (this.wanServData.ConnectionState)
                    {
                        case Galrotro.Data.State.CardNotAvailable:
                        case Galrotro.Data.State.CardBlockingInvalid:
                            doChange = false;
                            break;

                        default:
                            doChange = this.wanServData.ConnectionState != Galrotro.Data.State.CardBlockingBlocked;
                            break;
                    } // end switch WanConState

                    break;

                // With no current device the target is NotAvailable and doChange keeps its initial
                // true. With a device present, a USB device becomes CardBlockingBlocked, any other
                // device becomes NotAvailable, and the request is refused while the state is
                // InternalError.
                case ExtState.CardNotDetected:
                    if (DM.CurDev == null)
                    {
                        newState = Galrotro.Data.State.NotAvailable;
                    }
                    else
                    {
                        newState = DM.CurDev.Type == DeviceType.USB ? Galrotro.Data.State.CardBlockingBlocked
                                                                    : Galrotro.Data.State.NotAvailable;

                        doChange = this.wanServData.ConnectionState != Galrotro.Data.State.InternalError;
                    } // end if

                    break;

                // This reads DM.CurDev without a null check. A USB device with a COM port becomes
                // CardBlockingBlocked, but only if it is not already blocked. For example, a
                // second SwOrHwDisabled that arrives while the state is CardBlockingBlocked gives
                // CardBlockingInvalid.
                case ExtState.SwOrHwDisabled:
                    newState = (DM.CurDev.Type == DeviceType.USB && DM.CurDev.ComPort != string.Empty
                                    && this.WanConState != Galrotro.Data.State.CardBlockingBlocked)
                                        ? Galrotro.Data.State.CardBlockingBlocked
                                        : Galrotro.Data.State.CardBlockingInvalid;
                    break;

                // Full power unlocks a card that is blocked or invalid and keeps any other state.
                // Setting the Active mode makes sure the request is applied even when the state
                // stays the same.
                case ExtState.FullPower:
                    newState = (this.WanConState == Galrotro.Data.State.CardBlockingBlocked
                                                 || this.WanConState == Galrotro.Data.State.CardBlockingInvalid)
                                        ? Galrotro.Data.State.CardUnlocked
                                        : this.wanServData.ConnectionState;
                    activityMode = ActivityMode.Active;
                    break;

                // Keeps the current state and asks for ForcedIdle, except when the card is
                // invalid. The switch at the end can still overwrite this mode; for example,
                // MinPower while Connected ends with the device set to Active.
                case ExtState.MinPower:
                    newState = this.wanServData.ConnectionState;
                    activityMode = ActivityMode.ForcedIdle;
                    doChange = this.wanServData.ConnectionState != Galrotro.Data.State.CardBlockingInvalid;
                    break;

                case ExtState.UnsupportedPower:
                    newState = this.wanServData.ConnectionState;
                    activityMode = ActivityMode.ForcedIdle;
                    break;

                // Error8002 together with the InUse mode is what later makes the guard at the top
                // of this method refuse further changes.
                case ExtState.InUse:
                    newState = Galrotro.Data.State.Error8002;
                    activityMode = ActivityMode.InUse;
                    break;
                    
                // This branch handles plain State values passed in through the WanConState setter.
                // Targets not listed below keep doChange true.
                default:
                    newState = (Galrotro.Data.State)extState;
                    switch (newState)
                    {
                        // ChangingNetwork asked for as a plain state is accepted only from Idle or
                        // NotAvailable, while the CurrentDevice code also accepts Unknown.
                        case Galrotro.Data.State.ChangingNetwork:
                            doChange = this.wanServData.ConnectionState == Galrotro.Data.State.Idle
                                    || this.wanServData.ConnectionState == Galrotro.Data.State.NotAvailable;
                            break;

                        // CardUnlocked is accepted only from ChangingNetwork, InternalError or
                        // CardBlockingBlocked.
                        case Galrotro.Data.State.CardUnlocked:
                            switch (this.wanServData.ConnectionState)
                            {
                                case Galrotro.Data.State.ChangingNetwork:
                                case Galrotro.Data.State.InternalError:
                                    doChange = true;
                                    break;

                                default:
                                    doChange = this.wanServData.ConnectionState == Galrotro.Data.State.CardBlockingBlocked;
                                    break;
                            } // end switch WanConState

                            break;

                        // Disconnected is refused while the card is unavailable, blocked or
                        // invalid, or while a connection is still Connecting. Connecting itself is
                        // refused only in the three card states.
                        case Galrotro.Data.State.Disconnected:
                            doChange = this.wanServData.ConnectionState != Galrotro.Data.State.CardNotAvailable
                                    && this.wanServData.ConnectionState != Galrotro.Data.State.CardBlockingInvalid
                                    && this.wanServData.ConnectionState != Galrotro.Data.State.CardBlockingBlocked
                                    && this.wanServData.ConnectionState != Galrotro.Data.State.Connecting;
                            break;

                        case Galrotro.Data.State.Connecting:
                            doChange = this.wanServData.ConnectionState != Galrotro.Data.State.CardNotAvailable
                                    && this.wanServData.ConnectionState != Galrotro.Data.State.CardBlockingInvalid
                                    && this.wanServData.ConnectionState != Galrotro.Data.State.CardBlockingBlocked;
                            break;

                        // The roaming prompt state can only follow Connected,
                        // RoamingWantToDisconnectWlan or RoamingProcessToConnectBackGround.
                        case Galrotro.Data.State.RoamingWantToDisconnectWlanShown:
                            switch (this.wanServData.ConnectionState)
                            {
                                case Galrotro.Data.State.Connected:
                                case Galrotro.Data.State.RoamingWantToDisconnectWlan:
                                    doChange = true;
                                    break;

                                default:
                                    doChange = this.wanServData.ConnectionState == Galrotro.Data.State.RoamingProcessToConnectBackGround;
                                    break;
                            } // end switch WanConState

                            break;

                        default:
                            break;
                    } // end switch newState

                    break;
            } // end switch extState

            // for tracing
            if ((int)newState != (int)extState)
            {
                // For a plain State the default branch keeps the same number, so this trace only
                // appears for ExtState codes that were mapped to a different state or refused.
                if (doChange == true)
                {
                    lg.Log (TraceLevel.Info, "#-# SetWanConState("
                                           + extState + " transformed to " + newState + ")");
                }
                else
                {
                    lg.Log (TraceLevel.Info, "#-# SetWanConState("
                                           + extState + " refused)");
                }
            } // end if

            // A request for the state that is already set is dropped, unless it also carries an
            // activity mode to apply. This is how FullPower, MinPower and UnsupportedPower can act
            // without a change of state.
            if (this.wanServData.ConnectionState == newState
                    && activityMode == ActivityMode.None)
                {
                    doChange = false;
                }

            lg.Log (TraceLevel.Info, "#-# SetWanConState(" + newState + "): old="
                        + this.wanServData.ConnectionState + ", change=" + doChange);

            if (!doChange)
            {
                return;
            }

            // Entering a blocked, invalid or not-available state removes the pending operator
            // selection from the device manager and cancels any delayed manual operator sync.
            switch (newState)
            {
                case Galrotro.Data.State.CardBlockingBlocked:
                case Galrotro.Data.State.NotAvailable:
                case Galrotro.Data.State.CardBlockingInvalid:
                    DM.NetworkAvailableOpSelRemove();
                    SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
                    break;
            }

            // The new state is stored before the side effects below, so UpdateWisprLogout and the
            // later switches see the new value through WanConState.
            wanServData.ConnectionState = newState;

            CS.UpdateWisprLogout(WanConState);

            // States that are not connected or searching remove the voice handler. Connected,
            // searching and roaming states add it. Unknown does nothing, and any state not listed
            // here is logged as an error.
            switch (wanServData.ConnectionState)
            {
                case Galrotro.Data.State.Idle:
                case Galrotro.Data.State.ChangingNetwork:
                case Galrotro.Data.State.CardUnlocked:
                case Galrotro.Data.State.NotAvailable:
                case Galrotro.Data.State.Sending:
                case Galrotro.Data.State.LowMemory:
                case Galrotro.Data.State.Error:
                case Galrotro.Data.State.Disconnected:
                case Galrotro.Data.State.Connecting:
                case Galrotro.Data.State.NoService:
                case Galrotro.Data.State.CardBlockingInvalid:
                case Galrotro.Data.State.CardBlockingBlocked:
                case Galrotro.Data.State.CardNotAvailable:
                case Galrotro.Data.State.InternalError:
                    VoiceHandler.VoiceHandlerRemove();
                    break;

                case Galrotro.Data.State.Connected:
                case Galrotro.Data.State.SearchNetwork:
                case Galrotro.Data.State.RoamingWantToDisconnectWlan:
                case Galrotro.Data.State.RoamingWantToDisconnectWlanShown:
                case Galrotro.Data.State.RoamingProcessToConnectBackGround:
                    VoiceHandler.VoiceHandlerAdd();
                    break;

                case Galrotro.Data.State.Unknown:
                    break;

                default:
                    LG.Log(TraceLevel.Error, "SetWanConState: Default, state=" + this.wanServData.ConnectionState);
                    break;
            }

            // Sets the disconnect phase that UpdateRssi checks later. The roaming prompt gets
            // ErrWanReason, while Connected and background reconnect get WanSwitchStrong.
            switch (this.wanServData.ConnectionState)
            {
                case Galrotro.Data.State.RoamingWantToDisconnectWlan:
                    SM.GetConnectionCall().UpdateDisconPhase(DisconnectReason.ErrWanReason); //0x1000
                    break;
                case Galrotro.Data.State.Connected:
                case Galrotro.Data.State.RoamingProcessToConnectBackGround:
                    SM.GetConnectionCall().UpdateDisconPhase(DisconnectReason.WanSwitchStrong); //0x2000
                    break;
            }

            // special handling needed when current device is in use by DCP
            if(DM.CurDev == null)
            {
                return;
            }

            // The device mode is only changed while the device is not marked InUse. The mode is
            // taken from the new state; states not listed keep whatever mode was chosen above, and
            // a final mode of None means the device is not touched.
            if (DM.CurDev.ActivityStatus != ActivityMode.InUse)
            {
                switch (newState)
                {
                    case Galrotro.Data.State.NotAvailable:
                        activityMode = ActivityMode.Idle;
                        break;

                    case Galrotro.Data.State.Disconnected:
                    case Galrotro.Data.State.Connecting:
                    case Galrotro.Data.State.NoService:
                    case Galrotro.Data.State.Connected:
                    case Galrotro.Data.State.SearchNetwork:
                    case Galrotro.Data.State.RoamingWantToDisconnectWlan:
                    case Galrotro.Data.State.RoamingWantToDisconnectWlanShown:
                    case Galrotro.Data.State.RoamingProcessToConnectBackGround:
                        activityMode = ActivityMode.Active;
                        break;

                    case Galrotro.Data.State.CardBlockingInvalid:
                        activityMode = ActivityMode.Disabled;
                        break;

                    case Galrotro.Data.State.CardBlockingBlocked:
                        activityMode = ActivityMode.Error;
                        break;
                }

                // A change of device mode is reported to event readers through the OptionChanged
                // flag.
                if (activityMode != ActivityMode.None)
                {
                    DM.CurDev.ActivityStatus = activityMode;
                    AddWanEventType(EventType.OptionChanged);
                }
            }
        }

        /// <summary>
        /// Called when a connection ends. The new state depends on what the device callbacks
        /// currently report.
        /// </summary>
        internal void UpdateWanConStateAtDisconnect()
        {
            LG.Log(TraceLevel.Info, "WanConState is " + WanConState);

            // A device marked InUse turns the state into Error8002 and the method returns early,
            // so the KPI line at the end is skipped in that case.
            if(DM.CurDev != null && DM.CurDev.ActivityStatus == ActivityMode.InUse)
            {
                WanConState = Galrotro.Data.State.Error8002;
                return;
            }

            // Only connected or roaming states are moved. Any other state is left as it is, but
            // the KPI line still runs.
            if (WanConState == Galrotro.Data.State.Connected
                || WanConState == Galrotro.Data.State.RoamingWantToDisconnectWlan
                || WanConState == Galrotro.Data.State.RoamingWantToDisconnectWlanShown
                || WanConState == Galrotro.Data.State.RoamingProcessToConnectBackGround)
            {
                // when there are more unselected networks available
                if ((DM.Callbacks & CallbackState.NetworkAvailable) == CallbackState.NetworkAvailable)
                {
                    // The NetworkAvailable flag is checked first, so it wins over NoService when
                    // both bits are set. With neither bit set the state becomes Disconnected.
                    WanConState = Galrotro.Data.State.SearchNetwork;
                }
                // when only one network is available with NoService state
                else
                    if ((DM.Callbacks & CallbackState.NoService) == CallbackState.NoService)
                    {
                        WanConState = Galrotro.Data.State.NoService;
                    }
                    else
                    {
                        WanConState = Galrotro.Data.State.Disconnected;
                    }
            }
            Galrotro.Data.RegistryData.MaiKpi("$*$D07");
        }


        /// <summary>
        /// Brings the state in line with the number of present devices from the settings profile.
        /// Every assignment goes through SetWanConState, so each one can still be refused there.
        /// </summary>
        internal void UpdateWanConStateAfterDevSearch()
        {
            int numDevices = Galrotro.DataAccessor.MisaliaSettings.Profile.Wans.PresentDevices;

            switch (WanConState)
            {
                // catches Unknown, Idle, NotAvailable, ChangingNetwork
                case Galrotro.Data.State.Idle:
                // Any present device moves these starting states to CardUnlocked, and zero devices
                // leaves them as they are.
                case Galrotro.Data.State.ChangingNetwork:
                case Galrotro.Data.State.NotAvailable:
                case Galrotro.Data.State.Unknown:
                    if (numDevices > 0) WanConState = Galrotro.Data.State.CardUnlocked;
                    break;

                // stick to CardBlockingBlocked unless multiple cards are present
                case Galrotro.Data.State.CardBlockingBlocked:
                    // A blocked card stays blocked when it is the only device. For example, with
                    // two devices present the state moves to CardUnlocked.
                    if (numDevices > 1) WanConState = Galrotro.Data.State.CardUnlocked;
                    break;

                // The error states ignore the device count completely.
                case Galrotro.Data.State.InternalError:
                case Galrotro.Data.State.Error8002:
                    break;

                // In every other state, losing all devices moves the state to NotAvailable.
                default:
                    if (numDevices == 0)
                    {
                        WanConState = Galrotro.Data.State.NotAvailable;
                    }
                    break;
            } // end switch
        }


        /// <summary>
        /// Adds the flag with a bitwise OR, so flags raised between two ReadEventData calls pile up
        /// and are reported together.
        /// </summary>
        internal void AddWanEventType(EventType ev)
        {
            lock (lockEventType)
            {
                LG.Log(TraceLevel.Verbose, "### AddEventType ev=" + ev);
                WanEventData.EventState |= ev;
            }
		}


        /// <summary>
        /// Exceptions are added under the event lock, so ReadEventData takes a consistent copy
        /// together with the flags.
        /// </summary>
        internal void AddException(Exception ex)
        {
            lock (lockEventType)
            {
                LG.Log(TraceLevel.Verbose, "### AddException: ex=" + ex.ToString());
                exceptions.Add(ex);
            }
        }

        #endregion

        #region private Members events and methods

        /// <summary>
        /// Runs on the SDK Starting event and connects device info, signal strength and byte
        /// counter updates to this instance.
        /// </summary>
        private void RegisterMWanListeners(object sender, CsEventArgs args)
        {
            DI.DeviceInfoReady += new EventHandler<CsEventArgs>(this.DeviceInfoReady);
            MWan.UpdateRssi += new EventHandler<UpdateRssiEventArgs>(this.UpdateRssi);
            MWan.UpdateConnectionStatsEx += new EventHandler<UpdateConnectionStatsExEventArgs>(this.UpdateConnectionStatsEx);
        }

		private void DeregisterMWanListeners(object sender, CsEventArgs args)
        {
            // Removing a newly created delegate works because delegates built from the same target
            // and method compare as equal.
            DI.DeviceInfoReady -= new EventHandler<CsEventArgs>(this.DeviceInfoReady);
            MWan.UpdateRssi -= new EventHandler<UpdateRssiEventArgs>(this.UpdateRssi);
            MWan.UpdateConnectionStatsEx -= new EventHandler<UpdateConnectionStatsExEventArgs>(this.UpdateConnectionStatsEx);
        }

        /// <summary>
        /// Drops readings whose tick count the device manager reports as outdated. Otherwise it
        /// stores the dBm value and, at zero percent, sets a disconnect reason.
        /// </summary>
        private void UpdateRssi(object sender, UpdateRssiEventArgs e)
        {
            int value = e.Value;
            int percent = e.Percent;

            if (DM.IsOutdated(e.TickCount)) return;

            this.WanServData.SetDbmSignalStrength(value);
            LG.Log(TraceLevel.Verbose,
                "======== UpdateRssi: value="
                + value + ", percent=" + percent + "/" + this.WanServData.SignalStrength);

            // At zero signal, with a disconnect phase set by SetWanConState, the reason depends on
            // the sync run state: UiReqWLAN while sync is suspended, and UiShutDown otherwise.
            if (percent == 0)
            {
                if ( SM.DisconPhase == DisconnectReason.WanSwitchStrong  // 0x2000
                  || SM.DisconPhase == DisconnectReason.ErrWanReason )   // 0x1000
                {
                    if (SY.RunState == SyncRunState.Suspend)
                    {
                        SM.DisconReason = DisconnectReason.UiReqWLAN; // 0xB
                    }
                    else
                    {
                        SM.DisconReason = DisconnectReason.UiShutDown; // 0x6
                    }
                }
            }
        }

        /// <summary>
        /// Stores a signal value from a caller directly, with no outdated check and no disconnect
        /// handling.
        /// </summary>
        internal void UpdateRssiManual(int value)
        {
            WanServData.SetDbmSignalStrength(value);
            LG.Log(TraceLevel.Verbose, "======== UpdateRssiManual: value="
                + value + ", percent=" + WanServData.SignalStrength);
        }

        /// <summary>
        /// Stores the byte counters of the current call relative to the values seen on its first
        /// reading, then reports them to the statistics module.
        /// </summary>
        private void UpdateConnectionStatsEx(object sender, UpdateConnectionStatsExEventArgs e)
        {
            ConnectStatsEx conStatsEx = e.ConnectStatsEx;
            if (DM.IsOutdated(e.TickCount)) return;

            ConnectionCall call = SM.GetConnectionCall();

            if (call.FirstTxRx)
            {
                // The first reading after a connect sets the bases. They stay 0 unless more than
                // 3000 bytes were already sent. For example, a first reading of Tx 5000 and Rx
                // 20000 sets both bases, and a later Tx of 6000 is reported as 1000.
                call.FirstTxRx = false;
                // No automatic Ok for 1st GetBytes after connect
                call.TxBase = 0;
                call.RxBase = 0;

                // Avoid confusion:
                if (conStatsEx.BytesTransmitted > 3000)
                {
                    // Remember first BytesTransmitted & BytesReceived for next usage
                    call.TxBase = conStatsEx.BytesTransmitted;
                    call.RxBase = conStatsEx.BytesReceived;
                }
            } // end if (call.FirstTxRx)

            // The event's value is stored first, and the base is then subtracted from the stored
            // value.
            this.connStats = conStatsEx;

            // Use values related to TxBase and RxBase (num bytes when connected)
            if (this.connStats.BytesTransmitted >= call.TxBase)
            {
                // A counter below its base, for example after the device reset its counters, is
                // kept as it is and not subtracted, so the result is never made negative.
                this.connStats.BytesTransmitted -= call.TxBase;
            }

            if (this.connStats.BytesReceived >= call.RxBase)
            {
                this.connStats.BytesReceived -= call.RxBase;
            }

            // The statistics report uses the adjusted counters and the event's tick count.
            StatisticData.ReportRxTx(e.TickCount,
				this.connStats.BytesReceived, this.connStats.BytesTransmitted);
        }

        /// <summary>
        /// Readiness events that are outdated are dropped. Otherwise the driver name is read from
        /// the sender, which is assumed to be a DeviceInfoCache.
        /// </summary>
        private void DeviceInfoReady(object sender, CsEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount)) return;

            WanServData.DeviceName = ((DeviceInfoCache)sender).DeviceDriver;
            LG.Log(TraceLevel.Info, "======== DeviceInfoReady(rm):" + WanServData.DeviceName);
        }

        #endregion

        // ------------------------------------------------------------
        #region Networks and connection data

        internal void HandleOperatorInfo(MOperatorInfo[] opInfoArray)
        {
            // Builds the network list from the operator info array. It fills a new list first,
            // then filters it by the preferred connection type, sorts it, removes duplicates and
            // publishes copies to event readers. Any exception is logged and not passed on.
            using (Galrotro.LogEngine.Tracer tr = new Galrotro.LogEngine.Tracer())
            {
                try
                {
                    Network myNetwork;
                    List<Network> Networks_new = new List<Network>();
                    int j;
                    int n;
                    int opcoId;
                    String opcoIdToStr;
                    String name;
                    int i;

                    tr.WriteTraceLine("Number of networks found = " + opInfoArray.Length, new object[] { });

                    for (i = 0; i < opInfoArray.Length; i++)
                    {
                        // Entries with operator id 0 are skipped.
                        if (opInfoArray[i].OperatorId != 0)
                        {
                            myNetwork = new Network();

                            // A positive normalized id is looked up in the partner list. When the
                            // lookup yields an empty string, the operator's long name is used
                            // instead.
                            Galrotro.DataAccessor.OpcoSettings.NormalizeOpcoId(opInfoArray[i].OperatorId, out opcoId, out opcoIdToStr);

                            name = String.Empty;
                            if (opcoId > 0)
                            {
                                name = Galrotro.Data.Opcos.List.GetPartnerName(opcoId);
                            } // end if

                            if (name != String.Empty)
                            {
                                myNetwork.Name = name;
                            }
                            else
                            {
                                myNetwork.Name = opInfoArray[i].LongName;
                            } // end if

                            myNetwork.OperatorID = opInfoArray[i].OperatorId;

                            LG.Log(TraceLevel.Verbose, "HandleOperatorInfo:Name=" + opInfoArray[i].LongName
                                + ";Status=" + opInfoArray[i].Status + ";OpID=" + myNetwork.OperatorID.ToString()
                                + ";AccessTech=" + opInfoArray[i].AccessTech);

                            // The id is normalized again, this time for its result code. An
                            // invalid id marks the network as not available, whatever status the
                            // device reported.
                            switch (Galrotro.DataAccessor.OpcoSettings.NormalizeOpcoId(myNetwork.OperatorID, out opcoId, out opcoIdToStr))
                            {
                                case Galrotro.DataAccessor.OpcoSettings.OpcoIdState.OpcoIdInvalid:
                                    // Mark all invalid opco id to be not avaliable
                                    myNetwork.Status = NetworkStatus.NetworkNotAvailable;
                                    break;
                                default:
                                    switch (opInfoArray[i].Status)
                                    {
                                        case OpInfoStat.OIS_UNKNOWN:
                                            myNetwork.Status = NetworkStatus.Unknown;
                                            break;
                                        case OpInfoStat.OIS_CURRENT:
                                            myNetwork.Status = NetworkStatus.Connected;
                                            break;
                                        case OpInfoStat.OIS_FORBIDDEN:
                                            myNetwork.Status = NetworkStatus.Blocked;
                                            break;
                                        case OpInfoStat.OIS_AVAILABLE:
                                            myNetwork.Status = NetworkStatus.Available;
                                            break;
                                        default:
                                            myNetwork.Status = NetworkStatus.Unknown;
                                            break;
                                    }
                                    break;
                            }

                            // Access Tech can be any of 2G, 2G-Edge, 3G, 4G.
                            // Map 2G and 2G-Edge to POTS, and WCDMA, 3G, 4G, 4G+/LTE to LTE 
                            switch (opInfoArray[i].AccessTech)
                            {
                                // POTS
                                case OpInfoAct.OIA_GSM:
                                case OpInfoAct.OIA_GPRS:
                                case OpInfoAct.OIA_EDGE:
                                    myNetwork.Bearer = ConnectionType.POTS;
                                    break;
                                    // LTE
                                case OpInfoAct.OIA_WCDMA:
                                case OpInfoAct.OIA_HSPA:
                                case OpInfoAct.OIA_HSPAP:
                                case OpInfoAct.OIA_LTE_CAT4:
                                    myNetwork.Bearer = ConnectionType.LTE;
                                    break;
                                default:
                                    tr.WriteErrorLine("case Default: " + opInfoArray[i].AccessTech, new object[] { });
                                    myNetwork.Bearer = ConnectionType.Unknown;
                                    break;
                            }
                            // Each access technology is mapped to POTS or LTE. Unknown
                            // technologies are logged as errors and stored as Unknown, so they are
                            // removed below whenever a specific connection type is preferred.
                            Networks_new.Add(myNetwork);
                        }
                    }// end for

                    // Find our desired preferences
                    tr.WriteTraceLine("Number of networks copied into Network objects=" + Networks_new.Count, new object[] { });
                    // Networks is readonly, so it is emptied and refilled rather than replaced. An
                    // exception thrown while the new entries are being built leaves the previous
                    // list in place.
                    Networks.Clear();

                    foreach (Network impro in Networks_new)
                    {
                        Networks.Add(impro);
                    }

                    // n is set to the last index, and the filter loops walk from the end to the
                    // start so that a removal does not shift entries they have not checked yet.
                    n = Networks.Count - 1;

                    // Weed out networks of other types
                    // Find prefered RAT to display
                    PreferredWanConnection prefWanConn = Galrotro.DataAccessor.ProfilesData.ReadPreferredWanConnection();
                    tr.WriteTraceLine("RAT service selection preference is " + prefWanConn, new object[] { });
                    tr.WriteTraceLine("Before filtering out unwanted networks, we have " + Networks.Count + " networks", new object[] { });

                    // A POTS preference keeps only POTS networks and an LTE preference keeps only
                    // LTE networks. Any other preference, including POTS_LTE, keeps them all.
                    switch (prefWanConn)
                    {
                        case PreferredWanConnection.POTS:
                            {
                                // Remove all but POTS networks
                                while (n >= 0)
                                {
                                    if (Networks[n].Bearer != ConnectionType.POTS)
                                    {
                                        Networks.Remove(Networks[n]);
                                    }
                                    n--;
                                }
                            }
                            break;
                        case PreferredWanConnection.LTE:
                            {
                                // Remove all but LTE networks
                                while (n >= 0)
                                {
                                    if (Networks[n].Bearer != ConnectionType.LTE)
                                    {
                                        Networks.Remove(Networks[n]);
                                    }
                                    n--;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    tr.WriteTraceLine("After filtering out unwanted networks, we have " + Networks.Count + " networks", new object[] { });

                    // The comparer receives the preference, which it uses only to order POTS and
                    // LTE entries of the same name.
                    NetworksComparer networksComparer = new NetworksComparer(prefWanConn);
                    // Sort Networks
                    Networks.Sort(networksComparer);

                    // Removes repeated network
                    for (j = Networks.Count - 1; j > 0; j--)
                    {
                        // Only neighbours in the sorted list are compared, so a duplicate is
                        // removed only when sorting has placed it right next to its twin. Walking
                        // downwards keeps index j valid after each RemoveAt.
                        if (Networks[j].Bearer == Networks[j - 1].Bearer &&
                            Networks[j].Name == Networks[j - 1].Name &&
                            Networks[j].OperatorID == Networks[j - 1].OperatorID &&
                            Networks[j].Status == Networks[j - 1].Status)
                        {
                            Networks.RemoveAt(j);
                        }
                    }

                    // Readers of the event data get copies of the networks rather than the entries
                    // held in Networks, and the EventsModified flag tells them a new list is
                    // ready.
                    WanEventData.Networks = new System.Collections.ObjectModel.ReadOnlyCollection<Network>(ReadWanNetworks());
                    AddWanEventType(EventType.EventsModified);
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            } // end using (Galrotro.LogEngine.Tracer tr = new Galrotro.LogEngine.Tracer())
        }

        /// <summary>
        /// Makes a new Network from the id, name, bearer and status of each entry, in the same
        /// order as Networks.
        /// </summary>
        private List<Network> ReadWanNetworks()
        {
            List<Network> networks = new List<Network>();

            foreach (Network net in Networks)
            {
                Network copy = new Network(net.OperatorID, net.Name, net.Bearer, net.Status);
                networks.Add(copy);
            }

            return networks;
        }

        /// <summary>
        /// Orders networks by status, then by whether the name contains the networkString constant,
        /// then by name, and finally by bearer.
        /// </summary>
        private class NetworksComparer : IComparer< Network >
        {
            private PreferredWanConnection servSelPref;
            private const String networkString = "odafone";

            internal NetworksComparer(PreferredWanConnection servSelPref)
            {
                this.servSelPref = servSelPref;
            }

            #region IComparer<Network> Members

            /// <summary>
            /// Returns a negative number when x should come first. The same object always compares
            /// equal to itself.
            /// </summary>
            public int Compare(Network x, Network y)
            {
                if (Object.ReferenceEquals(x, y))
                    return 0;

                // Compare first by Network.Status
                if (x.Status != y.Status)
                {
                    // A lower status value comes first.
                    if (x.Status > y.Status)
                        return 1;
                    else
                        return -1;
                }

                // Compare by name network is operator network has priority
                if (x.Name.Contains(networkString))
                {
                    // A name that contains networkString comes before one that does not. When both
                    // or neither contain it, the names are compared in full.
                    if (!y.Name.Contains(networkString))
                        return -1;
                }
                else
                {
                    if (y.Name.Contains(networkString))
                        return 1;
                }

                // string.CompareTo compares by the current culture, so names sort alphabetically
                // in that culture.
                int comparisonResult = x.Name.CompareTo(y.Name);
                if (comparisonResult != 0)
                    return comparisonResult;

                // Compare by type, POTS first if the user preference is POTS_LTE
                if (x.Bearer != y.Bearer)
                {
                    // When the names match but the bearers differ, POTS comes first under the
                    // POTS_LTE preference. Otherwise LTE comes first, and POTS comes before any
                    // other bearer. For example, POTS and LTE networks with the same name sort LTE
                    // first under an LTE preference.
                    if (x.Bearer == ConnectionType.POTS || y.Bearer == ConnectionType.POTS)
                    {
                        if (this.servSelPref == PreferredWanConnection.POTS_LTE)
                        {
                            if (x.Bearer == ConnectionType.POTS) return -1;
                            else if (y.Bearer == ConnectionType.POTS) return 1;
                        }
                    }

                    if (x.Bearer == ConnectionType.LTE) return -1;
                    else if (y.Bearer == ConnectionType.LTE) return 1;

                    if (x.Bearer == ConnectionType.POTS) return -1;
                    else if (y.Bearer == ConnectionType.POTS) return 1;
                }


                // Reached when the bearers are equal or neither is POTS or LTE, so such entries
                // keep no defined order.
                return 0;
            }

            #endregion
        }


        /// <summary>
        /// Builds a snapshot for the caller. It also refreshes the speed and transfer fields of
        /// wanServData and resets the counters when the state is not Connected.
        /// </summary>
        internal ConnectionData ReadConnectionData()
        {
            long downlinkSpeed, uplinkSpeed;

            ConnectionData data = new ConnectionData();

            // A start year above 1 means a start time was recorded, because a default DateTime has
            // year 1. Without one, the start is reported as now with a duration of 0.
            if ((this.WanConState == Galrotro.Data.State.Connected
                 || this.WanConState == Galrotro.Data.State.RoamingWantToDisconnectWlanShown)
                && this.wanServData.ConnectionStarted.Year > 1)
            {
                data.ConnectionStarted = this.wanServData.ConnectionStarted;
                data.Duration = Utilities.DurationInSeconds(this.StartTicks);
            }
            else
            {
                data.ConnectionStarted = DateTime.Now;
                data.Duration = 0;
            }

            data.ConnectionState = this.WanConState;

            data.DeviceName = this.wanServData.DeviceName;

            // The background reconnect state is shown to callers as RoamingWantToDisconnectWlan,
            // while the stored state stays unchanged.
            if (data.ConnectionState == Galrotro.Data.State.RoamingProcessToConnectBackGround)
            {
                data.ConnectionState = Galrotro.Data.State.RoamingWantToDisconnectWlan;
            }

            if (this.WanConState == Galrotro.Data.State.Connected)
            {
                long bytesReceived = (long)this.connStats.BytesReceived;
                long bytesTransmitted = (long)this.connStats.BytesTransmitted;

                // If a counter dropped below the last measured value, both counters are reset to
                // the previous readings so the speed difference is never negative. For example, an
                // old downlink count of 5000 and a new one of 4000 is treated as 5000.
                if (bytesReceived < this.speedCalculator.OldDLBytes
                    || bytesTransmitted < this.speedCalculator.OldULBytes)
                {
                    TraceLevel logLevel = TraceLevel.Warning;
                    // A drop in which both counters are zero is logged only as a warning. Any
                    // other drop is logged as an error.
                    if (bytesReceived != 0 || bytesTransmitted != 0) logLevel = TraceLevel.Error;
                    LG.Log(logLevel, "ReadServiceData: bytesReceived decreased. Old=" + this.speedCalculator.OldDLBytes
                                     + " New=" + bytesReceived + Environment.NewLine
                                     + " bytesTransmitted decreased. Old=" + this.speedCalculator.OldULBytes
                                     + " New=" + bytesTransmitted);
                    // avoid negative diff values
                    bytesReceived = this.speedCalculator.OldDLBytes;
                    bytesTransmitted = this.speedCalculator.OldULBytes;
                }
                data.DataTransfer   = bytesReceived + bytesTransmitted;

                // The calculator works out the speeds from the change since its previous reading,
                // and they are copied into both the snapshot and wanServData.
                speedCalculator.CalculateSpeed(bytesReceived, bytesTransmitted,
                                                out downlinkSpeed, out uplinkSpeed);

                data.DownlinkSpeed  = downlinkSpeed;
                data.UplinkSpeed    = uplinkSpeed;

                this.wanServData.DownlinkSpeed = data.DownlinkSpeed;
                this.wanServData.UplinkSpeed = data.UplinkSpeed;
                this.wanServData.DataTransfer = data.DataTransfer;

                // The home zone state is reported only when the home zone option is turned on in
                // the GUI profile.
                if (Galrotro.DataAccessor.MisaliaSettings.Profile.Gui.HomeZone)
                {
                    data.HomeZone = Galrotro.DataAccessor.OpcoSettings.Profile.HomeZone.State;
                }
                else
                {
                    data.HomeZone = HomeZoneState.Inactive;
                }
            }
            else
            {
                // Outside Connected the speed measurement is restarted and the stored counters are
                // set to zero, so the next connection begins from a clean baseline.
                speedCalculator.ResetMeasurement();
                this.connStats.BytesReceived = 0;
                this.connStats.BytesTransmitted = 0;
                this.connStats.ConnectDuration = 0;
            }

            data.Roaming = this.wanServData.Roaming;
            data.SignalStrength = this.wanServData.SignalStrength;
            data.SignalBar = this.wanServData.SignalBar;

            // The bearer is converted for the GUI, and the display name settings then adjust the
            // network string of the snapshot.
            data.Bearer = RadioAccessTech.SendToGui(this.wanServData.Bearer);
            data.Network = this.wanServData.Network;
            Galrotro.DataAccessor.OpcoSettings.Profile.DisplayNames.SetNetworkString(data);

            data.InternationalRoaming = this.wanServData.InternationalRoaming;

            data.LAC = DM.SLastLAC;

            data.CELL = DM.SLastCellId;

            data.CarrierID = wanServData.CarrierID;

            return data;
        }

        /// <summary>
        /// Returns the flags and errors gathered since the last call and then clears the flags. It
        /// returns null before Initialize has run.
        /// </summary>
        internal EventData ReadEventData()
        {
            if (initialized == false) return null;

            EventData output = new EventData();

            lock (lockEventType)
            {
                // Networks is the read-only copy published by HandleOperatorInfo, so the returned
                // data shares it but cannot change it.
                output.Networks = this.WanEventData.Networks;
                output.Errors = Galrotro.Data.EventData.CreateReadOnlyCollection(this.exceptions);
                output.EventState = this.WanEventData.EventState;

                // When the collection factory returns a collection, the ErrorsModified flag is set
                // on the returned copy.
                if (output.Errors != null)
                {
                    output.EventState |= EventType.ErrorsModified;
                    wanEventData.EventState |= EventType.ErrorsModified; //Marking exceptions consumed.        
                }

                if (this.WanEventData.EventState != EventType.NoEvents)
                {
                    LG.Log(TraceLevel.Verbose, "### ReadEventData: ConState=" + WanConState
                             + ", EventState=" + WanEventData.EventState);
                }

                // Clearing the flags while still holding the lock means any flag added by another
                // thread either appears in this result or waits for the next call.
                this.WanEventData.EventState = EventType.NoEvents;
            }

            return output;
        }

        /// <summary>
        /// The carrier id is always stored. The network name is then taken from the first source
        /// that gives one: the partner list for a positive id, the display name settings, the
        /// current network list, or the carrier name from the device info.
        /// </summary>
        internal void UpdateCurrentCarrierName(int cId)
        {
            string sCarrierId = cId.ToString();
            string carrierName;
            bool found;

            LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName:CarrierID=" + sCarrierId);

            carrierName = String.Empty;
            wanServData.CarrierID = cId;
            if (cId > 0)
            {
                carrierName = Galrotro.Data.Opcos.List.GetPartnerName(cId);
            } // end if

            // A null or empty partner name moves on to the next source.
            if (string.IsNullOrEmpty(carrierName) == false)
            {
                wanServData.Network = carrierName;
                return;
            } // end if

            // The display name settings are looked up with the id written as a decimal string.
            if (Galrotro.DataAccessor.OpcoSettings.Profile.DisplayNames.NetworkName.Exists(sCarrierId))
            {
                wanServData.Network = Galrotro.DataAccessor.OpcoSettings.Profile.DisplayNames.NetworkName[sCarrierId].Val;
                LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: Network= " + wanServData.Network);
            }
            else
            {
                found = false;
                LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: " + sCarrierId + " not found!");

                // The first network whose operator id matches provides the name.
                foreach (Network net in Networks)
                    if (net.OperatorID == cId)
                    {
                        LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: Name from network resource list. Name="
                                + net.Name);
                        wanServData.Network = net.Name;
                        found = true;
                        break;
                    }

                if (!found)
                {
                    LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: We will use DI.CarrierName=" + DI.CarrierName);
                    wanServData.Network = DI.CarrierName;
                }
            }
        }
        #endregion

        // ------------------------------------------------------------
        #region Members

        private bool initialized;

        /// <summary>
        /// Holds the latest counters, already reduced by the call's base values. ReadConnectionData
        /// zeroes them outside Connected.
        /// </summary>
        private ConnectStatsEx connStats;

        private ConnectionData         wanServData;
        private EventData              wanEventData;
        /// <summary>
        /// Set by callers through StartTicks; this class only reads it back when it works out the
        /// connection duration.
        /// </summary>
        private long                   startTicks;

        private Network currentNetwork;
        private bool viewingAvailableMobile;
        private int selectedNetwork;
        /// <summary>
        /// The current operator list, filtered and sorted by HandleOperatorInfo. Its contents are
        /// replaced in place, while the field itself keeps pointing at the same list.
        /// </summary>
        private readonly List<Network> Networks;

        /// <summary>
        /// Exceptions gathered through AddException and handed to ReadEventData.
        /// </summary>
        private List<Exception> exceptions;
        /// <summary>
        /// This field is static but is assigned in the private constructor, and it keeps the byte
        /// counts of the previous reading for the speed calculation.
        /// </summary>
        private static SpeedCalculator speedCalculator;

        #endregion
    }
}
