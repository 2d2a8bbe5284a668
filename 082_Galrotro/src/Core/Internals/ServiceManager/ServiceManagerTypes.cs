/*
 * Shared enums and one struct describe the service manager's session workflow: which actions
 * exist, what state each action's result is in, which routing applies, which events changed the
 * session, and which outcomes SSL, WISPr and bearer selection can have. Each action-result enum
 * keeps its own low bits and borrows the two top bits of SpecialActionResultFlags, so those
 * markers keep the same numbers when values are cast between these types.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// Markers in the two highest bits of a uint, far above every per-action bit, so they can be
    /// ORed onto any result value without collision.
    /// </summary>
    [Flags]
    internal enum SpecialActionResultFlags : uint
    {
        NoneOf = 0x40000000, // '0100 0000 ... 0000'
        /// <summary>
        /// UInt32.MaxValue &gt;&gt; 1 is 0x7FFFFFFF; XOR with 0xFFFFFFFF leaves only the top bit,
        /// 0x80000000.
        /// </summary>
        AtLeast = UInt32.MaxValue ^ (UInt32.MaxValue >> 1), // '1000 0000 ... 0000'
    }

    [Flags]
    internal enum SimpleActionResult : uint
    {
        /// <summary>
        /// Bits 0x1 to 0x4 are the action states; NoneOf and AtLeast are copied from
        /// SpecialActionResultFlags so they keep the same values here.
        /// </summary>
        Performable = 0x00000001,
        Performing = 0x00000002,
        Performed = 0x00000004,
        NoneOf = (uint)SpecialActionResultFlags.NoneOf,
        AtLeast = (uint)SpecialActionResultFlags.AtLeast,
    }

    [Flags]
    internal enum ExtremelySimpleActionResult : uint
    {
        /// <summary>
        /// Values are taken from SimpleActionResult, so a cast between the two keeps Performable
        /// and Performing intact; there is no Performed member here.
        /// </summary>
        Performable = (uint)SimpleActionResult.Performable,
        Performing = (uint)SimpleActionResult.Performing,
        NoneOf = (uint)SpecialActionResultFlags.NoneOf,
        AtLeast = (uint)SpecialActionResultFlags.AtLeast,
    }

    [Flags]
    internal enum SessionRouting
    {
        /// <summary>
        /// Numbering starts at 1, so the zero default of an unset field of this type matches no
        /// named member.
        /// </summary>
        Nothing = 1,
        Default = 2,
        Wispr = 4,
        Qos = 8,
        Unknown = 16,
        /// <summary>
        /// Either sets all five bits, value 31, so a bitwise test against it matches any single
        /// routing value.
        /// </summary>
        Either = Nothing | Default | Wispr | Qos | Unknown,
    }

    /// <summary>
    /// Holds one result per SessionActionType member, in the same order, 13 in all; as a struct
    /// every field starts at zero, which none of these result enums names.
    /// </summary>
    internal struct SessionActionResults
    {
        public ExtremelySimpleActionResult determineRoutingResult;
        public CheckAnchorPointResult checkAnchorPoint1Result;
        public CheckAnchorPointResult checkAnchorPoint2Result;
        public SimpleActionResult skipAnchorPoint2Result;
        public SimpleActionResult openBrowserResult;
        public CheckIntranetResult checkIntranetResult;
        public SetRoutingTableResult setRoutingTableResult;
        public ExtremelySimpleActionResult resetRoutingTableResult;
        public CheckQosResult checkQosHighResult;
        public CheckQosResult checkQosLowResult;
        public ExtremelySimpleActionResult reCheckQosHighResult;
        public ExtremelySimpleActionResult reCheckQosLowResult;
        public ExtremelySimpleActionResult resetQosCheckResult;
    }

    [Flags]
    internal enum CheckAnchorPointResult : uint
    {
        Performable = 0x00000001,
        Performing = 0x00000002,
        Access = 0x00000004,
        NoAccess = 0x00000008,
        Error = 0x00000010,
        NoneOf = (uint)SpecialActionResultFlags.NoneOf,
        AtLeast = (uint)SpecialActionResultFlags.AtLeast,
    }

    [Flags]
    internal enum SetRoutingTableResult : uint
    {
        Performable = 0x00000001,
        Performing = 0x00000002,
        Error = 0x00000004,
        NoneOf = (uint)SpecialActionResultFlags.NoneOf,
        AtLeast = (uint)SpecialActionResultFlags.AtLeast,
    }

    [Flags]
    internal enum CheckIntranetResult : uint
    {
        Performable = 0x00000001,
        Performing = 0x00000002,
        Access = 0x00000004,
        NoAccess = 0x00000008,
        NoneOf = (uint)SpecialActionResultFlags.NoneOf,
        AtLeast = (uint)SpecialActionResultFlags.AtLeast,
        // a failed anchor point check, with and without a configured response pattern
        ResponsePatternMismatch = 0x00000010,
        ResponsePatternNotConfigured = 0x00000020,
    }

    [Flags]
    internal enum CheckQosResult : uint
    {
        Performable = 0x00000001,
        Performing = 0x00000002,
        Success = 0x00000004,
        ReCheck = 0x00000008,
        NoneOf = (uint)SpecialActionResultFlags.NoneOf,
        AtLeast = (uint)SpecialActionResultFlags.AtLeast,
    }

    [Flags]
    internal enum SessionChange
    {
        /// <summary>
        /// Each change is its own power of two, 1 to 256, so several changes can be reported
        /// together in one value.
        /// </summary>
        WisprRetryTimerInvoked = 1,
        QosWlanConnectionChange = 2,
        RoutingTableChange = 4,
        QosTimerInvoked = 8,
        SimChangeProcessed = 16,
        GotIdle = 32,
		WISPrWLanConnectAllowed = 64,
		WISPrLoggedIn = 128,
        ConnectivityChange = 256,
    }

    /// <summary>
    /// Implicitly numbered 0 to 12, matching the field order of SessionActionResults.
    /// </summary>
    enum SessionActionType
    {
        DetermineRouting,
        CheckAnchorPoint1,
        CheckAnchorPoint2,
        SkipAnchorPoint2,
        OpenBrowser,
        CheckIntranet,
        SetRoutingTable,
        ResetRoutingTable,
        CheckQosHigh,
        CheckQosLow,
        ReCheckQosHigh,
        ReCheckQosLow,
        ResetQosCheck,
    }

    enum QosParamType
    {
        None,
        BackUpSrv,
        MainSrv,
    }

    enum SslReturnCode
    {
        Success, // 0 = success
        ExceptionBySendAuthCall, // 1 = no success
        SslPolicyErrors, // 2 = error!
        CallBackTimeOut, // 3 = timeout
        FingerprintNotEqual, // 4 = error!
        PublicKeyNotEqual, // 5 = error!
    }

    enum AbcBearerType
    {
        Unknown, // do NOT change order
        Lan,//1
        PreferredWlan,//2
        OtherWlan,//3
        Wwan,//4
        WebSessions,//5
    }


    /// <summary>
    /// DoNotOverride is zero, so it is also the value of an unset field.
    /// </summary>
    enum AbcOverrideType
    {
        DoNotOverride,
        OverrideOnAnyWlanAction,
        OverrideOnWlanDisconnect,
    }

    internal enum WisprSuccessType
    {
        NoError,
        LoginSucceeded,
        AuthenticationPending,
        LogoffSucceeded,
    }

    /// <summary>
    /// Implicit values 0 to 12; ParameterException is the zero and default value.
    /// </summary>
    internal enum WisprFailureType
    {
        ParameterException,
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
        PlugInException,
    }
}
