using System;

namespace Galrotro.Data
{
    /// <summary>
    /// The values are powers of two but the enum has no Flags attribute, so combined values print
    /// as plain numbers.
    /// </summary>
    [Serializable]
    public enum ContactsOption
    {
        Unknown = 0x0,
        SIM = 0x1,
        Device = 0x2,
        QUALALIA = 0x4,

        // Names the core uses
        SDKToSim = SIM,
        SDKToDevice = Device,
        SDKToSmsDatabase = QUALALIA,

        // Names the API (018's VMCAPI) uses
        Sim = SIM,
        ReadAll = SIM | Device | QUALALIA,
    }

    /// <summary>
    /// Enum to specify which /SMS to delete
    /// </summary>
    [Serializable, Flags()]
    public enum RemoveSmsOption
    {
        /// <summary>
        /// AlreadyRead combines with a storage location, for example SIM | AlreadyRead = 0x11.
        /// </summary>
        Unknown = 0x0,
        SIM = 0x1,
        Device = 0x2,
        AlreadyRead = 0x10,

        // Names the API (018's VMCAPI) uses
        All = SIM | Device,
        OutboxOnly = 0x20,

        // Names the application host uses
        CompleteSimOnly = SIM,
    }


    /// <summary>
    /// Values are powers of two without the Flags attribute; each device holds a single value.
    /// </summary>
    [Serializable]
    public enum DeviceType
    {
        None = 0,
        PCdatacard = 1,
        MobilePhone = 2,
        Embedded = 4,
        Wlan = 8,
        Modem = 16,
        ISDN = 32,
        DialUp = 64,

        /// <summary>
        /// Names the reporting uses for the same values.
        /// </summary>
        Type3G = PCdatacard,
        TypeCDMA = Embedded,

        // Names the core uses (External and Serial: the data card; Wireless: the embedded module)
        External = PCdatacard,
        Serial = PCdatacard,
        Mobile = MobilePhone,
        Wireless = Embedded,
    }

    [Serializable]
    public enum HomeZoneState
    {
        Unspecified = 0,
        InHomeZone = 1,
        Abroad = 2,
        NoHomeZone = 3,
        /// <summary>
        /// Generic error
        /// </summary>
        HttpError = 4,

        /// <summary>
        /// Names the Platform classes use for the values above.
        /// </summary>
        Unknown = Unspecified,
        NoInfo = Unspecified,
        Home = InHomeZone,
        Error = HttpError,

        // Names the application host uses
        None = Unspecified,
        Changed = 100,
        UnChanged = 101,
    }

    [Serializable]
    public enum ImsiType
    {
        NotSupported = 0,
        Domestic = 1,
        International = 2,

        // Names the core uses
        None = NotSupported,
        Galrotro = Domestic,
        Orange = International,

        // Names the application host uses
        Home = Domestic,
        National = Domestic,
        Roam = International,

        // Names the GUI models (006, 028, 047) use
        Roaming = International,
    }

    [Serializable]
    public enum AccountType
    {
        Unknown = 0,
        Contract = 1,
        Prepaid = 2,
        WebSession = 4,
        Custom = 16,
        CustomWebSession = 32,

        /// <summary>
        /// Names the Platform classes use for the values above.
        /// </summary>
        Prepay = Prepaid,
        WebSessions = WebSession,
        Galrotro = Contract,

        /// <summary>
        /// Names the data accessor uses: None for no account, WWAN for the mobile contract and
        /// WWanAndSession for web sessions; the custom profiles (the user's and the operator's
        /// extra APNs) are WWan and Wifi, their web session kind FallbackSession.
        /// </summary>
        None = Unknown,
        WWAN = Contract,
        WWanAndSession = WebSession,
        WWan = Custom,
        Wifi = Custom,
        FallbackSession = CustomWebSession,

        // Names the core uses for the custom profiles: CIP for the mobile one, CSD for the web session one
        CIP = Custom,
        CSD = CustomWebSession,

        // Names the application host uses
        WebGen = WebSession,
        NonFlex = Contract,

        // Names the APN checker plug-in (113) uses
        ManagedOption = 64,
        ManagedOptionSmart = 128,
    }

