/*
 * Relays requests for secondary windows (help, PIN and PUK entry, PIN change, conflict handling,
 * WLAN lists, passwords and profiles, device removal, device settings, available networks and
 * multiple devices) from callers to the subscribers of matching events. Each public method copies
 * one event's delegate into a local, tests it for null and invokes it with its arguments
 * unchanged. A call with no subscriber therefore does nothing and returns normally. The class
 * keeps no state besides its event subscriptions, and no method returns a value. Subscribers must
 * attach before the Display, Update, Abort, Check, Save, Set or Change calls are made, because a
 * raise with no handler is neither queued nor replayed.
 */
namespace Galrotro.Model.SecondaryWindows
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using IChangePinArguments = Galrotro.Gui.Interfaces.Common.IChangePinArguments;

    /// <summary>
    /// Implements ISecondaryWindowsModel as an event hub in which each declared event is raised by
    /// exactly one method of this class, and nothing here decides whether a window is shown; that
    /// is left entirely to the subscribers.
    /// </summary>
    internal class SecondaryWindowsModel : ISecondaryWindowsModel
    {
        /// <summary>
        /// The five positional values arrive in the order owner, showHelpSupport,
        /// helpSupportFilename, caption, setTopMost, as passed by DisplayHelpSupport; an Action has
        /// no parameter names, so a handler that swaps two of the bools or two of the strings still
        /// compiles.
        /// </summary>
        public event Action<Form, bool, string, string, bool> HelpSupportShouldBeDisplayed;

        /// <summary>
        /// Raises HelpSupportHelpShouldBeDisplayed, not HelpSupportShouldBeDisplayed; the two
        /// events differ in signature by the file name and the topmost flag.
        /// </summary>
        public void DisplayHelpSupportHelp(Form parent, bool showHelpSupport, string caption)
        {
            // Reading the event field once into a local means a subscriber removed on another
            // thread between the null test and the call cannot turn the field null under the
            // invocation; the same pattern is used by every method below.
            Action<Form, bool, string> handler = HelpSupportHelpShouldBeDisplayed;
            // Null means nobody subscribed, and the request is silently dropped with no error or
            // return value to tell the caller.
            if (handler != null)
            {
                // The handler runs synchronously on the caller's thread; with several subscribers
                // they run in subscription order, and an exception from one skips the rest and
                // propagates out of this method.
                handler(parent, showHelpSupport, caption);
            }
        }

        public event Action<Form, bool, string> HelpSupportHelpShouldBeDisplayed;

        /// <summary>
        /// Passes all five values through without checking them, so a null owner, file name or
        /// caption reaches the handler as is.
        /// </summary>
        public void DisplayHelpSupport(Form owner, bool showHelpSupport, string helpSupportFilename, string caption, bool setTopMost)
        {
            Action<Form, bool, string, string, bool> handler = HelpSupportShouldBeDisplayed;
            if (handler != null)
            {
                handler(owner, showHelpSupport, helpSupportFilename, caption, setTopMost);
            }
        }

        /// <summary>
        /// Display and abort for PIN entry are separate events, so a subscriber that opens the
        /// window on the first must also listen to EnterOrTogglePinShouldBeAborted to close it.
        /// </summary>
        public event Action<Form, IEnterOrTogglePinArguments> EnterOrTogglePinShouldBeDisplayed;

        public event Action<bool> EnterOrTogglePinShouldBeAborted;

        public void DisplayEnterOrTogglePinHelp(Form parent)
        {
            Action<Form> handler = EnterOrTogglePinHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public event Action<Form> EnterOrTogglePinHelpShouldBeDisplayed;

        /// <summary>
        /// Forwards the owner form together with the arguments object; the same arguments instance
        /// reaches every subscriber, so a change one handler makes to it is seen by the next.
        /// </summary>
        public void DisplayEnterOrTogglePin(Form owner, IEnterOrTogglePinArguments arguments)
        {
            Action<Form, IEnterOrTogglePinArguments> handler = EnterOrTogglePinShouldBeDisplayed;
            if (handler != null)
            {
                handler(owner, arguments);
            }
        }

        /// <summary>
        /// Forwards pinShouldBeToggled unchanged; nothing here records whether a display was raised
        /// before, so an abort with no open window still reaches subscribers.
        /// </summary>
        public void AbortEnterOrTogglePin(bool pinShouldBeToggled)
        {
            Action<bool> handler = EnterOrTogglePinShouldBeAborted;
            if (handler != null)
            {
                handler(pinShouldBeToggled);
            }
        }

        /// <summary>
        /// PUK entry follows the same display, help and abort pattern as PIN entry, but its abort
        /// event carries no value.
        /// </summary>
        public event Action<Form, IEnterPukArguments> EnterPukShouldBeDisplayed;

        public event Action EnterPukShouldBeAborted;

        public void DisplayEnterPukHelp(Form parent)
        {
            Action<Form> handler = EnterPukHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public event Action<Form> EnterPukHelpShouldBeDisplayed;

        public void DisplayEnterPuk(Form owner, IEnterPukArguments arguments)
        {
            Action<Form, IEnterPukArguments> handler = EnterPukShouldBeDisplayed;
            if (handler != null)
            {
                handler(owner, arguments);
            }
        }

        /// <summary>
        /// Raises EnterPukShouldBeAborted with no arguments, so subscribers cannot tell from the
        /// event alone why the window is being closed.
        /// </summary>
        public void AbortEnterPuk()
        {
            Action handler = EnterPukShouldBeAborted;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// New PIN entry repeats the PUK layout: a display event with owner and arguments, a
        /// parameterless abort and a help event.
        /// </summary>
        public event Action<Form, IEnterNewPinArguments> EnterNewPinShouldBeDisplayed;

        public event Action EnterNewPinShouldBeAborted;

        public void DisplayEnterNewPinHelp(Form parent)
        {
            Action<Form> handler = EnterNewPinHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public event Action<Form> EnterNewPinHelpShouldBeDisplayed;

        public void DisplayEnterNewPin(Form owner, IEnterNewPinArguments arguments)
        {
            Action<Form, IEnterNewPinArguments> handler = EnterNewPinShouldBeDisplayed;
            if (handler != null)
            {
                handler(owner, arguments);
            }
        }

        public void AbortEnterNewPin()
        {
            Action handler = EnterNewPinShouldBeAborted;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Unlike the PIN and PUK entry events, the change-PIN display event carries no owner Form,
        /// only the arguments object.
        /// </summary>
        public event Action<IChangePinArguments> ChangePinShouldBeDisplayed;
        public event Action ChangePinShouldBeAborted;

        public void DisplayChangePinHelp(Form parent)
        {
            Action<Form> handler = ChangePinHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public event Action<Form> ChangePinHelpShouldBeDisplayed;

        /// <summary>
        /// Takes only the arguments; a subscriber that needs a parent window must obtain it some
        /// other way than through this event.
        /// </summary>
        public void DisplayChangePin(IChangePinArguments arguments)
        {
            Action<IChangePinArguments> handler = ChangePinShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        public void AbortChangePin()
        {
            Action handler = ChangePinShouldBeAborted;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Conflict option selection has display and help events but no abort or update event, so
        /// once raised the model offers no call to close or refresh it.
        /// </summary>
        public event Action<IChooseConflictManagementOptionArguments> ChooseConflictManagementOptionShouldBeDisplayed;

        public void DisplayChooseConflictManagementOptionHelp(Form parent)
        {
            Action<Form> handler = ChooseConflictManagementOptionHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public event Action<Form> ChooseConflictManagementOptionHelpShouldBeDisplayed;

        public void DisplayChooseConflictManagementOption(IChooseConflictManagementOptionArguments arguments)
        {
            Action<IChooseConflictManagementOptionArguments> handler = ChooseConflictManagementOptionShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        /// <summary>
        /// Conflict management likewise has only display and help events.
        /// </summary>
        public event Action<IManageConflictsArguments> ManageConflictsShouldBeDisplayed;

        public void DisplayManageConflictsHelp(Form parent)
        {
            Action<Form> handler = ManageConflictsHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public event Action<Form> ManageConflictsHelpShouldBeDisplayed;

        public void DisplayManageConflicts(IManageConflictsArguments arguments)
        {
            Action<IManageConflictsArguments> handler = ManageConflictsShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        public event Action<IViewAvailableWlansArguments> ViewAvailableWlansShouldBeDisplayed;

        /// <summary>
        /// Carries the network sequence itself rather than an arguments object, so updates after
        /// the first display need only the new list.
        /// </summary>
        public event Action<IEnumerable<IGuiWlanNetwork>> ViewAvailableWlansShouldBeUpdated;

        public void DisplayViewAvailableWlansHelp(Form parent)
        {
            Action<Form> handler = ViewAvailableWlansHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public event Action<Form> ViewAvailableWlansHelpShouldBeDisplayed;

        public void DisplayViewAvailableWlans(IViewAvailableWlansArguments arguments)
        {
            Action<IViewAvailableWlansArguments> handler = ViewAvailableWlansShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        /// <summary>
        /// The enumerable is handed on as is, neither enumerated nor copied here; a lazily
        /// evaluated sequence is evaluated by each handler that reads it, and a null sequence is
        /// forwarded too.
        /// </summary>
        public void UpdateViewAvailableWlans(IEnumerable<IGuiWlanNetwork> wlanNetworks)
        {
            Action<IEnumerable<IGuiWlanNetwork>> handler = ViewAvailableWlansShouldBeUpdated;
            if (handler != null)
            {
                handler(wlanNetworks);
            }
        }

        /// <summary>
        /// WLAN password entry has a display event and a separate verification event; there is no
        /// help or abort event for it.
        /// </summary>
        public event Action<IEnterWlanPasswordArguments> EnterWlanPasswordShouldBeDisplayed;
        public event Action<IVerifyWlanPasswordArguments> EnterWlanPasswordPasswordShouldBeVerified;

        /// <summary>
        /// Raises the verification event with the arguments object; whatever outcome a handler
        /// produces is not returned through this method, which is void.
        /// </summary>
        public void VerifyEnterWlanPasswordPassword(IVerifyWlanPasswordArguments arguments)
        {
            Action<IVerifyWlanPasswordArguments> handler = EnterWlanPasswordPasswordShouldBeVerified;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        public void DisplayEnterWlanPassword(IEnterWlanPasswordArguments arguments)
        {
            Action<IEnterWlanPasswordArguments> handler = EnterWlanPasswordShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        /// <summary>
        /// Profile creation and editing use three events: one to show the window, one to check a
        /// profile and one to save it, all raised independently with no ordering enforced here.
        /// </summary>
        public event Action<ICreateOrEditWlanProfileArguments> CreateOrEditWlanProfileShouldBeDisplayed;
        public event Action<ICheckWlanProfileArguments> CreateOrEditWlanProfileProfileShouldBeChecked;
        public event Action<ISaveWlanProfileArguments> CreateOrEditWlanProfileProfileShouldBeSaved;

        /// <summary>
        /// Nothing here requires a check before a save; SaveCreateOrEditWlanProfileProfile raises
        /// its event whether or not this one was raised first.
        /// </summary>
        public void CheckCreateOrEditWlanProfileProfile(ICheckWlanProfileArguments arguments)
        {
            Action<ICheckWlanProfileArguments> handler = CreateOrEditWlanProfileProfileShouldBeChecked;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        public void SaveCreateOrEditWlanProfileProfile(ISaveWlanProfileArguments arguments)
        {
            Action<ISaveWlanProfileArguments> handler = CreateOrEditWlanProfileProfileShouldBeSaved;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        public event Action<Form> CreateOrEditWlanProfileHelpShouldBeDisplayed;

        public void DisplayCreateOrEditWlanProfileHelp(Form parent)
        {
            Action<Form> handler = CreateOrEditWlanProfileHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public void DisplayCreateOrEditWlanProfile(ICreateOrEditWlanProfileArguments arguments)
        {
            Action<ICreateOrEditWlanProfileArguments> handler = CreateOrEditWlanProfileShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        /// <summary>
        /// Device removal has only display and help events.
        /// </summary>
        public event Action<IRemoveDeviceArguments> RemoveDeviceShouldBeDisplayed;

        public event Action<Form> RemoveDeviceHelpShouldBeDisplayed;

        public void DisplayRemoveDeviceHelp(Form parent)
        {
            Action<Form> handler = RemoveDeviceHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public void DisplayRemoveDevice(IRemoveDeviceArguments arguments)
        {
            Action<IRemoveDeviceArguments> handler = RemoveDeviceShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        public event Action<IDeviceSettingsArguments> DeviceSettingsShouldBeDisplayed;
        /// <summary>
        /// Raised by UpdateDeviceSettingsRatPreferences with supported preferences first, selected
        /// preference second and the permission flag last; both enum values share one type, so
        /// swapping them in a handler is not caught at compile time.
        /// </summary>
        public event Action<PreferredWanConnection, PreferredWanConnection, bool> DeviceSettingsRatPreferencesShouldBeUpdated;
        public event Action<IL2MobileSimPinOptions> DeviceSettingsPinOptionsShouldBeUpdated;
        /// <summary>
        /// Five positional bools in the order tool visible, configured as SMS card, notification
        /// needed, card present, SIM current; see UpdateDeviceSettingsUltraCardOptions.
        /// </summary>
        public event Action<bool, bool, bool, bool, bool> DeviceSettingsUltraCardOptionsShouldBeUpdated;
        public event Action<Form> DeviceSettingsHelpShouldBeDisplayed;

        public void DisplayDeviceSettingsHelp(Form parent)
        {
            Action<Form> handler = DeviceSettingsHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        /// <summary>
        /// The following events run in the opposite direction to the Update events above: they
        /// carry a choice made in the settings window to subscribers.
        /// </summary>
        public event Action<PreferredWanConnection> DeviceSettingsCurrentRatPreferenceShouldBeChanged;

        public void ChangeDeviceSettingsCurrentRatPreference(PreferredWanConnection ratPreference)
        {
            Action<PreferredWanConnection> handler = DeviceSettingsCurrentRatPreferenceShouldBeChanged;
            if (handler != null)
            {
                handler(ratPreference);
            }
        }

        public event Action DeviceSettingsPinShouldBeChanged;

        /// <summary>
        /// Raises a parameterless event, so the subscriber must decide how the PIN change is
        /// carried out.
        /// </summary>
        public void ChangeDeviceSettingsPin()
        {
            Action handler = DeviceSettingsPinShouldBeChanged;
            if (handler != null)
            {
                handler();
            }
        }

        public event Action<bool> DeviceSettingsPinRequestShouldBeToggled;

        /// <summary>
        /// Forwards pinShouldBeEnabled as the desired state, so a true value asks for the PIN
        /// request to be on, not for the current state to be flipped.
        /// </summary>
        public void ToggleDeviceSettingsPinRequest(bool pinShouldBeEnabled)
        {
            Action<bool> handler = DeviceSettingsPinRequestShouldBeToggled;
            if (handler != null)
            {
                handler(pinShouldBeEnabled);
            }
        }

        public event Action<ISetSavePinOptionArguments> DeviceSettingsSavePinOptionShouldBeSet;

        /// <summary>
        /// Passes the save-PIN choice as an arguments object rather than a bare bool, unlike the
        /// start and exit options below.
        /// </summary>
        public void SetDeviceSettingsSavePinOption(ISetSavePinOptionArguments arguments)
        {
            Action<ISetSavePinOptionArguments> handler = DeviceSettingsSavePinOptionShouldBeSet;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        public event Action<bool> DeviceSettingsEnableAfterStartOptionShouldBeSet;

        /// <summary>
        /// The start and exit options are separate events, so setting one never raises the other.
        /// </summary>
        public void SetDeviceSettingsEnableAfterStartOption(bool deviceShouldBeEnabledAfterStart)
        {
            Action<bool> handler = DeviceSettingsEnableAfterStartOptionShouldBeSet;
            if (handler != null)
            {
                handler(deviceShouldBeEnabledAfterStart);
            }
        }

        public event Action<bool> DeviceSettingsDisableBeforeExitOptionShouldBeSet;

        public void SetDeviceSettingsDisableBeforeExitOption(bool deviceShouldBeDisabledBeforeExit)
        {
            Action<bool> handler = DeviceSettingsDisableBeforeExitOptionShouldBeSet;
            if (handler != null)
            {
                handler(deviceShouldBeDisabledBeforeExit);
            }
        }

        /// <summary>
        /// Raising this does not also raise the RAT, PIN or card update events; a subscriber that
        /// fills those parts of the window needs the Update calls that follow.
        /// </summary>
        public void DisplayDeviceSettings(IDeviceSettingsArguments arguments)
        {
            Action<IDeviceSettingsArguments> handler = DeviceSettingsShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        /// <summary>
        /// Forwards the three values in declaration order; nothing here checks that the selected
        /// preference is among the supported ones.
        /// </summary>
        public void UpdateDeviceSettingsRatPreferences(PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed)
        {
            Action<PreferredWanConnection, PreferredWanConnection, bool> handler = DeviceSettingsRatPreferencesShouldBeUpdated;
            if (handler != null)
            {
                handler(supportedRatPreferences, selectedRatPreference, settingCurrentRatPreferenceIsAllowed);
            }
        }

        public void UpdateDeviceSettingsPinOptions(IL2MobileSimPinOptions pinOptions)
        {
            Action<IL2MobileSimPinOptions> handler = DeviceSettingsPinOptionsShouldBeUpdated;
            if (handler != null)
            {
                handler(pinOptions);
            }
        }

        /// <summary>
        /// Passes the five flags in exactly the parameter order of the method; a handler that wants
        /// to read them must take them in the same order.
        /// </summary>
        public void UpdateDeviceSettingsUltraCardOptions(bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
        {
            Action<bool, bool, bool, bool, bool> handler = DeviceSettingsUltraCardOptionsShouldBeUpdated;
            if (handler != null)
            {
                handler(ultraCardToolIsVisible, configuredAsSmsUltraCard, ultraCardNotificationIsNeeded, ultraCardIsPresent, simIsCurrent);
            }
        }

        public event Action<IViewAvailableNetworksArguments> ViewAvailableNetworksShouldBeDisplayed;

        /// <summary>
        /// Updates reuse the display event's arguments type, so a refresh carries the same kind of
        /// data as the first display rather than a list alone.
        /// </summary>
        public event Action<IViewAvailableNetworksArguments> ViewAvailableNetworksShouldBeUpdated;

        public event Action ViewAvailableNetworksShouldBeAborted;

        public void DisplayViewAvailableNetworksHelp(Form parent)
        {
            Action<Form> handler = ViewAvailableNetworksHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public event Action<Form> ViewAvailableNetworksHelpShouldBeDisplayed;

        public void DisplayViewAvailableNetworks(IViewAvailableNetworksArguments arguments)
        {
            Action<IViewAvailableNetworksArguments> handler = ViewAvailableNetworksShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        /// <summary>
        /// May be raised any number of times; nothing here checks that DisplayViewAvailableNetworks
        /// ran first.
        /// </summary>
        public void UpdateViewAvailableNetworks(IViewAvailableNetworksArguments arguments)
        {
            Action<IViewAvailableNetworksArguments> handler = ViewAvailableNetworksShouldBeUpdated;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        /// <summary>
        /// Raises a parameterless abort, the only way this model signals the network list window to
        /// stop.
        /// </summary>
        public void AbortViewAvailableNetworks()
        {
            Action handler = ViewAvailableNetworksShouldBeAborted;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Multiple-device selection takes an owner form, like the PIN and PUK windows, plus its
        /// own arguments type.
        /// </summary>
        public event Action<Form, IL2MultipleDevicesArguments> MultipleDevicesShouldBeDisplayed;

        public event Action<Form> MultipleDevicesHelpShouldBeDisplayed;

        public void DisplayMultipleDevicesHelp(Form parent)
        {
            Action<Form> handler = MultipleDevicesHelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(parent);
            }
        }

        public void DisplayMultipleDevices(Form owner, IL2MultipleDevicesArguments arguments)
        {
            Action<Form, IL2MultipleDevicesArguments> handler = MultipleDevicesShouldBeDisplayed;
            if (handler != null)
            {
                handler(owner, arguments);
            }
        }

        /// <summary>
        /// The constructor does nothing, so every event starts with no subscribers and each raise
        /// method is a no-op until something attaches; being internal, only code in the same
        /// assembly can create an instance.
        /// </summary>
        internal SecondaryWindowsModel()
        {
        }
    }
}
