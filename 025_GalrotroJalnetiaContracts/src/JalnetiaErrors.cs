/*
 * Defines the error codes carried by IJalnetiaRequestResult: JalnetiaError gives the broad outcome
 * and JalnetiaErrorDescription a finer cause. Both start at None = 0 and number every later member
 * implicitly by position. Inserting or reordering a member therefore shifts the numeric value of
 * every member after it.
 */
namespace Galrotro.Jalnetia.Contracts
{
    public enum JalnetiaError
    {
        /// <summary>
        /// Zero means no error and is also the default value, so an unset Error reads as success.
        /// </summary>
        None = 0,
        Busy,
        Timeout,
        WrongStatus,
        Internal,                       // command was received and acknowledged by HSDPA, but has failed.
        DeviceIdNotSupported,
        DeviceCouldNotBeInitialized,
        OperationNotSupportedByDevice,
        ConnectFailed,
        DisconnectFailed,
        PinRequired,
        Other,            // request has failed and error details are in the description
        SystemSuspended,
        /// <summary>
        /// Implicit numbering gives this last member the value 13.
        /// </summary>
        OperationNotSupportedByNetwork,
    }

    /// <summary>
    /// Finer cause of a failed request, read together with JalnetiaError; the 4G entries run in the
    /// same order as their numbered comments.
    /// </summary>
    public enum JalnetiaErrorDescription
    {
        None = 0,
        /// <summary>
        /// Unknown is 1, so the 4G block starts at 2: #1 OperatorDeterminedBarring = 2. In general
        /// #n equals n + 1, ending at #39 = 40.
        /// </summary>
        Unknown,

        #region 4G error description

        // #1 type 
        OperatorDeterminedBarring,
        // #2
        MbmsBearerCapsInsufficient,
        // #3
        LlcOrSndcpFailure,
        // #4
        NetworkResourcesInsufficient,
        // #5 
        ApnInvalid,
        // #6
        PdpTypeUnknown,
        // #7
        UserAuthenticationFailed,
        // #8
        RejectedByNetworkUnknownCause,
        // #9
        ServiceOptionNotSupported,
        // #10 
        ServiceOptionNotSubscribed,
        // #11
        ServiceOptionTempOutOfOrder,
        // #12
        PtiAlreadyInUse,
        // #13 
        RegularDeactivation,
        // #14
        EpsQosNotAccepted,
        // #15 
        NetworkFailure,
        // #16
        TftSemanticError,
        // #17
        TftSyntacticalError,
        // #18
        PdpContextUnknown,
        // #19
        EpsBearerIdInvalid,
        // #20
        PacketFiltersSemanticError,
        // #21
        PacketFiltersSyntacticalError,
        // #22
        PdpContextWithoutTftAlreadyAct,
        // #23
        PtiMismatch,
        // #24
        MulticastGroupMembershipTimeout,
        // #25
        ActRejectedBcmViolation,
        // #26
        LastPdnDisconnectNotAllowed,
        // #27
        PdnIpv4OnlyAllowed,
        // #28
        PdnIpv6OnlyAllowed,
        // #29
        SingleAddrBearersOnlyAllowed,
        // #30
        EsmInfoNotReceived,
        // #31
        PdnConnectionDoesNotExist,
        // #32
        ApnMultiplePdnNotAllowed,
        // #33
        CollisionWithNetInitRequest,
        // #34
        QciValueUnsupported,
        // #35
        BearerHandlingNotSupported,
        // #36
        MaxNumberEpsBearersReached,
        // #37
        PtiValueInvalid,
        // #38
        DeviceOriginatedProtocolError,
        // #39
        ApnIncompatibleActiveEpsContext,

        #endregion

        #region 3G error description

        /// <summary>
        /// Continues after the 4G block, so NoNetwork = 41 and NdisInternalError = 59. Appending
        /// after it keeps all existing values.
        /// </summary>
        NoNetwork,
        DeviceAlreadyDisconnected,
        DeviceAlreadyConnected,
        NoSim,
        SimInvalid,
        SimNotActivated,
        CouldntGetProvisionedContexts,
        DeviceBusy,
        DeviceRadioOff,
        MbnError,
        WindowsMemoryError,
        DeviceNotFound,
        DeviceCommunicationGone,
        MbnAlreadyConnected,
        MbnIconFileLocationInvalid,
        MobileBroadbandProfileNameInvalid,
        NoFreeProfile,
        ProfilePasswordInvalid,
        NdisInternalError

        #endregion

    }
}
