using System;
using System.Collections.Generic;
using System.ComponentModel;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Mobile device, SIM and network operations offered to the user interface.
    /// </summary>
    public interface IL2MobileCore
    {
        #region properties
        string CurrentLibraryName { get; }

        string CurrentLibraryVersion { get; }

        bool CurrentLibraryIsQuickstart { get; }
        #endregion

        #region methods

        ConnectionData ReadMobileConnectionData();

        EventData ReadEventData();

        /// <summary>
        /// Check this before calling RemoveDevice.
        /// </summary>
        bool IsRemovingDeviceAllowed(Guid deviceId);

        void RemoveDevice(Guid deviceId);

        /// <summary>
        /// The order of the ids becomes the new device order.
        /// </summary>
        void ReorderDevices(IEnumerable<Guid> deviceIds);

        /// <summary>
        /// Fills the caller's list rather than returning a new one.
        /// </summary>
        void GetDevices(IList<IGuiMobileDevice> devices);

        void GetDeviceNames(IList<string> deviceNames);

        /// <summary>
        /// Clears every known device and SIM.
        /// </summary>
        void RemoveAllDevicesAndSims();

        IL2CoreDeviceInfo CurrentDeviceInfo { get; }

        Galrotro.DeviceAccess.Contracts.L1DeviceStatus DeviceStatus { get; }

        IL2MobileDevicePowerOptions GetPowerOptions(Guid deviceId);

        void SoftwareEnableOrDisableDevice(Guid deviceId, bool deviceShouldBeEnabled);

        /// <summary>
        /// Switches between the IMSIs held on the SIM; the result reports success or the reason for
        /// failure.
        /// </summary>
        L2ImsiSwitchResult SwitchImsi(ImsiType imsiType);

        /// <summary>
        /// Takes effect on the next start; the option set by SetDisableOnExitOption takes effect on
        /// exit.
        /// </summary>
        void SetEnableOnStartOption(Guid deviceId, bool deviceShouldBeEnabledAfterStart);

        void SetDisableOnExitOption(Guid deviceId, bool deviceShouldBeDisabledBeforeExit);

        /// <summary>
        /// The flag reports whether the operation succeeded.
        /// </summary>
        event Action<bool> ChangingPinFinished;

        event Action<bool> TogglingPinRequestFinished;

        /// <summary>
        /// Raised once the result of EnterPin or EnterPuk is known.
        /// </summary>
        event Action EnteringPinOrPukFinished;

        IL2CoreSimInfo CurrentSimInfo { get; }

        Galrotro.DeviceAccess.Contracts.L1SimStatus SimStatus { get; }

        IL2MobileSimPinOptions GetPinOptions(Guid deviceId);

        void SetSavePinOption(Guid deviceId, bool pinShouldBeSaved);

        /// <summary>
        /// Check these before calling the matching PIN or PUK methods; the out values are shown in
        /// the dialogs.
        /// </summary>
        bool IsChangingPinAllowed(Guid deviceId, out int remainingPinAttempts);

        bool IsTogglingPinAllowed(Guid deviceId, out bool pinIsEnabled, out int remainingPinAttempts, out bool savingPinIsAllowed, out bool pinIsSaved);

        bool IsEnteringPinAllowed(out int remainingPinAttempts, out bool enteringSavedPinIsAllowed, out bool savingPinIsAllowed, out bool pinIsSaved);

        bool IsEnteringPukAllowed(out int remainingPukAttempts);

        /// <summary>
        /// Check this before starting QAN.
        /// </summary>
        bool IsStartingQanAllowed();

        /// <summary>
        /// Runs in the background; the result arrives through ChangingPinFinished.
        /// </summary>
        void ChangePin(Guid deviceId, string oldPin, string newPin);

        /// <summary>
        /// The result arrives through TogglingPinRequestFinished.
        /// </summary>
        void TogglePinRequest(Guid deviceId, string pin, bool pinShouldBeEnabled);

        /// <summary>
        /// Enters the saved PIN; the overload below uses a PIN the user typed.
        /// </summary>
        void EnterPin();

        void EnterPin(string pin, bool pinShouldBeSaved);

        /// <summary>
        /// The PUK unblocks the SIM, and newPin replaces the old PIN.
        /// </summary>
        void EnterPuk(string puk, string newPin);

        /// <summary>
        /// This rat preference concerns all bearers in all sessions from this device.
        /// </summary>
        /// <param name="deviceId"></param>
        bool IsSettingCurrentRatPreferenceAllowed(Guid deviceId);

        /// <summary>
        /// This rat preference concerns all bearers in all sessions from this device.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="ratPreference"></param>
        void SetCurrentRatPreference(Guid deviceId, PreferredWanConnection ratPreference);

        /// <summary>
        /// Starts a network search; StopQueryingAvailableNetworks ends it.
        /// </summary>
        void QueryAvailableNetworks();

        void StopQueryingAvailableNetworks();

        /// <summary>
        /// Tries to set the preferred RatPreference immediately,
        /// and if not allowed sets the current one after all sessions has been closed.
        /// </summary>
        /// <param name="plmn"></param>
        /// <param name="ratPreference"></param>
        void SelectOperatorManually(int plmn, PreferredWanConnection ratPreference);

        /// <summary>
        /// This rat preference concerns all bearers in all sessions from this device.
        /// If also the current RatPreference should be changed, do IsSettingCurrentRatPreferenceAllowed first, e.g.
        /// </summary>
        void SelectOperatorAutomatically();

        #endregion

        #region extra

        // events

        event Action<string, bool> CurrentLibraryInfoChanged;

        /// <summary>
        /// Raised with the kind of change whenever device, SIM or network data changes.
        /// </summary>
        event Action<L2MobileCoreChange> InfoChanged;

        /// <summary>
        /// Handlers set DeviceIndexWasSelected and SelectedDeviceIndex in the arguments to answer.
        /// </summary>
        event Action<IL2MultipleDevicesArguments> MultipleDevicesShouldBeDisplayed;

        event Action<bool, bool, bool> ShowoffsShouldBeUpdated;

        /// <summary>
        /// Raised when a network becomes available for the first time.
        /// </summary>
        event Action FirstNetworkAvailable;

        event EventHandler<PropertyChangedEventArgs> UserProfileSimsPropertyChanged;


        string GetOwnNumber();

        void SetOwnNumber(string ownNumber);

        /// <summary>
        /// Changes the current market segment; SetMarketSegment stores a segment by name.
        /// </summary>
        void ChangeMarketSegment(string newMarketSegment);

        void SendOwnNumber();

        void SetMarketSegment(string marketSegment);       

        #endregion
    }
}
