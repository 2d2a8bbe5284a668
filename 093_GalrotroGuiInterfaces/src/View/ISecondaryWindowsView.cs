/*
 * Front for the secondary dialogs: help support, PIN and PUK entry, PIN change, conflict
 * management, WLAN lists, passwords and profiles, device removal, device settings, network lists
 * and multiple devices. Most dialogs follow one pattern: a Display method taking an arguments
 * object, sometimes an Abort or Update method, and a help event carrying a Form. Some Display
 * methods take an owner Form, while others take only arguments. Device settings adds events that
 * report the user's choices back as values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using IChangePinArguments = Galrotro.Gui.Interfaces.Common.IChangePinArguments;

namespace Galrotro.Gui.Interfaces.View
{
  public interface ISecondaryWindowsView
  {
    /// <summary>
    /// Unlike the other help events, this one carries a Form, a bool and a string, the same leading
    /// types DisplayHelpSupport takes.
    /// </summary>
    event Action<Form, bool, string> HelpSupportHelpShouldBeDisplayed;
    void DisplayHelpSupport(Form owner, bool showHelpSupport, string helpSupportFilename, string caption, bool setTopMost);
  
    event Action<Form> EnterOrTogglePinHelpShouldBeDisplayed;
    void DisplayEnterOrTogglePin(Form owner, IEnterOrTogglePinArguments arguments);
    /// <summary>
    /// Takes a bool telling whether the PIN should be toggled; the other Abort methods here take no
    /// parameters.
    /// </summary>
    void AbortEnterOrTogglePin(bool pinShouldBeToggled);

    event Action<Form> EnterPukHelpShouldBeDisplayed;
    void DisplayEnterPuk(Form owner, IEnterPukArguments arguments);
    void AbortEnterPuk();

    event Action<Form> EnterNewPinHelpShouldBeDisplayed;
    void DisplayEnterNewPin(Form owner, IEnterNewPinArguments arguments);
    void AbortEnterNewPin();

    event Action<Form> ChangePinHelpShouldBeDisplayed;
    /// <summary>
    /// Takes no owner Form, unlike the PIN and PUK entry dialogs above.
    /// </summary>
    void DisplayChangePin(IChangePinArguments arguments);
    void AbortChangePin();

    event Action<Form> ChooseConflictManagementOptionHelpShouldBeDisplayed;
    void DisplayChooseConflictManagementOption(IChooseConflictManagementOptionArguments arguments);

    event Action<Form> ManageConflictsHelpShouldBeDisplayed;
    void DisplayManageConflicts (IManageConflictsArguments arguments); 

    event Action< Form > ViewAvailableWlansHelpShouldBeDisplayed;
    void DisplayViewAvailableWlans(IViewAvailableWlansArguments arguments);
    /// <summary>
    /// Refreshes the list from an IGuiWlanNetwork sequence, whereas UpdateViewAvailableNetworks
    /// takes an arguments object.
    /// </summary>
    void UpdateViewAvailableWlans(IEnumerable<IGuiWlanNetwork> wlanNetworks);
 
    /// <summary>
    /// This dialog has no help event; its only event asks for the password to be verified through
    /// an IVerifyWlanPasswordArguments.
    /// </summary>
    event Action<IVerifyWlanPasswordArguments> EnterWlanPasswordPasswordShouldBeVerified;
    void DisplayEnterWlanPassword(IEnterWlanPasswordArguments arguments);

    /// <summary>
    /// The profile dialog raises check and save requests as separate events, each with its own
    /// arguments type.
    /// </summary>
    event Action<ICheckWlanProfileArguments> CreateOrEditWlanProfileProfileShouldBeChecked;
    event Action<ISaveWlanProfileArguments> CreateOrEditWlanProfileProfileShouldBeSaved;
    event Action<Form> CreateOrEditWlanProfileHelpShouldBeDisplayed;
    void DisplayCreateOrEditWlanProfile(ICreateOrEditWlanProfileArguments arguments);

    event Action<Form> RemoveDeviceHelpShouldBeDisplayed;
    void DisplayRemoveDevice(IRemoveDeviceArguments arguments);

    event Action<Form> DeviceSettingsHelpShouldBeDisplayed;
    event Action<PreferredWanConnection> DeviceSettingsCurrentRatPreferenceShouldBeChanged;
    event Action DeviceSettingsPinShouldBeChanged;
    event Action<bool> DeviceSettingsPinRequestShouldBeToggled;
    event Action<ISetSavePinOptionArguments> DeviceSettingsSavePinOptionShouldBeSet;
    event Action<bool> DeviceSettingsEnableAfterStartOptionShouldBeSet;
    event Action<bool> DeviceSettingsDisableBeforeExitOptionShouldBeSet;
    void DisplayDeviceSettings(IDeviceSettingsArguments arguments);
    /// <summary>
    /// Takes the supported and selected PreferredWanConnection values plus a flag saying whether
    /// changing the current preference is allowed.
    /// </summary>
    void UpdateDeviceSettingsRatPreferences(PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed);
    void UpdateDeviceSettingsPinOptions(IL2MobileSimPinOptions pinOptions);
    /// <summary>
    /// All five parameters are bool, so swapping two arguments still compiles; keep the declared
    /// order.
    /// </summary>
    void UpdateDeviceSettingsUltraCardOptions(bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent);

    event Action<Form> ViewAvailableNetworksHelpShouldBeDisplayed;
    void DisplayViewAvailableNetworks(IViewAvailableNetworksArguments arguments);
    /// <summary>
    /// Takes the same arguments type as DisplayViewAvailableNetworks.
    /// </summary>
    void UpdateViewAvailableNetworks(IViewAvailableNetworksArguments arguments);
    void AbortViewAvailableNetworks();

    event Action<Form> MultipleDevicesHelpShouldBeDisplayed;
    void DisplayMultipleDevices(Form owner, IL2MultipleDevicesArguments arguments);
  }
}
