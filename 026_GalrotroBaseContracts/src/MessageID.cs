using System;
namespace Galrotro.Base.Contracts
{
    #region Documentation
    /// <summary>
    /// Defines the unique Int32 value for all messages in the resources.
    /// Each locale-specific resource retrieved from the resource file must 
    /// have a unique value hardcoded here in MessageID.
    /// When adding a nw entry, always increment this enum, also increment the other 
    /// resource file: GalrotroMC_Base/Resources/GalrotroMC.resx.
    /// </summary>
    #endregion Documentation
    public enum MessageID
    {
        /// <summary>
        /// Value 0 is reserved for the resource identifier itself, so real messages start at 1.
        /// </summary>
        ResourceID=0,   // Special entry that matches the ResourceID.
        /// <summary>
        /// Members after ResourceID take implicit sequential values, so each message's number
        /// depends on its position.
        /// </summary>
        InternalException,
        FileDoesNotExist,
        XmlFileError,
        SerializeError,
        DeserializeError,
        DataAcessorCTOR,
        NoSimAvailable,
        StartalvoZoConnect,
        RasVpnError,
        WanSdkError,
        WanConnectFailureError,
        UsageWWANThresholdMinutes,
        RemotingException,
        SendSmsError,
        ContactExportError,
        ContactExportLimits,
        ContactSynchronizeError,
        RasError,
        CouldNotCampOnSelectedOperator,
        CouldNotViewAvailableMobileNetworks,
        NonASCII,
        ViewAvailableMobilesCanceled,
        SmsError,
        CouldNotSetNetworkPreference,
        FileWriteError,
        FileReadError,
        CommaSeparatedFile,
        GuestAccount,
        FastUserSwitch,
        DisableMobileDevice,
        EnableMobileDevice,
        DisableMobileDeviceError,
        EnableMobileDeviceError,
        PrepayBalanceCheck,
        NoSpaceOnSIM,
        PrepayBalanceCheckError,
        CustomProgNotFound,
        RestartToTakeEffect,
        PhonebookNameLengthError,
        PhonebookNumberLengthError,
        MorePhonebookNameLengthError,
        MorePhonebookNumberLengthError,
        UltraCardDetectedOnHibernate,
        UltraCardSwitchSMS,
        /// <summary>
        /// These four messages are only used by the connect service, but they still occupy numbers
        /// in the shared sequence.
        /// </summary>
        OnExitAsService, //USED ONLY IN GALROTRO CONNECT SERVICE
        OnExitAsNormal, //USED ONLY IN GALROTRO CONNECT SERVICE
        OnExitCompletely, //USED ONLY IN GALROTRO CONNECT SERVICE
        UltraCardDetected, //USED ONLY IN GALROTRO CONNECT SERVICE
        PrepayTopupSyntaxError,
        PrepayTopupOK,
        PrepayTopupError,
        PrepayTopupCanceled,
        PrepayTopupTimeout,
        AccountChangedRestart,
        AccountTypeChanged,
        SendStartalvoZoConnect,
        WISPrAuthenticationFailure,
        IncomingSMSerror,
        OwnNumberTimeout,
        NoNetworkConnection,
        NoSMS,
        NoOpenMobileConnection,
        UsageWWANThresholdHours,
        UsageWWANLimitMinutes,
        UsageWWANLimitHours,
        UsageWLANThresholdMinutes,
        UsageWLANThresholdHours,
        /// <summary>
        /// Inserting or removing a member anywhere shifts every later value and breaks its pairing
        /// with the resource file entries.
        /// </summary>
        Net20SP1, //USED ONLY IN GALROTRO CONNECT SERVICE
        DeleteSettings,
        UsageWLANLimitMinutes,
        UsageWLANLimitHours,
        DialUpInvalidName,
        DialUpAlreadyExists,
        VpnReconnectNotPossible,
        VpnConnectionInProgress,
        VpnIsAllreadyConnected,
        VpnConnectionFailed,
        UnsolicitedUssd,
        LimitReachedPreventConnection,
        LimitReachedCloseConnection,
        SimNotRecognised,
        IncomingUssdError,
        NoConnectionConnect,
        NoConnectionConnectNotPoss,
        NoMobileNetwork,
        HomeZonePromptString,
        RestrictedStateMessage, 
        UsageWWANLimitMB,
        UsageWWANLimitGB,
        UsageWWANThresholdMB,
        UsageWWANThresholdGB,
        UsageWLANLimitMB,
        UsageWLANLimitGB,
        UsageWLANThresholdMB,
        UsageWLANThresholdGB,
        AccountChangedByNetworkRestart,
        ActivateForSmsError,
        NoConnectionToUpdateServer,
        NoConnectionWalledGarden,
        WanConnectFailureApnInvalid,
        VpnIsAlreadyRunning,
        WiFiServiceNotRunning,
        WiFiServiceNotAvailable,
        /// <summary>
        /// Add new messages only after this last member, with a matching resource file entry, so
        /// existing numbers stay stable.
        /// </summary>
        CiscoVpnClientNotAvailable,
        sm23,
        MsgEUssdPostMessageError,
        MACEngineInternalError,
        FileMissing,
        AttributeNetworkNotAvailable,
        PluginInvokeAttributeAnyFailed,
        PluginInvokeAttributeSMSFailed,
        PluginInvokeAttributeWWANFailed,
        File_notFound,
        InternalSystemError,
        ErrorInFile,
        BalanceCheckError,
        BalarceCheckPopup,
        CheckingBalance,
        RechargeRejected,
        UnableToFetchData,
        VoucherEnteredSuccessfuly,
        VoucherFailedToBeEnteredClickOnTheLinkBelowToSubmitTheDetailsAgain,
        UsageW0,
        UsageW1,
        UsageW2,
        UsageW3,
        UsageW4,
        UsageW5,
        UsageW6,
        UsageW7,
        UsageW8,
        UsageW9,
        UsageW10,
        UsageW11,
        UsageW12,
        UsageW13,
        UsageW14,
        UsageW15,

