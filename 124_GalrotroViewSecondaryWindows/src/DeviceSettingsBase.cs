/*
 * Hosts a tabbed device-settings dialog whose network, power-management and SIM pages are built in
 * code and placed in designer tab pages. The constructor must run in a fixed order: the designer
 * layout creates the tabs, InitializeResources creates and inserts the pages, event wiring
 * follows, and only then are the pages filled from the supplied options. Afterwards the owner
 * pushes new values through the Update methods. Most of the public events forward subscriptions
 * straight to the matching page. Result reports whether the dialog ended through the OK button,
 * which is relabelled as Close.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.SecondaryWindows
{
    internal partial class DeviceSettingsBase : DialogFormBase
    {
        /// <summary>
        /// Records how the dialog ended; it starts as DialogResult.None, so closing the window any
        /// other way leaves Result false.
        /// </summary>
        private DialogResult result;

        /// <summary>
        /// The three pages stay null until InitializeResources runs, so the Update methods, the
        /// pass-through properties and the forwarding events all need the constructor to have
        /// finished.
        /// </summary>
        private DeviceSettingsNetworkPage networkPage;
        private DeviceSettingsPowerMgmPage powerMgmPage;
        private DeviceSettingsSimOptionsPage simOptionsPage;

        private void InitializeResources(IManagedToolTipLogicModel managedToolTip, IL2CoreGuiSeparation coreGuiSeparation)
        {
            tabPageNetwork.Text = Resources.Strings.MobileDeviceNetworkPreferencesSettings;
            tabPagePower.Text = Resources.Strings.MobileDevicePowerManagementSettings;
            tabPageSim.Text = Resources.Strings.MobileDeviceSimOptionsSettings;

            // The network page needs coreGuiSeparation for its button captions and its DPI-based
            // spacing, and the SIM page needs the tooltip model; each page is docked to the top of
            // its tab.
            networkPage = new DeviceSettingsNetworkPage(coreGuiSeparation) { Dock = DockStyle.Top, Anchor = AnchorStyles.Left };
            powerMgmPage = new DeviceSettingsPowerMgmPage() { Dock = DockStyle.Top, Anchor = AnchorStyles.Left };
            simOptionsPage = new DeviceSettingsSimOptionsPage(managedToolTip) { Dock = DockStyle.Top, Anchor = AnchorStyles.Left };

            tabPageNetwork.Controls.Add(networkPage);
            tabPagePower.Controls.Add(powerMgmPage);
            tabPageSim.Controls.Add(simOptionsPage);

            // Only OK is handed to ConfigureButtons; Cancel is hidden and only gets its caption.
            var buttonsToCustomize = new System.Collections.Generic.List<Button> { btnOK };

            btnOK.Text = Resources.Strings.ButtonClose;
            btnCancel.Visible = false;
            btnCancel.Text = Resources.Strings.ButtonCancel;

            ConfigureButtons(buttonsToCustomize);

            ShowIcon = false;
            Text = Resources.StringsResolverProxy.GetString(Resources.StringsResolverProxy.GetString(Resources.Strings.MobileDeviceSettings));
        }

        private void UpdateGuiElements(IL2MobileSimPinOptions pinOptions, IL2MobileDevicePowerOptions powerOptions, PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed, bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
        {
            // The order is SIM, then network, then power; the network step may switch the selected
            // tab to the power page.
            UpdateGuiElementsForSimOptions(pinOptions, ultraCardToolIsVisible, configuredAsSmsUltraCard, ultraCardNotificationIsNeeded, ultraCardIsPresent, simIsCurrent);
            UpdateGuiElementsForRatPreferences(supportedRatPreferences, selectedRatPreference, settingCurrentRatPreferenceIsAllowed);
            UpdateGuiElementsForPowerManagement(powerOptions);
        }

        private void UpdateGuiElementsForSimOptions(IL2MobileSimPinOptions pinOptions, bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
        {
            simOptionsPage.UpdateGuiElements(pinOptions, ultraCardToolIsVisible, configuredAsSmsUltraCard, ultraCardNotificationIsNeeded, ultraCardIsPresent, simIsCurrent);
        }

        private void UpdateGuiElementsForRatPreferences(PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed)
        {
            try
            {
                var loadingNetworkPageWasSuccessfull = networkPage.UpdateGuiElements(supportedRatPreferences, selectedRatPreference, settingCurrentRatPreferenceIsAllowed);
                // The page returns false both when no supported option exists and when changing
                // the preference is not allowed, so in either case the dialog opens on the power
                // tab instead of the disabled network tab.
                if (!loadingNetworkPageWasSuccessfull) PageContainer.SelectTab(tabPagePower);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failing page does not stop the
                // constructor from finishing.
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void UpdateGuiElementsForPowerManagement(IL2MobileDevicePowerOptions powerOptions)
        {
            try
            {
                powerMgmPage.UpdateGuiElements(powerOptions);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Called once from the constructor; DeregisterEvents removes the same three handlers.
        /// </summary>
        protected void RegisterEvents()
        {
            btnCancel.Click += OnCancelClick;
            btnOK.Click += OnOkClick;
            HelpRequested += OnHelpRequested;
        }

        protected void DeregisterEvents()
        {
            btnOK.Click -= OnOkClick;
            btnCancel.Click -= OnCancelClick;
            HelpRequested -= OnHelpRequested;
        }
      
        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            try
            {
                // The form itself is passed to subscribers; any exception they throw is discarded
                // here.
                HelpShouldBeDisplayed?.Invoke(this);
            }
            catch (Exception)
            {
            }
        }

        protected virtual void OnCancelClick(object sender, EventArgs e)
        {
            // Only records the result and does not close the form; derived forms can override
            // this.
            result = DialogResult.Cancel;
        }

        protected virtual void OnOkClick(object sender, EventArgs e)
        {
            // The result is stored before Close so that Result already reads true when the owner
            // checks it after closing.
            result = DialogResult.OK;
            Close();
        }

        internal DeviceSettingsBase(IManagedToolTipLogicModel managedToolTip, IL2CoreGuiSeparation coreGuiSeparation, IL2MobileSimPinOptions pinOptions, IL2MobileDevicePowerOptions powerOptions, PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed, bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
        {
            // InitializeComponent must come first because InitializeResources adds the pages into
            // the tab pages it creates, and UpdateGuiElements needs those pages.
            InitializeComponent();
            InitializeResources(managedToolTip, coreGuiSeparation);
            RegisterEvents();
            UpdateGuiElements(pinOptions, powerOptions, supportedRatPreferences, selectedRatPreference, settingCurrentRatPreferenceIsAllowed, ultraCardToolIsVisible, configuredAsSmsUltraCard, ultraCardNotificationIsNeeded, ultraCardIsPresent, simIsCurrent);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose call, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        internal bool Result
        {
            get
            {
                // True only after the OK (Close) button was clicked; Cancel or DialogResult.None
                // both give false.
                return result == DialogResult.OK;
            }
        }

        internal bool RegisterUltraCardSim
        {
            get
            {
                // Reads the SIM page's current state each time and does not cache it.
                return simOptionsPage.RegisterUltraCardSim;
            }
        }

        internal bool WarnUsingUltraCardSim
        {
            get
            {
                return simOptionsPage.WarnUsingUltraCardSim;
            }
        }

        internal void UpdateUltraCardOptions(bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
        {
            simOptionsPage.UpdateUltraCardOptions(ultraCardToolIsVisible, configuredAsSmsUltraCard, ultraCardNotificationIsNeeded, ultraCardIsPresent, simIsCurrent);
            // Refresh repaints the whole form after the SIM page has changed its controls.
            Refresh();
        }

        internal void UpdatePinOptions(IL2MobileSimPinOptions pinOptions)
        {
            simOptionsPage.UpdatePinOptions(pinOptions);
        }

        internal void UpdateRatPreferences(PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed)
        {
            // Unlike the constructor path, this ignores the page's return value, so a later update
            // never changes the selected tab.
            networkPage.UpdateRatPreferences(supportedRatPreferences, selectedRatPreference, settingCurrentRatPreferenceIsAllowed);
        }

        /// <summary>
        /// The only event raised by this form itself; the events below just attach handlers to a
        /// page's own event.
        /// </summary>
        internal event Action<Form> HelpShouldBeDisplayed;

        internal event Action<PreferredWanConnection> CurrentRatPreferenceShouldBeChanged
        {
            // Handlers go directly onto the network page's event, so they receive the value of the
            // radio button the user clicked.
            add { networkPage.CurrentRatPreferenceShouldBeChanged += value; }
            remove { networkPage.CurrentRatPreferenceShouldBeChanged -= value; }
        }

        internal event Action PinShouldBeChanged
        {
            add { simOptionsPage.PinShouldBeChanged += value; }
            remove { simOptionsPage.PinShouldBeChanged -= value; }
        }

        internal event Action<bool> PinRequestShouldBeToggled
        {
            add { simOptionsPage.PinRequestShouldBeToggled += value; }
            remove { simOptionsPage.PinRequestShouldBeToggled -= value; }
        }

        internal event Action<ISetSavePinOptionArguments> SavePinOptionShouldBeSet
        {
            add { simOptionsPage.SavePinOptionShouldBeSet += value; }
            remove { simOptionsPage.SavePinOptionShouldBeSet -= value; }
        }

        /// <summary>
        /// Both power events forward in the same way to the power-management page.
        /// </summary>
        internal event Action<bool> EnableAfterStartOptionShouldBeSet
        {
            add { powerMgmPage.EnableAfterStartOptionShouldBeSet += value; }
            remove { powerMgmPage.EnableAfterStartOptionShouldBeSet -= value; }
        }

        internal event Action<bool> DisableBeforeExitOptionShouldBeSet
        {
            add { powerMgmPage.DisableBeforeExitOptionShouldBeSet += value; }
            remove { powerMgmPage.DisableBeforeExitOptionShouldBeSet -= value; }
        }
    }
}
