using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Bits are grouped by area: device 0 to 4, SIM 5 to 9, network 10 to 15, connection 16 to 19,
    /// so one event can flag several areas.
    /// </summary>
    [Flags]
    public enum L1MobileDeviceAccessChange
    {
        // basic changes
        DeviceAdded = 1 << 0,
        DeviceRemoved = 1 << 1,
        // device info changes
        DeviceIdentityChanged = 1 << 2,
        DeviceOperatorChanged = 1 << 3,
        DeviceStatusChanged = 1 << 4,
        // sim info changes
        SimAdded = 1 << 5,
        SimRemoved = 1 << 6,
        SimIdentityChanged = 1 << 7,
        SimAttemptsChanged = 1 << 8,
        SimStatusChanged = 1 << 9,
        // network info changes
        NetworkAdded = 1 << 10,
        NetworkRemoved = 1 << 11,
        NetworkCarrierChanged = 1 << 12,
        NetworkRoamingChanged = 1 << 13,
        NetworkSignalStrengthChanged = 1 << 14,
        NetworkLocationChanged = 1 << 15,
        // connection info changes
        ConnectionAdded = 1 << 16,
        ConnectionRemoved = 1 << 17,
        ConnectionDataChanged = 1 << 18,
        ConnectionStateChanged = 1 << 19,

        // Names the core uses
        LibraryName = 1 << 20,
        SignalSource = 1 << 21,
        HandleState = 1 << 22,
        NoDeviceDetachedByUser = 1 << 23,
    }

    /// <summary>
    /// Names which call failed when MobileFunctionFailed is raised.
    /// </summary>
    public enum L1MobileFunctionType
    {
        Connect,
        SetSoftwareEnabled,
    }

    /// <summary>
    /// Bit flags, so one SdkChanged event can carry several changes.
    /// </summary>
    [Flags]
    public enum L1SdkHandlerChange
    {
        CurrentDeviceChanged = 1 << 0,
        SupportedDevicesChanged = 1 << 1,
        SdkStatusChanged = 1 << 2,
    }

    /// <summary>
    /// Lifecycle of the SDK, including the transitional Starting and Stopping states.
    /// </summary>
    public enum L1SdkHandlerStatus
    {
        NotStarted,
        Starting,
        Stopping,
        Started,
    }

    /// <summary>
    /// Central contract for one mobile broadband device: state, SIM, network, connection, profiles
    /// and the SDK behind them.
    /// </summary>
    public interface IL1MobileDeviceAccess
    {
        // basic events

        event Action<L1MobileDeviceAccessChange> InfoChanged;
        event Action<L1MobileFunctionType> MobileFunctionFailed;

        // mobile events

        event Action<Boolean, Int64> DisconnectingFinished;
        event Action QueryingAvailableNetworksFinished;
        event Action<PreferredWanConnection> SelectingRatPreferenceFinished;
        event Action<Boolean> SelectingOperatorFinished;

        // device info & functions

        IL1MobileDeviceInfo DeviceInfo { get; }

        /// <summary>
        /// Returns whether the request was issued; the outcome follows later, matched by requestId.
        /// </summary>
        Boolean Connect(ConnectionPreference preference, out Int64 requestId);
        Boolean Disconnect(out Int64 requestId);
        /// <summary>
        /// Completion is signalled by QueryingAvailableNetworksFinished; results are then read with
        /// GetAvailableNetworks.
        /// </summary>
        Boolean QueryAvailableNetworks();
        /// <summary>
        /// With automaticSelection true the network picks the operator; otherwise plmn names the
        /// one to use.
        /// </summary>
        Boolean SelectOperator(Boolean automaticSelection, String plmn);
        Boolean SetSelectedRadioAccessPreference(PreferredWanConnection ratPreference);
        Boolean SetSoftwareEnabled(Boolean enable);

        // sim events

        event Action<Boolean> ChangingPinFinished;
        event Action<Boolean> EnteringPinFinished;
        event Action<Boolean> EnteringPukFinished;
        event Action<Boolean> TogglingPinRequestFinished;

        // sim info & functions

        IL1MobileSimInfo SimInfo { get; }

        Boolean ChangePin(String oldPin, String newPin);
        Boolean EnterPin(String pin);
        /// <summary>
        /// The PUK unblocks the SIM and the pin becomes its new PIN.
        /// </summary>
        Boolean EnterPuk(String puk, String pin);
        Boolean TogglePinRequest(String pin, Boolean enable);

        // network info & functions

        IL1MobileNetworkInfo NetworkInfo { get; }

        /// <summary>
        /// ticks reports when the list was gathered, so a caller can tell whether it is current.
        /// </summary>
        void GetAvailableNetworks(IList<IL1MobileNetworkDescription> networks, out Int64 ticks);

        // connection info & functions

        IL1MobileConnectionInfo ConnectionInfo { get; }

        // profile events

        event Action CurrentProfileChanged;
        event Action AvailableProfilesChanged;

        // profile info & functions

        IL1MobileProfile ProfileInfo { get; }

        void GetAvailableProfiles(IList<IL1MobileProfile> profiles);

        //SDK
        event Action<L1SdkHandlerChange> SdkChanged;

        /// <summary>
        /// The Boolean tells whether the SDK stopped without a request from this side.
        /// </summary>
        event Action<Boolean> UnsolicitedOnStop;
        /// <summary>
        /// Answers SelectDevice with the instance id asked for and the SDK's device object (null
        /// when none is selected), which the caller hands to SetSelectedDevice.
        /// </summary>
        event Action<String, Object> SelectingDeviceFinished;

        L1SdkHandlerStatus Status { get; }

        Boolean StartSdk();
        Boolean StopSdk();

        Boolean GetDeviceDescriptions();
        /// <summary>
        /// Chooses the device by its parent and adapter instance ids and the library that drives
        /// it.
        /// </summary>
        Boolean SelectDevice(String parentInstanceId, String adapterInstanceId, String libraryName);

        /// <summary>
        /// Fills the caller's list with supported device names.
        /// </summary>
        void GetSupportedDevices(IList<String> devices);
        Int32 GetSupportedDevicesCount();

        // the library and device choice of the core: it loads a library's manager, attaches it,
        // starts the SDK and selects and attaches a device

        event Action<Boolean> SoftwareEnablingOrDisablingDeviceFinished;
        /// <summary>
        /// Raised with the SDK's error text when a Connect fails.
        /// </summary>
        event Action<String> ConnectingFailed;
        /// <summary>
        /// Answers GetJalnetiaManager with the library name and its manager (null when it cannot be
        /// loaded).
        /// </summary>
        event Action<String, Object> JalnetiaManagerRetrieved;
        event Action<Boolean> SdkStartingFinished;
        /// <summary>
        /// Parameters: whether the stop was requested, whether it succeeded, whether the system is
        /// being suspended.
        /// </summary>
        event Action<Boolean, Boolean, Boolean> SdkStoppingFinished;

        void GetJalnetiaManager(String libraryName, String libraryNamespace, String libraryPath);
        void AttachToObjects(Object jalnetiaManager);
        void DetachFromObjects();
        Boolean SelectDevice(String parentInstanceId, String adapterInstanceId, String libraryName, String comPort);
        /// <summary>
        /// Attaches the device object from SelectingDeviceFinished (null detaches) and returns what
        /// changed.
        /// </summary>
        L1MobileDeviceAccessChange SetSelectedDevice(Object device);
    }
}
