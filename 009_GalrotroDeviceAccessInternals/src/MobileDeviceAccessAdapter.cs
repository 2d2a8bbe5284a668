/*
 * Bridges the mobile broadband device layer to the profile settings and the polling interface. A
 * single lazily created instance subscribes to device and SMS events, and it turns control opcodes
 * from Signal into device calls. It also keeps the WAN and SIM collections in MisaliaSettings in
 * step with the devices found. Device events feed connection statistics and build up a disconnect
 * reason in a shared bit field, which is used when a disconnect arrives without its own reason.
 * Results that arrive between polls (registration success, operator-company change, query
 * timeouts) are held in fields, merged into the next ReadEventData result, and then cleared.
 * SetCurrentDeviceAndSim is the common refresh path, reached from settings changes, SIM updates
 * and both read methods, and it runs under a lock.
 */
namespace Galrotro.DeviceAccess.Internals
{
#region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Timers;
    using System.Diagnostics;
    using System.Collections.ObjectModel;

    using Galrotro.Base.Contracts;
    using Galrotro.DataAccessor;
    using Galrotro.Data;
    using Galrotro.LogEngine;
    using Galrotro.MbbManagement;
    using Galrotro.ReportingManager;
    using Galrotro.SettingsManager;
    using Galrotro.DeviceAccess.Interfaces;

#endregion Using Directives

    internal class MobileDeviceAccessAdapter : IMobileConnectionServices
    {
        #region Members
        /// <summary>
        /// Interval in milliseconds for queryAvailableTimer. The Elapsed handler stops the timer on
        /// its first tick, so this acts as a one-shot limit on how long a network query may stay
        /// pending.
        /// </summary>
        private const double queryAvailableTimout = 180000; // 3 minutes
        private static MobileDeviceAccessAdapter singleton;
        private static readonly object singletonLock = new object();
        private readonly Logger logger;
        /// <summary>
        /// True from the start of a network query until RegisterNetworkOperator or the timeout.
        /// While true it blocks a second query and lets ReadEventData pass WanChanged through.
        /// </summary>
        private bool queryAvailablePending;
        private IMobileDeviceAccess mobileDeviceAccess;
        private MbbSmsAdapter mobileDeviceSmsAccess;
        /// <summary>
        /// Event flags raised between polls, such as RegSuccess and OpCoChanged. They are ORed into
        /// the next ReadEventData result, which then resets them to None.
        /// </summary>
        private EventType additionalEvents;
        /// <summary>
        /// Errors queued for the next ReadEventData, such as the query timeout. They are emitted
        /// ahead of the device layer's own errors and then cleared.
        /// </summary>
        private List<Exception> eventDataExceptions;
        private Timer queryAvailableTimer;
        private ulong requestIdConnect;
        /// <summary>
        /// Request id returned by the last Disconnect call. A disconnect report that carries this
        /// id and no reason is counted as user initiated.
        /// </summary>
        private ulong requestIdDisconnect;
        /// <summary>
        /// Accumulated reason used when a drop is reported without one. Each handler first clears
        /// everything outside its mask and then ORs in its own flag: connect-phase reports keep
        /// only the 0xFF bits, while device-side reports and DisconnectOnExit keep only the 0xFF00
        /// bits. For example, 0x0305 masked with 0xFF becomes 0x0005, and masked with 0xFF00
        /// becomes 0x0300.
        /// </summary>
        private DisconnectReason disconnectReason;
        #endregion

