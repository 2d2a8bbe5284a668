/*
 * Holds the data for one session action and the enums that describe session steps, their outcomes
 * and session changes. A SessionAction fixes its action type, state and routing when it is built.
 * It also carries one nullable result slot per step and a few nullable settings, where null means
 * nothing has been recorded yet, and its ToString prints only the slots that are filled.
 * SessionActionResults holds the same result slots as plain enum values. Each result enum is a bit
 * set whose low bits describe progress and outcome, and all of them reserve the same two top bits
 * as SpecialActionResultFlags.
 */
using System;
using System.Text;

using System.Net.Security;
using System.Net.Sockets;
using System.Threading;

using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.Vpn;
using Galrotro.LanWlanManager;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// As a struct it is copied on assignment and when passed by value, so a result set on a copy
    /// does not reach the original; only the startable event, being a reference, is shared between
    /// copies.
    /// </summary>
    internal struct SessionAction
    {
        /// <summary>
        /// These three are readonly and set only by the constructor, so an action of another type,
        /// state or routing needs a new instance.
        /// </summary>
        internal readonly SessionActionType actionType;
        internal readonly SessionState state;
        internal readonly SessionRouting routing;

        /// <summary>
        /// Each result slot stays null until a result is stored, and ToString leaves out null
        /// slots. A stored value may combine flags, for example Performable | Performing.
        /// </summary>
        internal ExtremelySimpleActionResult? determineRoutingResult;
        internal CheckAnchorPointResult? checkAnchorPoint1Result;
        internal CheckAnchorPointResult? checkAnchorPoint2Result;
        internal SimpleActionResult? skipAnchorPoint2Result;
        internal SimpleActionResult? openBrowserResult;
        internal CheckIntranetResult? checkIntranetResult;
        internal SimpleActionResult? startVpnClientResult;
        internal ExtremelySimpleActionResult? processSimChangeResult;
        internal GetWisprImsiAndMsisdnResult? getWisprImsiAndMsisdnResult;
        internal RunWisprLoginResult? runWisprLoginResult;
        internal SimpleActionResult? skipWisprLoginResult;
        internal SimpleActionResult? notifyAboutPreWisprFailureResult;
        internal SimpleActionResult? notifyAboutWisprFailureResult;
        internal ExtremelySimpleActionResult? retryWisprLoginResult;
        internal RunWisprKeepAliveResult? runWisprKeepAliveResult;
        internal RunWisprLogoffResult? runWisprLogoffResult;
        internal CheckLicenceResult? checkLicenceResult;
        internal SimpleActionResult? skipLicenceResult;
        internal SetRoutingTableResult? setRoutingTableResult;
        internal ExtremelySimpleActionResult? resetRoutingTableResult;
        internal CheckQosResult? checkQosHighResult;
        internal CheckQosResult? checkQosLowResult;
        internal ExtremelySimpleActionResult? reCheckQosHighResult;
        internal ExtremelySimpleActionResult? reCheckQosLowResult;
        internal ExtremelySimpleActionResult? resetQosCheckResult;

        /// <summary>
        /// Nullable settings give three states: null for not yet known, plus true or false, or a
        /// mode.
        /// </summary>
        internal SwitchingBehaviourMode? switchingMode;
        internal bool? multipleConnectionsEstablished;
        internal bool? qosCheckEnabled;
        internal bool? simChangeSeen;

        /// <summary>
        /// Event that gates starting this action; the field is null when the struct was made with
        /// default rather than the constructor below.
        /// </summary>
        internal AutoResetEvent startable;

        /// <summary>
        /// Builds an action with every result and setting unset and the start gate open.
        /// </summary>
        internal SessionAction(SessionActionType actionType, SessionState state, SessionRouting routing)
        {
            this.actionType = actionType;
            this.state = state;
            this.routing = routing;

            // Every field is assigned explicitly to satisfy the definite-assignment rule for
            // struct constructors; null is the unset marker that ToString relies on.
            determineRoutingResult = null;
            checkAnchorPoint1Result = null; checkAnchorPoint2Result = null;
            skipAnchorPoint2Result = null;
            openBrowserResult = null;
            checkIntranetResult = null;
            startVpnClientResult = null;
            processSimChangeResult = null;
            getWisprImsiAndMsisdnResult = null;
            runWisprLoginResult = null;
            skipWisprLoginResult = null;
            notifyAboutPreWisprFailureResult = null; notifyAboutWisprFailureResult = null;
            retryWisprLoginResult = null;
            runWisprKeepAliveResult = null;
            runWisprLogoffResult = null;
            checkLicenceResult = null;
            skipLicenceResult = null;
            setRoutingTableResult = null; resetRoutingTableResult = null;
            checkQosHighResult = null; checkQosLowResult = null; reCheckQosHighResult = null;
            reCheckQosLowResult = null; resetQosCheckResult = null;

            switchingMode = null;
            multipleConnectionsEstablished = null;
            qosCheckEnabled = null;
            simChangeSeen = null;

            // Created signaled, so the first WaitOne returns at once and resets the event
            // automatically, and a later WaitOne blocks until Set is called.
            startable = new AutoResetEvent(true);
        }

        /// <summary>
        /// Builds a semicolon-separated "name:value;" list, always starting with actionType, state
        /// and routing, then only the non-null slots. For example, with routing Default and
        /// determineRoutingResult Performable, the text includes " routing:Default;" followed by "
        /// determineRoutingResult:Performable;". Flag values print as comma-joined names, such as
        /// "Performable, Performing".
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.Append("actionType:" + actionType + ";");
            result.Append(" state:" + state + ";");
            result.Append(" routing:" + routing + ";");

            if (determineRoutingResult != null)
                result.Append(" determineRoutingResult:" + determineRoutingResult + ";");
            if (checkAnchorPoint1Result != null)
                result.Append(" checkAnchorPoint1Result:" + checkAnchorPoint1Result + ";");
            if (checkAnchorPoint2Result != null)
                result.Append(" checkAnchorPoint2Result:" + checkAnchorPoint2Result + ";");
            if (skipAnchorPoint2Result != null)
                result.Append(" skipAnchorPoint2Result:" + skipAnchorPoint2Result + ";");
            if (openBrowserResult != null)
                result.Append(" openBrowserResult:" + openBrowserResult + ";");
            if (checkIntranetResult != null)
                result.Append(" checkIntranetResult:" + checkIntranetResult + ";");
            if (startVpnClientResult != null)
                result.Append(" startVpnClientResult:" + startVpnClientResult + ";");
            if (processSimChangeResult != null)
                result.Append(" processSimChangeResult:" + processSimChangeResult + ";");
            if (getWisprImsiAndMsisdnResult != null)
                result.Append(" getWisprImsiAndMsisdnResult:" + getWisprImsiAndMsisdnResult + ";");
            if (runWisprLoginResult != null)
                result.Append(" runWisprLoginResult:" + runWisprLoginResult + ";");
            if (skipWisprLoginResult != null)
                result.Append(" skipWisprLoginResult:" + skipWisprLoginResult + ";");
            if (notifyAboutPreWisprFailureResult != null)
                result.Append(" notifyAboutPreWisprFailureResult:" + notifyAboutPreWisprFailureResult + ";");
            if (notifyAboutWisprFailureResult != null)
                result.Append(" notifyAboutWisprFailureResult:" + notifyAboutWisprFailureResult + ";");
            if (retryWisprLoginResult != null)
                result.Append(" retryWisprLoginResult:" + retryWisprLoginResult + ";");
            if (runWisprKeepAliveResult != null)
                result.Append(" runWisprKeepAliveResult:" + runWisprKeepAliveResult + ";");
            if (runWisprLogoffResult != null)
                result.Append(" runWisprLogoffResult:" + runWisprLogoffResult + ";");
            if (checkLicenceResult != null)
                result.Append(" checkLicenceResult:" + checkLicenceResult + ";");
            if (skipLicenceResult != null)
                result.Append(" skipLicenceResult:" + skipLicenceResult + ";");
            if (setRoutingTableResult != null)
                result.Append(" setRoutingTableResult:" + setRoutingTableResult + ";");
            if (resetRoutingTableResult != null)
                result.Append(" resetRoutingTableResult:" + resetRoutingTableResult + ";");
            if (checkQosHighResult != null)
                result.Append(" checkQosHighResult:" + checkQosHighResult + ";");
            if (checkQosLowResult != null)
                result.Append(" checkQosLowResult:" + checkQosLowResult + ";");
            if (reCheckQosHighResult != null)
                result.Append(" reCheckQosHighResult:" + reCheckQosHighResult + ";");
            if (reCheckQosLowResult != null)
                result.Append(" reCheckQosLowResult:" + reCheckQosLowResult + ";");
            if (resetQosCheckResult != null)
                result.Append(" resetQosCheckResult:" + resetQosCheckResult + ";");

            if (switchingMode != null)
                result.Append(" switchingMode:" + switchingMode + ";");
            if (multipleConnectionsEstablished != null)
                result.Append(" multipleConnectionsEstablished:" + multipleConnectionsEstablished + ";");
            if (qosCheckEnabled != null)
                result.Append(" qosCheckEnabled:" + qosCheckEnabled + ";");
            if (simChangeSeen != null)
                result.Append(" simChangeSeen:" + simChangeSeen + ";");

            // Prints the event's type name, since AutoResetEvent does not override ToString; it is
            // skipped when the struct was built without the constructor.
            if (startable != null)
                result.Append(" startable:" + startable + ";");

            return result.ToString();
        }
    }

    /// <summary>
    /// Same result slots as SessionAction but not nullable, so an unassigned slot reads 0, which
    /// matches no named member of these result enums and prints as "0".
    /// </summary>
    internal struct SessionActionResults
    {
        internal ExtremelySimpleActionResult determineRoutingResult;
        internal CheckAnchorPointResult checkAnchorPoint1Result, checkAnchorPoint2Result;
        internal SimpleActionResult skipAnchorPoint2Result;
        internal SimpleActionResult openBrowserResult;
        internal CheckIntranetResult checkIntranetResult;
        internal SimpleActionResult startVpnClientResult;
        internal ExtremelySimpleActionResult processSimChangeResult;
        internal GetWisprImsiAndMsisdnResult getWisprImsiAndMsisdnResult;
        internal RunWisprLoginResult runWisprLoginResult;
        internal SimpleActionResult skipWisprLoginResult;
        internal SimpleActionResult notifyAboutPreWisprFailureResult, notifyAboutWisprFailureResult;
        internal ExtremelySimpleActionResult retryWisprLoginResult;
        internal RunWisprKeepAliveResult runWisprKeepAliveResult;
        internal RunWisprLogoffResult runWisprLogoffResult;
        internal CheckLicenceResult checkLicenceResult;
        internal SimpleActionResult skipLicenceResult;
        internal SetRoutingTableResult setRoutingTableResult;
        internal ExtremelySimpleActionResult resetRoutingTableResult;
        internal CheckQosResult checkQosHighResult, checkQosLowResult;
        internal ExtremelySimpleActionResult reCheckQosHighResult, reCheckQosLowResult, resetQosCheckResult;
    }

    /// <summary>
    /// Power-of-two values from 0x1 to 0x80 let several changes be held at once; for example,
    /// RoutingTableChange | GotIdle is 0x24.
    /// </summary>
    [Flags]
    internal enum SessionChange
    {
        WisprRetryTimerInvoked = 0x1,
        QosWlanConnectionChange = 0x2,
        RoutingTableChange = 0x4,
        QosTimerInvoked = 0x8,
        SimChangeProcessed = 0x10,
        GotIdle = 0x20,
        WISPrWLanConnectAllowed = 0x40,
        WISPrLoggedIn = 0x80
    }

    /// <summary>
    /// Unknown is 0, so an unassigned field of this type reads as Unknown.
    /// </summary>
    internal enum AbcBearerType
    {
        Unknown = 0,
        Lan,
        PreferredWlan,
        OtherWlan,
        Wwan,
        WebSessions
    }

    /// <summary>
    /// Values are explicit, with 0 meaning no override as the default.
    /// </summary>
    internal enum AbcOverrideType
    {
        DoNotOverride = 0,
        OverrideOnAnyWlanAction = 1,
        OverrideOnWlanDisconnect = 2
    }

    internal enum QosParamType
    {
        None = 0,
        BackUpSrv,
        MainSrv
    }

    /// <summary>
    /// Success is 0, and each failure cause has its own fixed code from 1 to 5.
    /// </summary>
    internal enum SslReturnCode
    {
        Success = 0,
        ExceptionBySendAuthCall = 1,
        SslPolicyErrors = 2,
        CallBackTimeOut = 3,
        FingerprintNotEqual = 4,
        PublicKeyNotEqual = 5
    }

    /// <summary>
    /// Holds only the two top bits that every result enum below also declares with the same values,
    /// so these bits keep their meaning when a value is cast between those enums through uint.
    /// </summary>
    [Flags]
    internal enum SpecialActionResultFlags : uint
    {
        NoneOf = 1 << 30,
        /// <summary>
        /// 1u &lt;&lt; 31 is 2147483648, one above int.MaxValue, which is why this and each result
        /// enum use uint as their underlying type.
        /// </summary>
        AtLeast = 1u << 31
    }

    /// <summary>
    /// Performable 0x1, Performing 0x2 and Performed 0x4 are separate bits and can be combined, and
    /// no member is 0.
    /// </summary>
    [Flags]
    internal enum SimpleActionResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        Performed = 0x4,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    [Flags]
    internal enum SetRoutingTableResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        /// <summary>
        /// Error uses 0x4, the bit that SimpleActionResult gives to Performed, so the low bits of
        /// different result enums cannot be read interchangeably.
        /// </summary>
        Error = 0x4,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    [Flags]
    internal enum ExtremelySimpleActionResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    /// <summary>
    /// Access and NoAccess are separate bits, so checking for one does not rule out the other.
    /// </summary>
    [Flags]
    internal enum CheckAnchorPointResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        Access = 0x4,
        NoAccess = 0x8,
        Error = 0x10,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    [Flags]
    internal enum CheckIntranetResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        Access = 0x4,
        NoAccess = 0x8,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    /// <summary>
    /// Written in decimal, but 1, 2, 4 and 8 are the same single bits as the hex values in the
    /// other result enums.
    /// </summary>
    [Flags]
    internal enum GetWisprImsiAndMsisdnResult : uint
    {
        Performable = 1,
        Performing = 2,
        Success = 4,
        Error = 8,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    [Flags]
    internal enum RunWisprLoginResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        Success = 0x4,
        Error = 0x8,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    /// <summary>
    /// Timeout 0x4 takes the bit that RunWisprLoginResult uses for Success.
    /// </summary>
    [Flags]
    internal enum RunWisprKeepAliveResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        Timeout = 0x4,
        Error = 0x8,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    [Flags]
    internal enum RunWisprLogoffResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        Success = 0x4,
        Error = 0x8,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    /// <summary>
    /// Performed 0x4 and Error 0x8 are distinct bits and can be set together.
    /// </summary>
    [Flags]
    internal enum CheckLicenceResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        Performed = 0x4,
        Error = 0x8,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    /// <summary>
    /// ReCheck 0x8 is its own bit, apart from Success 0x4.
    /// </summary>
    [Flags]
    internal enum CheckQosResult : uint
    {
        Performable = 0x1,
        Performing = 0x2,
        Success = 0x4,
        ReCheck = 0x8,
        NoneOf = 1 << 30,
        AtLeast = 1u << 31
    }

    /// <summary>
    /// NoError is 0 and the default; the other members follow implicitly as 1 to 3.
    /// </summary>
    internal enum WisprSuccessType
    {
        NoError = 0,
        LoginSucceeded,
        AuthenticationPending,
        LogoffSucceeded
    }

    /// <summary>
    /// ParameterException is 0, so an unassigned field of this type reads as ParameterException.
    /// </summary>
    internal enum WisprFailureType
    {
        ParameterException = 0,
        HttpException,
        MessageBodyException,
        XmlException,
        MissingXml,
        MalformedXml,
        LoginFailed,
        RadiusServerErrorOrTimeout,
        NetworkAdministratorError,
        AccessGatewayInternalError,
        UnknownResponseCode,
        BusinessLogicException,
        PlugInException
    }

    /// <summary>
    /// Only Success has an explicit value, 0, and the rest number upward in declaration order.
    /// Inserting a member renumbers every member after it, up to Unknown at the end.
    /// </summary>
    internal enum WlanSessionResult
    {
        Success = 0,
        NotConnected,
        NoDevice,
        NoNetworkAdapterData,
        NoDns,
        NoIpAddress,
        NoSim,
        NoValidSIM,
        NoMSISDN,
        NoWlanProfile,
        NoAuthenticationInfo,
        RoutingError,
        PlugInException,
        ParameterException,
        HttpException,
        MessageBodyException,
        XmlException,
        NoWisprProfile,
        NoWisprAlgorithm,
        WisprLoginAborted,
        WisprLoginAccessReject,
        WisprAuthenticationPending,
        WisprLoginSucceeded,
        WisprLogoffSucceeded,
        SslNoHttps,
        SslException,
        SslFingerprintNotEqual,
        SslPublicKeyNotEqual,
        WisprMissingInitialEmbeddedXml,
        WisprResponseXmlNotWellFormed,
        WisprNetworkAdministratorError,
        WisprRadiusServerError,
        WisprServerInternalError,
        WisprTimeout,
        GlWiFiUserNotRegistered,
        GlWiFiConnectionTimeOutReached,
        GlWiFiServiceUnavailable,
        GlWiFiWISPrLogOnTimeOut,
        GlWiFiNetworkError,
        BusinessLogicException,
        Unknown
    }

    /// <summary>
    /// Nothing is a real bit, 0x1, rather than zero. Either is 0x1f, which is 0x1 | 0x2 | 0x4 | 0x8
    /// | 0x10 = 31, the union of all five, and a full value prints as "Either" because it matches
    /// that name exactly.
    /// </summary>
    [Flags]
    internal enum SessionRouting
    {
        Nothing = 0x1,
        Default = 0x2,
        Wispr = 0x4,
        Qos = 0x8,
        Unknown = 0x10,
        Either = 0x1f
    }

    /// <summary>
    /// Not a flags enum: values run 0 to 23 in declaration order, one per action, so they cannot be
    /// combined, and reordering members changes their numbers.
    /// </summary>
    internal enum SessionActionType
    {
        DetermineRouting = 0,
        CheckAnchorPoint1,
        CheckAnchorPoint2,
        SkipAnchorPoint2,
        OpenBrowser,
        CheckIntranet,
        StartVpnClient,
        ProcessSimChange,
        GetWisprImsiAndMsisdn,
        RunWisprLogin,
        SkipWisprLogin,
        NotifyAboutWisprFailure,
        RetryWisprLogin,
        RunWisprKeepAlive,
        RunWisprLogoff,
        CheckLicence,
        SkipLicence,
        SetRoutingTable,
        ResetRoutingTable,
        CheckQosHigh,
        CheckQosLow,
        ReCheckQosHigh,
        ReCheckQosLow,
        ResetQosCheck
    }
}