    /// <summary>
    /// Flags; several events can be pending together, for example PinRequired | NoSimPresent =
    /// 32772.
    /// </summary>
    [Serializable, Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum EventType
    {
        NewDeviceAvailable = 2,
        PinRequired = 4,
        PukRequired = 16,
        Exception = 64,
        WanNetworkInfoReady = 2048,
        DeviceInfoChanged = 8192,
        RequestSimSupport = 16384,
        NoSimPresent = 32768,
        SimActivationRequired = 65536,
        ResumeAutomaticProcessed = 131072,
        AlreadyOnSelectedNetwork = 1048576,
        AutoNetworkSearchTimeout = 2097152,
        DeviveInfoCheckReady = 4194304,

        // Names the core uses
        None = 0,
        Error = Exception,
        Failure = Exception,
        AvailableNetworks = WanNetworkInfoReady,
        PukIdentificationOutstanding = PukRequired,
        ConnectSucceeded = 8388608,
        MustInsertSecuritySim = 16777216,
        SimNotFound = 33554432,

        // Names the GUI uses
        Pin = PinRequired,
        Puk = PukRequired,
        CARD_SIMPIN = PinRequired,
        CARD_SIMPUK = PukRequired,
        BSE_NewDeviceAvaiable = NewDeviceAvailable,
        ReadUpdatedDeviceInfo = DeviceInfoChanged,
        DeviceInfoCheckReady = DeviveInfoCheckReady,
        NetworkInfoReady = WanNetworkInfoReady,
        UI_RequestSimSupport = RequestSimSupport,
        EVENT_SEARCH_TIMEOUT = AutoNetworkSearchTimeout,
        CancelAddDeviceDone = 262144,
        InteractiveAuthenticationNeeded = 524288,
        BearerEnabled = 67108864,

        // Names the status model (105) uses
        UnlockSimPinRequired = PinRequired,
        UnlockSimPukRequired = PukRequired,
        NetworkError = Exception,
    }

    [Serializable]
    public enum InfoMode
    {
        Unknown = 0,
        NotInitialized = 1,
        NotReady = 2,
        Ready = 3,
        Disposed = 4,
        Error = 5,

        // Names the core uses
        Available = Ready,
        NotAvailable = NotReady,
        Busy = 6,
        NoPlace = 7,
        Off = 8,

        // Names the API (018's VMCAPI) uses
        True = Ready,

        // Names the application host uses
        Ok = Ready,
    }

    /// <summary>
    /// Values are compared and stored by number. LTE (32768) sits numerically between LTE3 and
    /// LTE4, so the order in source does not follow the values.
    /// </summary>
    [Serializable]
    public enum ConnectionType
    {
        Unknown = 0,
        GPRS = 1,
        G3 = 2,
        HSDPA = 3,
        EDGE = 4,

        HSUPA = 16,
        HSPAPLUS = 32,
        HSPADC = 64,

        /// <summary>
        /// Synonymous with 'DATA'  // used to have GSM alias as well, but code
        /// didn't specify value set when not set
        /// </summary> 
        CSD = 128,
        WLAN = 256,
        HSCSD = 512,
        GSM = 1024,
        

        NoService = 2048,
        LTE1 = 4096,
        LTE2 = 8192,
        LTE3 = 16384,
        LTE4 = 65536,
        LTE5 = 131072,
        LTE6 = 262144,
        LTE = 32768,

        HSPA = 524288,

        /// <summary>
        /// Names the reporting uses: UMTS is 3G, DC_HSPA_PLUS dual-carrier HSPA+, CT_WIFI a WLAN;
        /// the CDMA/EV-DO family, HSPA+ MIMO and OuterSpace (no valid bearer) have values of their
        /// own.
        /// </summary>
        UMTS = G3,
        DC_HSPA_PLUS = HSPADC,
        CT_WIFI = WLAN,
        CDMA = 1048576,
        CDMA_1X = 2097152,
        CDMA_EVDO = 4194304,
        EVDO_0 = 8388608,
        EVDO_A = 16777216,
        EVDO_B = 33554432,
        IS95A = 67108864,
        IS95B = 134217728,
        DC_HSPA_PLUS_MIMO = 268435456,
        OuterSpace = 536870912,

        // Names the core uses
        None = Unknown,
        Gsm = GSM,
        GsmNA = GSM,
        GsmGprs = GPRS,
        GsmEdge = EDGE,
        WcdmaUmts = G3,
        WcdmaHsdpa = HSDPA,
        Hsdpa = HSDPA,
        WcdmaHsupa = HSUPA,
        Hspa = HSPA,
        Dual = HSPA,
        LteAdv1CA = HSPAPLUS,
        LteAdv2CA = HSPADC,
        LteLte = LTE,
        LteLteAdv = LTE1,
        LteFdd = LTE2,
        LteTdd = LTE3,
        Lte700 = LTE4,
        Lte800 = LTE5,
        Lte1500 = LTE6,
        Cdma1X = CDMA_1X,
        CdmaEvdo = CDMA_EVDO,
        Lte2600 = 5,
        Auto = 6,
        GaN = 7,
        LowPower = 8,
        RASB_SIM = 9,
        RASB_RUIM = 10,

        // Names the API (018's VMCAPI) uses
        DEFAULTCONNECTION = 11,
        NON_DEFAULTCONNECTION = 12,
        MANUALNETWORKSELECTION = 13,

        // Names the application host uses
        Gprs = GPRS,
        Umts = UMTS,
        Lte = LTE,
        Normal = Unknown,
    }


    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum Allowed
    {
        NotSet = 0,
        OwnNetworkOnly = 1,
        OtherNetworksOnly = 2,
        AllNetworks = 3,

        // Names the core uses for web sessions: Never in roaming, Always only in roaming
        Never = OwnNetworkOnly,
        Always = OtherNetworksOnly,

        // Names the application host uses
        Yes = AllNetworks,
        No = NotSet,
        OnlyHomenetwork = OwnNetworkOnly,

        // Names the status model (105) uses
        Home = OwnNetworkOnly,
        Abroad = OtherNetworksOnly,
    }

    [Serializable]
    public enum ConnectionBehaviour
    {
        NotSet = 0,
        Automatic = 1,
        Confirmed = 2,
        Manual = 3,

        // Names the core uses
        ExplicitFlush = Confirmed,
        WebSession = Manual,
    }

    [Serializable, Flags]
    public enum Security
    {
        None = 0,
        PAP = 0x01,
        SPAP = 0x02,
        CHAP = 0x04,
        MSCHAP = 0x08,
        OldMSCHAP = 0x10,
        MSCHAPv2 = 0x20,
        UseMyWindowsName = 0x40,
        /// <summary>
        /// Default = 0x2F (47) and DefaultVista = 0x25 (37); OldMSCHAP and UseMyWindowsName are in
        /// neither.
        /// </summary>
        Default = PAP | SPAP | CHAP | MSCHAP | MSCHAPv2,
        DefaultVista = PAP | CHAP | MSCHAPv2,
        /// <summary>
        /// Same value as None (0).
        /// </summary>
        DefaultWin7 = None,

        // Names the core uses
        PAPSpecified = PAP,
        CHAPSpecified = CHAP,
        StaticPassword = SPAP,

        // Names the connection profile dialog (015) uses
        MS_CHAP = MSCHAP,
        MS_CHAP_OLD = OldMSCHAP,
        MS_CHAP_V2 = MSCHAPv2,
        MS_Logon = UseMyWindowsName,
    }

    /// <summary>
    /// Flags with values that are not contiguous: bits 0x02 to 0x10, then 256, 512 and 1024. A
    /// supported set such as GPRSonly | G3only = 6 is possible.
    /// </summary>
    [Serializable, Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum PreferredWanConnection
    {
        NotSupported = 0,
        Default = 1,
        GPRSonly = 0x02,
        G3only = 0x04,
        G4only = 256,
        G4G3only = 512,
        GPRSpreferred = 8,
        G3preferred = 16,
        G4preferred = 1024,

        /// <summary>
        /// Names the reporting uses for the same bits (it reports the bit values as they are).
        /// </summary>
        GPRS = Default,
        GPRS_EGPRS = GPRSonly,
        EGPRS = G3only,
        UMTS = GPRSpreferred,
        All3GConnections = G3preferred,
        CDMA1XRTT = G4only,
        CDMA1XEVDO = G4G3only,
        ImeiUmtsHsdpa = G4preferred,

        // Names the core uses for the bits above (the generations of the core name them differently);
        // None, Unknown and AutomaticConnection are the empty set. The CDMA bits take the places the
        // connection services' ServiceFeatures give them; GaN and 5G have bits of their own.
        None = NotSupported,
        Unknown = NotSupported,
        AutomaticConnection = NotSupported,
        WanTechnologyLastSelected = NotSupported,
        Auto = Default,
        NotSpecific = Default,
        Lte = Default,
        Gsm = GPRSonly,
        GsmOnly = GPRSonly,
        PreferredConnection = G3only,
        UmtsOnly = G3only,
        Wcdma = GPRSpreferred,
        GsmUmts = GPRSpreferred,
        SecondGenerationWins = GPRSpreferred,
        HspaPlus = G3preferred,
        UmtsGsm = G3preferred,
        ThirdGenerationWins = G3preferred,
        EvDo = G4only,
        Lte4Gonly = G4only,
        Hspa = G4G3only,
        Lte3G = G4G3only,
        LteDataOnly = G4preferred,
        Lte4GuageUmts = G4preferred,
        FourthGeneration = G4preferred,
        Cdma = 0x20,
        WanTechnologyPrefer1xonly = 0x40,
        WanTechnologyPrefer1xevdoonly = 0x80,
        Hdr = WanTechnologyPrefer1xevdoonly,
        Rev0 = WanTechnologyPrefer1xevdoonly,
        Rev_A = WanTechnologyPrefer1xevdoonly,
        WanTechnologyPrefergan = 0x800,
        FiveG = 0x1000,

        // Names the GUI uses
        Gprs = GPRSonly,
        ThreeG = G3only,
        GprsPreferred = GPRSpreferred,
        ThreeGPreferred = G3preferred,
        LteOnly = G4only,
        LteWith3G = G4G3only,

        // Names the application host uses
        Any = All3GConnections,
        NoPreference = Default,
        GprsOnly = GPRSonly,
        UmtsFirst = G3preferred,
        GprsFirst = GPRSpreferred,
        LteFirst = G4preferred,
        ModemAll = AutomaticConnection,

        // Name the API (132) uses
        Ask = Default,
    }

    [Serializable, Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum PreferredWlanConnection
    {
        NotSupported = 0,
        Default = 1,
        Infrastructure = 2,
        Peer = 4
    }

    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ConnectivityType
    {
        Unknown = 0,
        PCMCIA = 1,
        Embedded = 2,
        Bluetooth = 3,
        Irda = 4,
        Serial = 5,
        USB = 6,

        /// <summary>
        /// Name the reporting uses for the same value.
        /// </summary>
        TCP = Embedded,

        // Names the core uses: embedded modules are network adapters, the others devices
        NotApplicable = Unknown,
        Network = Embedded,
        Device = USB,
    }

    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum NetworkStatus
    {
        /// <summary>
        /// Home is 0, so an unassigned NetworkStatus reads as Home.
        /// </summary>
        Home = 0,
        Available = 1,
        Unknown = 2,
        Current = 3,
        NotAllowed = 4,

        // Names the core uses
        Preferred = Home,
        Unavailable = Unknown,
        Forbidden = NotAllowed,
    }

    /// <summary>
    /// Sms send mode
    /// </summary>
    [Serializable]
    public enum SendSmsMode
    {
        SendFromOutbox = 0,
        SaveInOutbox = 1,
        BypassOutbox = 2,

        /// <summary>
        /// Names the Platform classes use for the values above.
        /// </summary>
        Immediately = BypassOutbox,
        Submit = BypassOutbox,
        Packed = BypassOutbox,
        Total = BypassOutbox,
        Confirmed = SendFromOutbox,
        Fixed = SendFromOutbox,

        // Name the core uses
        InsertNewSms = SendFromOutbox,

        // Names the API (018's VMCAPI) uses
        SendToOutbox = InsertNewSms,
        SendDirectly = BypassOutbox,

        // Name the data-bundle plug-in (011) uses
        PreferPlainTextMode = BypassOutbox,
    }
    /// <summary>
    /// Specifies the type of network switching
    /// </summary>
    [Serializable]
    public enum NetworkSwitchingType
    {
        None= 0,
        CircuitSwitchingOnly =1,
        PacketSwitchingOnly = 2,
        Both = 3,

        // Name the core uses
        SwitchingNotPossible = None,

        // Names the application host uses
        Packet = PacketSwitchingOnly,
    }
    
    /// <summary>
    /// Specification for the state of a Global Positioning 
    /// device attached to the wwan card
    /// </summary>
    [Serializable]
    public enum GpsDeviceState
    {
        GpsNotPresent = 0,
        GpsOff = 1,
        GpsOnNoFix = 2,
        GpsOnFix = 3,
        GpsOnNotResponding = 4,

        // Names the core uses
        Unknown = GpsNotPresent,
        Off = GpsOff,
        Searching = GpsOnNoFix,
        Connected = GpsOnFix,
        Sleeping = 5,

        // Names the API (132) uses
        Disabled = GpsOff,
        Starting = GpsOnNoFix,
        Operational = GpsOnFix,
        Fault = GpsOnNotResponding,
        NoData = 6,
    }

    [Serializable, Flags]
    public enum GpsDeviceEvent
    {
        None = 0x0000,
        StartSuccess = 0x0001,
        StartFailed = 0x0002,
        StopSuccess = 0x0004,

        // Names the core uses
        Enabled = StartSuccess,
        Error = StartFailed,
        Disabled = StopSuccess,

        // Names the API (132) uses
        OnDeviceEnable = StartSuccess,
        OnDeviceDisable = StopSuccess,
        OnPositionAvailable = 0x0008,
    }

    /// <summary>
    /// OpCodes uses by Signal functions to load,unload devices
    /// </summary> 
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum OpCode
    {
        /// <summary>
        /// Startup and Shutdown tell Signal to load and unload devices.
        /// </summary>
        Startup = 0,
        Shutdown = 1,
        SystemShutdown = 2,
        ConnectViaAPI = 3,
        DisconnectViaAPI = 4,

        // Names the core uses
        OpCodeStartUp = Startup,
        OpCodeShutDown = Shutdown,
        OpCodeStopNow = SystemShutdown,
        OpCodeMobileConnect = ConnectViaAPI,
        OpCodeMobileDisconnect = DisconnectViaAPI,

        // Names the API (018's VMCAPI) uses
        Connect = ConnectViaAPI,
        Disconnect = DisconnectViaAPI,

        // Names the application host uses
        ShowUI = 100,
        DirectShutdown = 101,
        IndirectShutdown = 102,
        InteractiveAuthenticationCompleted = 103,
    }

    /// <summary>
    /// Enum to specify how the QUALALIA should be launched
    /// if NormalMode, then the client dialogue box will
    /// be shown, and connection will be attempted as per
    /// usual user logon. Any other selection, no GUI,
    /// just connect and exit immediately.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum QualaliaLaunchMode 
    {
        /// <summary>
        /// Any value other than NormalMode launches without the dialog, connects and exits.
        /// </summary>
        NormalMode = 0,     // Launch program, no specified connection
        MobMode_Default = 1,
        MobMode_GPRS_Only = 2,
        MobMode_3G_Only = 3,
        MobMode_GPRS_Pref = 4,
        MobMode_3G_Pref = 5
    }

    /// <summary>
    /// Enum has the supported types Guest, Fast user, Domain joined.
    /// </summary>
    [Serializable, Flags()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum WindowsLogon
    {
        /// <summary>
        /// Flags; a logon can be more than one kind, for example Guest | Fast = 5.
        /// </summary>
        Undefined = 0x0000,
        Guest = 0x0001,
        Domain = 0x0002,
        Fast = 0x0004,
    }
}
