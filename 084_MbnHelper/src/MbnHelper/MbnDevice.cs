/*
 * Defines the enums, flag sets, logging interface and struct the helper uses to name mobile
 * broadband and MBIM states, capabilities, commands, event kinds and error codes. Explicit values
 * are fixed numbers, so changing one changes how that number is read or written wherever the enum
 * is cast to or from an integer. Enums marked Flags are combined with bitwise OR and tested with
 * AND. Enums without explicit values number their members from zero in declaration order, so
 * inserting or reordering a member shifts every later value.
 */
using System;
using System.Linq;
using System.Diagnostics;


namespace MbnHelper
{
    #region MbbApiEnums
    /// <summary>
    /// Unknown is 2, not 0, so default(DeviceServiceChannel) is IMbnDevServ rather than Unknown.
    /// </summary>
    enum DeviceServiceChannel
    {
        IMbnDevServ = 0,
        IMbnVendSpec = 1,
        Unknown = 2
    }

    /// <summary>
    /// Each message carries a System.Diagnostics.TraceLevel, so an implementation can filter or
    /// route by severity.
    /// </summary>
    interface IMbnHelperLogger
    {
        void Log(System.Diagnostics.TraceLevel level, string message);
    }

    /// <summary>
    /// Passed to IDeviceBehaviour.FilterOutUnavailablePrefs; Unknown is last with value 4, so
    /// default(Manufacturer) is Ericsson, not Unknown.
    /// </summary>
    public enum Manufacturer
    {
        Ericsson,
        Galvorio,
        Sierra,
        Zte,
        Unknown
    }//ManufacturerEnum


    /// <summary>
    /// Unknown is 0, so an unset field or default(MbnApiActivationState) reads as Unknown.
    /// </summary>
    enum MbnApiActivationState
    {
        Unknown = 0,
        None = 1,
        Activated = 2,
        Activating = 3,
        Deactivated = 4,
        Deactivating = 5
    }//MbnApiActivationState

    /// <summary>
    /// Bits combine: a value holding both Umts and Hsdpa is 0x04 | 0x08 = 0x0C. Unknown is 0, so
    /// HasFlag(Unknown) is true for every value; test for it with == instead.
    /// </summary>
    [Flags]
    enum MbnApiDataClass
    {
        Unknown = 0x00000000,
        Gprs = 0x00000001,
        Edge = 0x00000002,
        Umts = 0x00000004,
        Hsdpa = 0x00000008,
        Lte = 0x00000010,
        Hsupa = 0x00000020,
        OneXRtt = 0x00000040,
        OneXEvdo = 0x00000080,
        OneXEvdoReva = 0x00000100,
        OneXEvdv = 0x00000200,
        ThreeXRtt = 0x00000400,
        OneXEvdoRevb = 0x00000800,
        Umb = 0x00001000,
        Custom = 0x00002000,
        /// <summary>
        /// HspaPlus is the highest bit named; a value with any higher bit set has no name and
        /// prints as a number.
        /// </summary>
        HspaPlus = 0x00004000
    }//MbnApiDataClass

    enum MbnApiPinMode
    {
        Unknown = 0x00,
        Enabled = 0x1,
        Disabled = 0x2
    }//MbnApiPinMode

    enum MbnApiPinState
    {
        Unknown = 0x00,
        None = 0x1,
        Enter = 0x2,
        Unblock = 0x3,
    }
    
    enum MbnApiRadio
    {
        Unknown = 0,
        Off = 1,
        On = 2
    }//MbnApiRadio
    

    /// <summary>
    /// Unknown is 0 and the other states run from 1 to 8 in declaration order, so
    /// default(MbnApiReadyState) reads as Unknown.
    /// </summary>
    enum MbnApiReadyState
    {
        Unknown = 0,
        Off = 1,
        Initialized = 2,
        SimNotInserted = 3,
        BadSim = 4,
        Failure = 5,
        NotActivated = 6,
        DeviceLocked = 7,
        DeviceBlocked = 8
   }//MbnApiReadyState
    
    enum MbnApiRegisterState
    {
        Unknown = 0,
        None = 1,
        Deregistered = 2,
        Searching = 3,
        Home = 4,
        Roaming = 5,
        Partner = 6,
        Denied = 7
    }//MbnApiRegisterState

