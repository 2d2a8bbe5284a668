using System;


namespace Galrotro.Data
{
    /// <summary>
    /// Enumeration for the exchangable SDK status events.
    /// </summary>
    [Serializable]
    public enum State
    {
        /// <summary>
        /// Initialization state is active.
        /// </summary>
        Initialization,

        /// <summary>
        /// Device is searched.
        /// </summary>
        SearchForDevice,

        /// <summary>
        /// Mobile device is connected.
        /// </summary>
        MobileDeviceDetected,

        /// <summary>
        /// Device not found.
        /// </summary>
        NoDevice,

        /// <summary>
        /// No SIM inserted.
        /// </summary>
        NoSim,

        /// <summary>
        /// SIM PIN required.
        /// </summary>
        PinRequired,

        /// <summary>
        /// Invalid SIM card.
        /// Network service is not supported.
        /// </summary>
        InvalidSim,

        /// <summary>
        /// Searching home network.
        /// </summary>
        SearchingForNetwork,

        /// <summary>
        /// Register with home network.
        /// </summary>
        SearchingForSpecNetwork,

        /// <summary>
        /// Network lock active.
        /// </summary>
        NoNetwork,

        /// <summary>
        /// Internet connection established.
        /// </summary>
        Connected,

        /// <summary>
        /// ConnectionManager or Device not connected.
        /// </summary>
        NotConnected,

        /// <summary>
        /// Establishing network connection.
        /// </summary>
        Connecting,

        /// <summary>
        /// Shutdown network connection.
        /// </summary>
        Disconnecting,

        /// <summary>
        /// ConnectionManager or Device is disabled.
        /// </summary>
        DeviceDisabled,

        /// <summary>
        /// Hardware manager disabled connection manager of device.
        /// </summary>
        HardwareDisabled,

        /// <summary>
        /// Device will power off.
        /// </summary>
        DevicePoweringOff,

        /// <summary>
        /// Device is powering on.
        /// </summary>
        DevicePoweringOn,

        /// <summary>
        /// Connection for device is already in use.
        /// </summary>
        InUse,

        /// <summary>
        /// Ppp session established.
        /// </summary>
        PppConnected,

        /// <summary>
        /// Sim is locked.
        /// </summary>
        SimBlocked,

        /// <summary>
        /// Device is locked.
        /// </summary>
        DeviceLocked,

        /// <summary>
        /// SDK event unknwon.
        /// </summary>
        Unknown,

        // Names the core and the GUI use
        NotDefined = Unknown,
        NotStarted = Initialization,
        NoConnection = NotConnected,
        NoDevicePresent = NoDevice,
        NoSimPresent = NoSim,
        SimNotFound = NoSim,
        SimLocked = PinRequired,
        SimLockOrPukErrorMobileDevice = PinRequired,
        SimPermanent = SimBlocked,
        SimNetworkLocked = DeviceLocked,
        ServiceInvalidProfile = InvalidSim,
        SearchingForPreferedNetwork = SearchingForSpecNetwork,
        SearchingForPossibleNetworks = NoNetwork,
        DeviceIsReady = MobileDeviceDetected,
        DeviceReady2Use = MobileDeviceDetected,
        DeviceNotActive = DeviceDisabled,
        DeviceStarting = DevicePoweringOn,
        EnablingDevice = DevicePoweringOn,
        DisablingDevice = DevicePoweringOff,
        DeviceConnected = PppConnected,
        cDisconnecting = Disconnecting,
        NoHardware = 23,
        NetworkIsReady,
        NetworkIsNotReady,
        SoftwareDisabled,
        Error,
        SimActivating,
        SimActivatingStep2,
        SimNotAccessible,
        MustInsertSecuritySim,
        TooManyDevicesPresent,
        DeviceConnecting,
        DevicePingSuccess,
        cConnectingAuthenticating,
        cConnectingUnauthenticated,
        cInactiveInfrastructure,
        cProfileJoining,
        cProfileScanning,
        cRadioOff,
        cWISPrLoggingIn,
        cWISPrNoUserSession,
        DisableI13Y,
        DisabledI13Y,
        DisabledP195,
        DisabledI13N36,
        DisableForP195,
        /// <summary>
        /// Marks that no device or SIM condition overrides the connection state.
        /// </summary>
        NotImplemented,

        // Names the GUI views use
        NotAvailable = NoDevice,
        RouterIsNotConnected = NotConnected,
        RouterIsNotApn = 49,