        /// <summary>
        /// Creates the instance on the first call. The lock makes concurrent first callers share
        /// one instance, so the constructor and its event wiring run once.
        /// </summary>
        public static MobileDeviceAccessAdapter GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new MobileDeviceAccessAdapter();
                }
                return singleton;
            }
        }

        /// <summary>
        /// Serializes SetCurrentDeviceAndSim, which is reached from the settings change handler,
        /// the SIM update handler, ReadMobileConnectionData and ReadEventData.
        /// </summary>
        private object LockMe = new object();

        private MobileDeviceAccessAdapter()
        {
            logger = Logger.GetLogger(CommonStrings.ConnectionServicesLoggerName, CommonStrings.ConnectionServicesLoggerId);
            mobileDeviceAccess = MbbAdapter.GetObject();
            mobileDeviceSmsAccess = MbbSmsAdapter.GetObject();
            eventDataExceptions = new List<Exception>();

            // A change to the WAN collection named UpdateIndices triggers a full device and SIM
            // rebuild.
            MisaliaSettings.Profile.Wans.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Wans_PropertyChanged);
            queryAvailablePending = false;
            // The timer is created stopped; Signal starts it when a network query begins.
            queryAvailableTimer = new Timer(queryAvailableTimout);
            queryAvailableTimer.Elapsed += new ElapsedEventHandler(queryAvailableTimer_Elapsed);

            // Each device-layer report below feeds statistics or the disconnect reason, except
            // SimUpdated, which writes to the SIM settings.
            mobileDeviceAccess.SimUpdated += new EventHandler(mobileDeviceAccess_SimUpdated);
            mobileDeviceAccess.OnReportDisconnect += new EventHandler<ReportDisconnectionEventArgs>(DoReportDisconnect);
            mobileDeviceAccess.OnReportConnect += new EventHandler<ReportConnectionEventArgs>(DoReportConnect);
            mobileDeviceAccess.OnReportConnecting += new EventHandler(DoReportConnecting);
            mobileDeviceAccess.OnReportRoamingChange += new EventHandler<ReportRoamingChangeEventArgs>(DoReportRoamingChange);
            mobileDeviceAccess.OnReportBearerChange += new EventHandler<ReportBearerChangeEventArgs>(DoReportBearerChange);
            mobileDeviceAccess.OnReportThroughput += new EventHandler<ReportThroughputEventArgs>(DoReportThroughput);
            mobileDeviceAccess.OnReportSignalStrengthChange += new EventHandler<ReportSignalStrengthChangeEventArgs>(DoReportSignalStrengthChange);
            mobileDeviceAccess.OnReportInternalError += new EventHandler(DoReportInternalError);
            mobileDeviceAccess.OnReportSimError += new EventHandler(DoReportSimError);
            mobileDeviceSmsAccess.OnReportSmsArrived += new EventHandler<ReportSmsArrivedEventArgs>(DoReportSmsArrived);
        }

        private void Wans_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the UpdateIndices notification triggers a rebuild; any other property name is
            // ignored.
            if (e.PropertyName.Equals("UpdateIndices"))
            {
                SetCurrentDeviceAndSim();
            }
        }

        /// <summary>
        /// Runs when a network query got no answer within the interval. It clears the pending flag
        /// so a new query may start, and queues a timeout error that the next ReadEventData reports
        /// with OperationResult set.
        /// </summary>
        private void queryAvailableTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            logger.Log(TraceLevel.Verbose, "QueryAvailable timout at: {0}", e.SignalTime.ToLongTimeString());
            queryAvailablePending = false;
            queryAvailableTimer.Stop();
            eventDataExceptions.Add(new QualaliaException(MessageID.ErrorQueryAvailableTimeout));
        }

        /// <summary>
        /// Fast path: when the device's SIM has the same IccId as the stored current SIM, the
        /// PIN/PUK counters, operator, IMSI, number and PIN state are copied in place and the
        /// method returns. Every other case, including no device or no SIM, falls through to a full
        /// SetCurrentDeviceAndSim.
        /// </summary>
        private void mobileDeviceAccess_SimUpdated(object sender, EventArgs e)
        {
            logger.Log(TraceLevel.Verbose, "SimUpdated");
            IMobileDevice device = mobileDeviceAccess.CurrentDevice;
            if ((device != null) && (device.Sim != null))
            {
                logger.Log(TraceLevel.Verbose, "Sim: {0}", device.Sim.ToString());
                ISim simDev = device.Sim;
                SIM simSet = MisaliaSettings.Profile.Sims.Current;
                if ((simSet != null) && (simSet.IccId.Equals(simDev.IccId)))
                {
                    MisaliaSettings.Profile.Sims.PpStat.RemainingPin1 = simDev.PinAttempsRemaining;
                    MisaliaSettings.Profile.Sims.PpStat.RemainingPuk1 = simDev.PukAttempsRemaining;
                    simSet.HomeOpId = simDev.HomeOpId;
                    simSet.IMSI = simDev.IMSI;
                    // An empty MSISDN keeps the stored own number rather than erasing it.
                    if (!string.IsNullOrEmpty(simDev.Msisdn))
                    {
                        simSet.OwnNumber = simDev.Msisdn;
                    }
                    if (simDev.RequiresPin)
                    {
                        simSet.SimSecurity = SimSecurity.PinRequired;
                    }
                    else
                    {
                        simSet.SimSecurity = SimSecurity.Success;
                    }
                    return;
                }
                SetCurrentDeviceAndSim();
            }
            else
            {
                SetCurrentDeviceAndSim();
            }
        }

        #region Event handlers for inconming signals
        private void DoReportConnect(object sender, ReportConnectionEventArgs args)
        {
            // Connect phase: keeps only the 0xFF bits, then ORs in ConnectError, so a later
            // reasonless drop is recorded with ConnectError among its flags. The statistics call
            // passes empty strings for the last two values.
            disconnectReason &= (DisconnectReason)0xFF;
            disconnectReason |= DisconnectReason.ConnectError;
            StatisticData.ReportConnected(args.TickCount, args.ConnectionType, args.Roaming, args.CarrierId, string.Empty, string.Empty);
        }

        private void DoReportConnecting(object sender, EventArgs args)
        {
            // Uses the same masking as DoReportConnect, but records ConnectTimeout while the
            // connection is still being set up.
            disconnectReason &= (DisconnectReason)0xFF;
            disconnectReason |= DisconnectReason.ConnectTimeout;
        }

        private void DoReportDisconnect(object sender, ReportDisconnectionEventArgs args)
        {
            // The device's own reason always wins. Only None is replaced: by UserInitiated when
            // the report answers the last Disconnect request, otherwise by the accumulated
            // disconnectReason.
            DisconnectReason reason = args.DisconnectReason;
            if (reason == DisconnectReason.None)
            {

                if (args.RequestId == requestIdDisconnect)
                {
                    reason = DisconnectReason.UserInitiated;
                }
                else
                {
                    reason = disconnectReason;
                }
            }
            StatisticData.ReportDisconnected(args.TickCount, reason, args.ErrorMessage);
        }

        private void DoReportRoamingChange(object sender, ReportRoamingChangeEventArgs args)
        {
            StatisticData.ReportChange(args.TickCount, args.Roaming);
        }

        private void DoReportBearerChange(object sender, ReportBearerChangeEventArgs args)
        {
            StatisticData.ReportChange(args.TickCount, args.ConnectionType);
        }

        private void DoReportThroughput(object sender, ReportThroughputEventArgs args)
        {
            StatisticData.ReportRxTx(args.TickCount, args.ReceivedBytes, args.TransmittedBytes);
        }

        private void DoReportSignalStrengthChange(object sender, ReportSignalStrengthChangeEventArgs args)
        {
            // Zero signal strength records LostPower. Any other value clears all bits outside
            // 0xFF00 without adding a flag, so 0x0105 becomes 0x0100 once signal returns.
            if(args.SignalStrength == 0)
            {
                disconnectReason &= (DisconnectReason)0xFF00;
                disconnectReason |= DisconnectReason.LostPower;
                return;
            }
            disconnectReason &= (DisconnectReason)0xFF00;
        }

        private void DoReportInternalError(object sender, EventArgs args)
        {
            // Clears all bits outside 0xFF00, then records DeviceFailure for a later reasonless
            // disconnect.
            disconnectReason &= (DisconnectReason)0xFF00;
            disconnectReason |= DisconnectReason.DeviceFailure;
        }

        private void DoReportSimError(object sender, EventArgs args)
        {
            // Uses the same masking as the internal-error handler, but records SimError.
            disconnectReason &= (DisconnectReason)0xFF00;
            disconnectReason |= DisconnectReason.SimError;
        }

        void DoReportSmsArrived(object sender, ReportSmsArrivedEventArgs args)
        {
            // Appends each arrived SMS, with its time stamp, type, IMSI and Guid, to the reporting
            // usage data.
            Galrotro.ReportingManager.ReportingManager.ReportingSettings.ReportingUsage.SmsData.Add(args.TimeStamp, args.Type, args.Imsi, args.Guid);
        }