    /// <summary>
    /// Capabilities combine per direction and format, e.g. PDU_SEND | TEXT_SEND = 0x02 | 0x08 =
    /// 0x0A; NONE is 0 and must be tested with == NONE, since HasFlag(NONE) is always true.
    /// </summary>
    [Flags]
    internal enum MbbSmsCaps
    {
        NONE = 0x00000000,
        PDU_RECEIVE = 0x00000001,
        PDU_SEND = 0x00000002,
        TEXT_RECEIVE = 0x00000004,
        TEXT_SEND = 0x00000008,
    }

    /// <summary>
    /// No member is 0, so default(MbnApiProviderState) has no name and prints as 0. Home |
    /// Registered is 0x01 | 0x10 = 0x11.
    /// </summary>
    [Flags]
    enum MbnApiProviderState
    {
        Home = 0x00000001,
        Forbidden = 0x00000002,
        Preferred = 0x00000004,
        Visible = 0x00000008,
        Registered = 0x00000010,
    } //MbnApiProviderState

    enum MbbPinFormat
    {
        NONE = 0x00000000,
        NUMERIC = 0x00000001,
        ALPHANUMERIC = 0x00000002,
    }

    /// <summary>
    /// Values are implicit: None 0, Custom 1, PIN1 2, on through SubsidyLock 10; inserting a member
    /// shifts every later number.
    /// </summary>
    enum MbbPinType
    {
        None = 0,
        Custom,
        PIN1,
        PIN2,
        DeviceSIMPIN,
        DeviceFirstSIMPIN,
        NetworkPIN,
        NetworkSunsetPIN,
        SVCProviderPIN,
        CorporatePIN,
        SubsidyLock
    }

    enum MbbProfileAutoConnectSettings
    {
        Manual,
        Auto,
        Auto_Home
    }

    enum MbbRegisterMode
    {
        None,
        Automatic,
        Manual
    }

    enum MbbSecurityType
    {
        Unknown,
        None,
        Pap,
        Chap,
        MsChapV2
    }

    enum MbbVoiceCallState
    {
        None,
        InProgress,
        Hangup
    }

    enum MbbVoiceClass
    {
        None,
        NoVoice,
        SeparateVoiceData,
        SimultaneousVoiceData
    }

    enum MbbCellularClass
    {
        None,
        GSM,
        CDMA
    }

    [Flags]
    public enum MbbAvailableServices
    {
        Unknown,
        BasicConnect,
        Sms,
        Phonebook,
        Ussd,
        Auth,
        Stk

    }

    [Flags]
    enum MbbCtrlClass
    {
        NONE = 0x00000000,
        REG_MANUAL = 0x00000001,
        HW_RADIO_SWITCH = 0x00000002,
        CDMA_MOBILE_IP = 0x00000004,
        CDMA_SIMPLE_IP = 0x00000008,
        PROTECT_UNIQUEID = 0x00000010,
    }

    /// <summary>
    /// One bit per band class from 0x1 up to 0x20000, plus the top bit for the custom class, so
    /// several classes can be held at once.
    /// </summary>
    [Flags]
    enum MbbBandClass
    {
        BandClass_NONE = 0x00000000,
        BandClass_0 = 0x00000001,
        BandClass_I = 0x00000002,
        BandClass_II = 0x00000004,
        BandClass_III = 0x00000008,
        BandClass_IV = 0x00000010,
        BandClass_V = 0x00000020,
        BandClass_VI = 0x00000040,
        BandClass_VII = 0x00000080,
        BandClass_VIII = 0x00000100,
        BandClass_IX = 0x00000200,
        BandClass_X = 0x00000400,
        BandClass_XI = 0x00000800,
        BandClass_XII = 0x00001000,
        BandClass_XIII = 0x00002000,
        BandClass_XIV = 0x00004000,
        BandClass_XV = 0x00008000,
        BandClass_XVI = 0x00010000,
        BandClass_XVII = 0x00020000,
        /// <summary>
        /// 0x80000000 is a uint literal outside int range, so unchecked is needed for the cast; the
        /// result is int.MinValue, negative, yet still a single bit for bitwise tests.
        /// </summary>
        BandClass_CUSTOM = unchecked((int)0x80000000)
    }


    [Flags]
    internal enum MbbSmsFormat
    {
        NONE = 0x00000000,
        PDU = 0x00000001,
        TEXT = 0x00000002
    }

    /// <summary>
    /// Pairs storage status flags with a message index; being a struct, it is copied on assignment,
    /// so changing a copy leaves the original untouched.
    /// </summary>
    internal struct MbbSmsStorageStatusInfo
    {
        public MbbSmsStorageStatus status;
        public uint messageIndex;
    }

