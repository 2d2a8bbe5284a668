/*
 * Holds the live state of one WLAN connection: its name, status, signal values, security types,
 * profile, and the reasons recorded for connecting and disconnecting. Internal transition methods
 * check the current status and the connecting flag, then log each real change; the Set methods do
 * nothing, or return false, when the value is unchanged. After InvalidateObject, the Throughput
 * accessors, BeforeConnect and BeforeDisconnect throw InvalidOperationException. Only a changed
 * throughput raises Changed, through the delegate handler. The two "outside MISALIA" checks
 * combine the status, the recorded reason and whether SetStatus has changed the status since
 * construction.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
using IConnection = Galrotro.Core.Interfaces.IConnection;
using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;

namespace Galrotro.Core.Internals.WlanManager
{
    class WlanConnection : IWlanConnection
    {
        private readonly Logger logger;
        readonly IL0DelegateHandler delegateHandler;
        private ThroughputSample throughput;
        readonly WlanConnectionProfile profile;
        private IPVersionSupport ipVersionSupport;

        /// <summary>
        /// Set by BeforeConnect and cleared only by AfterDisconnect; it lets BeforeDisconnect
        /// accept a connection that is not yet Established.
        /// </summary>
        private bool connecting;
        /// <summary>
        /// False until SetStatus first changes the status; both outside-MISALIA checks return false
        /// while it is false.
        /// </summary>
        private bool isInitialStateChanged;

        public event Action<IConnection> Changed;
        /// <summary>
        /// A connection without a profile counts as preferred: a null profile gives PreferredWLAN,
        /// and a profile with Preferred false gives OtherWLAN.
        /// </summary>
        public RankModuleType ModuleType => (profile == null || profile.Preferred) ? RankModuleType.PreferredWLAN : RankModuleType.OtherWLAN;
        public string Name { get; private set; }
        public ConnectionStatus Status { get; private set; }

        public ThroughputSample Throughput
        {
            // Reading also requires a valid object, so reading after InvalidateObject throws.
            get { Validator(); return throughput; }
            internal set
            {
                Validator();
                // Only Number is compared: a sample whose Number equals the current one is
                // dropped, and no event is raised even if its other fields differ.
                if (value.Number != throughput.Number)
                {
                    throughput = value;
                    OnChange();
                }
            }
        }

        public IL2WlanConnectionProfile Profile => profile;
        public bool IsValidObject { get; private set; }
        public int SignalQualityInPercent { get; internal set; }
        public SignalStrength SignalQualityInFiveBars { get; internal set; }
        public bool SecurityEnabled { get; internal set; }
        public L2WlanConnectionType ConnectionType { get; internal set; }
        public bool HasProfile => profile != null;
        /// <summary>
        /// Null when there is no profile, so callers can tell "no profile" apart from "not
        /// preferred".
        /// </summary>
        public bool? Preferred => profile?.Preferred;
        public L2WlanConnectionProfileMode? ProfileMode => profile?.ProfileMode;

        public bool IsWisprConnection()
        {
            return profile is WisprWlanConnectionProfile;
        }

        public bool IsLoggedIn { get; set; }
        public ConnectReason ConnectReason { get; private set; }
        public L0DisconnectReason DisconnectReason { get; private set; }

        public IPVersionSupport IPVersionSupport
        {
            get => ipVersionSupport;
            set
            {
                // An unchanged value is neither logged nor stored; no validity check applies to
                // this setter.
                if (ipVersionSupport == value)
                    return;

                logger.Log(TraceLevel.Info, "IPVersionSupport.set: {0} -> {1} ({2})", ipVersionSupport.ToString(),
                           value.ToString(), Name);
                ipVersionSupport = value;
            }
        }

        public bool ConnectionIsEstablished => Status == ConnectionStatus.Established;
        internal bool ConnectionIsBeingEstablished => Status == ConnectionStatus.Connecting;
        internal bool ConnectionIsBeingBroken => Status == ConnectionStatus.Disconnecting;

        internal L2WlanAuthenticationType AuthenticationType { get; private set; }
        internal L2WlanEncryptionType EncryptionType { get; private set; }

        #region state transition methods internal

        /// <summary>
        /// True only when a disconnect reason has been recorded and the status is still Established
        /// or Connecting; for example, a recorded reason while the status is Available gives false
        /// and a warning.
        /// </summary>
        internal bool IsDisconnectReasonValid()
        {
            if (DisconnectReason == L0DisconnectReason.NotDisconnected)
            {
                logger.Log(TraceLevel.Info, "{0} false: DisconnectReason = {1}({2})", "IsDisconnectReasonValid(): return => ",
                           DisconnectReason.ToString(), Name);
                return false;
            }

            if ((Status != ConnectionStatus.Established) && (Status != ConnectionStatus.Connecting))
            {
                logger.Log(TraceLevel.Warning, "{0} false: wrong Status {1}.{2}",
                           "IsDisconnectReasonValid(): return => ", Status.ToString(), DisconnectReason.ToString());
                return false;
            }

            logger.Log(TraceLevel.Info, "{0} true: {1}.{2}", "IsDisconnectReasonValid(): return => ", Status.ToString(),
                       DisconnectReason.ToString());
            return true;
        }

        internal void BeforeConnect(ConnectReason reason)
        {
            Validator();
            // Connecting needs a profile and a connection not already Established; either failure
            // is logged with the full state before it throws.
            if ((profile == null) || (Status == ConnectionStatus.Established))
            {
                logger.Log(TraceLevel.Error, "BeforeConnect(): {0}", ToString());
                throw new InvalidOperationException();
            }

            // The reason is recorded first, so once the connection becomes Established,
            // IsConnectedOutsideMisalia sees a reason other than UnknownCause and reports it as
            // connected by MISALIA.
            SetConnectReason(reason);
            connecting = true; // don't display as connected anymore
        }

        internal void BeforeDisconnect()
        {
            const string preString = "BeforeDisconnect: return => ";
            Validator();
            // Disconnecting is allowed when Established or while a connect started by
            // BeforeConnect is still pending.
            if ((Status != ConnectionStatus.Established) && (!connecting))
            {
                logger.Log(TraceLevel.Error, preString + "not disconnectable: " + ToString());
                throw new InvalidOperationException();
            }

            logger.Log(TraceLevel.Info, preString + "called");
        }

        /// <summary>
        /// Only clears the pending-connect flag; the connect and disconnect reasons keep their
        /// values.
        /// </summary>
        internal void AfterDisconnect()
        {
            connecting = false;
        }

        /// <summary>
        /// Returns true only on an actual change, so callers can tell a new reason from a repeated
        /// one.
        /// </summary>
        internal bool SetDisconnectReason(L0DisconnectReason reason)
        {
            if (DisconnectReason == reason)
                return false;

            logger.Log(TraceLevel.Info, "DisconnectReason.set: {0} -> {1} ({2})", DisconnectReason.ToString(),
                       reason.ToString(), Name);
            DisconnectReason = reason;
            return true;
        }

        internal bool SetStatus(ConnectionStatus status)
        {
            if (Status == status)
                return false;

            // Invalid is final: once the status is Invalid, every later change is refused. For
            // example, Invalid to Established returns false with a warning, while Invalid to
            // Invalid returns false without one.
            if (Status == ConnectionStatus.Invalid)
            {
                logger.Log(TraceLevel.Warning, "Status.set: set not allowed; status == Invalid!");
                return false;
            }

            // Padding keeps the old status, the new status and the name in aligned columns across
            // log lines.
            logger.Log(TraceLevel.Info, "Status.set({2}): {0} -> {1}", Status.ToString().PadLeft(13),
                       status.ToString().PadLeft(13), Name.PadLeft(25));
            Status = status;
            // The status passed to the constructor does not count; only changes after construction
            // make the outside-MISALIA checks able to return true.
            isInitialStateChanged = true;

            return true;
        }

        /// <summary>
        /// Leaves Status untouched; it only makes the Validator-guarded members throw from now on.
        /// </summary>
        internal void InvalidateObject()
        {
            IsValidObject = false;
        }

        #endregion

        #region state transition methods external

        /// <summary>
        /// Goes through the Throughput setter, so it carries the same validity check, Number
        /// comparison and Changed event.
        /// </summary>
        public void SetThroughput(ThroughputSample throughput)
        {
            Throughput = throughput;
        }

        public bool IsDisconnectedOutsideMisalia()
        {
            logger.Log(TraceLevel.Verbose, "{0}(): enter;", nameof(IsDisconnectedOutsideMisalia));
            // Example: a connection created as Established, then moved by SetStatus to Available
            // with no recorded disconnect reason, gives true; one created as Available and never
            // changed gives false.
            if (Status != ConnectionStatus.Available)
            {
                logger.Log(TraceLevel.Verbose, "{0}(): exit => no: not disconnected", nameof(IsDisconnectedOutsideMisalia));
                return false;
            }

            if (DisconnectReason != L0DisconnectReason.NotDisconnected)
            {
                logger.Log(TraceLevel.Verbose, "{0}(): exit => no: disconnected by MISALIA",
                           nameof(IsDisconnectedOutsideMisalia));
                return false;
            }

            if (!isInitialStateChanged)
            {
                logger.Log(TraceLevel.Verbose, "{0}(): exit => no: not changed in this session.",
                           nameof(IsDisconnectedOutsideMisalia));
                return false;
            }

            logger.Log(TraceLevel.Verbose, "{0}(): exit => yes;", nameof(IsDisconnectedOutsideMisalia));
            return true;
        }

        /// <summary>
        /// Mirror of IsDisconnectedOutsideMisalia. It needs Established, no recorded connect reason,
        /// and a status change since construction.
        /// </summary>
        public bool IsConnectedOutsideMisalia()
        {
            // write each branch in order to distinguish between the different cases
            logger.Log(TraceLevel.Verbose, "{0}(): enter;", nameof(IsConnectedOutsideMisalia));
            if (Status != ConnectionStatus.Established)
            {
                logger.Log(TraceLevel.Verbose, "{0}(): exit => no: not established", nameof(IsConnectedOutsideMisalia));
                return false;
            }

            // ConnectReason changes only through SetConnectReason, so a reason recorded by
            // BeforeConnect keeps later Established states counted as connected by MISALIA until
            // UnknownCause is set again.
            if (ConnectReason != ConnectReason.UnknownCause)
            {
                logger.Log(TraceLevel.Verbose, "{0}(): exit => no: connected by MISALIA", nameof(IsConnectedOutsideMisalia));
                return false;
            }

            if (!isInitialStateChanged)
            {
                logger.Log(TraceLevel.Verbose, "{0}(): exit => no: not changed in this session.",
                           nameof(IsConnectedOutsideMisalia));
                return false;
            }

            logger.Log(TraceLevel.Verbose, "{0}(): exit => yes;", nameof(IsConnectedOutsideMisalia));
            return true;
        }

        /// <summary>
        /// Public and without a validity check, so it also works on an invalidated object;
        /// unchanged values are neither logged nor stored.
        /// </summary>
        public void SetConnectReason(ConnectReason reason)
        {
            if (ConnectReason == reason)
                return;

            logger.Log(TraceLevel.Info, "ConnectReason.set: {0} -> {1} ({2})", ConnectReason.ToString(),
                       reason.ToString(), Name);
            ConnectReason = reason;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Guard for members that must not run on an invalidated connection; it throws
        /// InvalidOperationException without a message.
        /// </summary>
        private void Validator()
        {
            if (IsValidObject)
                return;
            throw new InvalidOperationException();
        }

        #endregion

        #region private methods

        private void OnChange()
        {
            // Changed is raised through the delegate handler, with this connection as the
            // argument; status and reason changes do not come here.
            delegateHandler.AsyncInvoke(Changed, this);
        }

        #endregion

        #region object overrides

        public override string ToString()
        {
            // 800 is only the starting capacity; the builder grows if the profile text makes the
            // string longer.
            var sb = new StringBuilder("[Name=", 800);
            sb.AppendFormat(
                "{0};Status={1};Connecting={2};IsValidObject={3};SignalQualityInPercent=",
                Name, Status.ToString(), connecting.ToString(), IsValidObject.ToString());
            sb.AppendFormat(
                "{0};SecurityEnabled={1};ConnectReason={2};DisconnectReason={3};Profile={4}]",
                SignalQualityInPercent.ToString(), SecurityEnabled.ToString(), ConnectReason.ToString(), DisconnectReason.ToString(),
                profile == null ? "null" : profile.ToString());
            return sb.ToString();
        }

        #endregion

        #region construction

        /// <summary>
        /// The status given here does not count as a change: isInitialStateChanged starts false, so
        /// both outside-MISALIA checks answer false until SetStatus changes it.
        /// </summary>
        internal WlanConnection(string name, ConnectionStatus status, WlanConnectionProfile profile,
                                    int signalQualityInPercent, SignalStrength signalQualityInFiveBars,
                                    bool securityEnabled, L2WlanConnectionType connectionType, L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType, IL0DelegateHandler delegateHandler)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "*Con WLan*");
            this.delegateHandler = delegateHandler;
            Name = name;
            Status = status;
            this.profile = profile;
            IsValidObject = true;
            SignalQualityInPercent = signalQualityInPercent;
            SignalQualityInFiveBars = signalQualityInFiveBars;
            SecurityEnabled = securityEnabled;
            ConnectionType = connectionType;
            AuthenticationType = authenticationType;
            EncryptionType = encryptionType;
            // This works only because the profile field was assigned above; calling it earlier
            // would always return false.
            bool isWispr = IsWisprConnection();
            IsLoggedIn = !isWispr; // initial value (true may have own meaning for WISPr connections)
            // Starts with neither reason recorded: NotDisconnected and UnknownCause are the values
            // the outside-MISALIA checks treat as "not caused by MISALIA".
            DisconnectReason = L0DisconnectReason.NotDisconnected;
            ConnectReason = ConnectReason.UnknownCause;
            isInitialStateChanged = false;
            ipVersionSupport = IPVersionSupport.Unknown;
            connecting = false;
        }

        #endregion
    }
}