        // Names the taskbar and notification views use
        Disabled = DeviceDisabled,
        Disconnected = NotConnected,
        WaitingForNetwork = SearchingForNetwork,
        PrepareForDownload = 50,
        Monitoring,
        PartiallyConnected,

        // Names the API (018's VMCAPI) uses
        QualaliaReady = NetworkIsReady,
        Ready = Connected,
        QualaliaBusy = 53,
        SelectionDone,
        DisconnectPending,

        // Names MyLocation (061) uses, from the program's older state set
        CellConnected = NetworkIsReady,
        Logout = Disconnecting,
        Standby = NotConnected,
        RecoverableError = Error,
        Starting = Initialization,
        ReadingSim = 56,
        HomeZoneRequestInProgress,
        LocationDSRequestInProgress,
        LocationDSRequestIsValid,
        NetworkInfoRequestInProgress,
        NotConnectedHomeZoneRequestInProgress,
        NotConnectedLocationRequestInProgress,
        NotConnectedNetworkInfoRequestInProgress,
        StandbyReconnecting,
        Suspended,
        ReportingToGalrotro,
        TaskKilled,

        // Names the API (132) uses (Starting above, Idle below)
        BusyStarting = QualaliaBusy,
        ConnectedSuspended = Suspended,
        ConnectedIdle = TaskKilled + 1,
        Roaming,

        // Names the application host uses
        NoDeviceDetected = NoDevice,
        DeviceDetected = MobileDeviceDetected,
        IsConnecting = Connecting,
        IsDisconnecting = Disconnecting,
        RadioOff = cRadioOff,
        ERROR = Error,
        UNKNOWN = Unknown,
        UNKNOWN_INITIALISING = Initialization,
        Searching = SearchForDevice,
        Connectable = NetworkIsReady,
        Broken = 101,
        ConnectCallFailed = 102,
        ConnectFailedNoCredentials = 103,
        ConnectedWeakSignal = 104,
        ConnectionForbidden = 105,
        DEVICE_BLOCKED = 106,
        DeviceDisconnected = 107,
        DeviceError = 108,
        DeviceNotReady = 109,
        DeviceRemove = 110,
        Dialing = 111,
        Disabling = 112,
        DoneAuthetificationFailure = 113,
        Enabled = 114,
        Enabling = 115,
        FixedLine = 116,
        LOGGED_IN = 117,
        LOGOUT = 118,
        ManualConnected = 119,
        ManualConnecting = 120,
        ManualDisconnect = 121,
        NeedResetAdapter = 122,
        NoDeviceSelected = 123,
        OVERBALANCE = 124,
        RadioOffDevice = 125,
        RadioOffGeneral = 126,
        RadioOffSim = 127,
        RatDetected = NetworkIsReady,
        Suspending = 129,
        UNKNOWN_SIM_FOUND = 130,
        VpnConnecting = 131,
        VpnError = 132,
        VpnIsConnecting = 133,
        Waiting = 134,
        WaitingForService = 135,
        ABNORMAL_3GSFR_DATA_CARD = 136,
        ABNORMAL_3G_DATA_CARD = 137,
        ABNORMAL_3G_SFR_DATA_CARD = 138,
        ABNORMAL_HS_DATA_CARD = 139,
        ABNORMAL_HS_SFR_DATA_CARD = 140,
        ABNORMAL_SFR_3G_DATA_CARD = 141,
        ABNORMAL_SFR_DATA_CARD = 142,
        Idle = 143,

        // Names the GUI models (006, 028, 047) use
        ConnectionNotAvailable = NotConnected,

        // Names the status model (105) uses
        Off = DevicePoweringOff,
        On = DevicePoweringOn,
        Attaching = MobileDeviceDetected,
        NoSimCard = NoSim,
        SearchingForNetworkNetworkId = SearchingForSpecNetwork,
        LinkDeviceLocked = DeviceLocked,
        RequiresAuthentication = PinRequired,
        NeedSimUnlock = PinRequired,
        WaitForReconnect = 144,
        WaitForUserReconnect,
        WaitForUserRequestConnect = NetworkIsReady,

        // Names the connections model (101) uses
        OutOfRange = NoNetwork,
        ActivatingDataCard = Enabling,
        DeactivatingDataCard = Disabling,
        WaitForPin = PinRequired,
    }
}
