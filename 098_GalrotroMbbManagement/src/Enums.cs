/*
 * Enumerations shared across the namespace: public ones for SMS filtering, send progress, message
 * status and type, voice call state and voice class; internal ones naming events grouped by
 * source; and an unsigned error-code set. Only MbbSmsType and MbnError pin explicit integers,
 * while every other enum numbers its members from zero in declaration order, so reordering members
 * changes their stored values.
 */
namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Members run 0 to 5 in order, so default(MbbSmsMessageFilter) is ALL and an unset field
    /// selects every message.
    /// </summary>
    public enum MbbSmsMessageFilter
    {
        ALL,
        INDEX,
        NEW,
        OLD,
        SENT,
        DRAFT
    }

    /// <summary>
    /// Unknown is 0, so a freshly created value reads as Unknown until something assigns a real
    /// state.
    /// </summary>
    public enum MbbSmsSendStatus
    {
        Unknown,
        OK,
        InProgress,
        Error,
        ReadyToSend
    }

    /// <summary>
    /// NEW is 0 here but 2 in MbbSmsMessageFilter, so converting between these two enums must go by
    /// member name, not by integer value.
    /// </summary>
    public enum MbbSmsStatus
    {
        NEW,
        OLD,
        DRAFT,
        SENT
    }

    /// <summary>
    /// SMS_SUBMIT = 1 is declared after SMS_STATUS_REPORT = 2, so declaration order differs from
    /// numeric order. default(MbbSmsType) is 0, which is SMS_RECEIVED rather than Unknown, so
    /// Unknown only appears when assigned explicitly.
    /// </summary>
    public enum MbbSmsType
    {
        SMS_RECEIVED = 0,
        SMS_STATUS_REPORT = 2,
        SMS_SUBMIT = 1,
        EMS_RECEIVED = 64,
        EMS_SUBMIT = 65,
        Unknown = 66
    }

    /// <summary>
    /// None is 0 and serves as the default before any call state is set.
    /// </summary>
    public enum MbbVoiceCallState
    {
        None,
        InProgress,
        Hangup
    }

    /// <summary>
    /// None is 0 and is the default, distinct from NoVoice.
    /// </summary>
    public enum MbbVoiceClass
    {
        None,
        NoVoice,
        SeparateVoiceData,
        SimultaneousVoiceData
    }

    /// <summary>
    /// Internal, so this and the following event enums are visible only inside this assembly; each
    /// numbers its members from 0.
    /// </summary>
    internal enum MbnInterfaceEventType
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
        OnSubscriberInformationChange
    }

    internal enum MbnConnectionEventType
    {
        OnConnectionComplete,
        OnConnectionStateChanged,
        OnDisconnectComplete,
        OnVoiceCallStateChange,
        OnConnectionArrival,
        OnConnectionRemoval
    }

    internal enum MbnConnectionProfileEventType
    {
        OnConnectionProfileArrival,
        OnConnectionProfileRemoval
    }

    internal enum MbnRadioEventType
    {
        OnRadioStateChange,
        OnSetSoftwareRadioStateComplete
    }

    internal enum MbnRegistrationEventType
    {
        OnPacketServiceStateChange,
        OnRegisterModeAvailable,
        OnRegisterStateChange,
        OnSetRegisterModeComplete
    }

    internal enum MbnPinManagerEventType
    {
        OnGetPinStateComplete,
        OnPinListAvailable
    }

    internal enum MbnPinEventType
    {
        OnChangeComplete,
        OnDisableComplete,
        OnEnableComplete,
        OnEnterComplete,
        OnUnblockComplete
    }

    internal enum MbnSmsEventType
    {
        OnSetSmsConfigurationComplete,
        OnSmsConfigurationChange,
        OnSmsDeleteComplete,
        OnSmsNewClass0Message,
        OnSmsReadComplete,
        OnSmsSendComplete,
        OnSmsStatusChange
    }

    internal enum MbnVendorSpecificEventType
    {
        OnEventNotification,
        OnSetVendorSpecificComplete
    }

    internal enum MbnSignalEventType
    {
        OnSignalStateChanged
    }

    /// <summary>
    /// Backed by uint because most codes have the high bit set, so they exceed int.MaxValue;
    /// turning a signed 32-bit code into this type needs an unchecked conversion.
    /// </summary>
    public enum MbnError : uint
    {
        E_MBN_OK = 0,

        // SET/CONNECTION
        E_MBN_CONTEXT_NOT_ACTIVATED = 0x80548201, // 1
        E_MBN_BAD_SIM = 0x80548202, // 2
        E_MBN_DATA_CLASS_NOT_AVAILABLE = 0x80548203, // 3
        E_MBN_INVALID_ACCESS_STRING = 0x80548204, // 4
        E_MBN_MAX_ACTIVATED_CONTEXTS = 0x80548205, // 5
        E_MBN_PACKET_SVC_DETACHED = 0x80548206, // 6
        E_MBN_PROVIDER_NOT_VISIBLE = 0x80548207, // 7
        E_MBN_RADIO_POWER_OFF = 0x80548208, // 8
        E_MBN_SERVICE_NOT_ACTIVATED = 0x80548209, // 9
        E_MBN_SIM_NOT_INSERTED = 0x8054820A, // 10
        E_MBN_VOICE_CALL_IN_PROGRESS = 0x8054820B, // 11

        // QUERY
        E_MBN_INVALID_CACHE = 0x8054820C, // 12
        E_MBN_NOT_REGISTERED = 0x8054820D, // 13
        E_MBN_PROVIDERS_NOT_FOUND = 0x8054820E, // 14

        // PIN
        E_MBN_PIN_NOT_SUPPORTED = 0x8054820F, // 15
        E_MBN_PIN_REQUIRED = 0x80548210, // 16
        E_MBN_PIN_DISABLED = 0x80548211, // 17
        E_MBN_FAILURE = 0x80548212, // 18

        // Profile
        E_MBN_INVALID_PROFILE = 0x80548218, // 24
        E_MBN_DEFAULT_PROFILE_EXIST = 0x80548219, // 25

        // SMS Specific
        E_MBN_SMS_ENCODING_NOT_SUPPORTED = 0x80548220, // 32
        E_MBN_SMS_FILTER_NOT_SUPPORTED = 0x80548221, // 33
        E_MBN_SMS_INVALID_MEMORY_INDEX = 0x80548222, // 34
        E_MBN_SMS_LANG_NOT_SUPPORTED = 0x80548223, // 35
        E_MBN_SMS_MEMORY_FAILURE = 0x80548224, // 36
        E_MBN_SMS_NETWORK_TIMEOUT = 0x80548225, // 37
        E_MBN_SMS_UNKNOWN_SMSC_ADDRESS = 0x80548226, // 38
        E_MBN_SMS_FORMAT_NOT_SUPPORTED = 0x80548227, // 39
        E_MBN_SMS_OPERATION_NOT_ALLOWED = 0x80548228, // 40
        E_MBN_SMS_MEMORY_FULL = 0x80548229, // 41

        // Common error
        E_FAIL = 0x80004005,
        E_ACCESSDENIED = 0x80070005,
        ERROR_BUSY = 0x800700AA,
        E_PENDING = 0x8000000A,
        ERROR_READ_FAULT = 0x8007001E,

        // 1xEV-DO
        ERROR_SERVICE_NOT_ACTIVE = 0x80070426,

        // Profile specific
        ERROR_NOT_FOUND = 0x80070490
    }
}