    /// <summary>
    /// Both conditions can hold together: MESSAGE_STORE_FULL | NEW_MESSAGE = 0x003.
    /// </summary>
    [Flags]
    internal enum MbbSmsStorageStatus
    {
        NONE = 0x000,
        MESSAGE_STORE_FULL = 0x001,
        NEW_MESSAGE = 0x002,
    }

    enum MbbSmsSendStatus
    {
        Unknown,
        OK,
        InProgress,
        Error,
        ReadyToSend
    }

    enum MbbSmsStatus
    {
        NEW,
        OLD,
        DRAFT,
        SENT
    }

    /// <summary>
    /// Implicit values run from ALL 0 to DRAFT 5 in declaration order.
    /// </summary>
    enum MbbSmsMessageFilter
    {
        ALL,
        INDEX,
        NEW,
        OLD,
        SENT,
        DRAFT
    }


    /// <summary>
    /// MbimNoCid takes 0, so default(MbimPbCommands) is MbimNoCid; the other commands are numbered
    /// 1 to 4.
    /// </summary>
    enum MbimPbCommands
    {
        MbimNoCid = 0,
        MbimCidPhonebookConfiguration = 1,
        MbimCidPhonebookRead = 2,
        MbimCidPhonebookDelete = 3,
        MbimCidPhonebookWrite = 4
    }

    enum MbimPhonebookFlag
    {
        MbimPhonebookFlagAll = 0,
        MbimPhonebookFlagIndex = 1
    }

    enum MbimPhonebookState
    {
        MbimPhonebookNotInitialised = 0,
        MbimPhonebookInitialised = 1
    }

    enum MbimPhonebookWriteFlag
    {
        MbimPhonebookFlagSaveUnused = 0,
        MbimPhonebookFlagSaveIndex = 1
    }

    /// <summary>
    /// Codes run without gaps from 0 to 36, then restart at 100 for the SMS codes, so a value from
    /// 37 to 99 has no name and prints as a number.
    /// </summary>
    enum MbimStatusCodes
    {
        Success = 0,
        Busy = 1,
        Failure = 2,
        SimNotInserted = 3,
        BadSim = 4,
        PinRequired = 5,
        PinDisabled = 6,
        NotRegistered = 7,
        ProvidersNotFound = 8,
        NoDeviceSupport = 9,
        ProviderNotVisible = 10,
        DataClassNotAvailable = 11,
        PacketServiceDetached = 12,
        MaxActivatedContext = 13,
        NotInitialised = 14,
        VoiceCallInProgress = 15,
        ContextNotActivated = 16,
        ServiceNotActivated = 17,
        InvalidAccessString = 18,
        InvalidUserNamePwd = 19,
        RadioPowerOff = 20,
        InvalidParameters = 21,
        ReadFailure = 22,
        WriteFailure = 23,
        NoPhonebook = 24,
        StkBusy = 25,
        OperationNotAllowed = 26,
        InvalidMemoryIndex = 27,
        FilterNotSupported = 28,
        MemoryFailure = 29,
        MemoryFull = 30,
        ParameterTooLong = 31,
        DsInstanceLimit = 32,
        InvalidDeviceServiceOperation = 33,
        AuthIncorrectAutn = 34,
        AuthSyncFailure = 35,
        AuthAmfNotSet = 36,
        SmsUnknownSmscAddress = 100,
        SmsNetworkTimeout = 101,
        SmsLangNotSupported = 102,
        SmsEncodingNotSupported = 103,
        SmsFormatNotSupported = 104
    }

    enum MbimStkCommandCode
    {
        Pak = 1,
        TerminalResponse = 2,
        Envelope = 3
    }

    /// <summary>
    /// Backed by byte, so each value occupies one byte; the eight members fill 0x00 to 0x07.
    /// </summary>
    enum MbimStkPacProfile : byte
    {
        NotHandledByFunctionCannotBeHandledByHost = 0x00,
        NotHandledByFunctionMayBeHandledByHost = 0x01,
        HandledByFunctionOnlyTransparentToHost = 0x02,
        HandledByFunctionNotificationToHostPossible = 0x03,
        HandledByFunctionNotificationsToHostEnabled = 0x04,
        HandledByFunctionCanBeOverriddenByHost = 0x05,
        HandledByHostFunctionNotAbleToHandle = 0x06,
        HandledByHostFunctionAbleToHandle = 0x07
    }

