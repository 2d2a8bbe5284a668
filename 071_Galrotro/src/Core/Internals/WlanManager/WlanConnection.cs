/*
 * Models one visible WLAN network for the manager that created it: its name, status, signal,
 * security, profile and throughput, plus the reasons for the latest connect and disconnect. The
 * manager or callers drive a connect through BeforeConnect and a disconnect through
 * BeforeDisconnect then AfterDisconnect, and the Status setter moves the state along. Each change
 * of status or throughput raises Changed through the parent's delegate handler. A disconnect
 * reason that replaces an earlier one is reported to WlanUsage. Whether the network counts as
 * Global WiFi is worked out lazily, cached, and reset whenever the global WiFi service finishes
 * registering, updating or unregistering.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;

namespace Galrotro.Core.Internals.WlanManager
{
    internal class WlanConnection : IWlanConnection
    {
        /// <summary>
        /// One logger is shared by every connection, so each log line carries Name to tell the
        /// instances apart.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.WlanConnection, "*Con WLan*");

        /// <summary>
        /// Null means no reason has been set yet. The DisconnectReason setter uses that to skip
        /// reporting on the first assignment, which the constructor always makes.
        /// </summary>
        private L0DisconnectReason? disconnectReason = null;
        /// <summary>
        /// Lazy caches for IsGlobalWiFiConnection and NetworkGroup. OnGlobalWiFiChange sets both
        /// back to null so the next read computes them again.
        /// </summary>
        private bool? isGlobalWiFiConnection = null;
        private WlanNetworkGroup? networkGroup = null;

        private readonly WlanManager parent;
        private IGlobalWifi globalWifi;
        private ConnectionStatus status;
        private ThroughputSample throughput;
        private readonly WlanConnectionProfile profile;
        private ConnectReason connectReason;
        private IPVersionSupport ipVersionSupport;
        /// <summary>
        /// True from BeforeConnect until AfterDisconnect. It lets BeforeDisconnect accept a
        /// connection whose status is not yet Connected.
        /// </summary>
        private bool connecting = false;

        /// <summary>
        /// Static, so status changes of all connections are serialized on one lock, not per
        /// instance.
        /// </summary>
        private static readonly object objectLocker = new object();
        /// <summary>
        /// Stays false until the Status setter makes a real change after construction. The two
        /// Is...OutsideMisalia checks need it so a state that was already there at creation is not
        /// reported as an outside action.
        /// </summary>
        private bool isInitialStateChanged;
        private L2WlanAuthenticationType authenticationType;
        private L2WlanEncryptionType encryptionType;
        
        internal WlanConnection(WlanManager parent, IGlobalWifi globalWifi, string name,
                               ConnectionStatus status, WlanConnectionProfile profile,
                               int signalQuality, bool securityEnabled,
                               L2WlanConnectionType connectionType, L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType)
        {
            this.parent = parent;
            this.globalWifi = globalWifi;

            // Name is assigned before Status because the Status setter writes Name into its log
            // line.
            Name = name;
            // Goes through the setter, which can raise StatusChanged and set
            // isInitialStateChanged. Changed has no subscribers yet, and the flag is reset further
            // down.
            Status = status;
            this.profile = profile;
            IsValidObject = true;
            SignalQuality = signalQuality;
            SecurityEnabled = securityEnabled;
            ConnectionType = connectionType;
            this.authenticationType = authenticationType;
            this.encryptionType = encryptionType;
            // A connection whose profile is a WisprWlanConnectionProfile starts with connecting
            // not allowed and not logged in. Every other connection starts with both true.
            IsConnectAllowed = !IsWisprConnection();
            IsLoggedIn = IsConnectAllowed;
            // If the Status assignment above was Connected, this reason is already None. Either
            // way this first assignment comes from null, so it never reports.
            disconnectReason = L0DisconnectReason.None;
            connectReason = ConnectReason.None;
            // Must come after the Status assignment so that the initial state does not count as a
            // change made in this session.
            isInitialStateChanged = false;

            // All three global WiFi completion events reset the cached classification. Dispose
            // removes these handlers again.
            this.globalWifi.RegisteringFinished += OnGlobalWiFiChange;
            this.globalWifi.UpdatingFinished += OnGlobalWiFiChange;
            this.globalWifi.UnregisteringFinished += OnGlobalWiFiChange;
            ipVersionSupport = IPVersionSupport.V4;
            connecting = false;
        }

        public event EventHandler<ConnectionEventArgs> Changed;

        public string Name { get; private set; }

        public WlanNetworkGroup NetworkGroup
        {
            get
            {
                // Computed once and then cached until a global WiFi event clears it. Global WiFi
                // takes precedence: a Wispr-profile network whose SSID is known to global WiFi is
                // grouped as GlobalWiFi, not WiFi.
                if (networkGroup.HasValue)
                {
                    return networkGroup.Value;
                }

                if (IsGlobalWiFiConnection())
                {
                    networkGroup = WlanNetworkGroup.GlobalWiFi;
                }
                else if (IsWisprConnection())
                {
                    networkGroup = WlanNetworkGroup.WiFi;
                }
                else
                {
                    networkGroup = WlanNetworkGroup.Other;
                }

                return networkGroup.Value;
            }
        }

        public ConnectionStatus Status
        {
            get
            {
                return status;
            }

            internal set
            {
                // The lock makes the compare, assign and follow-up steps atomic against other
                // setter calls.
                lock (objectLocker)
                {
                    // Assigning the current value does nothing: no log, no event, and
                    // isInitialStateChanged is left as it is.
                    if (status == value)
                    {
                        return;
                    }

                    // Invalid is final. After InvalidateObject no status change is accepted,
                    // including one back to Invalid's neighbours such as Disconnecting from
                    // AfterDisconnect.
                    if (status == ConnectionStatus.Invalid)
                    {
                        logger.Log(TraceLevel.Warning, "Status.set: set not allowed; status == Invalid!");
                        return;
                    }

                    logger.Log(TraceLevel.Info, "Status.set({2}): {0} -> {1}", status.ToString().PadLeft(13), value.ToString().PadLeft(13), Name.PadLeft(25));

                    status = value;
                    // The event is raised before the reason fields are cleared. This happens
                    // inside the lock, but AsyncInvoke hands the call to the parent's handler.
                    OnChange(ConnectionChange.StatusChanged);

                    if (status == ConnectionStatus.Connected)
                    {
                        // Clearing through the property never reports, because a None reason fails
                        // IsDisconnectReasonValid. DisconnectReason keeps its value until the next
                        // Connected, which is what lets IsDisconnectedOutsideMisalia tell an
                        // application disconnect apart.
                        DisconnectReason = L0DisconnectReason.None;
                    }
                    else if (status == ConnectionStatus.Disconnected)
                    {
                        // Clearing ConnectReason on Disconnected lets IsConnectedOutsideMisalia treat
                        // a later connect with no reason as made outside the application.
                        ConnectReason = ConnectReason.None;
                    }

                    isInitialStateChanged = true;
                }
            }
        }

        public ThroughputSample Throughput
        {
            get
            {
                // Both reading and writing throw InvalidOperationException once the object has
                // been invalidated.
                Validator();

                return throughput;
            }

            internal set
            {
                Validator();

                // Samples are compared only by Number. A new sample with the same Number but other
                // data is dropped and raises no event.
                if (value.Number == throughput.Number)
                {
                    return;
                }

                throughput = value;
                OnChange(ConnectionChange.ThroughputChanged);
            }
        }

        public IWlanConnectionProfile Profile
        {
            get
            {
                return profile;
            }
        }

        public bool IsValidObject { get; private set; }

        public int SignalQuality { get; private set; }

        public bool SecurityEnabled { get; private set; }

        public L2WlanConnectionType ConnectionType { get; private set; }

        public bool HasProfile
        {
            get
            {
                return profile != null;
            }
        }

        public bool? Preferred
        {
            get
            {
                return profile == null ? default(bool?) : profile.Preferred;
            }
        }

        public L2WlanConnectionProfileMode? ProfileMode
        {
            get
            {
                return profile == null ? default(L2WlanConnectionProfileMode?) : profile.ProfileMode;
            }
        }

        public bool IsWisprConnection()
        {
            // Only the runtime type of the profile decides. A null profile gives false.
            return profile as WisprWlanConnectionProfile != null;
        }

        public bool IsGlobalWiFiConnection()
        {
            if (isGlobalWiFiConnection.HasValue)
            {
                return isGlobalWiFiConnection.Value;
            }

            // Throws InvalidCastException if the injected global WiFi object does not also
            // implement IL2GlobalWifi. The result is false, and cached, when global WiFi is not
            // allowed, not registered, or the SSID in Name is unknown to it.
            if (!((IL2GlobalWifi)globalWifi).IsAllowed())
            {
                isGlobalWiFiConnection = false;

                return isGlobalWiFiConnection.Value;
            }

            if (!((IL2GlobalWifi)globalWifi).IsRegistered())
            {
                isGlobalWiFiConnection = false;

                return isGlobalWiFiConnection.Value;
            }

            L2GlobalWifiFunctionResult result;

            // The out result is not used for the decision; only the boolean return counts.
            if (globalWifi.IsKnownSsid(Name, out result))
            {
                isGlobalWiFiConnection = true;

                return isGlobalWiFiConnection.Value;
            }

            isGlobalWiFiConnection = false;

            return isGlobalWiFiConnection.Value;
        }

        public bool IsConnectAllowed { get; set; }

        public bool IsLoggedIn { get; set; }

        public ConnectReason ConnectReason
        {
            get
            {
                return connectReason;
            }
            set
            {
                if (connectReason == value)
                {
                    return;
                }

                logger.Log(TraceLevel.Info, "ConnectReason.set: {0} -> {1} ({2})", connectReason, value, Name);

                connectReason = value;
            }

        }

        public L0DisconnectReason DisconnectReason
        {
            get
            {
                if (disconnectReason.HasValue)
                {
                    return disconnectReason.Value;
                }

                return L0DisconnectReason.None;
            }

            set
            {
                L0DisconnectReason? previousReason = disconnectReason;

                // The same value is skipped only when one was already stored. Example: from null,
                // assigning None still logs and stores None.
                if ((previousReason != null) && (previousReason == value))
                {
                    return;
                }

                logger.Log(TraceLevel.Info, "DisconnectReason.set: {0} -> {1} ({2})", ToString(disconnectReason), value, Name);

                disconnectReason = value;
                // Reporting happens only when a reason replaces an earlier one, never on the first
                // assignment from null.
                if (previousReason != null)
                {
                    SaveReporting();
                }
            }
        }

        public IPVersionSupport IPVersionSupport
        {
            get
            {
                return ipVersionSupport;
            }
            set
            {
                if (ipVersionSupport == value)
                {
                    return;
                }

                logger.Log(TraceLevel.Info, "IPVersionSupport.set: {0} -> {1} ({2})", ipVersionSupport, value, Name);

                ipVersionSupport = value;
            }

        }

        private void SaveReporting()
        {
            // Nothing is reported unless WlanUsage is currently in its connected state.
            if (!WlanUsage.WlanUsageConnected)
            {
                return;
            }

            if (!IsDisconnectReasonValid())
            {
                return;
            }

            L0DisconnectReason reason = GetDisconnectReason4Reporting();

            WlanUsage.SetWlanUsageToDisconnectedState(reason);
        }

        private bool IsDisconnectReasonValid()
        {
            // Reads go through the property, so an unset reason counts as None as well.
            if (DisconnectReason == L0DisconnectReason.None)
            {
                logger.Log(TraceLevel.Info, "IsDisconnectReasonValid(): return =>  false: DisconnectReason = {0}({1})",
                          DisconnectReason, Name);

                return false;
            }

            // A reason counts only while the connection is still Connected or Connecting. That is
            // why BeforeDisconnect sets it before AfterDisconnect moves the status on.
            if ((Status != ConnectionStatus.Connected) && (Status != ConnectionStatus.Connecting))
            {
                logger.Log(TraceLevel.Warning, "IsDisconnectReasonValid(): return =>  false: wrong Status {0}.{1}", Status, DisconnectReason);
                return false;
            }

            logger.Log(TraceLevel.Warning, "IsDisconnectReasonValid(): return =>  true: {0}.{1}", Status, DisconnectReason);
            return true;
        }

        private L0DisconnectReason GetDisconnectReason4Reporting()
        {
            // Adds a marker flag to the reason: WIFI_STATION_DISCONNECTED_SUCCESSFULLY for connect
            // failures and timeouts, APP_REQUEST_ALLOWED for anything else. Example: FailTimeout
            // is reported as FailTimeout | WIFI_STATION_DISCONNECTED_SUCCESSFULLY.
            if (IsConnectingReason)
            {
                return DisconnectReason | L0DisconnectReason.WIFI_STATION_DISCONNECTED_SUCCESSFULLY;
            }

            return DisconnectReason | L0DisconnectReason.APP_REQUEST_ALLOWED;
        }

        private bool IsConnectingReason
        {
            get
            {
                // Each test is exact equality. A reason that already carries extra flag bits
                // matches none of these and is treated as a non-connecting reason.
                return (
                        (DisconnectReason == L0DisconnectReason.FailAccessDenied)
                        || (DisconnectReason == L0DisconnectReason.FailCouldNotConnect)
                        || (DisconnectReason == L0DisconnectReason.FailIncorrectPasswordOrHexKey)
                        || (DisconnectReason == L0DisconnectReason.FailInvalidProfile)
                        || (DisconnectReason == L0DisconnectReason.FailLaunchingNapApp)
                        || (DisconnectReason == L0DisconnectReason.FailNapNoAdaptersAvailable)
                        || (DisconnectReason == L0DisconnectReason.FailNapNotStarted)
                        || (DisconnectReason == L0DisconnectReason.FailNoneOfTheDesiredCredentialsAvailableInProfile)
                        || (DisconnectReason == L0DisconnectReason.FailPreSharedKeyMinimalLengthError)
                        || (DisconnectReason == L0DisconnectReason.FailPreSharedKeyRangeError)
                        || (DisconnectReason == L0DisconnectReason.FailProfileDoesNotExist)
                        || (DisconnectReason == L0DisconnectReason.FailProfileMissingAuthenticationElement)
                        || (DisconnectReason == L0DisconnectReason.FailProfileMissingEncryptionElement)
                        || (DisconnectReason == L0DisconnectReason.FailProfileSsidError)
                        || (DisconnectReason == L0DisconnectReason.FailTimeout)
                        || (DisconnectReason == L0DisconnectReason.FailUnspecified)
)
                    || (DisconnectReason == L0DisconnectReason.MISALIA_ERROR_DisconnectingDueToError)
                    || (DisconnectReason == L0DisconnectReason.MISALIA_MOBILE_BROADBAND_APP_ERROR)
                    || (DisconnectReason == L0DisconnectReason.INET4_CONNECTION_TIME_OUT)
                    || (DisconnectReason == L0DisconnectReason.INET6_CONNECTION_TIME_OUT);
            }
        }

        public void BeforeConnect(ConnectReason reason)
        {
            Validator();

            // Throws when the connection has no profile or is already Connected, after logging the
            // full state. Validator throws first if the object was invalidated.
            if ((profile == null) || (status == ConnectionStatus.Connected))
            {
                logger.Log(TraceLevel.Error, "BeforeConnect(): {0}", ToString());

                throw new InvalidOperationException();
            }

            // The reason is stored before the status change, so Changed listeners and
            // IsConnectedOutsideMisalia already see a reason when Connecting is announced.
            ConnectReason = reason;
            connecting = true;
            Status = ConnectionStatus.Connecting;
            // The wall-clock time and the tick count are taken together and passed to WlanUsage.
            WlanUsage.ConnectingWlanUsage(DateTime.Now, TickProvider.GetTickCount());
        }

        public void BeforeDisconnect(L0DisconnectReason reason)
        {
            // The caller's name goes into the log prefix for both the error and the success line.
            String s = "BeforeDisconnect(" + Common.StackHandler.GetCaller() + "): return => ";
            Validator();

            // Disconnecting is allowed while Connected, or while a connect started by
            // BeforeConnect is still under way even though the status is not Connected.
            if ((status != ConnectionStatus.Connected) && !connecting)
            {
                logger.Log(TraceLevel.Error, s + "not disconnectable: " + ToString());

                throw new InvalidOperationException();
            }

            // WlanUsage is told first. Setting DisconnectReason below may then report right away
            // through SaveReporting, because the status is still Connected or Connecting here.
            WlanUsage.StartDisconnectingWlanUsage();

            DisconnectReason = reason;
            logger.Log(TraceLevel.Info, s + "called");
        }

        public void AfterDisconnect()
        {
            // There is no Validator check here. On an invalidated object the Status setter only
            // logs a warning.
            connecting = false;
            Status = ConnectionStatus.Disconnecting;
        }

        internal void InvalidateObject()
        {
            // The valid flag is cleared first, so any later Validator call, for example through
            // Throughput, throws.
            IsValidObject = false;
            // Listeners get StatusChanged from the setter and then Invalidated. If the status was
            // already Invalid, only Invalidated is raised.
            Status = ConnectionStatus.Invalid;
            OnChange(ConnectionChange.Invalidated);
        }

        public IL2WlanSystemProfile GetDefaultProfile()
        {
            // Built from the authentication and encryption types given at construction and the
            // current ConnectionType, always with Auto connection mode.
            return new WlanSystemProfile
            {
                AuthenticationType = authenticationType,
                ConnectionMode = L2WlanConnectionProfileMode.Auto,
                ConnectionType = ConnectionType,
                EncryptionType = encryptionType
            };
        }

        public void SetThroughput(ThroughputSample throughput)
        {
            // A public entry to the internal Throughput setter, with the same validity check and
            // Number-based change test.
            Throughput = throughput;
        }

        internal void SetSignalQuality(int signalQuality)
        {
            SignalQuality = signalQuality;
        }

        internal void SetSecurityEnabled(bool securityEnabled)
        {
            SecurityEnabled = securityEnabled;
        }

        public bool IsDisconnectedOutsideMisalia()
        {
            logger.Log(TraceLevel.Verbose, "IsDisconnectedOutsideMisalia(): enter;");

            // True only when all three hold: Disconnected, no disconnect reason recorded, and a
            // status change seen since construction. Reaching Connected clears the reason, so a
            // drop after that with no BeforeDisconnect counts as outside.
            if (status != ConnectionStatus.Disconnected)
            {
                logger.Log(TraceLevel.Verbose, "IsDisconnectedOutsideMisalia(): exit => no: not disconnected");

                return false;
            }

            if (DisconnectReason != L0DisconnectReason.None)
            {
                logger.Log(TraceLevel.Verbose, "IsDisconnectedOutsideMisalia(): exit => no: disconnected by MISALIA");

                return false;
            }

            if (!isInitialStateChanged)
            {
                logger.Log(TraceLevel.Verbose, "IsDisconnectedOutsideMisalia(): exit => no: not changed in this session.");

                return false;
            }

            logger.Log(TraceLevel.Verbose, "IsDisconnectedOutsideMisalia(): exit => yes;");

            return true;
        }

        public bool IsConnectedOutsideMisalia()
        {
            logger.Log(TraceLevel.Verbose, "IsConnectedOutsideMisalia(): enter;");

            // This mirrors the disconnect check. Connected with ConnectReason None, which
            // Disconnected clears and only BeforeConnect or a caller sets, and a status change
            // seen in this session.
            if (status != ConnectionStatus.Connected)
            {
                logger.Log(TraceLevel.Verbose, "IsConnectedOutsideMisalia(): exit => no: not established");

                return false;
            }

            if (ConnectReason != ConnectReason.None)
            {
                logger.Log(TraceLevel.Verbose, "IsConnectedOutsideMisalia(): exit => no: connected by MISALIA");

                return false;
            }

            if (!isInitialStateChanged)
            {
                logger.Log(TraceLevel.Verbose, "IsConnectedOutsideMisalia(): exit => no: not changed in this session.");

                return false;
            }

            logger.Log(TraceLevel.Verbose, "IsConnectedOutsideMisalia(): exit => yes;");

            return true;
        }

        private void Validator()
        {
            // Any public member that needs a live object calls this guard. It throws
            // InvalidOperationException after InvalidateObject.
            if (IsValidObject)
            {
                return;
            }

            throw new InvalidOperationException();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(800);

            sb.Append("WlanConnection =>");
            sb.AppendFormat(" Name: {0}", Name);
            sb.AppendFormat("; Status: {0}", status);
            sb.AppendFormat("; IsInitialStateChanged: {0}", isInitialStateChanged.ToString());
            sb.AppendFormat("; is connecting: {0}", connecting.ToString());
            sb.AppendFormat("; IsValidObject: {0}", IsValidObject.ToString());
            sb.AppendFormat("; SignalQuality: {0}%", SignalQuality.ToString());
            sb.AppendFormat("; SecurityEnabled: {0}", SecurityEnabled.ToString());
            sb.AppendFormat("; ConnectionType: {0}", ConnectionType);
            sb.AppendFormat("; AuthenticationType: {0}", authenticationType);
            sb.AppendFormat("; EncryptionType: {0}", encryptionType);
            sb.AppendFormat("; ConnectAllowed: {0}", IsConnectAllowed.ToString());
            sb.AppendFormat("; LoggedIn: {0}", IsLoggedIn.ToString());
            // Formatting the text calls IsGlobalWiFiConnection, which can fill its cache and
            // touches the global WiFi service.
            sb.AppendFormat("; IsGlobalWiFi: {0}", IsGlobalWiFiConnection().ToString());
            sb.AppendFormat("; ConnectReason: {0}", connectReason);
            // The raw nullable field is printed, so an unset reason shows as empty rather than
            // None.
            sb.AppendFormat("; DisconnectReason: {0}", disconnectReason);
            sb.AppendFormat("; Profile: {0}", (profile == null ? null : profile));

            return sb.ToString();
        }

        private string ToString(L0DisconnectReason? nullBool)
        {
            // This overload is for log output. It writes "null" so a reason that was never set can
            // be told apart from None.
            if (!nullBool.HasValue)
            {
                return "null";
            }

            return nullBool.ToString();
        }

        private void OnChange(ConnectionChange change)
        {
            ConnectionEventArgs args = new ConnectionEventArgs(change);

            // Events are raised through the parent manager's delegate handler instead of invoking
            // Changed directly on this thread.
            parent.delegateHandler.AsyncInvoke(Changed, this, args);
        }

        private void OnGlobalWiFiChange(L2GlobalWifiFunctionResult result)
        {
            // The next read of NetworkGroup or IsGlobalWiFiConnection computes both values again.
            networkGroup = null;
            isGlobalWiFiConnection = null;
        }

        public void Dispose()
        {
            // Removes the handlers added in the constructor, so the global WiFi service no longer
            // calls into this connection.
            globalWifi.RegisteringFinished -= OnGlobalWiFiChange;
            globalWifi.UpdatingFinished -= OnGlobalWiFiChange;
            globalWifi.UnregisteringFinished -= OnGlobalWiFiChange;
            logger.Log(TraceLevel.Info, "WlanConnection() => Dispose: " + ToString());
        }

        ~WlanConnection()
        {
            // Runs the same unsubscribe and log path when the object is collected.
            Dispose();
        }
    }
}
