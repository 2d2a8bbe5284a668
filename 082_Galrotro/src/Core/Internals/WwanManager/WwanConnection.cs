/*
 * Represents one WWAN connection owned by a WwanManager parent: it tracks status, throughput,
 * connect and disconnect reasons and IP version support, and hands Connect and Disconnect back to
 * that parent. Status changes run under one lock shared by every instance and, on entering
 * Established or Available, tidy up the recorded reasons. Changed is raised only when a throughput
 * sample with a new number arrives. Invalidate is one-way: afterwards the status stays Invalid and
 * members guarded by Validator throw InvalidWwanConnection.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
using IConnection = Galrotro.Core.Interfaces.IConnection;
using IWwanConnection = Galrotro.Core.Interfaces.IWwanConnection;

namespace Galrotro.Core.Internals.WwanManager
{
    internal class WwanConnection : IWwanConnection
    {
        #region Construction

        /// <summary>
        /// The profile must not be null, since the closing ToString reads profile.IsValidObject.
        /// Status is assigned last, through its setter, so a start status of Established or
        /// Available can adjust the reasons at once; a value equal to the field's default makes the
        /// setter return without logging.
        /// </summary>
        internal WwanConnection(WwanManager parent, String name, ConnectionStatus status, WwanConnectionProfile profile,
            IL0DelegateHandler delegateHandler)
        {
            /***** SETUP ***********************************************/
            this.parent = parent;
            this.name = name;
            this.throughput.BytesReceived = 0;
            this.throughput.BytesTransmitted = 0;
            this.throughput.Number = 0;
            // The first sample has number 0, so a later sample also numbered 0 is ignored by the
            // Throughput setter.
            this.throughput.Timestamp = TickProvider.GetTickCount();
            /***** INIT ************************************************/
            this.profile = profile;
            this.connectReason = ConnectReason.UnknownCause;
            this.disconnectReason = L0DisconnectReason.None;
            this.ipVersionSupport = IPVersionSupport.Unknown;
            this.delegateHandler = delegateHandler;
            this.isValidObject = true;
            this.Status = status;
            logger.Log(System.Diagnostics.TraceLevel.Info, "WwanConnection: created => "+ToString());
        }

        #endregion


        #region Attribute(s)

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ConWwan, "*Con WWan*");
        private readonly WwanManager parent;
        private WwanConnectionProfile profile;
        private String name;
        private ConnectionStatus status;
        private ThroughputSample throughput;
        private bool isValidObject;
        private ConnectReason connectReason;
        private L0DisconnectReason disconnectReason;
        private readonly IL0DelegateHandler delegateHandler;
        private IPVersionSupport ipVersionSupport;


        #endregion


        #region Method(s)

        /// <summary>
        /// Static, so status and validity changes of all connections are serialised on this single
        /// lock.
        /// </summary>
        private static readonly object objectLocker = new object();

        private event Action<IConnection> changed;

        /// <summary>
        /// Add and remove are lock-free: each reads the current delegate, builds the combined or
        /// reduced list, and swaps it in with CompareExchange only if no other thread changed the
        /// field meanwhile; otherwise it retries with the value CompareExchange returned.
        /// </summary>
        public event Action<IConnection> Changed
        {
            add
            {
                for (Action<IConnection> eh = changed; ; )
                {
                    var p = eh;
                    var s = (Action<IConnection>) Delegate.Combine(p, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref changed, s, p);
                    if (eh == p) break;
                }
            }
            remove
            {
                for (Action<IConnection> eh = changed; ; )
                {
                    var p = eh;
                    var s = (Action<IConnection>) Delegate.Remove(p, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref changed, s, p);
                    if (eh == p) break;
                }
            }
        }


        /// <summary>
        /// No profile gives Unknown; a web-session profile gives WebSessions and any other profile
        /// WWAN.
        /// </summary>
        public RankModuleType ModuleType
        {
            get
            {
                var retVal = RankModuleType.Unknown;
                if (this.IsWebSession.HasValue)
                    retVal = IsWebSession.Value ? RankModuleType.WebSessions : RankModuleType.WWAN;
                return retVal;
            }
        }

        /// <summary>
        /// Passes the current subscriber list and this connection to the delegate handler; only the
        /// Throughput setter calls it, so status changes raise no Changed event.
        /// </summary>
        private void OnChange()
        {
            delegateHandler.AsyncInvoke<IConnection>(changed, this);
        }


        #region Setter(s)

        public String Name
        {
            get { return name ?? String.Empty; }
            // Setting a name on an invalidated connection throws; reading it never does.
            internal set { Validator(); name = value; }
        }

        public ConnectionStatus Status
        {
            get { return status; }
            internal set
            {
                lock (objectLocker)
                {
                    if (status == value) return;
                    // Cleared before the Invalid check and without the logging setter, so even a
                    // rejected change resets it: Invalid set to Established leaves status Invalid
                    // but ipVersionSupport Unknown.
                    ipVersionSupport = IPVersionSupport.Unknown;
                    // Invalid is terminal: every later different value is logged as a warning and
                    // dropped; this setter has no Validator call, so Invalidate can still reach
                    // here.
                    if (status == ConnectionStatus.Invalid)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Warning,
                                    "Status.set: set not allowed; status == Invalid!");
                        return;
                    }
                    var oldstatus = status;
                    status = value;
                    logger.Log(System.Diagnostics.TraceLevel.Info,
                                "Status.set: {0} -> {1} ({2})",
                                oldstatus.ToString(), status.ToString(), Name);
                    // Leaving Disconnecting keeps the reasons the disconnect recorded: Established
                    // to Disconnecting to Available ends with the reason given to Disconnect, not
                    // FromInconsistentState, and ConnectReason is not reset.
                    if (oldstatus != ConnectionStatus.Disconnecting)
                        SetUpConnectDisconnectReason();
                }
            }
        }

        /// <summary>
        /// Only Established and Available change anything; every other status leaves both reasons
        /// untouched.
        /// </summary>
        private void SetUpConnectDisconnectReason()
        {
            if (status == ConnectionStatus.Established)
            {
                DisconnectReason = L0DisconnectReason.None;
                // hint for better logs
                if (ConnectReason == ConnectReason.UnknownCause) ConnectReason = ConnectReason.NotByMisalia;
            }
            else if (status == ConnectionStatus.Available)
            {
                // Reaching Available with no recorded disconnect reason, for example Established
                // straight to Available, records FromInconsistentState; the connect reason is
                // cleared either way.
                if (DisconnectReason == L0DisconnectReason.None)
                {
                    // hint for better logs
                    DisconnectReason = L0DisconnectReason.FromInconsistentState;
                }
                ConnectReason = ConnectReason.UnknownCause;
            }
        }


        public ThroughputSample Throughput
        {
            get
            {
                Validator();
                return throughput;
            }
            internal set
            {
                Validator();
                // Samples are told apart only by Number: a new sample with the same Number but
                // other byte counts is dropped without raising Changed. Both accessors throw after
                // Invalidate.
                if (value.Number != throughput.Number)
                {
                    throughput = value;
                    OnChange();
                }
            }
        }

        public IWwanConnectionProfile Profile
        {
            get { return profile; }
            internal set
            {
                // A null or any other IWwanConnectionProfile implementation is ignored silently;
                // the local name shadows the field, hence this.profile.
                var profile = value as WwanConnectionProfile;
                if (profile == null) return;
                this.profile = profile;
            }
        }

        public Boolean IsValidObject
        {
            get { return isValidObject; }
            private set { lock (objectLocker) isValidObject = value; }
        }

        public IPVersionSupport IPVersionSupport
        {
            get { return ipVersionSupport; }
            set
            {
                if (ipVersionSupport == value) return;
                logger.Log(System.Diagnostics.TraceLevel.Info,
                            "IPVersionSupport.set: {0} -> {1} ({2})",
                            ipVersionSupport.ToString(), value.ToString(), Name);
                ipVersionSupport = value;
            }
        }

        public bool? IsWebSession
        {
            get
            {
                if (profile == null) return null;
                return profile.IsWebSession;
            }
        }

        #endregion


        #region Getter(s)

        public ConnectReason ConnectReason
        {
            get { return connectReason; }
            private set
            {
                if (connectReason == value) return;
                logger.Log(System.Diagnostics.TraceLevel.Info,
                            "ConnectReason.set: {0} -> {1} ({2})",
                            connectReason.ToString(), value.ToString(), Name);
                connectReason = value;
            }
        }

        public L0DisconnectReason DisconnectReason
        {
            get { return disconnectReason; }
            internal set
            {
                if (disconnectReason == value) return;
                logger.Log(System.Diagnostics.TraceLevel.Info,
                            "DisconnectReason.set: {0} -> {1} ({2})",
                            disconnectReason.ToString(), value.ToString(), Name);
                disconnectReason = value;
            }
        }

        #endregion
        /// <summary>
        /// Connecting, Established and Unknown connections count as current whatever pref holds;
        /// any other status is current only when a valid profile has all compared preference fields
        /// equal to pref.
        /// </summary>
        internal Boolean IsCurrent(ConnectionPreference pref)
        {
            if (!IsValidObject) return false;
            if (Status == ConnectionStatus.Connecting ||
                Status == ConnectionStatus.Established ||
                Status == ConnectionStatus.Unknown
                ) return true;
            if (profile == null) return false;
            if (!profile.IsValidObject) return false;
            return profile.PreferenceIsEqual(pref);
        }


        public void Connect(ConnectReason reason)
        {
            Validator();
            // An already established connection keeps its old connect reason and the parent is not
            // called.
            if (status == ConnectionStatus.Established) return;
            // Recorded before the parent call, so the reason is already set while the parent acts
            // on this connection.
            ConnectReason = reason;
            parent.Connect(this);
        }

        public void Disconnect(L0DisconnectReason disconReason)
        {
            Validator();
            // No status check here, unlike Connect; the reason is stored before parent.Disconnect,
            // so it is set when the status later passes through Disconnecting to Available.
            DisconnectReason = disconReason;
            parent.Disconnect(this);
        }

        /// <summary>
        /// Unlike Connect and Disconnect, these two setters skip Validator and also work on an
        /// invalidated connection.
        /// </summary>
        public void SetConnectReason(ConnectReason reason)
        {
            ConnectReason = reason;
        }

        public void SetDisconnectReason(L0DisconnectReason reason)
        {
            DisconnectReason = reason;
        }

        /// <summary>
        /// Reads fields directly without Validator, so it works after Invalidate; it needs a
        /// non-null profile and shows the account only for a valid one.
        /// </summary>
        public override string ToString()
        {
            var str = String.Format(
                    "WWan-Connection => {0}; Type:Wwan; Status:{1}; isValidObject:{2}; ConnectReason:{3}; DisconnectReason:{4}; Account:{5}",
                    name,
                    status,
                    isValidObject,
                    connectReason,
                    disconnectReason,
                    profile.IsValidObject ? profile.Preference.Account.ToString():"profile invalid"
                    );
            return str;
        }

        internal void Invalidate()
        {
            // The validity flag goes first, then Status, whose setter does not validate;
            // afterwards Status stays Invalid.
            IsValidObject = false;
            Status = ConnectionStatus.Invalid;
        }

        /// <summary>
        /// Guards the members that must not be used once Invalidate has run.
        /// </summary>
        private void Validator()
        {
            if (!isValidObject)
            {
                throw new InvalidWwanConnection();
            }
        }
        #endregion
    }
}
