namespace Galrotro.Data
{
    /// <summary>
    /// This enumeration is used for executing USSD requests.
    /// </summary>
    public enum UssdResultCode
    {
        /// <summary>
        /// USSD request was completed successfully.
        /// </summary>
        NoActionRequired = 0,

        /// <summary>
        /// Mobile device requests additional user action for USSD message.
        /// </summary>
        ActionRequired = 1,

        /// <summary>
        /// Ussd session terminated by device or by Galrotro network.
        /// A timeout of the network or of the mobile device can be the reason.
        /// After this code no USSD request should be initiated! The Galrotro WWAN connection may be lost!
        /// </summary>
        Terminated = 2,

        /// <summary>
        /// Another local mobile device client is active.
        /// </summary>
        OtherLocalClient = 3,

        /// <summary>
        /// Operation not supported by mobile device.
        /// It is not possible to execute a subscribe/unsubscribe. Subscription is done
        /// via server-side profile!
        /// </summary>
        OperationNotSupported = 4,

        /// <summary>
        /// Network timeout occurred. Please reexecute the request.
        /// </summary>
        NetworkTimeout = 5,

        /// <summary>
        /// Internal device timeout occurred. Please reexecute the request.
        /// </summary>
        InternalTimeout = 10,

        /// <summary>
        /// Device exited abnormally, a user reset has been initiated, or device is not present anymore.
        /// Please reexecute the request.
        /// Successfully reexecuting a request will re-enable the connection.
        /// </summary>
        DeviceGone = 11,

        /// <summary>
        /// Failed to execute USSD function.
        /// Invalid request syntax has been used". Please check! 
        /// </summary>
        InvalidCommand = 12,

        /// <summary>
        /// Names the Platform classes use for the values above.
        /// </summary>
        USSD_RESPONSE_COMMAND_IN_PROGRESS = InternalTimeout,
        UssdSessionTerminatonTimeout = InternalTimeout,

        // Names the core uses
        Ok = NoActionRequired,
        SimToolkit = ActionRequired,
        TerminatedByNetwork = Terminated,
        OtherClientResponse = OtherLocalClient,
        UssdCommandsNotSupported = OperationNotSupported,
        Timeout = InternalTimeout,
        InvalidUssdCommand = InvalidCommand,

        // Names the API (018's VMCAPI) uses
        NA = -1,

        // Names the plug-ins use (115's USSD dialog)
        Success = NoActionRequired,
        UserActionRequired = ActionRequired,
        Failure = 13,
        UserResponded = 14,
        CancelUssdSession = 15,
        NumericCommandRequired = 16,
        AlphanumericCommandRequired = 17,

        // Names the data-bundle plug-in (053) uses
        UssdSentSuccessful = ActionRequired,
        UnexpectedUssd = ActionRequired,
        Transaction = ActionRequired,
        OK = NoActionRequired,
        UserCancelled = CancelUssdSession,
        CANCELLED = CancelUssdSession,
        UserExit = CancelUssdSession,
        NetworkIssue = Terminated,
        EXC_CANCEL = Terminated,
        HappyFlowOutOfSequence = OtherLocalClient,
        EXC_PREVIOUS_NOT_COMPLETE = OtherLocalClient,
        UnkownOrNullError = Failure,
        UssdError = Failure,
        EXC_PROBLEM_2 = Failure,
        InvalidNumber = InvalidCommand,
        INVALID = InvalidCommand,
        UserError = InvalidCommand,
        SendingFailed = DeviceGone,
        IOEXCEPTION = DeviceGone,
        PluginTimeOut = InternalTimeout,
        TIMEOUT = InternalTimeout,
        InactivityTimeout = InternalTimeout,
        NotReachable = NetworkTimeout,
        EXC_PROBLEM_3 = OperationNotSupported,
        ProfileBarred = OperationNotSupported,
        UrlHostNotFound = 18,
        UnknownLanguage = 19,
        LanguageAlreadyProcessed = 20,
    }
}