    enum MbimStkPacType
    {
        ProactiveCommand = 0,
        Notification = 1
    }

    /// <summary>
    /// Values fall into groups by high nibble (0x0_, 0x1_, 0x2_ and so on); gaps such as 0x06 to
    /// 0x0F have no name, and EndOfProactiveSession stands alone at 0x81.
    /// </summary>
    enum MbimStkProactiveCommand
    {
        Refresh = 0x01,
        MoreTime = 0x02,
        PollInterval = 0x03,
        PollingOff = 0x04,
        SetUpEventList = 0x05,
        SetUpCall = 0x10,
        SendSs = 0x11,
        SendUssd = 0x12,
        SendShortMessage = 0x13,
        SendDtmf = 0x14,
        LaunchBrowser = 0x15,
        LocationRequest = 0x16,
        PlayTone = 0x20,
        DisplayText = 0x21,
        GetInkey = 0x22,
        GetInput = 0x23,
        SelectItem = 0x24,
        SetUpMenu = 0x25,
        ProvideLocalInformation = 0x26,
        TimerManagement = 0x27,
        SetUpIdleModeText = 0x28,
        PerformCardApdu = 0x30,
        PowerOnCard = 0x31,
        PowerOffCard = 0x32,
        GetReaderStatus = 0x33,
        RunAtCommand = 0x34,
        LanguageNotification = 0x35,
        OpenChannel = 0x40,
        CloseChannel = 0x41,
        ReceiveData = 0x42,
        SendData = 0x43,
        GetChannelStatus = 0x44,
        ServiceSearch = 0x45,
        GetServiceInformation = 0x46,
        DeclareService = 0x47,
        SetFrames = 0x50,
        GetFramesStatus = 0x51,
        RetrieveMultimediaMessage = 0x60,
        SubmitMultimediaMessage = 0x61,
        DisplayMultimediaMessage = 0x62,
        Activate = 0x70,
        EndOfProactiveSession = 0x81
    }


    /// <summary>
    /// Implicit values from 0 in declaration order; the event-type enums that follow work the same
    /// way, so reordering their members changes their numbers.
    /// </summary>
    enum MbnConnectionEventType
    {
        OnConnectionComplete,
        OnConnectionStateChanged,
        OnDisconnectComplete,
        OnVoiceCallStateChange,
        OnConnectionArrival,
        OnConnectionRemoval
    }

    enum MbnConnectionProfileEventType
    {
        OnConnectionProfileArrival,
        OnConnectionProfileRemoval
    }

    /// <summary>
    /// Unknown comes first here, so default(MbnDevServicesEventType) is Unknown.
    /// </summary>
    enum MbnDevServicesEventType
    {
        Unknown,
        OnReadEntries,
        OnWriteEntries,
        OnDeleteEntries,
        OnQueryPbConfiguration,
        OnCloseCommandSessionComplete,
        OnCloseDataSessionComplete,
        OnEventNotification,
        OnInterfaceStateChange,
        OnOpenCommandSessionComplete,
        OnOpenDataSessionComplete,
        OnQueryCommandComplete,
        OnQuerySupportedCommandsComplete,
        OnReadData,
        OnSetCommandComplete,
        OnWriteDataComplete,
    }

    enum MbnInterfaceEventType
    {
        OnInterfaceArrival,
        OnInterfaceRemoval,
        OnEmergencyModeChange,
        OnHomeProviderAvailable,
        OnInterfaceCapabilityAvailable,
        OnPreferredProvidersChange,
        OnReadyStateChange,
        OnScanNetworkComplete,
        OnSetPreferredProvidersComplete,
        OnSubscriberInformationChange,
    }

    enum MbnPinEventType
    {
        OnChangeComplete,
        OnDisableComplete,
        OnEnableComplete,
        OnEnterComplete,
        OnUnblockComplete,
    }

    enum MbnPinManagerEventType
    {
        OnGetPinStateComplete,
        OnPinListAvailable,
    }

    enum MbnRadioEventType
    {
        OnRadioStateChange,
        OnSetSoftwareRadioStateComplete,
    }

    enum MbnRegistrationEventType
    {
        OnPacketServiceStateChange,
        OnRegisterModeAvailable,
        OnRegisterStateChange,
        OnSetRegisterModeComplete
    }

    enum MbnSignalEventType
    {
        OnSignalStateChanged
    }

