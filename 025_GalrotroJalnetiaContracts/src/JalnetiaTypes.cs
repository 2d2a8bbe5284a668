/*
 * Defines the enumerations shared by the device, network, SIM, SMS, location and SIM toolkit
 * contracts. Plain enums number members from zero by position, so the first member is the default
 * value. [Flags] enums give each nonzero member its own bit, so values combine with bitwise OR and
 * are tested with bitwise AND.
 */
using System;

namespace Galrotro.Jalnetia.Contracts
{

    /// <summary>
    /// Unknown = 0 is the default, so a status that was never set reads as Unknown.
    /// </summary>
    public enum JalnetiaDeviceStatus
    {
        Unknown = 0,
        NotReady,
        HwDisabled,
        SwDisabled,
        Active,
        Restricted
    }

    public enum JalnetiaDeviceConnectivity
    {
        Unknown,
        Ras,
        LegacyNdis,
        MbnNdis,
        RNdis
    }

    public enum JalnetiaOperatorSelectionMode
    {
        Unknown,
        Automatic,
        Manual
    }

    public enum JalnetiaSimStatus
    {
        Unknown,
        PinRequired,
        PukRequired,
        SimBlocked,
        Accessible,
        DeviceLocked
    }

    /// <summary>
    /// Has no zero member, so 0 matches no name. Statuses combine, e.g. StorageFull |
    /// NewMessageAvailable = 0x000C.
    /// </summary>
    [Flags]
    public enum JalnetiaSmsStatus
    {
        NotSupported = 0x0001,
        NoMessage = 0x0002,
        StorageFull = 0x0004,
        NewMessageAvailable = 0x0008
    }

    [Flags]
    public enum JalnetiaSmsStorage
    {
        /// <summary>
        /// This member is zero, so HasFlag(NotSupported) is true for any value; test it by equality
        /// instead.
        /// </summary>
        NotSupported = 0x0000,
        Sim = 0x0001,
        Device = 0x0002,
        PlainText = 0x0004
    }

    /// <summary>
    /// Not a flags enum, so a selector picks one category, from None = 0 through Draft = 5.
    /// </summary>
    public enum JalnetiaSmsAttribute
    {
        None = 0,
        All,
        New,
        Old,
        Sent,
        Draft
    }

    /// <summary>
    /// Each technology has its own bit, e.g. Gsm | Gprs | Edge = 0x0007; LteCat5 = 0x4000 is the
    /// highest.
    /// </summary>
    [Flags]
    public enum JalnetiaRadioAccessTechnology
    {
        None = 0,
        Gsm = 0x00000001,
        Gprs = 0x00000002,
        Edge = 0x00000004,
        G3 = 0x00000008,
        Hspa = 0x00000010,
        Hsdpa = 0x00000020,
        Hsupa = 0x00000040,
        HspaPlus = 0x00000080,
        HspaPlusMimo = 0x00000100,
        HspaPlusDc = 0x00000200,
        LteCat1 = 0x00000400,
        LteCat2 = 0x00000800,
        LteCat3 = 0x00001000,
        LteCat4 = 0x00002000,
        LteCat5 = 0x00004000,
    }

    /// <summary>
    /// Unknown and NotSupported are bits rather than zero, so
    /// default(JalnetiaRadioAccessPreference) is 0 and has no name. Combined values such as
    /// G3Preferred | G4Preferred = 0x0120 can be held in SupportedRadioAccessPreferences.
    /// </summary>
    [Flags]
    public enum JalnetiaRadioAccessPreference
    {
        Unknown = 0x00000001,
        NotSupported = 0x00000002,
        GprsOnly = 0x00000004,
        GprsPreferred = 0x00000008,
        G3Only = 0x00000010,
        G3Preferred = 0x00000020,
        G4G3Only = 0x00000040,
        G4Only = 0x00000080,
        G4Preferred = 0x00000100,
        Automatic = 0x00000200
    }

    public enum JalnetiaNetworkRegistrationStatus
    {
        Unknown = 0,
        NotSearching,
        Searching,
        Denied,
        Registered
    }

    public enum JalnetiaNetworkStatus
    {
        Unknown = 0,
        Current,
        Available,
        NotAllowed,
        Locked
    }

