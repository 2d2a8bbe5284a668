using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IChangePinArguments = Galrotro.Gui.Interfaces.Common.IChangePinArguments;

namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// This view is specialized in showing the secondary windows used by the Gui-components.
    /// The interface contains all public methods and events offered by this type.
    /// </summary>
    internal class SecondaryWindowsView : ISecondaryWindowsView
    {
        #region Member variables.

        /// <summary>
        /// Kept for the lifetime of the view and passed into every device settings dialog this view
        /// creates.
        /// </summary>
        private readonly IManagedToolTipLogicModel managedToolTip;

        #endregion

        #region HelpSupport specific functionality.

        /// <summary>
        /// This event is triggered when the help should be displayed.
        /// | Parent | Show Help Support | Caption |
        /// </summary>
        public event Action<Form, bool, string> HelpSupportHelpShouldBeDisplayed;

        /// <summary>
        /// Shows the help support overlay view to the user.
        /// </summary>
        /// <param name="owner">The form which owns the dialog that should be shown (null is allowed for re-centering the help).</param>
        /// <param name="showHelpSupport">If true the help support should be shown otherwise hidden.</param>
        /// <param name="helpSupportFilename">The name of the help file mapping to the current view.</param>
        /// <param name="caption">The caption that should be shown on the view.</param>
        /// <param name="setTopMost">If true the view should be on top of the screen otherwise false.</param>
        public void DisplayHelpSupport(Form owner, bool showHelpSupport, string helpSupportFilename, string caption, bool setTopMost)
        {
            // Errors are reported here and never rethrown, so a failure in a help overlay cannot
            // reach the caller.
            try
            {
                // A new overlay is created on every call and disposed after it closes, so no state
                // carries over between calls.
                var helpSupportForm = new HelpSupport();
                helpSupportForm.ShowHelpSupport = showHelpSupport;
                helpSupportForm.HelpSupportFilename = helpSupportFilename;
                helpSupportForm.Caption = caption;
                // TopMost is only ever switched on here. When setTopMost is false, the form keeps
                // its own default.
                if (setTopMost)
                {
                    helpSupportForm.TopMost = true;
                }

                // The overlay's help requests are forwarded through this view only while the modal
                // dialog is open.
                helpSupportForm.HelpShouldBeDisplayed += this.OnHelpSupportHelpShouldBeDisplayed;
                // ShowDialog blocks until the overlay closes. The owner may be null, which is
                // allowed for re-centering the help.
                helpSupportForm.ShowDialog(owner);
                // The handler is unsubscribed before Dispose, so a disposed overlay keeps no
                // reference to this view.
                helpSupportForm.HelpShouldBeDisplayed -= this.OnHelpSupportHelpShouldBeDisplayed;
                helpSupportForm.Dispose();
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// A help support request was fired and is now redirected to the subscribers of this view.
        /// </summary>
        /// <param name="parent">The parent form.</param>
        /// <param name="showHelpSupport">If true the help support should be shown otherwise hidden.</param>
        /// <param name="caption">The caption that should be shown on the view.</param>
        private void OnHelpSupportHelpShouldBeDisplayed(Form parent, bool showHelpSupport, string caption)
        {
            // The delegate is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot cause a null invocation.
            var eventHandler = this.HelpSupportHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent, showHelpSupport, caption);
            }
        }

        #endregion

        #region Enter or toggle pin specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to enter or toggle Pin.
        /// </summary>
        public event Action<Form> EnterOrTogglePinHelpShouldBeDisplayed;

        /// <summary>
        /// Member object used for storing the enter or toggle pin requests from the logic business model.
        /// </summary>
        private EnterOrTogglePin enterOrTogglePin;
        /// <summary>
        /// Records whether the dialog now open was asked to toggle or to enter the PIN.
        /// AbortEnterOrTogglePin compares against it to abort only the matching kind of request.
        /// </summary>
        private bool pinShouldBeToggled;

        /// <summary>
        /// Shows the enter or toggle pin view to allow the user to enter a Pin.
        /// </summary>
        /// <param name="owner">The form which owns the dialog that should be shown.</param>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayEnterOrTogglePin(Form owner, IEnterOrTogglePinArguments arguments)
        {
            // The tracer wraps the whole call, including the time the modal dialog stays open, and
            // is disposed when the method returns or the error has been reported.
            using (var tracer = new Tracer())
            {
                try
                {
                    // A null arguments object counts as "enter" rather than "toggle", so the abort
                    // check still has a defined value.
                    this.pinShouldBeToggled = arguments != null && arguments.PinShouldBeToggled;

                    // Only the owner's name is traced. A null owner is written as "Null" instead
                    // of failing.
                    var ownerName = owner == null ? "Null" : owner.Name;

                    // The dialog is kept in a field, not a local, so AbortEnterOrTogglePin can
                    // reach it while ShowDialog is still blocking this call.
                    enterOrTogglePin = new EnterOrTogglePin(arguments);
                    enterOrTogglePin.HelpShouldBeDisplayed += OnEnterOrTogglePinHelpShouldBeDisplayed;
                    // Activate is called before ShowDialog so the dialog is brought forward as
                    // soon as it appears.
                    enterOrTogglePin.Activate();

                    tracer.WriteTraceLine(string.Format("ShowDialog({0}), toggle:{1}", ownerName, pinShouldBeToggled));
                    // Blocks until the user closes the dialog or AbortEnterOrTogglePin aborts it.
                    enterOrTogglePin.ShowDialog(owner);
                    enterOrTogglePin.HelpShouldBeDisplayed -= OnEnterOrTogglePinHelpShouldBeDisplayed;

                    // The results are read from the form after ShowDialog returns and before
                    // Dispose, while its properties still hold the user's input.
                    var result = arguments.Result;
                    // Only an OK result counts as an entered PIN. Cancel, abort or closing the
                    // window all give false. EnteredPin and PinShouldBeSaved are still copied in
                    // every case.
                    result.PinWasEntered = enterOrTogglePin.DialogResult == DialogResult.OK;
                    result.EnteredPin = enterOrTogglePin.EnteredPin;
                    result.PinShouldBeSaved = enterOrTogglePin.PinShouldBeSaved;

                    // The field is cleared after disposal, so a later abort finds null and does
                    // nothing.
                    enterOrTogglePin.Dispose();
                    enterOrTogglePin = null;
                }
                catch (Exception error)
                {
                    // If anything above throws, the result may be filled only in part or not at
                    // all, and the dialog field is not cleared.
                    DisplayMessages.ReportError(error);
                }
            }
        }

        /// <summary>
        /// Aborts the enter or toggle pin dialog.
        /// </summary>
        /// <param name="pinShouldBeToggled">If true the pin should be toggled otherwise entered.</param>
        public void AbortEnterOrTogglePin(bool pinShouldBeToggled)
        {
            // An abort arriving when no dialog is open is harmless. The null check turns it into a
            // no-op.
            try
            {
                // Both conditions must hold: a request to abort a toggle must not close an open
                // "enter PIN" dialog, and the other way round.
                if (pinShouldBeToggled == this.pinShouldBeToggled && enterOrTogglePin != null)
                {
                    enterOrTogglePin.AbortDialog();
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Called when this view want help on how to enter or toggle pin.
        /// </summary>
        /// <param name="parent">The form that holds this dialog.</param>
        private void OnEnterOrTogglePinHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.EnterOrTogglePinHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Enter Puk specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to enter Puk.
        /// </summary>
        public event Action<Form> EnterPukHelpShouldBeDisplayed;

        /// <summary>
        /// Member object used for storing the puk entry requests from the logic business model.
        /// </summary>
        private EnterPuk enterPuk;

        /// <summary>
        /// Shows the enter puk view.
        /// </summary>
        /// <param name="owner">The form that owns the dialog that should be shown.</param>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayEnterPuk(Form owner, IEnterPukArguments arguments)
        {
            try
            {
                // Kept in a field so AbortEnterPuk can close it while ShowDialog is blocking.
                enterPuk = new EnterPuk(arguments);
                enterPuk.HelpShouldBeDisplayed += OnEnterPukHelpShouldBeDisplayed;
                // Blocks until the user closes the dialog or AbortEnterPuk aborts it.
                enterPuk.ShowDialog(owner);
                enterPuk.HelpShouldBeDisplayed -= OnEnterPukHelpShouldBeDisplayed;

                // The results are read from the form before Dispose. EnteredPuk is copied even
                // when the dialog was not confirmed.
                var result = arguments.Result;
                result.EnteredPuk = enterPuk.EnteredPuk;
                // Only DialogResult.OK marks the PUK as entered. Callers should check this flag
                // before using EnteredPuk.
                result.PukWasEntered = enterPuk.DialogResult == DialogResult.OK;

                enterPuk.Dispose();
                // Clearing the field makes later AbortEnterPuk calls no-ops.
                enterPuk = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Aborts the enter puk dialog.
        /// </summary>
        public void AbortEnterPuk()
        {
            try
            {
                // Without an open dialog there is nothing to abort, so the call does nothing.
                if (enterPuk != null)
                {
                    enterPuk.AbortDialog();
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Called when this view want help on how to enter puk.
        /// </summary>
        /// <param name="parent">The form that holds this dialog.</param>
        private void OnEnterPukHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.EnterPukHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Enter New Pin specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to enter new Pin.
        /// </summary>
        public event Action<Form> EnterNewPinHelpShouldBeDisplayed;

        /// <summary>
        /// Member object used for storing the new pin entry requests from the logic business model.
        /// </summary>
        private EnterNewPin enterNewPin;

        /// <summary>
        /// Shows the enter new pin view.
        /// </summary>
        /// <param name="owner">The form that owns the dialog that should be shown.</param>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayEnterNewPin(Form owner, IEnterNewPinArguments arguments)
        {
            try
            {
                // Unlike the other PIN dialogs, this one takes no arguments when it is created.
                // arguments is used only to return the result.
                enterNewPin = new EnterNewPin();
                enterNewPin.HelpShouldBeDisplayed += this.OnEnterNewPinHelpShouldBeDisplayed;
                // Blocks until the user closes the dialog or AbortEnterNewPin aborts it.
                enterNewPin.ShowDialog(owner);
                enterNewPin.HelpShouldBeDisplayed -= this.OnEnterNewPinHelpShouldBeDisplayed;

                // The results are read before Dispose. PinWasEntered is true only for
                // DialogResult.OK.
                var result = arguments.Result;
                result.PinWasEntered = enterNewPin.DialogResult == DialogResult.OK;
                result.EnteredPin = enterNewPin.EnteredPin;

                enterNewPin.Dispose();
                // Clearing the field makes later AbortEnterNewPin calls no-ops.
                enterNewPin = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Aborts the enter new pin dialog.
        /// </summary>
        public void AbortEnterNewPin()
        {
            try
            {
                // Without an open dialog there is nothing to abort, so the call does nothing.
                if (enterNewPin != null)
                {
                    enterNewPin.AbortDialog();
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Called when this view want help on how to enter new pin.
        /// </summary>
        /// <param name="parent">The form that holds this dialog.</param>
        private void OnEnterNewPinHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.EnterNewPinHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Change Pin specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to change Pin.
        /// </summary>
        public event Action<Form> ChangePinHelpShouldBeDisplayed;

        /// <summary>
        /// Member object used for storing the change pin requests from the logic business model.
        /// </summary>
        private ChangePin changePin;

        /// <summary>
        /// Shows the change pin view.
        /// </summary>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayChangePin(IChangePinArguments arguments)
        {
            try
            {
                // The owner comes from the arguments here, not from a separate parameter as in the
                // other PIN dialogs.
                var owner = arguments.Owner;
                var remainingPinAttempts = arguments.RemainingPinAttempts;

                // The remaining attempt count is given to the dialog when it is created, so the
                // dialog only knows the value passed at that time.
                changePin = new ChangePin(remainingPinAttempts);
                changePin.HelpShouldBeDisplayed += OnChangePinHelpShouldBeDisplayed;
                // Blocks until the user closes the dialog or AbortChangePin aborts it.
                changePin.ShowDialog(owner);
                changePin.HelpShouldBeDisplayed -= OnChangePinHelpShouldBeDisplayed;

                // The old and new PIN are copied whatever the outcome. PinWasEntered tells the
                // caller whether to act on them.
                var result = arguments.Result;
                result.PinWasEntered = changePin.DialogResult == DialogResult.OK;
                result.OldPin = changePin.OldPin;
                result.NewPin = changePin.NewPin;

                changePin.Dispose();
                // Clearing the field makes later AbortChangePin calls no-ops.
                changePin = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Aborts the change pin dialog.
        /// </summary>
        public void AbortChangePin()
        {
            try
            {
                // Without an open dialog there is nothing to abort, so the call does nothing.
                if (changePin != null)
                {
                    changePin.AbortDialog();
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Called when this view want help on how to change pin.
        /// </summary>
        /// <param name="parent">The form that holds this dialog.</param>
        private void OnChangePinHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.ChangePinHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion
        #region Choose Conflict Management Option specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to choose conflict management option.
        /// </summary>
        public event Action<Form> ChooseConflictManagementOptionHelpShouldBeDisplayed;

        /// <summary>
        /// Shows the choose conflict management option view to allow application to select action on conflict.
        /// </summary>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayChooseConflictManagementOption(IChooseConflictManagementOptionArguments arguments)
        {
            try
            {
                // This dialog is held only in a local variable, so it offers no abort or update
                // while it is open.
                var chooseConflictManagementOption = new ChooseConflictManagementOption(arguments.ApplicationName);
                chooseConflictManagementOption.HelpShouldBeDisplayed += OnChooseConflictManagementOptionHelpShouldBeDisplayed;
                // The DialogResult returned by ShowDialog is kept and passed on as it is, instead
                // of being reduced to a success flag.
                var response = chooseConflictManagementOption.ShowDialog(arguments.Owner);
                chooseConflictManagementOption.HelpShouldBeDisplayed -= OnChooseConflictManagementOptionHelpShouldBeDisplayed;

                // Auto, Manual and Ignore are copied exactly as the dialog reports them. No check
                // is made here that exactly one of them is set.
                var result = arguments.Result;
                result.Auto = chooseConflictManagementOption.Auto;
                result.Manual = chooseConflictManagementOption.Manual;
                result.Ignore = chooseConflictManagementOption.Ignore;
                result.DialogResult = response;

                chooseConflictManagementOption.Dispose();
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Called when this view wants help on how to choose conflict management option.
        /// </summary>
        /// <param name="parent">The form that holds this dialog.</param>
        private void OnChooseConflictManagementOptionHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.ChooseConflictManagementOptionHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Manage Conflicts specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to manage conflicts.
        /// </summary>
        public event Action<Form> ManageConflictsHelpShouldBeDisplayed;

        /// <summary>
        /// Shows the manage conflicts to allow application to resolve network quality report conflicts.
        /// </summary>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayManageConflicts(IManageConflictsArguments arguments)
        {
            try
            {
                var applicationName = arguments.ApplicationName;
                var unresolvedConflicts = arguments.UnresolvedConflicts;
                // The unresolved conflicts and the first-detection flag are handed to the dialog
                // unchanged.
                var firstConflictDetection = arguments.FirstConflictDetection;

                var manageConflicts = new ManageConflicts(applicationName, unresolvedConflicts, firstConflictDetection);
                manageConflicts.HelpShouldBeDisplayed += OnManageConflictsHelpShouldBeDisplayed;
                // Blocks until the user closes the dialog. No abort path exists for this dialog.
                var response = manageConflicts.ShowDialog(arguments.Owner);
                manageConflicts.HelpShouldBeDisplayed -= OnManageConflictsHelpShouldBeDisplayed;

                var result = arguments.Result;
                // The deactivated indices come from the dialog. They are only meaningful together
                // with DialogResult, which is returned beside them.
                result.DeactivatedConflictIndexList = manageConflicts.DeactivatedConflictIndexList;
                result.DialogResult = response;

                manageConflicts.Dispose();
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Called when this view wants help on how to manage conflicts.
        /// </summary>
        /// <param name="parent">The form that holds this dialog.</param>
        private void OnManageConflictsHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.ManageConflictsHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region View Available Wlans specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to view available WLANs.
        /// </summary>
        public event Action<Form> ViewAvailableWlansHelpShouldBeDisplayed;

        /// <summary>
        /// Member objects used for storing the available wlans dialog.
        /// </summary>
        private ViewAvailableWlans viewAvailableWlans;

        /// <summary>
        /// Shows the view available wlans dialog.
        /// </summary>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayViewAvailableWlans(IViewAvailableWlansArguments arguments)
        {
            try
            {
                var wlanNetworks = arguments.WlanNetworks;

                // Kept in a field so UpdateViewAvailableWlans can refresh the list while
                // ShowDialog is blocking.
                viewAvailableWlans = new ViewAvailableWlans(wlanNetworks);
                viewAvailableWlans.HelpShouldBeDisplayed += OnViewAvailableWlansHelpShouldBeDisplayed;
                // This dialog is shown without an owner, unlike most others in this view.
                var response = viewAvailableWlans.ShowDialog();
                viewAvailableWlans.HelpShouldBeDisplayed -= OnViewAvailableWlansHelpShouldBeDisplayed;

                var result = arguments.Result;
                // SelectedNetwork is set to null for any result other than OK, so a stale
                // selection from the dialog is never returned.
                if (response == DialogResult.OK)
                {
                    result.SelectedNetwork = viewAvailableWlans.SelectedNetwork;
                }
                else
                {
                    result.SelectedNetwork = null;
                }

                viewAvailableWlans.Dispose();
                // Clearing the field makes later updates no-ops once the dialog is gone.
                viewAvailableWlans = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Updates the wlan networks shown in the view available wlans dialog.
        /// </summary>
        /// <param name="wlanNetworks">The wlan networks that should be shown in the view available wlans dialog.</param>
        public void UpdateViewAvailableWlans(IEnumerable<IGuiWlanNetwork> wlanNetworks)
        {
            try
            {
                // Updates that arrive while no WLAN dialog is open are dropped without error.
                if (viewAvailableWlans != null)
                {
                    viewAvailableWlans.UpdateWlanNetworks(wlanNetworks);
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Simply translates a call to the view available wlans help should be displayed event.
        /// </summary>
        /// <param name="parent">The parent form requesting help.</param>
        private void OnViewAvailableWlansHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.ViewAvailableWlansHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Enter Wlan Password dialog.

        /// <summary>
        /// This event gets triggered when the user wants to enter wlan password. First level of verification.
        /// </summary>
        public event Action<IVerifyWlanPasswordArguments> EnterWlanPasswordPasswordShouldBeVerified;

        /// <summary>
        /// Displays the enter Wlan password dialog.
        /// </summary>
        /// <param name="arguments">The arguments determining the details and the response of entering a WLAN password.</param>
        public void DisplayEnterWlanPassword(IEnterWlanPasswordArguments arguments)
        {
            try
            {
                var ssid = arguments.Ssid;
                var applicationName = arguments.ApplicationName;
                var maxPasswordLength = arguments.MaxPasswordLength;

                var verifyArguments = arguments.VerifyArguments;

                // The verification arguments are handed to the dialog, so each verify request it
                // raises can carry them up to the application.
                var enterWlanPin = new EnterWlanPassword(ssid, applicationName, maxPasswordLength, verifyArguments);
                // Only password verification is forwarded. This dialog raises no help event
                // through this view.
                enterWlanPin.PasswordShouldBeVerified += OnEnterWlanPasswordPasswordShouldBeVerified;
                // Blocks until the user closes the dialog. Verification requests are raised and
                // answered while it is still open.
                var response = enterWlanPin.ShowDialog(arguments.Owner);
                enterWlanPin.PasswordShouldBeVerified -= OnEnterWlanPasswordPasswordShouldBeVerified;

                var result = arguments.Result;
                // Success is true only for DialogResult.OK.
                result.Success = response == DialogResult.OK;

                enterWlanPin.Dispose();
                enterWlanPin = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Simply triggers the password should be verified.
        /// </summary>
        /// <param name="arguments">The arguments of the verification.</param>
        private void OnEnterWlanPasswordPasswordShouldBeVerified(IVerifyWlanPasswordArguments arguments)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.EnterWlanPasswordPasswordShouldBeVerified;
            if (eventHandler != null)
            {
                eventHandler(arguments);
            }
        }

        #endregion

        #region Create or edit Wlan profile dialog.

        /// <summary>
        /// This event gets triggered when the user wants a WLAN profile to be checked.
        /// </summary>
        public event Action<ICheckWlanProfileArguments> CreateOrEditWlanProfileProfileShouldBeChecked;

        /// <summary>
        /// This event gets triggered when the user wants a WLAN profile to be saved.
        /// </summary>
        public event Action<ISaveWlanProfileArguments> CreateOrEditWlanProfileProfileShouldBeSaved;

        /// <summary>
        /// This event gets triggered when the user wants help creating or editing a WLAN profile.
        /// </summary>
        public event Action<Form> CreateOrEditWlanProfileHelpShouldBeDisplayed;

        /// <summary>
        /// Does the actual display of dialog, because that is seperate task in this view.
        /// </summary>
        /// <param name="arguments">The arguments used for the creation of the dialog.</param>
        public void DisplayCreateOrEditWlanProfile(ICreateOrEditWlanProfileArguments arguments)
        {
            try
            {
                // The whole arguments object goes to the dialog. No result is copied back here, so
                // any outcome must travel through the arguments or the save event.
                var createOrEditWlanProfileDialog = new CreateOrEditWlanProfileModel(arguments);
                createOrEditWlanProfileDialog.ProfileShouldBeChecked += OnCreateOrEditWlanProfileProfileShouldBeChecked;
                createOrEditWlanProfileDialog.ProfileShouldBeSaved += OnCreateOrEditWlanProfileProfileShouldBeSaved;
                createOrEditWlanProfileDialog.HelpShouldBeDisplayed += OnCreateOrEditWlanProfileHelpShouldBeDisplayed;

                // Shown without an owner. Check, save and help requests are forwarded only while
                // the dialog is open.
                createOrEditWlanProfileDialog.ShowDialog();

                // All three handlers are removed after the dialog closes. This dialog is not
                // disposed in this method.
                createOrEditWlanProfileDialog.ProfileShouldBeChecked -= OnCreateOrEditWlanProfileProfileShouldBeChecked;
                createOrEditWlanProfileDialog.ProfileShouldBeSaved -= OnCreateOrEditWlanProfileProfileShouldBeSaved;
                createOrEditWlanProfileDialog.HelpShouldBeDisplayed -= OnCreateOrEditWlanProfileHelpShouldBeDisplayed;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Simply triggers the profile should be checked.
        /// </summary>
        /// <param name="arguments">The arguments of the profile run check.</param>
        private void OnCreateOrEditWlanProfileProfileShouldBeChecked(ICheckWlanProfileArguments arguments)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.CreateOrEditWlanProfileProfileShouldBeChecked;
            if (eventHandler != null)
            {
                eventHandler(arguments);
            }
        }

        /// <summary>
        /// Simply triggers the profile should be saved.
        /// </summary>
        /// <param name="arguments">The arguments of the profile.</param>
        private void OnCreateOrEditWlanProfileProfileShouldBeSaved(ISaveWlanProfileArguments arguments)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.CreateOrEditWlanProfileProfileShouldBeSaved;
            if (eventHandler != null)
            {
                eventHandler(arguments);
            }
        }

        /// <summary>
        /// Simply triggers the help should be displayed.
        /// </summary>
        /// <param name="parent">The parent form.</param>
        private void OnCreateOrEditWlanProfileHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.CreateOrEditWlanProfileHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Remove Device dialog.

        /// <summary>
        /// This event gets triggered when the user wants help removing a device.
        /// </summary>
        public event Action<Form> RemoveDeviceHelpShouldBeDisplayed;

        /// <summary>
        /// Displays the remove device dialog.
        /// </summary>
        /// <param name="arguments">The arguments determining the details and the response of remove devices.</param>
        public void DisplayRemoveDevice(IRemoveDeviceArguments arguments)
        {
            try
            {
                var deviceName = arguments.DeviceName;
                var owner = arguments.Owner;
                // Only the device name is passed in. The user's decision comes back solely through
                // the DialogResult.
                var multipleDevices = new RemoveDevice(deviceName);
                multipleDevices.HelpShouldBeDisplayed += OnRemoveDeviceHelpShouldBeDisplayed;
                var response = multipleDevices.ShowDialog(owner);
                multipleDevices.HelpShouldBeDisplayed -= OnRemoveDeviceHelpShouldBeDisplayed;

                var result = arguments.Result;
                // Success is true only for DialogResult.OK. Cancelling or closing the window means
                // the device should not be removed.
                result.Success = response == DialogResult.OK;

                multipleDevices.Dispose();
                multipleDevices = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Simply triggers the remove devices help should be displayed.
        /// </summary>
        /// <param name="parent">The parent form requesting help.</param>
        private void OnRemoveDeviceHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.RemoveDeviceHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Device settings functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on the device settings.
        /// </summary>
        public event Action<Form> DeviceSettingsHelpShouldBeDisplayed;

        /// <summary>
        /// This event gets triggered when the user wants the current rat preference to be changed.
        /// </summary>
        public event Action<PreferredWanConnection> DeviceSettingsCurrentRatPreferenceShouldBeChanged;

        /// <summary>
        /// This event gets triggered when the user wants to change the pin.
        /// </summary>
        public event Action DeviceSettingsPinShouldBeChanged;

        /// <summary>
        /// This event gets triggered when the user wants the pin request to be toggled.
        /// </summary>
        public event Action<bool> DeviceSettingsPinRequestShouldBeToggled;

        /// <summary>
        /// This event gets triggered when the user wants to set the save pin option.
        /// </summary>
        public event Action<ISetSavePinOptionArguments> DeviceSettingsSavePinOptionShouldBeSet;

        /// <summary>
        /// This event gets triggered when the user wants to enable the device after start up.
        /// </summary>
        public event Action<bool> DeviceSettingsEnableAfterStartOptionShouldBeSet;

        /// <summary>
        /// This event gets triggered when the user wants to disable the device before exiting.
        /// </summary>
        public event Action<bool> DeviceSettingsDisableBeforeExitOptionShouldBeSet;

        /// <summary>
        /// Set only while the device settings dialog is open, so the Update methods can reach it.
        /// It is null otherwise.
        /// </summary>
        private DeviceSettingsBase deviceSettings;

        /// <summary>
        /// Shows the device settings view.
        /// </summary>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayDeviceSettings(IDeviceSettingsArguments arguments)
        {
            try
            {
                var coreGuiSeparation = arguments.CoreGuiSeparation;
                var pinOptions = arguments.PinOptions;
                var powerOptions = arguments.PowerOptions;
                
                var supportedRatPreferences = arguments.SupportedRatPreferences;
                var selectedRatPreference = arguments.SelectedRatPreference;
                var settingCurrentRatPreferenceIsAllowed = arguments.SettingCurrentRatPreferenceIsAllowed;

                var ultraCardToolIsVisible = arguments.UltraCardToolIsVisible;
                var configuredAsSmsUltraCard = arguments.ConfiguredAsSmsUltraCard;
                var ultraCardNotificationIsNeeded = arguments.UltraCardNotificationIsNeeded;
                var ultraCardIsPresent = arguments.UltraCardIsPresent;
                var simIsCurrent = arguments.SimIsCurrent;

                // Every option value is taken once from the arguments when the dialog is created.
                // Later changes arrive through the Update methods.
                deviceSettings = new DeviceSettingsBase(managedToolTip, coreGuiSeparation, pinOptions, powerOptions, supportedRatPreferences, selectedRatPreference, settingCurrentRatPreferenceIsAllowed, ultraCardToolIsVisible, configuredAsSmsUltraCard, ultraCardNotificationIsNeeded, ultraCardIsPresent, simIsCurrent);
                // All seven dialog events are forwarded while the dialog is open. Each
                // subscription must have a matching removal after ShowDialog.
                deviceSettings.HelpShouldBeDisplayed += OnDeviceSettingsHelpShouldBeDisplayed;
                deviceSettings.CurrentRatPreferenceShouldBeChanged += OnCurrentRatPreferenceShouldBeChanged;
                deviceSettings.PinShouldBeChanged += OnDeviceSettingsPinShouldBeChanged;
                deviceSettings.PinRequestShouldBeToggled += OnDeviceSettingsPinRequestShouldBeToggled;
                deviceSettings.SavePinOptionShouldBeSet += OnDeviceSettingsSavePinOptionShouldBeSet;
                deviceSettings.EnableAfterStartOptionShouldBeSet += OnDeviceSettingsEnableAfterStartOptionShouldBeSet;
                deviceSettings.DisableBeforeExitOptionShouldBeSet += OnDeviceSettingsDisableBeforeExitOptionShouldBeSet;
                // Shown without an owner. Changes made by the user are raised as events at once
                // and are not collected until the dialog closes.
                deviceSettings.ShowDialog();
                deviceSettings.HelpShouldBeDisplayed -= OnDeviceSettingsHelpShouldBeDisplayed;
                deviceSettings.CurrentRatPreferenceShouldBeChanged -= OnCurrentRatPreferenceShouldBeChanged;
                deviceSettings.PinShouldBeChanged -= OnDeviceSettingsPinShouldBeChanged;
                deviceSettings.PinRequestShouldBeToggled -= OnDeviceSettingsPinRequestShouldBeToggled;
                deviceSettings.SavePinOptionShouldBeSet -= OnDeviceSettingsSavePinOptionShouldBeSet;
                deviceSettings.EnableAfterStartOptionShouldBeSet -= OnDeviceSettingsEnableAfterStartOptionShouldBeSet;
                deviceSettings.DisableBeforeExitOptionShouldBeSet -= OnDeviceSettingsDisableBeforeExitOptionShouldBeSet;

                // The result and the two Ultra Card choices are read before Dispose, while the
                // form still holds them.
                var result = arguments.Result;
                result.Success = deviceSettings.Result;

                result.UltraCardSimNotificationIsNeeded = deviceSettings.WarnUsingUltraCardSim;
                result.UltraCardSimShouldBeMaster = deviceSettings.RegisterUltraCardSim;

                deviceSettings.Dispose();
                // Clearing the field makes the Update methods no-ops once the dialog is gone.
                deviceSettings = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Updates the rat preferences and the enable/disable buttons.
        /// </summary>
        /// <param name="supportedRatPreferences">The supported rat preferences.</param>
        /// <param name="selectedRatPreference">The current rat preferences (can be null if setting current rat preference is not valid).</param>
        /// <param name="settingCurrentRatPreferenceIsAllowed">Only valid if the dialog is visible, if false the current rat preference could not be updated and will not be shown.</param>
        public void UpdateDeviceSettingsRatPreferences(PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed)
        {
            try
            {
                // Updates that arrive while the dialog is closed are dropped. The values passed to
                // the next DisplayDeviceSettings call are used instead.
                if (deviceSettings != null)
                {
                    deviceSettings.UpdateRatPreferences(supportedRatPreferences, selectedRatPreference, settingCurrentRatPreferenceIsAllowed);                
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Updates the pin options.
        /// </summary>
        /// <param name="pinOptions">The pin options used for update.</param>
        public void UpdateDeviceSettingsPinOptions(IL2MobileSimPinOptions pinOptions)
        {
            try
            {
                // Updates that arrive while the dialog is closed are dropped without error.
                if (deviceSettings != null)
                {
                    deviceSettings.UpdatePinOptions(pinOptions);
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Updates all ultra card related options and tells the user about new ultra card status.
        /// </summary>
        /// <param name="ultraCardToolIsVisible">Yes if the ultra card tool is supposed to be visible.</param>
        /// <param name="configuredAsSmsUltraCard">Yes if the device has been configured as SMS Ultra Card.</param>
        /// <param name="ultraCardNotificationIsNeeded">Yes if SMS is configured as Ultra Card and Ultra Card is registered at the device. The user should then be notified.</param>
        /// <param name="ultraCardIsPresent">Yes if Ultra Card is present.</param>
        /// <param name="simIsCurrent">Yes if the current network is present and used by Ultra Card.</param>
        public void UpdateDeviceSettingsUltraCardOptions(bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
        {
            try
            {
                // Updates that arrive while the dialog is closed are dropped without error.
                if (deviceSettings != null)
                {
                    deviceSettings.UpdateUltraCardOptions(ultraCardToolIsVisible, configuredAsSmsUltraCard, ultraCardNotificationIsNeeded, ultraCardIsPresent, simIsCurrent);
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Simply triggers the device settings help should be displayed.
        /// </summary>
        /// <param name="parent">The parent form requesting help.</param>
        private void OnDeviceSettingsHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.DeviceSettingsHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        /// <summary>
        /// Simply triggers the current rat preference should be changed.
        /// </summary>
        /// <param name="ratPreference">The new rat preference.</param>
        private void OnCurrentRatPreferenceShouldBeChanged(PreferredWanConnection ratPreference)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.DeviceSettingsCurrentRatPreferenceShouldBeChanged;
            if (eventHandler != null)
            {
                eventHandler(ratPreference);
            }
        }

        /// <summary>
        /// Simply triggers the device settings pin should be changed.
        /// </summary>
        private void OnDeviceSettingsPinShouldBeChanged()
        {
            var eventHandler = this.DeviceSettingsPinShouldBeChanged;
            if (eventHandler != null)
            {
                eventHandler();
            }
        }

        /// <summary>
        /// Simply triggers the device settings pin request should be toggled.
        /// </summary>
        /// <param name="pinShouldBeEnabled">True if the pin request should be enabled otherwise disabled.</param>
        private void OnDeviceSettingsPinRequestShouldBeToggled(bool pinShouldBeEnabled)
        {
            var eventHandler = this.DeviceSettingsPinRequestShouldBeToggled;
            if (eventHandler != null)
            {
                eventHandler(pinShouldBeEnabled);
            }
        }

        /// <summary>
        /// Simply triggers the device settings save pin option should be set.
        /// </summary>
        /// <param name="arguments">The arguments used for the set save pin option.</param>
        private void OnDeviceSettingsSavePinOptionShouldBeSet(ISetSavePinOptionArguments arguments)
        {
            var eventHandler = this.DeviceSettingsSavePinOptionShouldBeSet;
            if (eventHandler != null)
            {
                eventHandler(arguments);
            }
        }

        /// <summary>
        /// Simply triggers the device settings enable after start option should be set.
        /// </summary>
        /// <param name="deviceShouldBeEnabledAfterStart">True if the device should be enabled after start otherwise false.</param>
        private void OnDeviceSettingsEnableAfterStartOptionShouldBeSet(bool deviceShouldBeEnabledAfterStart)
        {
            var eventHandler = this.DeviceSettingsEnableAfterStartOptionShouldBeSet;
            if (eventHandler != null)
            {
                eventHandler(deviceShouldBeEnabledAfterStart);
            }
        }

        /// <summary>
        /// Simply triggers the device settings disable before exit option should be set.
        /// </summary>
        /// <param name="deviceShouldBeDisabledBeforeExit">True if the device should be disabled before exit otherwise false.</param>
        private void OnDeviceSettingsDisableBeforeExitOptionShouldBeSet(bool deviceShouldBeDisabledBeforeExit)
        {
            var eventHandler = this.DeviceSettingsDisableBeforeExitOptionShouldBeSet;
            if (eventHandler != null)
            {
                eventHandler(deviceShouldBeDisabledBeforeExit);
            }
        }

        #endregion

        #region View Available Networks specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to view available networks.
        /// </summary>
        public event Action<Form> ViewAvailableNetworksHelpShouldBeDisplayed;

        /// <summary>
        /// Kept in a field so the Update and Abort methods can reach the dialog while ShowDialog is
        /// blocking.
        /// </summary>
        private ViewAvailableNetworks viewAvailableNetworks;

        /// <summary>
        /// Shows the view available networks dialog.
        /// </summary>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayViewAvailableNetworks(IViewAvailableNetworksArguments arguments)
        {
            try
            {
                var mobileNetworks = arguments.MobileNetworks;
                var owner = arguments.Owner;

                var dialog = new ViewAvailableNetworks(mobileNetworks);
                viewAvailableNetworks = dialog;
                dialog.HelpShouldBeDisplayed += OnViewAvailableNetworksHelpShouldBeDisplayed;
                var response = dialog.ShowDialog(owner);
                dialog.HelpShouldBeDisplayed -= OnViewAvailableNetworksHelpShouldBeDisplayed;

                // The selection is written back into the arguments object itself, not into a
                // separate Result.
                arguments.NetworkWasSelected = response == DialogResult.OK;
                // SelectedNetwork is copied whatever the outcome. Callers should check
                // NetworkWasSelected first.
                arguments.SelectedNetwork = dialog.SelectedNetwork;

                dialog.Dispose();
                viewAvailableNetworks = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Updates the available networks.
        /// </summary>
        /// <param name="arguments">The arguments holding the available networks that should be updated.</param>
        public void UpdateViewAvailableNetworks(IViewAvailableNetworksArguments arguments)
        {
            try
            {
                var mobileNetworks = arguments.MobileNetworks;
                // Updated is set only when a dialog was open to refresh, so the caller can tell
                // whether the update reached a dialog.
                if (viewAvailableNetworks != null)
                {
                    viewAvailableNetworks.UpdateData();
                    arguments.Updated = true;
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }            
        }

        /// <summary>
        /// Aborts the view available networks dialog.
        /// </summary>
        public void AbortViewAvailableNetworks()
        {
            try
            {
                // Without an open dialog there is nothing to abort, so the call does nothing.
                if (viewAvailableNetworks != null)
                {
                    // Close ends the modal loop, so the ShowDialog call in
                    // DisplayViewAvailableNetworks returns.
                    viewAvailableNetworks.Close();
                    viewAvailableNetworks.Dispose();
                    viewAvailableNetworks = null;
                }
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Simply translates a call to the view available networks help should be displayed event.
        /// </summary>
        /// <param name="parent">The parent form requesting help.</param>
        private void OnViewAvailableNetworksHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.ViewAvailableNetworksHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Multiple devices specific functionality.

        /// <summary>
        /// This event gets triggered when the user wants help on how to view multiple devices.
        /// </summary>
        public event Action<Form> MultipleDevicesHelpShouldBeDisplayed;

        /// <summary>
        /// Shows the multiple devices view.
        /// </summary>
        /// <param name="owner">The form that owns the dialog that should be shown.</param>
        /// <param name="arguments">The arguments used for the view.</param>
        public void DisplayMultipleDevices(Form owner, IL2MultipleDevicesArguments arguments)
        {
            try
            {
                var deviceNames = arguments.DeviceNames;

                var multipleDevices = new MultipleDevices(deviceNames);
                multipleDevices.HelpShouldBeDisplayed += OnMultipleDevicesHelpShouldBeDisplayed;
                var response = multipleDevices.ShowDialog(owner);
                multipleDevices.HelpShouldBeDisplayed -= OnMultipleDevicesHelpShouldBeDisplayed;

                // DeviceIndexWasSelected is true only for OK. SelectedDeviceIndex is copied in
                // every case and should be read only when the flag is set.
                arguments.DeviceIndexWasSelected = response == DialogResult.OK;
                arguments.SelectedDeviceIndex = multipleDevices.SelectedIndex;

                multipleDevices.Dispose();
                multipleDevices = null;
            }
            catch (Exception error)
            {
                DisplayMessages.ReportError(error);
            }
        }

        /// <summary>
        /// Simply translates a call to the multiple devices help should be displayed event.
        /// </summary>
        /// <param name="parent">The parent form requesting help.</param>
        private void OnMultipleDevicesHelpShouldBeDisplayed(Form parent)
        {
            // The delegate is copied to a local first, so the null check and the call see the same
            // delegate.
            var eventHandler = this.MultipleDevicesHelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(parent);
            }
        }

        #endregion

        #region Construction and Destruction.

        /// <summary>
        /// Constructor for this view.
        /// </summary>
        /// <param name="managedToolTip">The managed tool tip logic model.</param>
        internal SecondaryWindowsView(IManagedToolTipLogicModel managedToolTip)
        {
            // The tooltip model is stored here and passed on to each device settings dialog.
            this.managedToolTip = managedToolTip;
        }

        #endregion
    }
}