#endregion Event handlers for inconming signals
        /// <summary>
        /// Dispatches a control opcode. The current device is resolved once up front through
        /// GetCurrentalvoZoDevice, which may trigger a device rescan, even for opcodes that never
        /// use it. Opcodes not listed are only logged.
        /// </summary>
        public void Signal(OpCode operation, long tickCount)
        {
            IMobileDevice mobileDevice = GetCurrentalvoZoDevice();
            WAN wan = MisaliaSettings.Profile.Wans.Current;

            LogMessage(TraceLevel.Info, "Signal() => " + operation);

            switch (operation)
            {
                case OpCode.ManualNetDeviceActivation:
                case OpCode.ManualNetDeviceDeactivation:
                {
                    if (mobileDevice == null)
                    {
                        break;
                    }

                    bool bOn = (OpCode.ManualNetDeviceActivation == operation);
                    mobileDevice.SetSwEnabled(bOn, true);
                    break;
                }

                case OpCode.Startup:
                {
                    mobileDeviceAccess.Start();
                    break;
                }

                // All resume paths only rescan devices; no reconnect is issued here.
                case OpCode.ResumeFromHybernate:
                case OpCode.ResumeFromLowPowerMode:
                case OpCode.ResumeFromUnexpectedShutdown:
                case OpCode.ResumeFromStandBy:
                case OpCode.PrepareResumeStandby:
                {
                    mobileDeviceAccess.CheckDevices();
                    LogMessage(TraceLevel.Error, "Signal => (ResumeStandby);");
                    break;
                }

                case OpCode.ConnectionPreferenceChanged:
                {
                    if (mobileDevice == null)
                    {
                        LogMessage(TraceLevel.Error, "Signal => No device to act ConnectionPreferenceChanged");
                        break;
                    }
                    // wan cannot be null here, because a device is only found through the current
                    // WAN's IMEI.
                    mobileDevice.SelectedRadioAccessTechnology = wan.PreferredConnection;
                    break;
                }

                case OpCode.QueryAvailableNetworks:
                {
                    //GUI has requested the list of available networks
                    if (queryAvailablePending)
                    {
                        break;
                    }
                    if (mobileDevice != null)
                    {
                        queryAvailablePending = true;
                        // The timer starts before the query, so a query that never answers is cut
                        // off after the 180000 ms interval.
                        queryAvailableTimer.Start();
                        mobileDevice.QueryAvailableNetworks();
                    }
                    break;
                }

                case OpCode.RegisterNetworkOperator:
                {
                    // Registering an operator ends the query: the timer stops, and ReadEventData
                    // drops WanChanged flags again.
                    queryAvailableTimer.Stop();
                    queryAvailablePending = false;
                    break;
                }

                case OpCode.Connect:
                {
                    if (mobileDevice == null)
                    {
                        ((MbbAdapter)mobileDeviceAccess).ErrorOnConnect(MbnError.InterfaceNotActive);
                        LogMessage(TraceLevel.Error, "Signal => (OpCode.Connect); mobileDevice => null");
                        break;
                    }
                    else
                    {
                        LogMessage(TraceLevel.Info, "Signal => (OpCode.Connect); mobileDevice => " + mobileDevice);
                        // APN, operator, credentials, name and security all come from the
                        // profile's connection preference. The returned request id is stored in
                        // requestIdConnect.
                        ConnectionPreference connpref = ProfilesData.GetConnectionPreference();
                        requestIdConnect = mobileDevice.Connect(
                                connpref.ApnName,
                                connpref.HomeOpId,
                                connpref.User,
                                connpref.Pass,
                                connpref.Name,
                                connpref.Security);
                    }
                    break;
                }

                case OpCode.Exit:
                case OpCode.Shutdown:
                {
                    // Disconnects first, then switches the radio off in software if the WAN asks
                    // for it. DisconnectOnExit does nothing without a device.
                    DisconnectOnExit(operation, mobileDevice);
                    if ((mobileDevice != null) && (wan != null) && (wan.DisableOnExit))
                    {
                        mobileDevice.SetSwEnabled(false, false);
                    }

                    break;
                }

                case OpCode.Disconnect:
                case OpCode.SuspendToStandBy:
                case OpCode.SuspendToHibernate:
                case OpCode.SuspendToLowPowerMode:
                case OpCode.SuspendToUnexpectedShutdown:
                    // Suspend and plain disconnect only disconnect; the radio stays enabled.
                    DisconnectOnExit(operation, mobileDevice);
                    break;
            }
        }

        /// <summary>
        /// Clears all bits outside 0xFF00, adds the opcode's reason, and logs the disconnect to
        /// statistics. It then stores the request id so DoReportDisconnect can recognise the
        /// matching report. With no device, nothing is recorded.
        /// </summary>
        private void DisconnectOnExit(OpCode operation, IMobileDevice mobileDevice)
        {
            if (mobileDevice == null)
            {
                return;
            }
            disconnectReason &= (DisconnectReason)0xFF00;
            disconnectReason |= Opcode2Reason(operation);
            StatisticData.ReportDisconnect(Utilities.TickCount, disconnectReason);
            requestIdDisconnect = mobileDevice.Disconnect();
        }

        /// <summary>
        /// Maps an opcode to a disconnect reason; any unlisted opcode stays UserInitiated. For
        /// example, SuspendToHibernate gives Hibernate and SuspendToStandBy gives NoPower, while
        /// Shutdown, having no case, gives UserInitiated.
        /// </summary>
        private DisconnectReason Opcode2Reason(OpCode operation)
        {
            DisconnectReason reason = DisconnectReason.UserInitiated;
            switch (operation)
            {
                case OpCode.Exit:
                {
                    reason = DisconnectReason.AppUnload;
                    break;
                }

                case OpCode.Disconnect:
                {
                    reason = DisconnectReason.UserInitiated;
                    break;
                }

                case OpCode.SuspendToStandBy:
                {
                    reason = DisconnectReason.NoPower;
                    break;
                }

                case OpCode.SuspendToHibernate:
                {
                    reason = DisconnectReason.Hibernate;
                    break;
                }

                case OpCode.SuspendToLowPowerMode:
                {
                    reason = DisconnectReason.LowPower;
                    break;
                }

                case OpCode.SuspendToUnexpectedShutdown:
                {
                    reason = DisconnectReason.ShutdownUnexpected;
                    break;
                }
            }
            return reason;
        }

        /// <summary>
        /// Finds the device whose IMEI matches the current WAN. A miss triggers one CheckDevices
        /// rescan and a second lookup. With no current WAN, it returns null without touching the
        /// device layer.
        /// </summary>
        private IMobileDevice GetCurrentalvoZoDevice()
        {
            WAN wan = MisaliaSettings.Profile.Wans.Current;
            if (wan == null)
            {
                return null;
            }

            IMobileDevice dev = mobileDeviceAccess.GetDeviceFromImei(wan.IMEI);
            if (dev != null)
            {
                return dev;
            }
            mobileDeviceAccess.CheckDevices();
            return mobileDeviceAccess.GetDeviceFromImei(wan.IMEI);
        }

        #region Methods of IWanDevice
        /// <summary>
        /// operatorID is passed as its decimal string. A successful selection sets RegSuccess for
        /// the next ReadEventData; a failure or a missing device adds nothing.
        /// </summary>
        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            IMobileDevice mobileDevice = GetCurrentalvoZoDevice();
            if (mobileDevice != null)
            {
                bool bSelected = mobileDevice.SelectOperator(operatorID.ToString(), connectionType);
                if (bSelected)
                {
                    additionalEvents |= EventType.RegSuccess;
                }
            }
        }

        /// <summary>
        /// Only the Pin option is forwarded, and it goes to the device layer directly rather than
        /// through the current device. Other options are only logged.
        /// </summary>
        public void SetPIN(string value, PinPuk option, string newPin)
        {
            if (option == PinPuk.Pin)
            {
                mobileDeviceAccess.SetPIN(value);
                return;
            }
            logger.Log(TraceLevel.Warning, "option: {0} not supported", option);
        }

        /// <summary>
        /// Returns false when no device is found or for any option other than Pin; otherwise it
        /// returns the device's result.
        /// </summary>
        public bool ChangePIN(string oldValue, string newValue, PinPuk option)
        {
            IMobileDevice mobileDevice = GetCurrentalvoZoDevice();
            if (mobileDevice == null)
            {
                logger.Log(TraceLevel.Error, "ChangePIN but no current device!");
                return false;
            }
            bool actionResult = false;
            if (option == PinPuk.Pin)
            {
                actionResult = mobileDevice.ChangePin(oldValue, newValue);
            }
            return actionResult;
        }

        /// <summary>
        /// Returns false without a device; otherwise it hands the value and the enterPIN flag to
        /// the device and returns its result.
        /// </summary>
        public bool RequestPIN(string pinValue, bool enterPIN)
        {
            IMobileDevice mobileDevice = GetCurrentalvoZoDevice();
            if (mobileDevice == null)
            {
                logger.Log(TraceLevel.Error, "RequestPIN but no current device!");
                return false;
            }
            bool ok = false;
            ok = mobileDevice.RequestPin(pinValue, enterPIN);
            return ok;
        }