    public enum JalnetiaConnectionState
    {
        Unknown = 0,
        Connected,
        Disconnected,
        Connecting,
        Disconnecting
    }

    /// <summary>
    /// Off = 0, so a GPS state that was never set reads as Off.
    /// </summary>
    public enum JalnetiaGpsState
    {
        Off = 0,
        OnNoFix,
        OnFix,
        OnNotResponding
    }

    /// <summary>
    /// None = 0 means no authentication bits are set; Pap | Chap = 0x0005 combines two methods.
    /// </summary>
    [Flags]
    public enum JalnetiaSecurity
    {
        None = 0,
        Pap = 0x00000001,
        Spap = 0x00000002,
        Chap = 0x00000004,
        Mschap = 0x00000008,
        Mschapv2 = 0x00000010
    }

    /// <summary>
    /// Has no zero member; Sim | Device = 0x0003 selects both storages, as in the ReadEntries
    /// example.
    /// </summary>
    [Flags]
    public enum JalnetiaPhonebookStorage
    {
        Sim = 0x00000001,
        Device = 0x00000002
    }

    /// <summary>
    /// No explicit values, so StartUpInProgressBeforDownload = 0 is the default and Unknown is 4,
    /// not 0.
    /// </summary>
    public enum JalnetiaSimToolStatus
    {
        StartUpInProgressBeforDownload,
        ReadyForProfileDownload,
        StartUpInProgressAfterDownload,
        Active,
        Unknown
    }

    public enum JalnetiaSimToolActivateAction
    {
        InformationOnly,
        EnableAndUseAutoProfile,
        DownloadMobileTeminationProfile,
        DownloadMergedAndEnable
    }

    /// <summary>
    /// Positional values run from TerminalEquipement = 0 to ConflictIndication = 6, and reordering
    /// changes them.
    /// </summary>
    public enum JalnetiaSimToolProfileStorage
    {
        TerminalEquipement,
        MobileTermination,
        DefaultalvoZoTermination,
        CurrentActive,
        SimAvailableServices,
        MobileTerminationOnly,
        ConflictIndication
    }

    /// <summary>
    /// Needs the long base type because SetFrame = 0x80000000 and later values exceed the int
    /// range; Activate is bit 36.
    /// </summary>
    [Flags]
    public enum JalnetiaSimToolCommandType : long
    {
        None = 0,
        SetupMenu = 0x0000000000000001,
        DisplayText = 0x0000000000000002,
        GetInKey = 0x0000000000000004,
        GetInput = 0x0000000000000008,
        SetupCall = 0x0000000000000010,
        SelectItem = 0x0000000000000020,
        SetupEventList = 0x0000000000000040,
        SetupIdleModeText = 0x0000000000000080,
        Refresh = 0x0000000000000100,
        MoreTime = 0x0000000000000200,
        PollInterval = 0x0000000000000400,
        PollingOff = 0x0000000000000800,
        SendDtmf = 0x0000000000001000,
        LaunchBrowser = 0x0000000000002000,
        PlayTone = 0x0000000000004000,
        ProvideLocalInfo = 0x0000000000008000,
        TimerManagement = 0x0000000000010000,
        RunAtCommand = 0x0000000000020000,
        LangNotification = 0x0000000000040000,
        PerformCardApdu = 0x0000000000080000,
        PowerOnCard = 0x0000000000100000,
        PowerOffCard = 0x0000000000200000,
        GetReaderStatus = 0x0000000000400000,
        OpenChannel = 0x0000000000800000,
        CloseChannel = 0x0000000001000000,
        ReceiveData = 0x0000000002000000,
        SendData = 0x0000000004000000,
        GetChannelStatus = 0x0000000008000000,
        ServiceSearch = 0x0000000010000000,
        GetServiceInfo = 0x0000000020000000,
        DeclareService = 0x0000000040000000,
        SetFrame = 0x0000000080000000,
        GetFrameStatus = 0x0000000100000000,
        RetrieveMm = 0x0000000200000000,
        SubmitMm = 0x0000000400000000,
        DisplayMm = 0x0000000800000000,
        Activate = 0x0000001000000000
    }
}
