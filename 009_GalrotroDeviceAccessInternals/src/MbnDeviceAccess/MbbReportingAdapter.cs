using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
    internal class MbbReportingAdapter : IMobileDeviceReporting
    {
        private MbbRegisterState m_mbbRegisterStateOld = MbbRegisterState.NotSet;
        /// <summary>
        /// Starts at the enum's default value, so the first data class that converts to a defined
        /// connection type is always reported.
        /// </summary>
        private MbbDataClass m_mbbDataClassOld;
        /// <summary>
        /// Holds the last byte counters read. Both the signal handler and the timer callback write
        /// them, and the timer reports them.
        /// </summary>
        private ThroughputSample throughput;

        static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MbnDeviceAccess, "MBN Rar");
        private static readonly object singletonLock = new object();
        private static MbbReportingAdapter singleton = null;

        /// <summary>
        /// Returns the one shared instance; the lock keeps two threads calling at once from each
        /// creating their own adapter.
        /// </summary>
        public static MbbReportingAdapter GetObject()
        {
            // Ensure there are no instances of SingletonClass being created during this block.
            lock (singletonLock)
            {
                // Test the singleton object is not instantiated.
                if (singleton == null)
                {
                    //Instantiate the singleton object.
                    singleton = new MbbReportingAdapter();
                }

                return singleton;
            }
        }

        /// <summary>
        /// MobileDeviceAccess starts out null and must be set before any modem event arrives,
        /// because the handlers read connection data through it without a null check.
        /// </summary>
        private MbbReportingAdapter()
        {
            m_mbbManager = MbbManager.GetObject(CommonMbbLogger.GetObject());
            MobileDeviceAccess = null;
        }

        /// <summary>
        /// Only this class reads the property; other code can only set it.
        /// </summary>
        internal MbbMobileDeviceAccess MobileDeviceAccess { private get; set; }

        #region public methods

        /// <summary>
        /// Call once, after MobileDeviceAccess has been set. Each call adds the handlers again and
        /// creates a new timer.
        /// </summary>
        public void Start()
        {
            logger.Log(TraceLevel.Verbose, "Start MbbReportingAdapter");

            // Register Reporting Objects
            RegisterListeners();

            // start the Reporting - timer
            // to report TX/RX counters
            m_ReportThrougputTimer = new System.Threading.Timer(
                new TimerCallback(this.OnReportThrougputTimer), null, Timeout.Infinite, 1000);
        }

        #endregion public methods

        #region private properties

        private readonly MbbManager m_mbbManager;

        private Timer m_ReportThrougputTimer = null;

        #endregion private properties

        #region event handler registration

        private void RegisterListeners()
        {
            // the main and most important events for connecting
            m_mbbManager.OnConnectionComplete += new MbbManager.ConnectionEventHandlerEx(Established);
            m_mbbManager.OnDisconnectComplete += new MbbManager.ConnectionEventHandlerEx(Disestablished);

            // Connection state changed
            m_mbbManager.OnConnectionStateChanged += new MbbManager.ConnectionEventHandler(ConnectionStateChanged);

            // VoiceCall state changed
            m_mbbManager.OnVoiceCallStateChange += new MbbManager.ConnectionEventHandler(ConnectionStateChanged);

            // Connectionarrival or ConnectionRemoval announce a new connection, that was
            // not initiated in the current session
            m_mbbManager.OnConnectionArrival += new MbbManager.ConnectionEventHandler(ConnectionStateChanged);
            m_mbbManager.OnConnectionRemoval += new MbbManager.ConnectionEventHandler(ConnectionStateChanged);

            // catch connection errors that occur without being connected before
            // this happens on a second bearer connect attempt - not dialup
            m_mbbManager.OnConnectingFailure += new MbbManager.ConnectionEventHandler(ConnectionError);

            // registration state changed
            m_mbbManager.OnRegisterStateChange += new MbbManager.DeviceEventHandler(RegistrationStateChanged);

            // RSSI 
            m_mbbManager.OnSignalStateChanged += new MbbManager.DeviceEventHandler(SignalStateChanged);
        }

        // catch connection errors that occur without being connected before - this happens on a second bearer connect attempt - not dialup
        private void ConnectionError(object sender, IMbbConnection connection)
        {
            logger.Log(TraceLevel.Error, "ConnectionError {0}", connection.Error);

            //ignore intermediate states of all connections
            if (connection.State == MbbConnectionState.Disconnecting || connection.State == MbbConnectionState.Connecting)
            {
                logger.Log(TraceLevel.Error, "Ignored: state {0}", connection.State);
                return;
            }

            // SIM Error
            if (connection.Error == MbnError.E_MBN_PIN_REQUIRED || connection.Error == MbnError.E_MBN_BAD_SIM)
            {
                if (SimErrorReported != null)
                {
                    // notify the GUI
                    SimErrorReported(this, new EventArgs());
                }
            }
            // Internal Error
            if (connection.Error == MbnError.E_MBN_FAILURE ||
                connection.Error == MbnError.E_FAIL)
            {
                if (InternalErrorReported != null)
                {
                    // notify the GUI
                    InternalErrorReported(this, new EventArgs());
                }
            }
        }

        #endregion event handler registration

        #region event handlers

        // primary event - start monitoring the counters on the interface
        private void Established(object sender, IMbbConnection connection, IMbbEventExArgs eventExArgs)
        {
            try
            {
                //Use only for Logging
                MbnError mbnError = (MbnError)(uint)eventExArgs.Status;

                string msg = String.Format(
                    "Established => status: {0}, error: {1}, requestID: {2}", eventExArgs.Status, mbnError, eventExArgs.RequestId);

                // A non-zero status means the connection was not set up. Nothing is reported, and
                // the counter timer stays stopped.
                if (eventExArgs.Status != 0)
                {
                    logger.Log(TraceLevel.Error, msg);
                    return;
                }

                logger.Log(TraceLevel.Info, msg);

                ConnectionData lConnectionData = MobileDeviceAccess.ReadMobileConnectionData();

                if(null != ConnectReported)
                {
                    ConnectReported(this, new ConnectionEstablishedEventArgs(lConnectionData.Bearer, lConnectionData.Roaming,
                        lConnectionData.CarrierID.ToString(), eventExArgs.RequestId, string.Empty, string.Empty));
                }

                // start reporting counters    
                m_ReportThrougputTimer.Change(0, 1000 /*1s*/);
            }

            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "Established(): " + ex.ToString());
            }
        }

        // primary event - stop monitoring the counters on the interface
        private void Disestablished(object sender, IMbbConnection connection, IMbbEventExArgs eventExArgs)
        {
            logger.Log(TraceLevel.Info, "Disestablished");

            //stop reporting counters
            m_ReportThrougputTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // The reason is always sent as UnknownCause. Any error shows only as its name in the
            // message.
            DisconnectReason lDisconnectReason = DisconnectReason.UnknownCause;
            string msg = string.Empty;

            // With a null connection or MbnError.E_MBN_OK, the message stays empty.
            if (connection != null)
            {
                if (connection.Error != MbnError.E_MBN_OK)
                {
                    msg = connection.Error.ToString();
                    logger.Log(TraceLevel.Verbose, "Connection Error {0}", msg);
                }
            }

            // notify the GUI
            if (DisconnectReported != null)
            {
                DisconnectReported(this, new ConnectionBrokenEventArgs(lDisconnectReason, msg, eventExArgs.RequestId));
            }
        }

        private void ConnectionStateChanged(object sender, IMbbConnection connection)
        {
            if (connection == null)
                return;

            // Only Connecting raises an event. The other states are logged and nothing more.
            switch (connection.State)
            {
                case MbbConnectionState.Connecting:
                    if (ConnectingReported != null)
                    {
                        ConnectingReported(this, new EventArgs());
                    }
                    break;
                case MbbConnectionState.Connected:
                    break;
                case MbbConnectionState.Disconnecting:
                    break;
                case MbbConnectionState.Disconnected:
                    break;
                case MbbConnectionState.VoiceCallActive:
                    break;
            }

            logger.Log(TraceLevel.Info, "ConnectionStateChanged(connection.State) => " + connection.State);
        }

        private void RegistrationStateChanged(object sender, IMbbDevice Device)
        {
            if (Device == null)
                return;

            if (Device.Registration == null)
                return;

            logger.Log(TraceLevel.Info, "RegistrationStateChanged.");

            // check register state change
            if (Device.Registration.RegisterState != m_mbbRegisterStateOld)
            {
                if (Device.Registration.RegisterState == MbbRegisterState.Roaming)
                {
                    logger.Log(TraceLevel.Info, "Register state changed, is now Roaming.");

                    m_mbbRegisterStateOld = MbbRegisterState.Roaming;

                    // notify the GUI
                    if (RoamingChangeReported != null)
                    {
                        RoamingChangeReported(this, new RoamingChangedEventArgs(true));
                    }
                }
                else if (Device.Registration.RegisterState == MbbRegisterState.Home)
                {
                    logger.Log(TraceLevel.Info, "Register state changed, is now Home.");

                    m_mbbRegisterStateOld = MbbRegisterState.Home;

                    // notify the GUI
                    if (RoamingChangeReported != null)
                    {
                        RoamingChangeReported(this, new RoamingChangedEventArgs(false));
                    }
                }
            }
            // check bearer state change
            if (Device.Registration.CurrentDataClass != m_mbbDataClassOld)
            {
                // moved here, as only there the formula 
                // decides if there is a bearer available
                ConnectionType lConnectionType = ConnectionType.Unknown;
                // The stored data class changes only when it converts to a defined connection
                // type. A class that converts to Unknown gives no report, and the next defined
                // class is compared with the last reported one.
                lConnectionType = MobileDeviceAccess.Convert2ConnectionType(Device.Registration.CurrentDataClass);
                if (lConnectionType != ConnectionType.Unknown)
                {
                    logger.Log(TraceLevel.Info, "Data class changed, is now " + lConnectionType.ToString());

                    m_mbbDataClassOld = Device.Registration.CurrentDataClass;

                    // notify the connection manager
                    if (BearerChangeReported != null)
                    {
                        BearerChangeReported(this, new BearerChangedEventArgs(lConnectionType));
                    }
                }
            }
        }
        private void SignalStateChanged(object sender, IMbbDevice Device)
        {
            if (Device == null)
                return;

            // check signal strength change
            logger.Log(TraceLevel.Verbose, "SignalStateChanged");
            // This handler also refreshes the byte counters and the sample number, so the values
            // the timer reports can come from a signal change.
            ConnectionData connData = MobileDeviceAccess.ReadMobileConnectionData();

            // add throughput
            throughput.BytesTransmitted = (ulong)connData.DataUpload;
            throughput.BytesReceived = (ulong)connData.DataDownload;
            throughput.Number++;
            throughput.Timestamp = TickProvider.GetTickCount();

            // notify the UI
            if (SignalStrengthChangeReported != null)
            {
                SignalStrengthChangeReported(this, new ReportSignalStrengthChangeEventArgs(connData.SignalStrength));
            }
        }

        #endregion event handlers

        #region timer evaluation

        /// <summary>
        /// This runs on a thread pool thread, so subscribers to ThroughputReported must marshal to
        /// the UI thread themselves.
        /// </summary>
        private void OnReportThrougputTimer(object state)
        {
            // get throughput now to be notified
            ConnectionData connData = MobileDeviceAccess.ReadMobileConnectionData();
            // If no data can be read, the last stored counters are reported again.
            if (connData != null)
            {
                throughput.BytesTransmitted = (ulong)connData.DataUpload;
                throughput.BytesReceived = (ulong)connData.DataDownload;
            }

            // notify the UI
            if (ThroughputReported != null)
            {
                ThroughputReported(this, new ThroughputChangedEventArgs(throughput.BytesReceived, throughput.BytesTransmitted));
            }
        }
        #endregion timer evaluation

        #region events
        public event EventHandler SimUpdated;
        public event System.EventHandler<ConnectionEstablishedEventArgs> ConnectReported;
        public event EventHandler ConnectingReported;
        public event System.EventHandler<ConnectionBrokenEventArgs> DisconnectReported;
        public event System.EventHandler<RoamingChangedEventArgs> RoamingChangeReported;
        public event System.EventHandler<BearerChangedEventArgs> BearerChangeReported;
        public event System.EventHandler<ThroughputChangedEventArgs> ThroughputReported;
        public event System.EventHandler<ReportSignalStrengthChangeEventArgs> SignalStrengthChangeReported;
        public event EventHandler InternalErrorReported;
        public event EventHandler SimErrorReported;
        #endregion events
    }
}
