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
    }
}