        // Names the core and the GUI use (own values: messages are looked up by name)
        TSCM_GW_MSG_REQUEST_FAILED,
        NetworkSaveError,
        TSCM_GW_MSG_CONN_ERROR_ON_CONNECT,
        TMM_ERROR_ON_CONNECT,
        TMM_JALNETIA_ERROR_ON_DISCONNECT,
        TSCM_GW_MSG_OWN_NUMBER_TIMEOUT,
        TSCM_GW_MSG_ACTIVATE_FOR_SMS,
        SelectingOperatorFailed,
        Message4_20_AvailableNetworksCannotBeQueried,
        DeviceEnabledSuccess,
        DeviceDisabledSuccess,
        DeviceEnabledError,
        DeviceDisabledError,
        Unsolicited,
        ContactImportExportError,

        // Names the GUI views use
        PleaseRestartApplicationToChangeTheMarketSegment,
        RestartApplicationDueLanguageChange,

        // Names the application host uses (own values)
        Authentication,
        ConnectionTerminated,
        DataUsageExceededMessage,
        HotspotName,
        MisaliaConfirmClose,
        MisaliaConfirmCloseAndUnset,
        MisaliaConfirmCloseNoUnsetting,
        MisaliaConfirmCloseUcStill,
        MisaliaInformUltracardOn,
        MisaliaMinimizeInSystray,
        SignalLost,
        UnapprovedRoamingNetwork,

        // Names the shortcut model (057) uses (own values)
        MessageInformationMobileConnectTextboxFailedConfigVariable,
        MessageInformationMobileConnectTextboxMobileConnectConnectionFailed,
        MessageInformationMobileConnectTextboxFailedDirectIpConfiguration,
        MessageInformationMobileConnectTextboxMobileConnectLaunchSettingFailed,
        MessageInformationMobileConnectTextboxMobileConnectFailed,
        MessageInformationMobileConnectTextboxBrandingFailed,
        MessageInformationMustClosePulseSecure,

        // Names the API (018's VMCAPI) uses
        ERR_MISALIA_START_NOT_EXISTS = FileDoesNotExist,

        // Names the application host uses
        MsgNoSimPresent = NoSimAvailable,
        SmsMessageBox_SimNoSpace = NoSpaceOnSIM,
        IDS_CONNECTION_FAILED_UC_SMS_BROADBAND = UltraCardSwitchSMS,
        IDS_CONNECTION_FAILED_COULD_NOT_CAMP_ON = CouldNotCampOnSelectedOperator,
        IDS_CHECK_AUTOMATIC_AUTHENTICATION = UnsolicitedUssd,

        // Names the main program (063's StartUp) uses
        M28 = GuestAccount,
        M29 = FastUserSwitch,

        // Names the GUI models (006, 028, 047) use
        ConnectalvoZoNetworkNotAvailable = NoMobileNetwork,
        ConnectServiceError = NoConnectionConnectNotPoss,
        ConnectionRequest = NoConnectionConnect,
        ConnectionNotPossibleAskConfirmation = WiFiServiceNotRunning,
        ConnectionRequestWifiDisabled = WiFiServiceNotAvailable,
        NoGalrotroSim = SimNotRecognised,
        DeviceInRestrictedState = RestrictedStateMessage,
        ProgressViewCancelTimeout = ViewAvailableMobilesCanceled,

        // Names the dial-up view (015) uses
        DILIALUP_DELETE_PROFILE = DeleteSettings,
        DIALUP_MODEM_ERROR1 = DialUpAlreadyExists,
        DIALUP_MODEM_ERROR = DialUpInvalidName,

        // Names the plug-ins use (own values: messages are looked up by name)
        SuspensionConnection = 1000,
        OnlineNotPossible,
        BGStatusChanged,
        BGComplete,
        MisaliaIsDisconnected,
    }
}
