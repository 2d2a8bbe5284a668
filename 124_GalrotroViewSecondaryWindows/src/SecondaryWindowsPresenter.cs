/*
 * Connects a secondary-windows model to its view using event subscriptions made once in the
 * constructor. Model events that ask for a dialog to be displayed, updated or aborted call
 * straight into the view's matching methods. View events for help, WLAN password verification,
 * profile checks and saves, and device-settings changes call straight into the model. The
 * presenter keeps no other state and calls nothing itself, so after construction all traffic runs
 * through these delegates. The delegate types on each side must match the target method signatures
 * exactly.
 */
namespace Galrotro.View.SecondaryWindows
{
    #region Namespace list

    using Gui.Interfaces.Common;
    using Gui.Interfaces.Model;
    using Gui.Interfaces.View;

    #endregion Namespace list

    internal class SecondaryWindowsPresenter
    {
        #region Private fields

        private readonly ISecondaryWindowsModel model;
        private readonly ISecondaryWindowsView view;

        #endregion Private fields

        /// <summary>
        /// Joins the two: every dialog the model asks for is opened, updated or aborted by the
        /// view, and every request the view's dialogs raise (help, checks, settings changes) goes
        /// back to the model.
        /// </summary>
        internal SecondaryWindowsPresenter(ISecondaryWindowsModel model, ISecondaryWindowsView view)
        {
            // Subscriptions use +=, so building two presenters over the same model and view would
            // run every handler twice per event.
            this.model = model;
            this.view = view;

            // Model to view: every event the model raises invokes the view method with the same
            // arguments, synchronously on the raising thread.
            model.HelpSupportShouldBeDisplayed += view.DisplayHelpSupport;
            model.EnterOrTogglePinShouldBeDisplayed += view.DisplayEnterOrTogglePin;
            model.EnterOrTogglePinShouldBeAborted += view.AbortEnterOrTogglePin;
            model.EnterPukShouldBeDisplayed += view.DisplayEnterPuk;
            model.EnterPukShouldBeAborted += view.AbortEnterPuk;
            model.EnterNewPinShouldBeDisplayed += view.DisplayEnterNewPin;
            model.EnterNewPinShouldBeAborted += view.AbortEnterNewPin;
            model.ChangePinShouldBeDisplayed += view.DisplayChangePin;
            model.ChangePinShouldBeAborted += view.AbortChangePin;
            model.ChooseConflictManagementOptionShouldBeDisplayed += view.DisplayChooseConflictManagementOption;
            model.ManageConflictsShouldBeDisplayed += view.DisplayManageConflicts;
            model.ViewAvailableWlansShouldBeDisplayed += view.DisplayViewAvailableWlans;
            // Display, Update and Abort are separate subscriptions, so a model can refresh or
            // close a dialog through its own event without reopening it.
            model.ViewAvailableWlansShouldBeUpdated += view.UpdateViewAvailableWlans;
            model.EnterWlanPasswordShouldBeDisplayed += view.DisplayEnterWlanPassword;
            model.CreateOrEditWlanProfileShouldBeDisplayed += view.DisplayCreateOrEditWlanProfile;
            model.RemoveDeviceShouldBeDisplayed += view.DisplayRemoveDevice;
            model.DeviceSettingsShouldBeDisplayed += view.DisplayDeviceSettings;
            model.DeviceSettingsRatPreferencesShouldBeUpdated += view.UpdateDeviceSettingsRatPreferences;
            model.DeviceSettingsPinOptionsShouldBeUpdated += view.UpdateDeviceSettingsPinOptions;
            model.DeviceSettingsUltraCardOptionsShouldBeUpdated += view.UpdateDeviceSettingsUltraCardOptions;
            model.ViewAvailableNetworksShouldBeDisplayed += view.DisplayViewAvailableNetworks;
            model.ViewAvailableNetworksShouldBeUpdated += view.UpdateViewAvailableNetworks;
            model.ViewAvailableNetworksShouldBeAborted += view.AbortViewAvailableNetworks;
            model.MultipleDevicesShouldBeDisplayed += view.DisplayMultipleDevices;

            // View to model: each request a dialog raises is handled by the model method of the
            // matching name.
            view.HelpSupportHelpShouldBeDisplayed += model.DisplayHelpSupportHelp;
            view.EnterOrTogglePinHelpShouldBeDisplayed += model.DisplayEnterOrTogglePinHelp;
            view.EnterPukHelpShouldBeDisplayed += model.DisplayEnterPukHelp;
            view.EnterNewPinHelpShouldBeDisplayed += model.DisplayEnterNewPinHelp;
            view.ChangePinHelpShouldBeDisplayed += model.DisplayChangePinHelp;
            view.ChooseConflictManagementOptionHelpShouldBeDisplayed += model.DisplayChooseConflictManagementOptionHelp;
            view.ManageConflictsHelpShouldBeDisplayed += model.DisplayManageConflictsHelp;
            view.ViewAvailableWlansHelpShouldBeDisplayed += model.DisplayViewAvailableWlansHelp;
            // Password verification and profile check and save are routed like the help requests:
            // one view event maps to one model method.
            view.EnterWlanPasswordPasswordShouldBeVerified += model.VerifyEnterWlanPasswordPassword;
            view.CreateOrEditWlanProfileProfileShouldBeChecked += model.CheckCreateOrEditWlanProfileProfile;
            view.CreateOrEditWlanProfileProfileShouldBeSaved += model.SaveCreateOrEditWlanProfileProfile;
            view.CreateOrEditWlanProfileHelpShouldBeDisplayed += model.DisplayCreateOrEditWlanProfileHelp;
            view.RemoveDeviceHelpShouldBeDisplayed += model.DisplayRemoveDeviceHelp;
            view.DeviceSettingsHelpShouldBeDisplayed += model.DisplayDeviceSettingsHelp;
            // Each device setting has its own event and model handler, so adding a setting needs a
            // new pair of lines here.
            view.DeviceSettingsCurrentRatPreferenceShouldBeChanged += model.ChangeDeviceSettingsCurrentRatPreference;
            view.DeviceSettingsPinShouldBeChanged += model.ChangeDeviceSettingsPin;
            view.DeviceSettingsPinRequestShouldBeToggled += model.ToggleDeviceSettingsPinRequest;
            view.DeviceSettingsSavePinOptionShouldBeSet += model.SetDeviceSettingsSavePinOption;
            view.DeviceSettingsEnableAfterStartOptionShouldBeSet += model.SetDeviceSettingsEnableAfterStartOption;
            view.DeviceSettingsDisableBeforeExitOptionShouldBeSet += model.SetDeviceSettingsDisableBeforeExitOption;
            view.ViewAvailableNetworksHelpShouldBeDisplayed += model.DisplayViewAvailableNetworksHelp;
            view.MultipleDevicesHelpShouldBeDisplayed += model.DisplayMultipleDevicesHelp;
        }
    }
}
