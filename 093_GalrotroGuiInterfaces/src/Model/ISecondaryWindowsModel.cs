/*
 * Declares the model for the GUI's secondary windows: help and support, PIN or toggle, PUK and
 * new-PIN entry, changing a PIN, conflict handling, WLAN lists, passwords and profiles, device
 * removal, device settings, network lists and multiple devices. Every method has a partner event
 * with the same parameter types, so the same arguments fit both. For example,
 * DisplayEnterPuk(Form, IEnterPukArguments) pairs with EnterPukShouldBeDisplayed as Action<Form,
 * IEnterPukArguments>. Only some Display methods take an owner Form: help and support, PIN or
 * toggle, PUK, new PIN and multiple devices. The others get just an arguments object, while every
 * Help method takes a parent Form first. IChangePinArguments is aliased to the Common namespace
 * type, so that name resolves there even if another imported namespace declares one too.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using IChangePinArguments = Galrotro.Gui.Interfaces.Common.IChangePinArguments;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface ISecondaryWindowsModel
    {
        /// <summary>
        /// Carries the five parameter types of DisplayHelpSupport (owner, flag, file name, caption,
        /// top-most flag), not the three of DisplayHelpSupportHelp that follows it. Pair
        /// subscribers by signature, not by position in the file.
        /// </summary>
        event Action<Form, bool, string, string, bool> HelpSupportShouldBeDisplayed;

        /// <summary>
        /// Same Form, bool, string order as HelpSupportHelpShouldBeDisplayed, so a change to either
        /// signature must be mirrored in the other.
        /// </summary>
        void DisplayHelpSupportHelp(Form parent, bool showHelpSupport, string caption);

        event Action<Form, bool, string> HelpSupportHelpShouldBeDisplayed;

        void DisplayHelpSupport(
            Form owner,
            bool showHelpSupport,
            string helpSupportFilename,
            string caption,
            bool setTopMost);

        event Action<Form, IEnterOrTogglePinArguments> EnterOrTogglePinShouldBeDisplayed;
        /// <summary>
        /// Unlike the PUK and new-PIN aborts, this abort carries a bool, matching the
        /// pinShouldBeToggled argument of AbortEnterOrTogglePin.
        /// </summary>
        event Action<bool> EnterOrTogglePinShouldBeAborted;

        void DisplayEnterOrTogglePinHelp(Form parent);

        event Action<Form> EnterOrTogglePinHelpShouldBeDisplayed;

        void DisplayEnterOrTogglePin(Form owner, IEnterOrTogglePinArguments arguments);

        void AbortEnterOrTogglePin(bool pinShouldBeToggled);

        event Action<Form, IEnterPukArguments> EnterPukShouldBeDisplayed;
        event Action EnterPukShouldBeAborted;

        void DisplayEnterPukHelp(Form parent);
        event Action<Form> EnterPukHelpShouldBeDisplayed;

        void DisplayEnterPuk(Form owner, IEnterPukArguments arguments);

        void AbortEnterPuk();

        event Action<Form, IEnterNewPinArguments> EnterNewPinShouldBeDisplayed;
        event Action EnterNewPinShouldBeAborted;

        void DisplayEnterNewPinHelp(Form parent);
        event Action<Form> EnterNewPinHelpShouldBeDisplayed;

        void DisplayEnterNewPin(Form owner, IEnterNewPinArguments arguments);

        void AbortEnterNewPin();

        /// <summary>
        /// The change-PIN window is the only PIN dialog here whose display event carries no owner
        /// Form, only its arguments.
        /// </summary>
        event Action<IChangePinArguments> ChangePinShouldBeDisplayed;
        event Action ChangePinShouldBeAborted;

        void DisplayChangePinHelp(Form parent);
        event Action<Form> ChangePinHelpShouldBeDisplayed;

        void DisplayChangePin(IChangePinArguments arguments);

        void AbortChangePin();

        /// <summary>
        /// The conflict windows have only display and help pairs, with no abort or update pair.
        /// </summary>
        event Action<IChooseConflictManagementOptionArguments> ChooseConflictManagementOptionShouldBeDisplayed;

        void DisplayChooseConflictManagementOptionHelp(Form parent);

        event Action<Form> ChooseConflictManagementOptionHelpShouldBeDisplayed;

        void DisplayChooseConflictManagementOption(IChooseConflictManagementOptionArguments arguments);

        event Action<IManageConflictsArguments> ManageConflictsShouldBeDisplayed;

        void DisplayManageConflictsHelp(Form parent);

        event Action<Form> ManageConflictsHelpShouldBeDisplayed;

        void DisplayManageConflicts(IManageConflictsArguments arguments);

        event Action<IViewAvailableWlansArguments> ViewAvailableWlansShouldBeDisplayed;

        /// <summary>
        /// Passes the same IEnumerable given to UpdateViewAvailableWlans; a lazily built sequence
        /// is re-evaluated each time a subscriber enumerates it.
        /// </summary>
        event Action<IEnumerable<IGuiWlanNetwork>> ViewAvailableWlansShouldBeUpdated;

        void DisplayViewAvailableWlansHelp(Form parent);

        event Action<Form> ViewAvailableWlansHelpShouldBeDisplayed;

        void DisplayViewAvailableWlans(IViewAvailableWlansArguments arguments);

        void UpdateViewAvailableWlans(IEnumerable<IGuiWlanNetwork> wlanNetworks);

        /// <summary>
        /// The WLAN password window has no help pair; its extra step is password verification
        /// through IVerifyWlanPasswordArguments.
        /// </summary>
        event Action<IEnterWlanPasswordArguments> EnterWlanPasswordShouldBeDisplayed;

        void VerifyEnterWlanPasswordPassword(IVerifyWlanPasswordArguments arguments);

        event Action<IVerifyWlanPasswordArguments> EnterWlanPasswordPasswordShouldBeVerified;

        void DisplayEnterWlanPassword(IEnterWlanPasswordArguments arguments);

        event Action<ICreateOrEditWlanProfileArguments> CreateOrEditWlanProfileShouldBeDisplayed;

        /// <summary>
        /// Checking and saving a profile take different argument types and map to separate events,
        /// so they stay distinct requests.
        /// </summary>
        void CheckCreateOrEditWlanProfileProfile(ICheckWlanProfileArguments arguments);

        void SaveCreateOrEditWlanProfileProfile(ISaveWlanProfileArguments arguments);

        void DisplayCreateOrEditWlanProfileHelp(Form parent);

        event Action<ICheckWlanProfileArguments> CreateOrEditWlanProfileProfileShouldBeChecked;

        event Action<ISaveWlanProfileArguments> CreateOrEditWlanProfileProfileShouldBeSaved;

        event Action<Form> CreateOrEditWlanProfileHelpShouldBeDisplayed;

        void DisplayCreateOrEditWlanProfile(ICreateOrEditWlanProfileArguments arguments);

        event Action<IRemoveDeviceArguments> RemoveDeviceShouldBeDisplayed;

        void DisplayRemoveDeviceHelp(Form parent);

        event Action<Form> RemoveDeviceHelpShouldBeDisplayed;

        void DisplayRemoveDevice(IRemoveDeviceArguments arguments);

        event Action<IDeviceSettingsArguments> DeviceSettingsShouldBeDisplayed;

        /// <summary>
        /// Parameter order follows UpdateDeviceSettingsRatPreferences: supported preferences,
        /// selected preference, then whether setting the current preference is allowed.
        /// </summary>
        event Action<PreferredWanConnection, PreferredWanConnection, bool> DeviceSettingsRatPreferencesShouldBeUpdated;

        event Action<IL2MobileSimPinOptions> DeviceSettingsPinOptionsShouldBeUpdated;

        /// <summary>
        /// The delegate has five positional bools and no names. Their order must match
        /// UpdateDeviceSettingsUltraCardOptions: tool visible, configured as SMS card, notification
        /// needed, card present, SIM current.
        /// </summary>
        event Action<bool, bool, bool, bool, bool> DeviceSettingsUltraCardOptionsShouldBeUpdated;

        void DisplayDeviceSettingsHelp(Form parent);

        void ChangeDeviceSettingsCurrentRatPreference(PreferredWanConnection ratPreference);

        void ChangeDeviceSettingsPin();

        void ToggleDeviceSettingsPinRequest(bool pinShouldBeEnabled);

        void SetDeviceSettingsSavePinOption(ISetSavePinOptionArguments arguments);

        void SetDeviceSettingsEnableAfterStartOption(bool deviceShouldBeEnabledAfterStart);

        void SetDeviceSettingsDisableBeforeExitOption(bool deviceShouldBeDisabledBeforeExit);

        event Action<Form> DeviceSettingsHelpShouldBeDisplayed;

        event Action<PreferredWanConnection> DeviceSettingsCurrentRatPreferenceShouldBeChanged;

        event Action DeviceSettingsPinShouldBeChanged;

        event Action<bool> DeviceSettingsPinRequestShouldBeToggled;

        event Action<ISetSavePinOptionArguments> DeviceSettingsSavePinOptionShouldBeSet;

        event Action<bool> DeviceSettingsEnableAfterStartOptionShouldBeSet;

        event Action<bool> DeviceSettingsDisableBeforeExitOptionShouldBeSet;

        void DisplayDeviceSettings(IDeviceSettingsArguments arguments);

        void UpdateDeviceSettingsRatPreferences(PreferredWanConnection supportedRatPreferences,
                                                PreferredWanConnection selectedRatPreference,
                                                bool settingCurrentRatPreferenceIsAllowed);
        
        void UpdateDeviceSettingsPinOptions(IL2MobileSimPinOptions pinOptions);
        /// <summary>
        /// Swapping any two of these bools still compiles, so keep their order aligned with
        /// DeviceSettingsUltraCardOptionsShouldBeUpdated by hand.
        /// </summary>
        void UpdateDeviceSettingsUltraCardOptions(bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent);

        event Action<IViewAvailableNetworksArguments> ViewAvailableNetworksShouldBeDisplayed;

        /// <summary>
        /// Display and update share IViewAvailableNetworksArguments, so one arguments type serves
        /// both the first display and later refreshes.
        /// </summary>
        event Action<IViewAvailableNetworksArguments> ViewAvailableNetworksShouldBeUpdated;

        event Action ViewAvailableNetworksShouldBeAborted;

        void DisplayViewAvailableNetworksHelp(Form parent);

        event Action<Form> ViewAvailableNetworksHelpShouldBeDisplayed;

        void DisplayViewAvailableNetworks(IViewAvailableNetworksArguments arguments);

        void UpdateViewAvailableNetworks(IViewAvailableNetworksArguments arguments);

        void AbortViewAvailableNetworks();

        /// <summary>
        /// Takes an owner Form like the PIN dialogs, matching the parameters of
        /// DisplayMultipleDevices.
        /// </summary>
        event Action<Form, IL2MultipleDevicesArguments> MultipleDevicesShouldBeDisplayed;

        void DisplayMultipleDevicesHelp(Form parent);

        event Action<Form> MultipleDevicesHelpShouldBeDisplayed;

        void DisplayMultipleDevices(Form owner, IL2MultipleDevicesArguments arguments);
    }
}