#endregion Methods of IWanDevice

        /// <summary>
        /// Reads connection state from the device layer and refreshes device and SIM state when
        /// Check2Update asks for it. It then fills NetworkString and maps the bearer for display,
        /// so LTE is reported as G3.
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            ConnectionData data = mobileDeviceAccess.ReadMobileConnectionData();
            bool update = Check2Update(data);
            
            if(update)
            {
                SetCurrentDeviceAndSim();
            }
            data.NetworkString = DataAccessor.OpcoSettings.Profile.DisplayNames.SetNetworkString(data);

            data.Bearer = RadioAccessTech.SendToGui(data.Bearer);
            
            return data;
        }

        /// <summary>
        /// Return true if the current device and SIM should be refreshed for the given ConnectionData
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool Check2Update(ConnectionData data)
        {
            // With no current WAN, a state of Connecting, Disconnected or Connected means the
            // device layer sees a device the settings lack. With a current WAN, only Actived or
            // Ready triggers a refresh. For example, no WAN with Disconnected gives true, and a
            // current WAN with Connected gives false.
            bool bUpdate = false;
            if(MisaliaSettings.Profile.Wans.Current == null) 
            {
                bUpdate = ShouldHaveDevice(data);
            }
            else
            {
                bUpdate = ((data.ConnectionState == State.Actived) ||
                        (data.ConnectionState == State.Ready));
            }
            return bUpdate;
        }

        private bool ShouldHaveDevice(ConnectionData data)
        {
            bool bUpdate = ((data.ConnectionState == State.Connecting) ||
                (data.ConnectionState == State.Disconnected) ||
                (data.ConnectionState == State.Connected));
            return bUpdate;
        }

        /// <summary>
        /// Polls the device layer's event data and adds the state held here before returning it.
        /// </summary>
        public EventData ReadEventData()
        {
            EventData data = mobileDeviceAccess.ReadEventData();
            if (data.EventState != EventType.None)
            {
                logger.Log(TraceLevel.Verbose, "ReadEventData {0}", data.ToString());
            }
            // A device arrival, a hot swap or a SIM change rebuilds WAN and SIM state before the
            // data is returned.
            if (((data.EventState & EventType.WanHotChanged) != EventType.None) ||
                ((data.EventState & EventType.WanAdded) != EventType.None) ||
                ((data.EventState & EventType.SimChanged) != EventType.None))
            {
                SetCurrentDeviceAndSim();
            }
            // WanChanged reaches the caller only while a network query is pending; otherwise it is
            // stripped.
            if (((data.EventState & EventType.WanChanged) != EventType.None) &&
                !queryAvailablePending)
            {
                data.EventState &= ~EventType.WanChanged;
            }
            if (additionalEvents != EventType.None)
            {
                logger.Log(TraceLevel.Verbose, "additionalEvents {0}", additionalEvents.ToString());
                data.EventState |= additionalEvents;
                additionalEvents = EventType.None;
            }
            // Queued errors come first, followed by the device's errors. The combined list
            // replaces data.Errors as a read-only collection, and OperationResult is set. Device
            // errors alone, with nothing queued, pass through untouched and set no extra flag.
            if (eventDataExceptions.Count > 0)
            {
                if (data.Errors != null)
                {
                    eventDataExceptions.AddRange(data.Errors);
                    logger.Log(TraceLevel.Verbose, "eventDataExceptions {0}", eventDataExceptions.Count);
                }
                data.Errors = EventData.CreateReadOnlyCollection(eventDataExceptions);
                data.EventState |= EventType.OperationResult;
                logger.Log(TraceLevel.Verbose, "eventData {0}", data.ToString());
                eventDataExceptions.Clear();
            }
            
            return data;
        }

        /// <summary>
        /// Populate the Wans- and the Sims-Collection with the information available from the 
        /// device layer and set the current Sim and Wan, if possible.
        /// </summary>
        private void SetCurrentDeviceAndSim()
        {
            logger.Log(TraceLevel.Verbose, "SetCurrentDeviceAndSim");
            // The whole rebuild holds LockMe, so concurrent callers cannot interleave their
            // changes to the current flags and collections.
            lock (LockMe)
            {
                WAN newWan;
                bool bUpdate;
                WAN currWan = MisaliaSettings.Profile.Wans.Current;
                if (currWan != null)
                {
                    currWan.IsCurrent = false;
                }
                // Every entry of WanDeviceList is marked NotPresent before the scan.
                MisaliaSettings.Profile.Wans.WanDeviceList.ForEach((device) => device.ActivityStatus = ActivityMode.NotPresent);
                logger.Log(TraceLevel.Verbose, "Get mbb devices ..");
                foreach(IDevice idev in mobileDeviceAccess.Devices)
                {
                    IMobileDevice mobileDevice = idev as IMobileDevice;
                    // The scan stops at the first device that is not an IMobileDevice, and the
                    // rest of the list is skipped.
                    if (mobileDevice == null)
                    {
                        // mbb device list are unique
                        break;
                    }
                    logger.Log(TraceLevel.Verbose, "MbbDevice: {0}", mobileDevice.ToString());
                    bUpdate = false;
                    Guid id;
                    try
                    {
                        id = new Guid(mobileDevice.Id);
                    }
                    catch (FormatException e)
                    {
                        // An Id that is no Guid matches no stored WAN by Id; the IMEI still can.
                        logger.Log(TraceLevel.Verbose, "mobileDevice Id is no Guid! {0}", e.Message);
                        id = Guid.NewGuid();
                    }
                    // Matches a WAN by IMEI or Id. Each WAN visited up to and including the match
                    // has IsCurrent cleared. The match then gets the live activity status and
                    // radio technologies.
                    foreach (WAN wan in MisaliaSettings.Profile.Wans)
                    {
                        wan.IsCurrent = false;
                        if (wan.IMEI.Equals(mobileDevice.Imei) || id.Equals(wan.Id))
                        {
                            bUpdate = true;
                            logger.Log(TraceLevel.Verbose, ".. found in Wans, updating ..");
                            wan.ActivityStatus = mobileDevice.ActivityStatus;
                            wan.SuppConnPrefs = mobileDevice.SupportedRadioAccessTechnology;
                            wan.PreferredConnection = mobileDevice.SelectedRadioAccessTechnology;
                            break; // out of foreach;
                        }
                    }
                    // An unknown device gets a new WAN at index 0. It becomes current at once only
                    // if it is Running and has a SIM.
                    if (!bUpdate)
                    {
                        newWan = CreateWan(mobileDevice);
                        MisaliaSettings.Profile.Wans.Insert(0, newWan); //add all recognized modems to the start of the wan device list!
                        logger.Log(TraceLevel.Verbose, "Insert: {0}", newWan.ToString());
                        ISim sim = mobileDevice.Sim;
                        if((sim != null) && (newWan.ActivityStatus == ActivityMode.Running))
                        {
                            newWan.IsCurrent = true;
                            mobileDeviceAccess.CurrentDevice = mobileDevice;
                            SetCurrentSim(sim);
                        }
                    }
                }
#region priority mechanism
                // Reads Current again after the scan; if no WAN is current, one is picked by
                // walking the list from the last index to the first.
                WAN currentWan = MisaliaSettings.Profile.Wans.Current;
                if (currentWan == null)
                {
                    // current wan not set yet: use next running with sim inserted or next ( IMSI exists)
                    bool highPrioUsb = false;
                    // Walking from the end, a Running WAN becomes the candidate until one with a
                    // SIM is seen. After that, only another Running WAN with a SIM replaces it,
                    // while a LowPowerState WAN replaces any candidate. With [A Running without
                    // SIM, B Running with SIM], B is taken at index 1 and A is skipped, so B wins.
                    // With [A LowPowerState, B Running with SIM], A at index 0 replaces B.
                    for (int w = MisaliaSettings.Profile.Wans.Count - 1; w > -1; w--)
                    {
                        newWan = MisaliaSettings.Profile.Wans[w];
                        if (newWan.ActivityStatus == ActivityMode.LowPowerState)
                        {
                            currentWan = newWan;
                            continue;
                        }
                        if (newWan.ActivityStatus != ActivityMode.Running)
                        {
                            continue;
                        }
                        if (!highPrioUsb)
                        {
                            currentWan = newWan;
                        }
                        IMobileDevice mobileDevice = mobileDeviceAccess.GetDeviceFromImei(newWan.IMEI);
                        if ((mobileDevice != null) && (mobileDevice.Sim != null))
                        {
                            highPrioUsb = true;
                            currentWan = newWan;
                        }
                    }
                    if (currentWan != null)
                    {
                        currentWan.IsCurrent = true;
                        mobileDeviceAccess.SetCurrentFromImei(currentWan.IMEI);
                        logger.Log(TraceLevel.Verbose, "Current: {0}", currentWan.Name);
                    }
                }
#endregion
                // Without a current device, the stored current SIM is unmarked; with one, the SIM
                // data is resynced.
                IMobileDevice currentmobDev = mobileDeviceAccess.CurrentDevice;
                if (currentmobDev == null)
                {
                    SIM ds = MisaliaSettings.Profile.Sims.Current;
                    if (ds != null)
                    {
                        ds.IsCurrent = false;
                    }
                }
                else
                {
                    // Start-up enabling happens only when no WAN was current on entry or the
                    // chosen WAN's IMEI differs from that one, and only if EnableOnStart is set.
                    if ((currentWan != null) &&
                        ((currWan == null) ||
                        (!currentWan.IMEI.Equals(currWan.IMEI))))
                    {
                        //device changed or no current device
                        if (currentWan.EnableOnStart)
                        {
                            currentmobDev.SetSwEnabled(true, false);
                        }
                    }
                    SetCurrentSim(currentmobDev.Sim);
                }
            }
        }

        /// <summary>
        /// Returns false for a null SIM or an empty HomeOpId. PIN/PUK counters are copied whenever
        /// a SIM is present, even without an operator id.
        /// </summary>
        private bool SetCurrentSim(ISim sim)
        {
            bool simMatch = false;
            if (sim == null)
            {
                logger.Log(TraceLevel.Verbose, "No current Sim");
                return simMatch;
            }
            MisaliaSettings.Profile.Sims.PpStat.RemainingPin1 = sim.PinAttempsRemaining;
            MisaliaSettings.Profile.Sims.PpStat.RemainingPuk1 = sim.PukAttempsRemaining;
            if (!string.IsNullOrEmpty(sim.HomeOpId))
            {
                logger.Log(TraceLevel.Verbose, "Current Sim: {0}", sim.ToString());
                foreach (SIM simSet in MisaliaSettings.Profile.Sims)
                {
                    // Matches by IccId. The match is marked current and updated, and its old own
                    // number is kept when the MSISDN is empty.
                    if (simSet.IccId.Equals(sim.IccId))
                    {
                        simSet.IsCurrent = true;
                        simMatch = true;
                        if (sim.RequiresPin)
                        {
                            simSet.SimSecurity = SimSecurity.PinRequired;
                        }
                        else
                        {
                            simSet.SimSecurity = SimSecurity.Success;
                        }
                        if (!string.IsNullOrEmpty(sim.Msisdn))
                        {
                            simSet.OwnNumber = sim.Msisdn;
                        }
                        simSet.HomeOpId = sim.HomeOpId;
                        simSet.IMSI = sim.IMSI;
                        logger.Log(TraceLevel.Verbose, "found in SIMS");
                        break; // out from foreach
                    }
                }
                // An unknown SIM is added to the collection. The result is true even if Add
                // throws, which is only logged.
                if (!simMatch)
                {
                    simMatch = true;
                    try
                    {
                        MisaliaSettings.Profile.Sims.Add(sim.IMSI, sim.IccId, sim.HomeOpId, true);
                    }
                    catch (Exception e)
                    {
                        logger.Log(TraceLevel.Error, "Sims.Add", e.Message);
                    }
                }
                // The operator check uses the current stored SIM's HomeOpId, or the device SIM's
                // when none is current. A change raises OpCoChanged for the next ReadEventData.
                string opId = sim.HomeOpId;
                if (MisaliaSettings.Profile.Sims.Current != null)
                {
                    opId = MisaliaSettings.Profile.Sims.Current.HomeOpId;
                }
                else
                {
                    logger.Log(TraceLevel.Error, "Current SIM not set");
                }
                bool bOpcoChanged = EnvironmentData.GetInstance().Opco.IsOpcoChanged(opId);
                if (bOpcoChanged)
                {
                    additionalEvents |= EventType.OpCoChanged;
                }
            }
            return simMatch;
        }


        /// <summary>
        /// Builds a WAN from device data, with IsNdis62 always true and Connectivity None. Type is
        /// PCcard unless the settings' identification entry for the model is PreConfigured, which
        /// gives Embedded.
        /// </summary>
        private WAN CreateWan(IMobileDevice mobileDevice)
        {
            WAN wan = new WAN();
            wan.Name = mobileDevice.Model;
            wan.FirmwareVersion = mobileDevice.FirmwareVersion;
            wan.ActivityStatus = mobileDevice.ActivityStatus;
            wan.IMEI = mobileDevice.Imei;
            wan.Manufacturer = mobileDevice.Manufacturer;
            wan.Model = mobileDevice.Model;
            wan.IsNdis62 = true;
            wan.Connectivity = ConnectivityType.None;
            wan.SuppConnPrefs = mobileDevice.SupportedRadioAccessTechnology;
            wan.PreferredConnection = mobileDevice.SelectedRadioAccessTechnology;
            wan.Type = DeviceType.PCcard;
            Settings settings = Settings.GetSettings;
            DeviceIdentification identification = settings.GetIdentificationEntryByModel(mobileDevice.Model);
            if ((identification != null) && (identification.ConnectivityType == ConnectivityType.PreConfigured))
            {
                wan.Type = DeviceType.Embedded;
            }
            // An Id that is not a Guid string leaves the WAN with the default Guid. This differs
            // from the random Guid used for matching in SetCurrentDeviceAndSim.
            try
            {
                wan.Id = new Guid(mobileDevice.Id);
            }
            catch (FormatException e)
            {
                logger.Log(TraceLevel.Verbose, "mobileDevice Id is no Guid! {0}", e.Message);
                wan.Id = new Guid();
            }
            return wan;
        }

        /// <summary>
        /// Prefixes each message with *MBBA so this adapter's lines can be told apart in the shared
        /// connection-services log.
        /// </summary>
        private void LogMessage(TraceLevel level, string message)
        {
            logger.Log(level, "*MBBA " + message);
        }
    }
}
