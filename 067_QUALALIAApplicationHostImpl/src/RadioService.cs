using System;
using System.Diagnostics;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Base for radio-style services. It turns each incoming ConnectionData snapshot into state
    /// transitions, callbacks, view updates and usage counters measured from the last reset.
    /// </summary>
    internal abstract class RadioService : Service, IRadioService
    {
        #region Events
        public event Action ConnectionOk;

        public event Action ConnectionNok;

        #endregion

        #region Protected and Private Fields

        protected readonly IVpnHandler vpnHandler;

        #endregion

        #region Constructor

        /// <summary>
        /// Both reset baselines start at zero, so the Current counters report the full raw totals
        /// until the first reset.
        /// </summary>
        protected RadioService(ServiceManager serviceManager, IL2CoreGuiSeparation coreGuiSeparation)
            : base(serviceManager, coreGuiSeparation)
        {
            DurationAtReset = 0;
            DataTransferAtReset = 0;
            vpnHandler = ServiceManager.VpnHandler;
        }

        #endregion

        #region Abstract and Virtual Methods

        public abstract void DoManualConnect();

        protected internal virtual bool DisconnectCallPending { get; set; }

        public virtual bool IsVolumeBased { get { return true; } }

        public virtual long PreviousDuration { get { return 0; } }

        public virtual long CollectedDuration { get { return 0; } }

        public virtual long PreviousDataTransfer { get { return 0; } }

        public virtual long CollectedDataTransfer { get { return 0; } }

        /// <summary>
        /// Setting the same value again only logs; the field is written only when the value
        /// actually differs.
        /// </summary>
        public virtual bool ConnectCallPending
        {
            get { return connectCallPending; }
            set
            {
                if (connectCallPending == value)
                {
                    logger.Log(TraceLevel.Info, "pending:" + ServiceType + connectCallPending);
                    return;
                }
                connectCallPending = value;
                logger.Log(TraceLevel.Info, "pending:" + ServiceType + connectCallPending);
            }
        }

        protected virtual void StateChangedOrConnected(ConnectionData serviceData, bool changed) { }

        protected virtual void NewNetworkDetected(ConnectionData serviceData)
        {
            logger.Log(TraceLevel.Verbose, "NewNetworkDetected: " + ServiceType);
        }

        protected virtual void StateChangedToDisconnected()
        {
            using (var tracer = new Tracer(ServiceType))
                try
                {
                    ServiceManager.Progressbar.RemoveProgressbar(
                        ProgressbarType.Disconnecting, ServiceType);
                    DataTransferAtReset = 0;
                    DurationAtReset = 0;
                    ServiceManager.SetPreferredAndFocusedServices();
                }
                catch (Exception ex) { tracer.WriteErrorLine(ex); }
        }

        protected abstract void StateChanged2Connected(ConnectionData sd);

        /// <summary>
        /// Returns whether the state changed. Every path that leaves through the catch still
        /// returns the flag as computed so far, so a failure part-way can leave Data and the views
        /// not updated.
        /// </summary>
        protected virtual bool UpdateState(ConnectionData serviceData)
        {
            var stateChanged = false;
            try
            {
                var newState = serviceData.ConnectionState;
                // State still holds the old value here. It is replaced only when Data is assigned
                // further down, so every comparison with State before that point tests the
                // previous state.
                stateChanged = State != serviceData.ConnectionState;
                logger.Log(TraceLevel.Verbose, "UpdateState: newState={0}; stateChanged={1}",
                    newState, stateChanged);

                // While connected, the full path runs on every update even without a change, so
                // duration and traffic keep refreshing.
                if (newState == State.Connected || stateChanged)
                {
                    StateChangedOrConnected(serviceData, stateChanged);

                    serviceData.VpnStatus = vpnHandler.VpnStatus;

                    if (serviceData.ConnectionState == State.Connected)
                    {
                        // ConnectionOk and the counter initialisation fire only on entry into
                        // Connected from one of these states. A repeated Connected update does not
                        // fire them again.
                        if (State == State.Disconnected || State == State.Connecting
                            || State == State.RatDetected || State == State.FixedLine
                            || State == State.Suspended || State == State.Error)
                        {
                            /* Callback ConnectionOk: can be used to acknowledge NDIS, time trace, ...*/
                            if (ConnectionOk != null)
                                ConnectionOk();
                            /* init counter with the just achieved data */
                            StateChanged2Connected(serviceData);
                        }
                    }

                    // Limitation WIFI #d191569:
                    // connected OR roaming state is determined starting from an already
                    // available Carrier Service connection => cannot handle Wifi, because it loses this trigger
                    // detect relevant changes by information from external
                    if ((serviceData.ConnectionState == State.Disconnecting && State == State.Connecting)
                        || (serviceData.ConnectionState == State.RatDetected && State == State.Disconnecting))
                    {
                        // Disconnecting right after Connecting, or RatDetected right after
                        // Disconnecting, is treated as a failed connection attempt.
                        if (ConnectionNok != null)
                            ConnectionNok();
                    }

                    /* detect new network ? */
                    if (HasNewNetworkDetected(newState))
                    {
                        // New-network handling and disconnect handling exclude each other for the
                        // same update.
                        NewNetworkDetected(serviceData);
                    }
                        /* connected or disconnected */
                    else if (State == State.Connected || State == State.Disconnecting)
                    {
                        if (serviceData.ConnectionState != State.Connected)
                            StateChangedToDisconnected();
                    }

                    /* canceled or called connection, progress bar still showing, so return */
                    if (connectCallPending && ServiceManager.Progressbar.ShowingBar != ProgressbarType.None)
                        return stateChanged;

                    // While this service's disconnect progress bar is showing, Data is left
                    // unchanged. The stored state therefore stays at its pre-disconnect value
                    // until the bar is gone.
                    if (ServiceManager.Progressbar.ServiceType == ServiceType &&
                        ServiceManager.Progressbar.ShowingBar == ProgressbarType.Disconnecting)
                        return stateChanged;

                    /* Print state in log */
                    stateChanged = LogStateChanged(serviceData.ConnectionState);

                    /* Update data */
                    Data = serviceData;

                    /* update data i.e. duration, zap views */
                    UpdateViews();

                    /* wifi demon might have changed the preferred service, don't
                     * set overlapping active vf services to inactive:
                     * after disconnect of a radio service we will do it anyway
                     */
                    if (stateChanged)
                        ServiceManager.SetPreferredAndFocusedServices();
                }
                else
                {
                    /* state didn't change and is not disconnected, update data */
                    Data = serviceData;
                    // This branch is reached only when the state is unchanged and not Connected.
                    // It reports a change only for RatDetected, which forces a view refresh.
                    stateChanged = StateDidNotChangeIsNotConnected();
                }

                return stateChanged;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "updateServiceModule " + BearerType);
                return stateChanged;
            }
        }

        /// <summary>
        /// True only on entry into RatDetected from an idle, error or searching state. Coming from
        /// Connected or Disconnecting is handled as a disconnect instead.
        /// </summary>
        protected virtual bool HasNewNetworkDetected(State newState)
        {
            var oldState = State;
            return newState == State.RatDetected && (oldState == State.ManualConnecting
                || oldState == State.Disconnected || oldState == State.Waiting
                || oldState == State.DoneAuthetificationFailure || oldState == State.NoNetwork
                || oldState == State.Error || oldState == State.FixedLine
                || oldState == State.VpnConnecting || oldState == State.Suspended
                || oldState == State.Searching || oldState == State.VpnError);
        }

        protected virtual bool StateDidNotChangeIsNotConnected()
        {
            var stateChanged = false;
            try
            {
                if (State == State.RatDetected)
                {
                    UpdateViews();
                    stateChanged = true;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "StateDidNotChangeIsNotConnected");
            }
            return stateChanged;
        }

        internal virtual void CancelConnecting()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The state is set to Connecting before DoConnect runs, so updates that arrive during the
        /// connect already see Connecting.
        /// </summary>
        internal virtual void Do_Connect()
        {
            var t = new Tracer(ServiceType + ";Caller=" + StackHandler.GetCaller());
            try
            {
                LastState = State.Connecting;
                LogStateChanged(State.Connecting);
                Data.ConnectionState = State.Connecting;
                DoConnect();
            }
            catch (Exception ex)
            {
                t.WriteErrorLine(ex);
            }
            finally
            {
                t.Dispose();
            }
        }

        protected abstract void DoConnect();

        /// <summary>
        /// Any VPN is torn down before the bearer so that it does not outlive the link beneath it.
        /// </summary>
        internal virtual void Disconnect()
        {
            vpnHandler.DisconnectVpn();
            Do_Disconnect();
        }

        protected abstract void Do_Disconnect();
        public abstract void DisconnectStandby();

        #endregion

        #region INetworkEventSource Members

        /*
         * Many service state values are read from variables in both the Connection Manager (Native)
         * thread and GUI thread. In principle these variables need thread protection to ensure
         * data integrity. The risk is minimal:
         * - variables comprising a single word are not at risk
         * - the Connection Manager only writes once to each new data structure and does not touch
         * them afterwards. If a new structure were to be written while the GUI threads are still
         * reading from the structure, the references is updated atomatically at the end of the write
         * and the GUI threads able to continue reading from the previous data structure.
         *
         * Since the variables are read constantly and updated at a 1 second period, a slip here
         * of the order from the Connection Manager thread is not a cause for concern.
         * In the coming releases, we are adding a third thread (VPN Handler) which may cause a
         * bit more variable slip - but still nothing for concern.
         *
         * To get thread protection is relatively simple - but the added time used for this
         * is not considered a reasonable use of resources.
         *
         */

        public System.DateTime ConnectionStarted
        {
            get { return Data.ConnectionStarted; }
        }

        public bool HasDataTransfer
        {
            // DataTransfer is compared with 0.1, so any non-zero total counts as traffic.
            get { return Data.DataTransfer > 0.1; }
        }

        public long CurrentDataTransfer
        {
            get
            {
                // Returns 0 when the raw total has dropped below the baseline, for example after a
                // counter restart, instead of going negative.
                return Data.DataTransfer >= DataTransferAtReset ? Data.DataTransfer - DataTransferAtReset : 0;
            }
        }

        public long DataTransferAtReset { get; set; }

        public long Duration
        {
            get { return Data.Duration; }
        }

        public long CurrentDuration
        {
            get
            {
                // Differences that are negative or above 1,000,000 are treated as invalid and
                // shown as 0. For example, a raw duration of 500 with a baseline of 800 shows 0,
                // not -300.
                var d = Data.Duration - DurationAtReset;
                if (d > 1000000 || d < 0)
                    return 0;
                return d;
            }
        }

        public long DurationAtReset { get; set; }

        #endregion

        #region IRadioService Members

        /// <summary>
        /// Toggles between connecting and disconnecting based on LastState. Any other state is
        /// ignored.
        /// </summary>
        public void ChangeState()
        {
            if (lastState == State.Connected || lastState == State.Connecting)
            {
                LastState = State.Disconnecting;
                Disconnect();
            }
            else
                if (lastState == State.RatDetected || lastState == State.Disconnecting)
                {
                    LastState = State.Connecting;
                    DoManualConnect();
                }
        }

        #endregion

        #region public methods

        /// <summary>
        /// While a session is active, the baseline is the live totals. Otherwise it is the previous
        /// session's totals, so a reset while idle zeroes what was last shown.
        /// </summary>
        internal void ResetUsageData()
        {
            try
            {
                //Update reset variables to latest data if connected, otherwise
                //use previous values (from when we were last connected)
                /* AGREED in design review that in state suspended we should use the
                 * reset values from the previous connection */
                if (State == State.Connected || State == State.Connecting
                    || State == State.Disconnecting)
                {
                    DataTransferAtReset = Data.DataTransfer;
                    DurationAtReset = Duration;
                }
                else
                {
                    DataTransferAtReset = PreviousDataTransfer;
                    DurationAtReset = PreviousDuration;
                }

                logResetData();

                SetResetUsageDataInProfile();

            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Service Manager - Reset Usage");
            }
        }

        protected abstract void SetResetUsageDataInProfile();

        #endregion

        #region private methods

        private void logResetData()
        {
            logger.Log(TraceLevel.Verbose, "Reset" + ServiceType + " usage: "
                + " Current Duration = " + CurrentDuration.ToString()
                + " Current Volume = " + CurrentDataTransfer.ToString()
                + " Previous Duration = " + PreviousDuration.ToString()
                + " Previous Volume = " + PreviousDataTransfer.ToString()
                + " DurationAtReset = " + DurationAtReset.ToString()
                + " VolumeAtReset = " + DataTransferAtReset.ToString()
                + " Status = " + State);
        }

        #endregion
    }
}
