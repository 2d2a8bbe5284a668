namespace Galrotro.Base.Contracts {
    /// <summary>
    /// Low 12 bits hold one reason code and bits 0x1000 and 0x2000 mark the phase, so a value is
    /// one code optionally combined with one phase bit. Mask with ReasonMask before comparing to a
    /// reason; for example 0x2006 is LostNetwork while PhaseConnected.
    /// </summary>
    [System.Serializable]
    [System.Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum L0DisconnectReason {
        /// <summary>
        /// Codes are sequential numbers, not bits, despite the Flags attribute. Testing them with
        /// HasFlag gives wrong results, since ByUser (0x1) is set inside Shutdown (0x3).
        /// </summary>
        UnknownCause = 0x0,

        ByUser = 0x1,
        Shutdown = 0x3,
        RASerror = 0x4,
        QUALALIAInternalError = 0x5,
        LostNetwork = 0x6,
        UnknownSim = 0x7,
        NoDisconnectAfterConnect = 0x8,
        WanSdkError = 0x9,
        CouldNotCampOnSelectedOperator = 0xA,
        ByUserStandby = 0xB,
        ConnectToLan = 0xC,
        ConnectToPreferredWlan = 0xD,
        ConnectToOtherWlan = 0xE,
        ConnectToWAN = 0xF,

        WisprAuthNoDevice = 0x10,
        WisprAuthNoSim = 0x11,
        WisprAuthNoIpAddress = 0x12,
        WisprAuthNoDns = 0x13,
        WisprAuthRoutingError = 0x14,
        WisprAuthHttpException = 0x15,
        WisprAuthWisprTimeout = 0x16,
        WisprAuthMissingInitialEmbeddedWisprXml = 0x17,
        WisprAuthResponseXmlNotWellFormed = 0x18,
        WisprAuthByLoadingWisprPlugIn = 0x19,
        WisprAuthLoginAccessReject = 0x1A,
        WisprAuthRadiusServerError = 0x1B,
        WisprAuthNetworkAdministratorError = 0x1C,
        WisprAuthLoginAborted = 0x1D,
        WisprAuthWisprServerInternalError = 0x1E,
        WisprAuthUnknown = 0x1F,
        WisprAuthNotHTTPS = 0x20,
        WisprAuthNoServerCertificate = 0x21,
        WisprAuthWrongFingerprint = 0x22,
        WisprAuthWrongPublicKey = 0x23,

        GlWiFiUserNotRegistered = 0x24,
        GlWiFiConnectionTimeOutReached = 0x25,
        GlWiFiServiceUnavailable = 0x26,
        GlWiFiWISPrLogOnTimeOut = 0x27,
        /// <summary>
        /// New reason codes must stay at or below 0xFFF so they do not collide with the phase bits.
        /// </summary>
        NetworkError = 0x28,

        /// <summary>
        /// The application was closed (no Windows shutdown) while connected or connecting.
        /// </summary>
        Exit = 0x29,

        ReasonMask = 0xFFF,
        PhaseConnecting = 0x1000,
        PhaseConnected = 0x2000,

        /// <summary>
        /// Names the reporting uses for the user's disconnect, the phase bits and the reason mask.
        /// </summary>
        ManuallDisconnect = ByUser,
        ConnectingArgs = PhaseConnecting,
        ConnectedArgs = PhaseConnected,
        ConnectAndConnectingArgs = PhaseConnecting | PhaseConnected,
        ConnectDetailArgs = ReasonMask,

        // Names the core uses
        AbnormalEnd = 0x2A,
        ConnectFailed = 0x2B,
        NoSim = 0x2C,
        DeviceRemoved = 0x2D,
        DeviceNotAvailable = 0x2E,
        DeviceOff = 0x2F,
        FromInconsistentState = 0x30,
        Manager = 0x31,
        Timeout = 0x32,
        notApplicable = 0x33,
        InfrastructureTimeout = 0x34,
        AuthenticationTimeout = 0x35,
        AuthenticationFailed = 0x36,
        InitializationTimeout = 0x37,
        NetworkAuthorization = 0x38,
        ValidFrom = 0x39,
        ValidTo = 0x3A,
        ValidTime = 0x3B,
        StationUsage = 0x3C,
        TrafficVolume = 0x3D,
        ConcurentUser = 0x3E,
        SessionTimeout = 0x3F,
        IdleTimeout = 0x40,
        SessionTerminated = 0x41,
        Proxy = 0x42,
        LogoffTimeout = 0x43,
        AccessNetworkAccessPreferences = 0x44,
        ConNotFound = 0x45,
        CredentialsNotSupplied = 0x46,
        Forbidden = 0x47,
        PacFailed = 0x48,
        UnsupportedMediaType = 0x49,
        ProxyFailed = 0x4A,
        MITMFoundByCert = 0x4B,
        MITMFoundByUser = 0x4C,
        SaslFailed = 0x4D,
        WisprInitFailed = 0x4E,
        WisprProcFailed = 0x4F,
        AuthenticationLog0 = 0x50,
        AuthenticationLog1 = 0x51,
        OSBrowserNotDetected = 0x52,
        BrowserUnknown = 0x53,
        BrowserProcessNotStarted = 0x54,
        BadHtmlWithRedirectToWISPr = 0x55,
        UrlDetected = 0x56,
        DeviceDetected = 0x57,
        NoOpenPageCancelled = 0x58,
        NoUrlAvailable = 0x59,
        BrowserClosed = 0x5A,
        HtmlUnknown = 0x5B,
        NoDnsRegistryPath = 0x5C,
        PrivacySOP = 0x5D,
        PrivacySession = 0x5E,
        WISPrWebAppFinishedWithError = 0x5F,
        WISPrWebAppNotFinished = 0x60,
        WISPrBrowserFinishedWithError = 0x61,
        WISPrBrowserNotFinished = 0x62,
        Connecting = PhaseConnecting,
        Connected = PhaseConnected,
        None = UnknownCause,
        NotSpecified = UnknownCause,
        NotDisconnected = UnknownCause,
        Unknown = UnknownCause,
        MagicallyDisconnect = UnknownCause,
        User = ByUser,
        UserCancel = ByUser,
        UserDisconnection = ByUser,
        UserSelect = ByUser,
        DisconnectReasonUserRequest = ByUser,
        WindowsShutdown = Shutdown,
        NoNetwork = LostNetwork,
        NetworkNotAvailable = LostNetwork,
        WwanError = WanSdkError,
        LanMode = ConnectToLan,
        TakeLanConnections = ConnectToLan,
        WlanPreferedMode = ConnectToPreferredWlan,
        PreferredWlanPresent = ConnectToPreferredWlan,
        WlanOtherMode = ConnectToOtherWlan,
        NewPublicWlanDetected = ConnectToOtherWlan,
        MobileBroadbandMode = ConnectToWAN,
        TakeRemoteConnections = ConnectToWAN,
        CloseMisalia = Exit,
        ConnectionFailed = ConnectFailed,
        UserNotRecognised = GlWiFiUserNotRegistered,
        LoginTimeout = GlWiFiWISPrLogOnTimeOut,
        ReplyTimeOut = WisprAuthWisprTimeout,
        WISPrRequestUnsuccessful = WisprAuthRoutingError,

        // Flags the WLAN usage report adds to a reason, above the phase bits
        WifiRadioHostile = 0x4000,
        WisprHostile = 0x8000,

        // Names the application host uses
        ManualDisconnect = ByUser,
        Standby = ByUserStandby,
    }

	/// <summary>
	/// Values are sequential, not bits, so one reminder state is chosen at a time.
	/// </summary>
	public enum L0Reminder {
		None = 0,
		Attached = 1,
		Connected = 2,

		// Names the core and the GUI use
		ConnectivityReminderForBackApps = Connected,
		NoReminder = None,
		No = None,

		// Names the GUI models (006, 028, 047) use
		MobileNetwork = Attached,
		InternetAccessPoints = Connected,

		// Names the plug-ins use
		Unspecified = None,
	}

	/// <summary>
	/// The same event names carry different numbers in L0StartPlugin and L0StartModus, so convert
	/// between these enums by name, never by casting the number.
	/// </summary>
	public enum L0Hotspot {
		Never = 0,
		BeforeConnect = 1,
		OnConnected = 2,
		OnConnectFailed = 3,
		BeforeDisconnect = 4,
		OnDisconnected = 5,
		OnAccountChanged = 6,
		OnOpcoChanged = 7,
		OnAbcSwitchingMode = 8,
		OnMisaliaError = 9,
		OnNetworkAttach = 10,
		OnCurrentDevice = 11,
		OnDeviceDetected = 12,
		OnLacChanged = 13,
		OnRncChanged = 14,
		OnCellChanged = 15,
		OnGpsChanged = 16,
		OnUssdReceived = 17,
		OnSmsReceived = 18,
		OnRegistryChanged = 19,
		OnExit = 20,
		OnInitialized = 21,
		OnRequested = 22,
		InternetConnected = 23,
		InternetDisconnected = 24,
		Registered = OnNetworkAttach,
		Connecting = BeforeConnect,
		Connected = OnConnected,
		ConnectionFailed = OnConnectFailed,
		Disconnecting = BeforeDisconnect,
		Disconnected = OnDisconnected,
		/// <summary>
		/// Names the data accessor publishes under: an operator change, a market segment (and with it
		/// account) change, and the module's exit.
		/// </summary>
		ChangeOpco = OnOpcoChanged,
		MarketSegmentChanged = OnAccountChanged,
		MBBModuleTerminated = OnExit,

		// Names the core and the GUI use
		_csHotspotCell = OnCellChanged,
		_csHotspotLac = OnLacChanged,
		_csHotspotRncId = OnRncChanged,
		_csHotspotProdForce = OnConnectFailed,
		_csHotspotProdIdModem = OnDeviceDetected,
		_csHotspotProdIdSelmodul = OnCurrentDevice,
		OnSmsReceivedStarts = OnSmsReceived,
		OnMessageReceived = OnUssdReceived,

		// Names the application host uses
		Error = OnMisaliaError,
		NetworkDetected = OnNetworkAttach,
	};

	/// <summary>
	/// Bits 1 and 11 are unassigned, so Startup is 1 and Notification is 4.
	/// </summary>
	[System.Serializable]
	[System.Flags]
	public enum L0LockMode {
		None = 0,
		Startup = 1 << 0,
		Notification = 1 << 2,
		Updates = 1 << 3,
		Language = 1 << 4,
		ConnectionDisplay = 1 << 5,
		Usage = 1 << 6,
		AccountType = 1 << 7,
		VPNsettings = 1 << 8,
		ManageConnections = 1 << 9,
		ManageDevices = 1 << 10,
		CustomProgram = 1 << 12,
		ApplicationConflicts = 1 << 13,
		/// <summary>
		/// All covers only the named bits; a new lock bit must be added here too, or All will not
		/// lock it.
		/// </summary>
		All = Startup | Notification | Updates | Language | ConnectionDisplay | Usage | AccountType | VPNsettings | ManageConnections | ManageDevices | CustomProgram | ApplicationConflicts,
		DisabledNone = None,

		// Names the core and the GUI use
		CheckBalanceSms = Usage,
		OneWaySatToBus = AccountType,
		L0LockNone = None,
		L0LockNoUsage = Usage,
		L0LockUpdates = Updates,
		L0LockSwitchToTrialPhone = AccountType,
	};

	public enum L0MessageClass {
		Default,
		PhoneScreen,
		PhoneMemory,
		SimMemory,
		Any = Default,

		// Names the core and the GUI use
		Class3 = 4,
		Class0 = PhoneScreen,
		Class1 = PhoneMemory,
		Class2 = SimMemory,

		// Names the application host uses
		INCOMING_INBOX = SimMemory,

		// Name the data-bundle plug-in (011) uses
		ClassUnknown = Default,
	}

    /// <summary>
    /// Flags, so a panel may appear in both windows (value 3).
    /// </summary>
    [System.Flags]
    public enum L0MessagePanelLocation {
        None = 0,
        StandardWindow = 1,
        AdvancedWindow = 2,
        ShowUnderneath = StandardWindow,

        // Names the GUI views use
        Flyout = StandardWindow,
        Status = AdvancedWindow,
    }

    [System.Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
	public enum L0ModuleVisibility {
		Inherit = 0,
		WhenConnected = 1,
		Prohibited = 2,
		DependentOnConnectionOrder = Inherit,
		visibleToUser = Inherit,

		// Names the GUI views use
		Always = Inherit,

		// Names the status model (105) uses
		Visible = Inherit,
		OnlyDuringTransition = WhenConnected,
		NotVisible = Prohibited,
	}

	public enum L0NetworkAdapterType {
		Unknown = 0,
		Lan = 1,
		Wlan = 2,
		Dell = 3,
		Hp = 4,
		Lenovo = 5,
		Galvorio = 6,
		Zte = 7,
		AttVpn = 8,
		CiscoVpn = 9,
		FortinetVpn = 10,
		OpenVpn = 11,
		SonicWallVpn = 12,
		UsbRndis = 13,
		Panasonic = 14,
		Samsung = 15,
        Virtual = 16,
        Ericsson = 17,

        // Names the core/GUI use
        Pool = Virtual,
	}

    public enum L0PluginState {
        Unknown = 0,
        Active = 1,
        Inactive = 2,
        Error = 3,
        Loaded = Active,
        Activated = Active,
        Execute = Active,
        Invalid = Error,
        UnActivated = Unknown,
        Configured = Unknown,
        ActivateOnly = Unknown,
        NotActivated = Unknown,

        // Names the application host uses
        Created = Loaded,
    }

	public enum L0PreventMode {
		False = 0,
		True = 1,
		Prompt = 2,
		Never = False,

		// Names the core and the GUI use
		Prevent = True,
		None = False,
	}

	public enum L0QosAlgorithm {
		None = 0,
		Sfr = 1,

		// Names the core and the GUI use
		QoS = Sfr,
	}

    public enum L0RegistrationState {
        NotRegistered = 0,
        Submitted = 1,
        Completed = 2,
        Unregistered = NotRegistered,

        // Names the status model (105) uses
        Registering = Submitted,
        Registered = Completed,
    }

    public enum L0RibbonTabType {
        None = 0,
        Status = 1,
        Priorities = 2,
        Usage = 3,
        Devices = 4,
        Shortcuts = 5,
        Custom = 6,
        Unknown = None,
        Operator = Status,
        OpcoStarter = Priorities,
        HotspotFinder = Usage,
        ConnectionSetter = Devices,
        Help = Shortcuts,
        Other = Custom,

        // Names the core and the GUI use
        Statistic = Usage,

        // Names the status model (105) uses
        Connect = Status,

        // Names the shortcut model (057) uses
        Client = Shortcuts,
    }

    public enum L0RoutingTableCommandType {
        Unknown = 0,
        CreateEntry = 1,
        DeleteEntry = 2,
        ModifyEntry = 3,

        // Names the core and the GUI use
        ADD = CreateEntry,
        CHANGE = ModifyEntry,
        DELETE = DeleteEntry,
        Create = CreateEntry,
        Delete = DeleteEntry,
        Modify = ModifyEntry,
    }

    public enum L0SmsNotification {
        No = 0,
        Yes = 1,
        Info = 2,

        // Names the application host uses
        Fatal = 3,
        InboxMemoryFullLastRead = 4,
    }

    public enum L0StandardWindowType {
        Normal = 0,
        QuickStart = 1,
        StatusViewWindow = Normal,

        // Names the application host uses
        IndependentWindowsWithSkypeService = 2,
    }

    public enum L0StartModus {
        Never = 0,
        Manual = 1,
        BeforeConnect = 2,
        OnConnected = 3,
        OnConnectFailed = 4,
        BeforeDisconnect = 5,
        OnDisconnected = 6,
        OnStart = 7,
        OnExit = 8,
        ManualPluginSync = 9,
        ManualPluginAsync = 10,
        OnMisaliaError = 11,
        OnAccountChanged = 12,
        OnOpcoChanged = 13,
        /// <summary>
        /// Values 14 and 15 are not defined, so a cast from an unchecked number may give an unnamed
        /// value.
        /// </summary>
        OnRegistryChanged = 16,
        OnSmsReceived = 17,
        OnUssdReceived = 18,
        None = Never,
        /// <summary>
        /// A button that is kept but not shown never starts.
        /// </summary>
        Invisible = Never,

        // Names the core and the GUI use
        AutoStartToBeUserDefinedWhenDialup = OnConnected,
        ProfileSupplementVisibleLocked = OnConnected,
        BackgroundProcess = Manual,
        NotVisible = Never,

        // Names the application host uses
        unknown = None,
        commandLineConnect = 100,
        commandLineConnectDisconnect = 101,
    };

	/// <summary>
	/// Numbering differs from L0Hotspot and L0StartModus for the same events; map by name.
	/// </summary>
	public enum L0StartPlugin {
		Never = 0,
		OnStart = 1,
		OnExit = 2,
		ShowModalDialog = 3,
		OnAccountChanged = 4,
		BeforeConnect = 5,
		OnConnected = 6,
		OnConnectFailed = 7,
		BeforeDisconnect = 8,
		OnDisconnected = 9,
		OnMisaliaError = 10,
		OnOpcoChanged = 11,
		OnNetworkAttach = 12,
		OnCurrentDevice = 13,
		OnDeviceDetected = 14,
		OnLacChanged = 15,
		OnCellChanged = 16,
		OnRncChanged = 17,
		OnGpsChanged = 18,
		OnAbcSwitchingMode = 19,
		OnRegistryChanged = 20,
		OnSmsReceived = 21,
		OnUssdReceived = 22,
		OnInitialized = 23,
		InternetConnected = 24,
		InternetDisconnected = 25,
		NoStart = Never,
		NewArrivedUMTSWANUp = OnNetworkAttach,

		// Names the core and the GUI use
		// Loaded when its caller first needs it (082's WispRoaming, 067's DialUpService): a value of
		// its own, since QualaliaPlugin.Activate refuses Never.
		OnDemand = 26,
	};

	public enum L0StartupWindowType {
		StandardWindow = 0,
		AdvancedWindow = 1,
		AutoConnectWindow = StandardWindow,

		// Names the core and the GUI use
		Standard = StandardWindow,
		Advanced = AdvancedWindow,
		AdvancedView = AdvancedWindow,
		Mini = StandardWindow,

		// Names the GUI views use
		L0 = StandardWindow,
		L1 = AdvancedWindow,
	}

	public enum L0SwitchingMode {
		Switch = 0,
		SideBySide = 1,
		OnStartup = Switch,

		// Names the core and the GUI use
		ImmediateSwitching = SideBySide,
	}

    [System.Flags]
    public enum L0ToolTipLocation {
        None = 0,
        Ribbon = 1,
        Views = 2,
        ShowInCaptionBarOnly = Ribbon | Views,
        All = Ribbon | Views,

        // Names the GUI views use
        ShowAppMenu = Views,
        ShowToolbar = Ribbon,
    }

    public enum L0TwoWayState {
        NotStarted = 0,
        Running = 1,
        OK = 2,
        Error = 3,
        Canceled = 4,
        Timeout = 5,
        StateUnknown = NotStarted,
        StateSent = Running,
        StateReceived = OK,
        StateSendError = Error,
        StateCanceled = Canceled,
        StateTimedOut = Timeout,

        // Names the GUI uses
        SendingRequest = Running,

        // Names the application host uses
        PROCESSING = Running,

        // Names the APN checker plug-in (113) uses (own values: the state of a connect attempt)
        Connected = 6,
        ConnectError = 7,
        Disconnecting = 8,
        Disconnected = 9,

        // Names the data-bundle plug-in (053) uses
        Unknow = NotStarted,
        Submitted = Running,
        Success = OK,
        Failed = Error,
        Cancelled = Canceled,
        TimeOut = Timeout,
    }

	public enum L0UpdateManagerMode {
		Silent = 0,
		Visible = 1,
	}

	/// <summary>
	/// Default and Session share 0, so a stored 0 reads back as whichever name comes first, and
	/// comparing to either gives true.
	/// </summary>
	public enum L0UsageViewType {
		Default = 0,
		Session = 0,
		None = 1,
		LocalFile = 2,
		Monthly = 3,
		WebService = 4,
		SessionAndMonthly = 5,
		Disabled = None,
		Combined = SessionAndMonthly,
		UsageViewSimple = Default,
		UsageViewExtended = SessionAndMonthly,

		// Names the core and the GUI use
		L0UsageViewType_TrialPhone = 6,
		TableSession = Session,
		Report = WebService,
		Off = None,
		_Default = Default,
		ViewTypeDefault = Default,
		Mb = Monthly,
		MixSettingsMB = SessionAndMonthly,
		HomeZoneLocalFile = Session,
		LimitLocalFile = Monthly,
		LimitHardcoded = WebService,
		LimitLocalFileHomeZone = SessionAndMonthly,

		// Names the application host uses
		All = SessionAndMonthly,
		Null = None,
	}

    public enum L0UseLeaveCopyOnSimOption {
        Yes = 0,
        Leave = 1,
        Remove = 2,
        EnabledActiveAtDesktopConnect = Yes,

        // Names the core and the GUI use
        UseUserSetting = Yes,
        ForceLeaveCopyOnSim = Leave,
        ForbidLeavingCopyOnSim = Remove,
    }

    [System.Serializable]
	public enum L0QualaliaStartMode {
        InBackground = 1,
        /// <summary>
        /// Hidden from property grids but still a valid value.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        InBackgroundRestart = 2,
        ShowGUI = 4,
        DoNotStart = 8,
        StartQualaliaInBackgroundNoUIInteraction = InBackground,
        StartQualaliaInBackgroundRestart = InBackgroundRestart,
        AllBearers = InBackground,
        AutoStart = InBackground,
        Silent = InBackground,
        Visible = ShowGUI,

        // Names the GUI views use
        Background = InBackground,
        Normal = ShowGUI,
        NoStart = DoNotStart,

        // Names the application host uses
        SilentStart = InBackground,
        StartBackground = InBackground,
        Manual = 512,
        Auto = 16,
        AutoDisableBoxCheck = 32,
        AutoDisableBoxCheckAndOverwriteStartMode = 64,
        AutoSuppressPeriodicScans = 128,
        CMCRemote = 256,

        // Names the main program (063's StartUp) uses: started at Windows logon (/silent), by the user,
        // and the profile's start option that quits at once
        WindowsStart = AutoStart,
        ShortCut = Visible,
        QuitImmediately = DoNotStart,
	};

	public enum L0WisprAlgorithm {
		None = 0,
		Sfr = 1,
	}
}
