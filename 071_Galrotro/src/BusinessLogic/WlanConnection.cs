/*
 * Represents one WLAN network as a connection object: it tracks its status, connect and disconnect
 * reasons, link metrics and security settings, and hands the actual connect and disconnect work to
 * the owning SessionManager. Status changes go through a locked setter that raises the Changed
 * event through the delegate handler and clears the opposite reason. Each change of the disconnect
 * reason after construction may close the current WLAN usage record in WlanUsage. The Global WiFi
 * and network-group classification is computed lazily and cached, and the cache is dropped
 * whenever the parent's globalWifi component finishes registering, updating or unregistering. Once
 * InvalidateObject has run, the object refuses further status changes, and members guarded by
 * Validator throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Platform;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.ReportingManager;
using Galrotro.Common;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Each instance is tied to one SessionManager passed to the internal constructor, and it stays
    /// subscribed to that manager's globalWifi events until Dispose runs.
    /// </summary>
    internal class WlanConnection : IWlanConnection
    {
        /// <summary>
        /// One logger is shared by all instances, so log lines include the connection name to tell
        /// them apart.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(
            KnownLoggerType.WLanConnection, "*Con WLan*");


        #region private members

        /// <summary>
        /// Null only between object creation and the first assignment in the constructor. The
        /// DisconnectReason setter uses this null state to skip reporting on that first assignment.
        /// </summary>
        private DisconnectReason? disconnectReason = null;
        /// <summary>
        /// Cached result of IsGlobalWiFiConnection. Null means it has not been computed yet or was
        /// reset by OnGlobalWiFiChange.
        /// </summary>
        private bool? isGlobalWiFiConnection = null;
        /// <summary>
        /// Static, so status changes of every WlanConnection instance are serialized on the same
        /// lock, not just changes of one object.
        /// </summary>
        private static readonly object objectLocker = new object();

        /// <summary>Dem WlanManager-Verwaltungsobjekt, dem diese Verbindung angehört.</summary>
        private readonly SessionManager parent;
        /// <summary>Name der Wlan Verbindung.</summary>
        private readonly String name;
        /// <summary>Status der Connection.</summary>
        private ConnectionStatus status;
        /// <summary>Datentransfer der Verbindung.</summary>
        private ThroughputSample throughput;
        /// <summary>Profil, das für diese Verbindung benutzt wurde.</summary>
        private readonly IWlanConnectionProfile profile;
        /// <summary>Speichert, ob es sich bei dieser Verbindung noch um ein valides Objekt handelt.</summary>
        private bool isValidObject;
        /// <summary>Verbindungsgeschwindigkeit in kBit/s.</summary>
        private uint speed;
        /// <summary>Signalqualität.</summary>
        private uint signalQuality;
        /// <summary>Indicates if security is enabled.</summary>
        private bool securityEnabled;
        /// <summary>Art der Verbindung: Infrastructure Mode oder Ad hoc (Peer)</summary>
        private readonly L2WlanConnectionType connectionType;
        /// <summary>
        /// Security-relevant information. This information allows for the identification of the authentication mode that
        /// is used for the following session setup. Protocols that do not rely on Layer-2 authentication mechanisms and
        /// connections that are established using static WEP keys (without prior authentication phase) may have this value
        /// set to <B>Open</B>.
        /// </summary>
        private readonly L2WlanAuthenticationType authenticationType;
        /// <summary>Security-relevant information: Encryption is used or not.</summary>
        private readonly L2WlanEncryptionType encryptionType;
        /// <summary>Eine Einwahl über diese Verbindung ist zugelässig gelesen aus WISPr-Eigenschaft.</summary>
        private bool isConnectAllowed;
        /// <summary>Ist man bekannt gelesen aus WISPr-Eigenschaft.</summary>
        private bool isLoggedIn;
        /// <summary>Einwählgrund (vom Nutzer oder MISALIA)</summary>
        private ConnectReason connectReason;
        /// <summary>Event, welches vom Delegate-Master aufgerufen wird.</summary>
        private EventHandler<ConnectionEventArgs> changedHandler;
        /// <summary>Master-Hander zum Aufruf der Events.</summary>
        private readonly IL0DelegateHandler delegateHandler;

        /// <summary>
        /// Set by Connect and cleared only by Disconnect and the constructor. It lets Disconnect
        /// cancel a connection attempt that has not reached Connected yet.
        /// </summary>
        private bool connecting;
        #endregion


        /// <summary>
        /// Wraps the change kind in event args and passes them to the shared delegate handler
        /// together with the current subscriber list. The handler gets nothing if no one has
        /// subscribed.
        /// </summary>
        private void OnChange(ConnectionChange change)
        {
            ConnectionEventArgs eventArgs = new ConnectionEventArgs(change);
            delegateHandler.AsyncInvoke(changedHandler, this, eventArgs);
        }

        /// <summary>
        /// Drops both cached classifications so that the next NetworkGroup or
        /// IsGlobalWiFiConnection call asks globalWifi again with its new registration state. The
        /// result argument is not used.
        /// </summary>
        private void OnGlobalWiFiChange(L2GlobalWifiFunctionResult result)
        {
            networkGroup = null;
            isGlobalWiFiConnection = null;
        }

        #region public members

        #region Events
        /// <summary>
        /// Event, wenn sich eine Eigenschaft einer vorhandenen Verbindung ändert.
        /// </summary>
        public event EventHandler<ConnectionEventArgs> Changed
        {
            // Lock-free add: the new delegate list is built from a snapshot and only stored if
            // changedHandler still equals that snapshot. If another thread changed it in the
            // meantime, the loop retries with the value CompareExchange returned.
            add
            {
                EventHandler<ConnectionEventArgs> evArg2;
                EventHandler<ConnectionEventArgs> evArg1 = changedHandler;
                do
                {
                    evArg2 = evArg1;
                    var evArg3 = (EventHandler<ConnectionEventArgs>)Delegate.Combine(evArg2, value);
                    evArg1 = System.Threading.Interlocked.CompareExchange(ref changedHandler, evArg3, evArg2);
                } while (evArg1 != evArg2);
            }
            // Same compare-and-swap retry loop as add, but with Delegate.Remove, so concurrent
            // subscribe and unsubscribe calls cannot lose each other's changes.
            remove
            {
                EventHandler<ConnectionEventArgs> evArg2;
                EventHandler<ConnectionEventArgs> evArg1 = changedHandler;
                do
                {
                    evArg2 = evArg1;
                    var evArg3 = (EventHandler<ConnectionEventArgs>)Delegate.Remove(evArg2, value);
                    evArg1 = System.Threading.Interlocked.CompareExchange(ref changedHandler, evArg3, evArg2);
                } while (evArg1 != evArg2);
            }
        }

        #endregion


        #region public properties
        /// <summary>
        /// Type of the connection.
        /// </summary>
        public Bearer Type { get { return Bearer.WLan; } }

        /// <summary>Name der Wlan Verbindung.</summary>
        public string Name { get { return name; } }


        /// <summary>
        /// Lazily computed cache behind NetworkGroup. It is reset together with
        /// isGlobalWiFiConnection by OnGlobalWiFiChange.
        /// </summary>
        private WlanNetworkGroup? networkGroup = null;
        public WlanNetworkGroup NetworkGroup
        {
            // Global WiFi wins over WISPr, and Standard is the fallback. For example, a WISPr
            // profile whose SSID globalWifi also knows is classified as GlobalWiFi. The result is
            // cached until the next globalWifi event.
            get
            {
                if (networkGroup.HasValue)
                {
                    return networkGroup.Value;
                }

                if (IsGlobalWiFiConnection())
                {
                    networkGroup = WlanNetworkGroup.GlobalWiFi;
                }
                else if (IsWISPrConnection())
                {
                    networkGroup = WlanNetworkGroup.WISPr;
                }
                else
                {
                    networkGroup = WlanNetworkGroup.Standard;
                }

                return networkGroup.Value;
            }
        }

        /// <summary>
        /// Status der Connection.
        /// </summary>
        public ConnectionStatus Status
        {
            get { return this.status; }
            internal set
            {
                // The early return on an equal value keeps repeated assignments from raising
                // duplicate Status events or setting IsInitialStateChanged.
                lock (WlanConnection.objectLocker)
                {
                    if (this.status == value)
                    {
                        return;
                    }
                    // Invalid is terminal: once InvalidateObject has set it, every later
                    // assignment is refused and only logged.
                    if (this.status == ConnectionStatus.Invalid)
                    {
                        logger.Log(TraceLevel.Warning, "Status.set: set not allowed; status == Invalid!");
                        return;
                    }
                    logger.Log(TraceLevel.Info, "Status.set: {0} -> {1} ({2})", this.status, value, this.Name);
                    this.status = value;
                    this.OnChange(ConnectionChange.Status);


                    // Reaching Connected clears the disconnect reason, and reaching Disconnected
                    // clears the connect reason, so each reason only describes the current connect
                    // or disconnect cycle. Clearing DisconnectReason goes through its setter,
                    // which may run SaveReporting, but IsDisconnectReasonValid then sees None and
                    // reports nothing.
                    if (this.status == ConnectionStatus.Connected)
                    {
                        DisconnectReason = DisconnectReason.None;
                    }
                    else if (this.status == ConnectionStatus.Disconnected)
                    {
                        ConnectReason = ConnectReason.None;
                    }

                    // Set after the first real status change, including the change to Invalid. The
                    // OutSiteMISALIA checks use it to ignore the state that existed when the
                    // object was created.
                    IsInitialStateChanged = true;

                }
            }
        }

        /// <summary>
        /// False from construction until the Status setter accepts a different value. Connect and
        /// Disconnect write the status field directly, so they do not set it.
        /// </summary>
        public bool IsInitialStateChanged { get; private set; }

        /// <summary>
        /// Datentransfer.
        /// </summary>
        public ThroughputSample Throughput
        {
            // Throws InvalidOperationException once the object has been invalidated.
            get { this.Validator(); return this.throughput; }
            internal set
            {
                this.Validator();
                // Only the Number of the sample is compared, so a new sample with the same Number
                // is dropped and raises no Throughput change.
                if (value.Number != this.throughput.Number)
                {
                    this.throughput = value;
                    this.OnChange(ConnectionChange.Throughput);
                }
            }
        }

        /// <summary>Das Verbindungsprofil, mit welchem diese Verbindung beschrieben wird.</summary>
        public IConnectionProfile Profile { get { return this.profile; } }

        /// <summary>Gibt an, ob das Connection-Objekt gültig ist.</summary>
        public bool IsValidObject { get { return this.isValidObject; } }

        /// <summary>Verbindungsgeschwindigkeit in kBit/s.</summary>
        public uint Speed { get { return speed; } }

        /// <summary>Signalqualität.</summary>
        public uint SignalQuality { get { return signalQuality; } }

        /// <summary>Indicates if security is enabled.</summary>
        public bool SecurityEnabled { get { return securityEnabled; } }

        /// <summary>Art der Verbindung: Infrastructure Mode oder Ad hoc (Peer)</summary>
        public L2WlanConnectionType ConnectionType { get { return connectionType; } }

        /// <summary>
        /// Security-relevant information. This information allows for the identification of the authentication mode that
        /// is used for the following session setup. Protocols that do not rely on Layer-2 authentication mechanisms and
        /// connections that are established using static WEP keys (without prior authentication phase) may have this value
        /// set to <B>Open</B>.
        /// </summary>
        public L2WlanAuthenticationType AuthenticationType { get { return authenticationType; } }

        /// <summary>Security-relevant information: Encryption is used or not.</summary>
        public L2WlanEncryptionType EncryptionType { get { return encryptionType; } }

        /// <summary>
        /// True only when a profile exists and its runtime type is WisprWlanConnectionProfile or
        /// derives from it. Any other profile type, or no profile, gives false.
        /// </summary>
        public bool IsWISPrConnection()
        {
            if (this.Profile == null)
                return false;

            WisprWlanConnectionProfile profile = this.Profile as WisprWlanConnectionProfile;
            if (profile != null)
                return true;

            return false;
        }

        /// <summary>
        /// Each step that returns caches its answer, including false. For example, if globalWifi is
        /// not allowed, false is cached and the registration and SSID checks are skipped until
        /// OnGlobalWiFiChange clears the cache.
        /// </summary>
        public bool IsGlobalWiFiConnection()
        {
            if (isGlobalWiFiConnection.HasValue)
            {
                return isGlobalWiFiConnection.Value;
            }

            if (false == parent.globalWifi.IsAllowed())
            {
                isGlobalWiFiConnection = false;
                return isGlobalWiFiConnection.Value;
            }

            if (false == parent.globalWifi.IsRegistered())
            {
                isGlobalWiFiConnection = false;
                return isGlobalWiFiConnection.Value;
            }

            L2GlobalWifiFunctionResult result;
            // The connection name is used as the SSID to look up. The out result is not evaluated,
            // only the boolean return decides.
            if (parent.globalWifi.IsKnownSsid(Name, out result))
            {
                isGlobalWiFiConnection = true;
            }
            else
            {
                isGlobalWiFiConnection = false;
            }

            return isGlobalWiFiConnection.Value;
        }


        /// <summary>Eine Einwahl über diese Verbindung ist zugelässig.</summary>
        public bool IsConnectAllowed { get { return this.isConnectAllowed; } set { this.isConnectAllowed = value; } }

        /// <summary>Ist man bekannt.</summary>
        public bool IsLoggedIn { get { return this.isLoggedIn; } set { this.isLoggedIn = value; } }

        /// <summary>Einwählgrund</summary>
        public ConnectReason ConnectReason
        {
            get { return this.connectReason; }
            set
            {
                // Repeated assignments of the same reason are ignored so the log only shows real
                // transitions.
                if (this.connectReason == value)
                {
                    return;
                }
                logger.Log(TraceLevel.Info, "ConnectReason.set: {0} -> {1} ({2})",
                    this.connectReason, value, this.Name);
                this.connectReason = value;
            }
        }

        /// <summary>
        /// Ausgewählter Trennungsgrund beim Auslösen des Disconnect.
        /// </summary>
        public DisconnectReason DisconnectReason
        {
            // While the field is still null before construction finishes, readers see None.
            get { return disconnectReason ?? DisconnectReason.None; }

            set
            {
                DisconnectReason? previousReason = disconnectReason;

                // The duplicate check only applies once a previous value exists. The first
                // assignment from the constructor, where the previous value is null, is always
                // logged and stored.
                if ((previousReason != null) && (previousReason == value))
                {
                    return;
                }

                logger.Log(TraceLevel.Info, "DisconnectReason.set: {0} -> {1} ({2})",
                    ToString(this.disconnectReason), value, this.Name);

                this.disconnectReason = value;

                // Reporting is skipped for the constructor's first assignment. Every later change
                // is handed to SaveReporting, which filters further.
                if (previousReason != null)
                {
                    SaveReporting();
                }
            }
        }

        /// <summary>
        /// Closes the WlanUsage record only when a usage is open, the reason is not None, and the
        /// status is Connected or Transient. For example, Disconnect(WlanLoginTimeout) during a
        /// connect attempt reports WlanLoginTimeout combined with Connecting.
        /// </summary>
        private void SaveReporting()
        {
            if (WlanUsage.WlanUsageConnected == false)
                return;

            if (IsDisconnectReasonValid() == false)
                return;

            DisconnectReason disconnectReason = GetDisconnectReason4Reporting();

            WlanUsage.SetWlanUsageToDisconnectedState(disconnectReason);
        }

        /// <summary>
        /// Requires a reason other than None and a status of Connected or Transient. Disconnect
        /// assigns the reason before it sets Disconnecting, so the status check still sees the
        /// status from before the disconnect.
        /// </summary>
        private bool IsDisconnectReasonValid()
        {
            string returnToLogTxt = "IsDisconnectReasonValid(): return => ";

            if (this.DisconnectReason == DisconnectReason.None)
            {
                logger.Log(TraceLevel.Info, returnToLogTxt + " false: DisconnectReason = {0}({1})",
                    this.DisconnectReason, this.Name);

                return false;
            }

            if ((this.Status != ConnectionStatus.Connected) && (this.Status != ConnectionStatus.Transient))
            {
                logger.Log(TraceLevel.Warning, returnToLogTxt + " false: wrong Status {0}.{1}",
                    this.Status, this.DisconnectReason);

                return false;
            }

            // The positive outcome is logged at Warning level, the same as the wrong-status case.
            logger.Log(TraceLevel.Warning, returnToLogTxt + " true: {0}.{1}",
                this.Status, this.DisconnectReason);

            return true;
        }

        /// <summary>
        /// ORs a phase flag into the reason: Connecting for failures during setup, and
        /// Disconnecting for everything else. For example, a reason outside IsConnectingReason is
        /// reported with the Disconnecting flag.
        /// </summary>
        private DisconnectReason GetDisconnectReason4Reporting()
        {
            if (this.IsConnectingReason)
                return this.DisconnectReason | DisconnectReason.Connecting;

            return this.DisconnectReason | DisconnectReason.Disconnecting;
        }

        /// <summary>
        /// Prüft, ob this.DisconnectReason einem Grund beim Verbindungsaufbau entspricht. 
        /// </summary>
        private bool IsConnectingReason
        {
            // Each comparison is an exact equality, so a reason that already has other flags
            // combined with one of these values does not count as a connecting reason.
            get
            {
                return (
                    (this.DisconnectReason == DisconnectReason.WlanConnectFailed)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectTimeout)
                    || (this.DisconnectReason == DisconnectReason.WlanLoginFailed)
                    || (this.DisconnectReason == DisconnectReason.WlanLoginTimeout)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectUserCancel)
                    || (this.DisconnectReason == DisconnectReason.WlanLoginUserCancel)
                    || (this.DisconnectReason == DisconnectReason.WlanAutoConnectSecurityBlock)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectFailedDhcp)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectFailedNoCoverage)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectFailedTechnical)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectFailedUnknown)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectTimeoutDhcp)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectTimeoutNoCoverage)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectTimeoutTechnical)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectTimeoutUnknown)
                    || (this.DisconnectReason == DisconnectReason.WlanConnectFallbackNoMatchSelectedConn)
                    || (this.DisconnectReason == DisconnectReason.WlanLoginFailedUserProfile)
                    || (this.DisconnectReason == DisconnectReason.WlanLoginFailedOther)
                    || (this.DisconnectReason == DisconnectReason.WlanLoginFailedMissingParameter)
                    || (this.DisconnectReason == DisconnectReason.WlanLoginFailedServerUnreachable)
                        );
            }
        }


        #endregion


        #region public methods

        /// <summary>Vergleicht zwei Verbindungsobjekte.</summary>
        public bool Equals(IConnection connection)
        {
            // A null argument throws ArgumentNullException rather than returning false.
            if (connection == null)
                throw new ArgumentNullException();

            // base.Equals here is object's default implementation, so only the very same instance
            // compares equal. Two objects for the same network name are not equal.
            if (base.Equals(connection))
                return true;

            return false;
        }


        /// <summary>
        /// Throws InvalidOperationException if the object was invalidated, has no profile, or is
        /// already Connected. A ConnectReason passed as parameter is stored first, and any other
        /// parameter type is only forwarded to the parent.
        /// </summary>
        public object Connect(object parameter)
        {
            this.Validator();
            string returnToLogTxt = "Connect(" + StackHandler.GetCaller() + "): return => ";

            if ((this.profile == null) || (this.status == ConnectionStatus.Connected))
            {
                logger.Log(TraceLevel.Error, returnToLogTxt + "not connectable: {0}", this.ToString());
                throw new InvalidOperationException();
            }

            if (parameter != null && parameter is ConnectReason)
            {
                this.ConnectReason = (ConnectReason)parameter;
            }

            // The connecting flag is set before the status changes, so Disconnect can cancel while
            // the parent's connect is still running.
            this.connecting = true;

            // Written to the field directly rather than through Status, so no Changed event is
            // raised, the lock is not taken, and IsInitialStateChanged stays as it was.
            this.status = ConnectionStatus.Transient;
            DateTime dt = DateTime.Now;

            // Opens the usage record with both wall-clock time and a tick count, before the parent
            // starts the real connection attempt.
            WlanUsage.ConnectingWlanUsage(dt, TickProvider.GetTickCount());
            logger.Log(TraceLevel.Info, returnToLogTxt + "called");


            // The parent does the actual connect and its return value is passed back unchanged.
            return this.parent.Connect(this, parameter);
        }


        /// <summary>
        /// Allowed when Connected or while a Connect call has started. Otherwise
        /// InvalidOperationException is thrown. A DisconnectReason parameter is stored before the
        /// status changes, so SaveReporting still sees Connected or Transient.
        /// </summary>
        public object Disconnect(object parameter)
        {
            string returnToLogTxt = "Disconnect(" + StackHandler.GetCaller() + "): return => ";

            this.Validator();

            if (this.status != ConnectionStatus.Connected && !this.connecting)
            {
                logger.Log(TraceLevel.Error, returnToLogTxt + "not disconnectable: " + this.ToString());
                throw new InvalidOperationException();
            }

            if (parameter != null && parameter is DisconnectReason)
            {
                this.DisconnectReason = (DisconnectReason)parameter;
            }

            // Clearing the flag means a second Disconnect right after this one throws unless the
            // status is Connected.
            this.connecting = false;

            // Set directly like in Connect, so no Status event is raised here. Later events come
            // from whoever assigns Status.
            this.status = ConnectionStatus.Disconnecting;
            // Marks the usage record as disconnecting after any reason-driven reporting above has
            // already run.
            WlanUsage.StartDisconnectingWlanUsage();

            logger.Log(TraceLevel.Info, returnToLogTxt + "called");
            
            object retVal = parent.Disconnect(this, parameter);
           
            return retVal;
        }


        /// <summary>
        /// Clears the validity flag before the status changes, so code reacting to the Status event
        /// already sees IsValidObject as false. Subscribers get a Status change followed by an
        /// Invalidated change. After this, Status can no longer be changed and Validator-guarded
        /// members throw.
        /// </summary>
        public void InvalidateObject()
        {
            this.isValidObject = false;
            this.Status = ConnectionStatus.Invalid;
            this.OnChange(ConnectionChange.Invalidated);

            logger.Log(TraceLevel.Info, "WlanConnection() => invalidated" + this.ToString());
        }


        /// <summary>
        /// Builds a new on-demand system profile from this network's connection type,
        /// authentication and encryption values. Name, speed and signal data are not copied.
        /// </summary>
        public WlanSystemProfile GetDefaultProfile()
        {
            WlanSystemProfile result = new WlanSystemProfile();
            result.AuthenticationType = authenticationType;
            result.ConnectionMode = L2WlanConnectionProfileMode.OnDemand;
            result.ConnectionType = connectionType;
            result.EncryptionType = encryptionType;
            return result;
        }

        #endregion
        #endregion


        #region internal methods

        /// <summary>Setzt die Signal-Speed.</summary>
        internal void SetSpeed(uint speed)
        {
            this.speed = speed;
        }

        /// <summary>Setzt die Signalqualität.</summary>
        internal void SetSignalQuality(uint signalQuality)
        {
            this.signalQuality = signalQuality;
        }

        /// <summary>Setzt, ob Security aktiviert ist.</summary>
        internal void SetSecurityEnabled(bool securityEnabled)
        {
            this.securityEnabled = securityEnabled;
        }


        /// <summary>
        /// True only when the network is Disconnected, no disconnect reason was recorded by the
        /// application, and the status changed during this object's lifetime. For example, an
        /// object created as Disconnected that never changed returns false.
        /// </summary>
        public bool IsDisconnectedOutSiteMISALIA()
        {
            string returnToLogTxt = "IsDisconnectedOutSiteMISALIA(" + StackHandler.GetCaller() + "): return => ";

            if (Status != ConnectionStatus.Disconnected)
            {
                logger.Log(TraceLevel.Verbose, returnToLogTxt + "no: not disconnected");
                return false;
            }

            // A reason other than None means the application itself requested the disconnect.
            // Reaching Connected resets it, so an older reason does not count for a later cycle.
            if (DisconnectReason != DisconnectReason.None)
            {
                logger.Log(TraceLevel.Verbose, returnToLogTxt + "no: disconnected by MISALIA");
                return false;
            }

            if (IsInitialStateChanged == false)
            {
                logger.Log(TraceLevel.Verbose, returnToLogTxt + "no: not changed in this session.");
                return false;
            }

            logger.Log(TraceLevel.Verbose, returnToLogTxt + "yes;");

            return true;
        }


        /// <summary>
        /// Prüft, ob wir uns in irgendeinem Netz eingewählt haben.
        /// </summary>
        /// <returns>True, wenn die Verbindung in dieser Sitzung außerhalb der Anwendung aufgebaut wurde.</returns>
        public bool IsConnectedOutSiteMISALIA()
        {
            string returnToLogTxt = "IsConnectedOutSiteMISALIA(" + StackHandler.GetCaller() + "): return => ";

            if (Status != ConnectionStatus.Connected)
            {
                logger.Log(TraceLevel.Verbose, returnToLogTxt + "no: not established");
                return false;
            }

            if (ConnectReason != ConnectReason.None)
            {
                logger.Log(TraceLevel.Verbose, returnToLogTxt + "no: connected by MISALIA");
                return false;
            }

            if (IsInitialStateChanged == false)
            {
                logger.Log(TraceLevel.Verbose, returnToLogTxt + "no: not changed in this session.");
                return false;
            }

            logger.Log(TraceLevel.Verbose, returnToLogTxt + "yes;");

            return true;
        }


        #endregion



        /// <summary>
        /// Guard called at the start of Connect, Disconnect and the Throughput accessors. It throws
        /// InvalidOperationException once InvalidateObject has cleared the validity flag.
        /// </summary>
        private void Validator()
        {
            if (this.isValidObject == true)
            {
                return;
            }

            throw new InvalidOperationException();
        }


        /// <summary>
        /// Reads fields, not properties, so it works on invalidated objects and adds no log output
        /// of its own. A null profile is shown as an empty value.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("WLanConnection =>");
            sb.Append(String.Format(" Name: {0}", this.name));
            sb.Append(String.Format("; Status: {0}", this.status));
            sb.Append(String.Format("; IsInitialStateChanged: {0}", this.IsInitialStateChanged));
            sb.Append(String.Format("; is connecting: {0}", this.connecting));
            sb.Append(String.Format("; IsValidObject: {0}", this.isValidObject));
            sb.Append(String.Format("; Speed: {0}", this.speed));
            sb.Append(String.Format("; SignalQuality: {0}", this.signalQuality));
            sb.Append(String.Format("; SecurityEnabled: {0}", this.securityEnabled));
            sb.Append(String.Format("; ConnectionType: {0}", this.connectionType));
            sb.Append(String.Format("; AuthenticationType: {0}", this.authenticationType));
            sb.Append(String.Format("; EncryptionType: {0}", this.encryptionType));
            sb.Append(String.Format("; ConnectAllowed: {0}", this.isConnectAllowed));
            sb.Append(String.Format("; LoggedIn: {0}", this.isLoggedIn));
            sb.Append(String.Format("; ConnectReason: {0}", this.connectReason));
            sb.Append(String.Format("; DisconnectReason: {0}", this.disconnectReason));
            sb.Append(String.Format("; Profile: {0}", (this.profile == null ? null : this.profile)));

            return sb.ToString();
        }


        /// <summary>
        /// Gives "null" instead of an empty string when no reason has been set yet, which only
        /// happens during the constructor's first DisconnectReason assignment.
        /// </summary>
        private string ToString(DisconnectReason? nullBool)
        {
            if (!nullBool.HasValue)
                return "null";
            else
                return nullBool.ToString();
        }

        #region Destructor and IDispose
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">The parent object.</param>
        /// <param name="delegateHandler">Object, welches die Events aufrufen soll.</param>
        internal WlanConnection(SessionManager parent, String name, ConnectionStatus status,
            IWlanConnectionProfile profile, uint speed, uint signalQuality, bool securityEnabled,
            L2WlanConnectionType connectionType, L2WlanAuthenticationType authenticationType,
            L2WlanEncryptionType encryptionType, IL0DelegateHandler delegateHandler)
        {
            this.parent = parent;
            this.name = name;
            this.status = status;
            // The profile must be assigned before IsWISPrConnection runs below, since that check
            // reads it through Profile.
            this.profile = profile;
            this.isValidObject = true;
            this.speed = speed;
            this.signalQuality = signalQuality;
            this.securityEnabled = securityEnabled;
            this.connectionType = connectionType;
            this.authenticationType = authenticationType;
            this.encryptionType = encryptionType;
            // Non-WISPr networks start out allowed and logged in. WISPr networks start with both
            // flags false until someone sets them.
            this.isConnectAllowed = !IsWISPrConnection();
            this.isLoggedIn = this.isConnectAllowed;
            // This first assignment finds a null field, so it is logged but does not run
            // SaveReporting.
            this.DisconnectReason = DisconnectReason.None;
            this.ConnectReason = ConnectReason.None;
            // Assigned after the reason setters, which raise no events, so no Changed event can
            // fire during construction.
            this.delegateHandler = delegateHandler;
            // Created objects start with no recorded change, so their initial status never counts
            // as an external connect or disconnect.
            IsInitialStateChanged = false;

            // All three globalWifi completion events clear the cached classification. These
            // handlers keep a reference to this instance in the parent's globalWifi object until
            // Dispose removes them.
            this.parent.globalWifi.RegisteringFinished += OnGlobalWiFiChange;
            this.parent.globalWifi.UpdatingFinished += OnGlobalWiFiChange;
            this.parent.globalWifi.UnregisteringFinished += OnGlobalWiFiChange;

            connecting = false;

            string returnToLogTxt = "WlanConnection(" + StackHandler.GetCaller() + ") => ";
            logger.Log(TraceLevel.Info, returnToLogTxt + "Create: " + this.ToString());
        }


        /// <summary>
        /// Removes the three globalWifi handlers added in the constructor. It does not invalidate
        /// the object or change its status.
        /// </summary>
        public void Dispose()
        {
            parent.globalWifi.RegisteringFinished -= OnGlobalWiFiChange;
            parent.globalWifi.UpdatingFinished -= OnGlobalWiFiChange;
            parent.globalWifi.UnregisteringFinished -= OnGlobalWiFiChange;

            logger.Log(TraceLevel.Info, "WlanConnection() => Dispose: " + this.ToString());
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~WlanConnection()
        {
            // Runs the same unsubscribe and logging as Dispose when the object is finalized.
            this.Dispose();
        }
        #endregion
        
    }
}