    /// <summary>
    /// Unknown is last here with value 7, so default(MbnSmsEventType) is
    /// OnSetSmsConfigurationComplete, unlike MbnDevServicesEventType, where Unknown is 0.
    /// </summary>
    enum MbnSmsEventType
    {
        OnSetSmsConfigurationComplete,
        OnSmsConfigurationChange,
        OnSmsDeleteComplete,
        OnSmsNewClass0Message,
        OnSmsReadComplete,
        OnSmsSendComplete,
        OnSmsStatusChange,
        Unknown,
    }

    enum MbnVendorSpecificEventType
    {
        OnEventNotification,
        OnSetVendorSpecificComplete
    }

    /// <summary>
    /// Backed by uint, so codes with the top bit set, such as 0x80548201, fit without unchecked
    /// casts; an int HRESULT must be converted first, e.g. (MbnError)unchecked((uint)hr).
    /// </summary>
    enum MbnError : uint
    {
        E_MBN_OK                            = 0x00000000,
        E_MBN_CONTEXT_NOT_ACTIVATED         = 0x80548201,
        E_MBN_BAD_SIM                       = 0x80548202,
        E_MBN_DATA_CLASS_NOT_AVAILABLE      = 0x80548203,
        E_MBN_INVALID_ACCESS_STRING         = 0x80548204,
        E_MBN_MAX_ACTIVATED_CONTEXTS        = 0x80548205,
        E_MBN_PACKET_SVC_DETACHED           = 0x80548206,
        E_MBN_PROVIDER_NOT_VISIBLE          = 0x80548207,
        E_MBN_RADIO_POWER_OFF               = 0x80548208,
        E_MBN_SERVICE_NOT_ACTIVATED         = 0x80548209,
        E_MBN_SIM_NOT_INSERTED              = 0x8054820A,
        E_MBN_VOICE_CALL_IN_PROGRESS        = 0x8054820B,
        E_MBN_INVALID_CACHE                 = 0x8054820C,
        E_MBN_NOT_REGISTERED                = 0x8054820D,
        E_MBN_PROVIDERS_NOT_FOUND           = 0x8054820E,
        E_MBN_PIN_NOT_SUPPORTED             = 0x8054820F,
        E_MBN_PIN_REQUIRED                  = 0x80548210,
        E_MBN_PIN_DISABLED                  = 0x80548211,
        E_MBN_FAILURE                       = 0x80548212,
        /// <summary>
        /// Values jump from 0x80548212 to 0x80548218; codes in between have no name here and print
        /// as numbers.
        /// </summary>
        E_MBN_INVALID_PROFILE               = 0x80548218,
        E_MBN_DEFAULT_PROFILE_EXIST         = 0x80548219,
        E_MBN_SMS_ENCODING_NOT_SUPPORTED    = 0x80548220,
        E_MBN_SMS_FILTER_NOT_SUPPORTED      = 0x80548221,
        E_MBN_SMS_INVALID_MEMORY_INDEX      = 0x80548222,
        E_MBN_SMS_LANG_NOT_SUPPORTED        = 0x80548223,
        E_MBN_SMS_MEMORY_FAILURE            = 0x80548224,
        E_MBN_SMS_NETWORK_TIMEOUT           = 0x80548225,
        E_MBN_SMS_UNKNOWN_SMSC_ADDRESS      = 0x80548226,
        E_MBN_SMS_FORMAT_NOT_SUPPORTED      = 0x80548227,
        E_MBN_SMS_OPERATION_NOT_ALLOWED     = 0x80548228,
        E_MBN_SMS_MEMORY_FULL               = 0x80548229,

        // copied from winerror.h

        E_FAIL = 0x80004005,
        /// <summary>
        /// The 0x8007 prefix marks a Win32 error code wrapped as an HRESULT, with the Win32 code
        /// held in the low 16 bits.
        /// </summary>
        E_ACCESSDENIED = 0x80070005,
        ERROR_BUSY = 0x800700AA,
        /// <summary>
        /// Because ERROR_NOT_AVAILABLE shares this value, ToString on 0x8000000A may return either
        /// name; compare values, not names.
        /// </summary>
        E_PENDING = 0x8000000A,
        E_DEVICE_NOT_READY = 0x80070015,

        ERROR_READ_FAULT = 0x8007001e,
        ERROR_SERVICE_NOT_ACTIVE = 0x80070426,
        ERROR_NOT_FOUND = 0x80070490,

        // Same value as E_PENDING
        ERROR_NOT_AVAILABLE = 0x8000000A, 

    }



    #endregion MbbApiEnums
}
