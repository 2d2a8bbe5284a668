/*
 * Connects the mobile core's PIN and PUK operations to the GUI dialogs. The constructor subscribes
 * to core and PIN/PUK handler events. The change and toggle flows ask the core whether the action
 * is allowed, show a dialog through synchronization.Send and read its filled-in result once Send
 * returns, then start the core operation. The finish events report the outcome with messages shown
 * through synchronization.Post. The two last device ids are shared state: the public ChangePin and
 * TogglePinRequest set them, and later permission checks and the change-PIN retry reuse them. Each
 * public method and event handler catches and logs its exceptions instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Model.Shared;
using Galrotro.LogEngine;
using MBB = Galrotro.Resources;

namespace Galrotro.Gui.Model.PinPuk
{
    internal sealed class PinPukLogicModel : IPinPukLogicModel
    {
        readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CorePinLogic, "PIN");
        readonly ISecondaryWindowsModel secondaryWindows;
        readonly ICommonDialogsModel commonDialogs;
        readonly ISynchronizationLogicModel synchronization;
        readonly IProgressBarLogicModel progressBarLogic;
        readonly IUserDialogsModel userDialogs;
        readonly ICoreInstanceProvider coreInstanceProvider;
        readonly IL2CoreGuiSeparation coreGuiSeparation;
        readonly IL2MobileCore mobileCore;
        readonly IPinPukHandler pinPukHandler;
        /// <summary>
        /// Device whose PIN the user last asked to change. The retry after a failed change and the
        /// permission check in OnInfoChanged both use it, so both act on that device rather than on
        /// one passed in.
        /// </summary>
        Guid lastDeviceIdForChangingPin;
        /// <summary>
        /// Device of the last toggle request, reused by OnInfoChanged when checking whether
        /// toggling is still allowed.
        /// </summary>
        Guid lastDeviceIdForTogglingPin;

        /// <summary>
        /// Raised directly from OnInfoChanged, not through synchronization, so subscribers run on
        /// whatever thread the core raised InfoChanged on.
        /// </summary>
        public event Action PinOptionsShouldBeUpdated;

        #region Instance Control

        /// <summary>
        /// Stores the GUI services and fetches the core objects. It then attaches the handlers
        /// below to three mobile core events and five PIN/PUK handler events.
        /// </summary>
        internal PinPukLogicModel
        (
            ISecondaryWindowsModel secondaryWindows,
            ICommonDialogsModel commonDialogs,
            ISynchronizationLogicModel synchronization,
            IProgressBarLogicModel progressBarLogic,
            IUserDialogsModel userDialogs,
            ICoreInstanceProvider coreInstanceProvider
        )
        {
            this.secondaryWindows = secondaryWindows;
            this.commonDialogs = commonDialogs;
            this.synchronization = synchronization;
            this.progressBarLogic = progressBarLogic;
            this.userDialogs = userDialogs;
            this.coreInstanceProvider = coreInstanceProvider;
            coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            mobileCore = this.coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            mobileCore.InfoChanged += new Action<L2MobileCoreChange>(OnInfoChanged);
            mobileCore.ChangingPinFinished += new Action<bool>(OnChangingPinFinished);
            mobileCore.TogglingPinRequestFinished += new Action<bool>(OnTogglingPinRequestFinished);
            pinPukHandler = this.coreInstanceProvider.GetInstanceOf<IPinPukHandler>();
            pinPukHandler.EnterPinRequired += new Action<IEnterOrTogglePinArguments>(OnEnterPinRequired);
            pinPukHandler.EnterPukRequired += new Action<IEnterPukArguments>(OnEnterPukRequired);
            pinPukHandler.EnterNewPinRequired += new Action<IEnterNewPinArguments>(OnEnterNewPinRequired);
            pinPukHandler.ShowEnterPinProgressBar += new Action(OnShowEnterPinProgressBar);
            pinPukHandler.RemoveEnterPinProgressBar += new Action(OnRemoveEnterPinProgressBar);
            lastDeviceIdForChangingPin = Guid.Empty;
            lastDeviceIdForTogglingPin = Guid.Empty;
        }

        #endregion

        #region IPinPukLogicModel Members

        /// <summary>
        /// Records the device before the shared flow runs. It marks the call as a user action, so a
        /// refusal by the core is shown as a warning rather than passed over silently.
        /// </summary>
        public void ChangePin(Guid deviceId)
        {
            try
            {
                lastDeviceIdForChangingPin = deviceId;
                var userAction = true;
                ChangePin(userAction);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Asks the core whether the request may be toggled, shows the PIN dialog in toggle mode,
        /// and asks for an extra confirmation when the request is being turned off. It then starts
        /// the core operation, whose outcome arrives in OnTogglingPinRequestFinished.
        /// </summary>
        public void TogglePinRequest(Guid deviceId, bool pinShouldBeEnabled)
        {
            try
            {
                lastDeviceIdForTogglingPin = deviceId;

                bool simIsMinusExt;
                int remainingPinAttempts;
                bool savingPinIsAllowed;
                bool pinIsSaved;
                // Besides the permission, this returns the state the dialog needs: the remaining
                // attempts and whether the PIN may be saved and is saved.
                var isTogglingOfPinRequestAllowed = mobileCore.IsTogglingPinAllowed(lastDeviceIdForTogglingPin, out simIsMinusExt, out remainingPinAttempts, out savingPinIsAllowed, out pinIsSaved);

                // The toggle is also refused when simIsMinusExt already equals the requested
                // state. For example, simIsMinusExt true with pinShouldBeEnabled true shows the
                // not-changed message and returns.
                if (!isTogglingOfPinRequestAllowed || simIsMinusExt == pinShouldBeEnabled)
                {
                    logger.Log(TraceLevel.Warning, "{0}: PIN request cannot be toggled because it is not allowed.", "PinPukLogicModel.TogglePinRequest");

                    // Posted; nothing after this point depends on the message box, so the method
                    // returns right after queuing it.
                    synchronization.Post(delegate
                        {
                            try
                            {
                                DisplayInformationMessageInGuiThread(MBB.Strings.StringReqPinNotChanged);
                            }
                            catch (Exception exception)
                            {
                                logger.Log(TraceLevel.Error, exception);
                            }
                        });
                    return;
                }

                var owner = userDialogs.MainForm;
                // The last argument, true, puts the dialog in toggle mode. OnInfoChanged passes
                // the same true when it aborts this dialog because toggling is no longer allowed.
                var arguments = new EnterOrTogglePinArguments(savingPinIsAllowed, pinIsSaved, remainingPinAttempts, true);
                DisplayEnterOrTogglePinInAnyThread(owner, arguments);
                // If the dialog throws, the exception is logged inside the delegate and
                // PinWasEntered keeps its default false. The flow then ends as if the user had
                // cancelled.
                var enteredNotCancelled = arguments.Result.PinWasEntered;

                if (!enteredNotCancelled)
                {
                    logger.Log(TraceLevel.Warning, "{0}: The user has cancelled toggling the PIN request.", "PinPukLogicModel.TogglePinRequest");
                    return;
                }

                // Turning the request off needs an extra yes to a warning question; turning it on
                // goes straight to the core.
                if (!pinShouldBeEnabled)
                {
                    var question2 = new DisplayQuestionArguments(MBB.Strings.StringReqPinWarning);

                    synchronization.Send(delegate
                        {
                            try
                            {
                                commonDialogs.DisplayQuestion(question2);
                            }
                            catch (Exception exception)
                            {
                                logger.Log(TraceLevel.Error, exception);
                            }
                        });

                    // Answer stays false unless the dialog sets it, so a failed or unanswered
                    // question also stops the toggle.
                    if (!question2.Answer)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: The user does not want to toggle the PIN request because it is insecure.", "PinPukLogicModel.TogglePinRequest");
                        return;
                    }
                }

                logger.Log(TraceLevel.Info, "{0}: The user has started action in core to toggle PIN request.", "PinPukLogicModel.TogglePinRequest");
                // Started before the request, as the result may arrive at once in
                // OnTogglingPinRequestFinished, which stops this progress bar.
                progressBarLogic.StartProgressBarInAnyThread(ProgressbarType.TogglePinRequired, MBB.Strings.ProgressBarTogglePinRequired);
                // Passes the PIN just entered. The progress bar started above is stopped in
                // OnTogglingPinRequestFinished.
                mobileCore.TogglePinRequest(lastDeviceIdForTogglingPin, arguments.Result.EnteredPin, pinShouldBeEnabled);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Only forwards to the PIN/PUK handler and logs failures. This class shows dialogs for the
        /// handler only when the handler raises its Enter...Required events.
        /// </summary>
        public void EnterPin()
        {
            try
            {
                pinPukHandler.EnterPin();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        public void EnterPuk()
        {
            try
            {
                pinPukHandler.EnterPuk();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// pinIsRequired goes to the handler unchanged; no permission check is made here.
        /// </summary>
        public void EnterPinOrPuk(bool pinIsRequired)
        {
            try
            {
                pinPukHandler.EnterPinOrPuk(pinIsRequired);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Reacts to the four permission flags in a change mask. It returns at once if none is set
        /// and raises PinOptionsShouldBeUpdated for the changing and toggling flags. For each set
        /// flag it asks the core again and closes the matching open window when the action is no
        /// longer allowed.
        /// </summary>
        private void OnInfoChanged(L2MobileCoreChange change)
        {
            try
            {
                // The four flags mark changes to whether changing, toggling, entering a PIN, or
                // entering a PUK is allowed. Several may arrive together; for example, a mask with
                // both the changing and the entering flag runs both blocks below.
                var piChanged = (change & L2MobileCoreChange.ChangingPinAllowedChanged) != 0;
                var cpfWas = (change & L2MobileCoreChange.TogglingPinAllowedChanged) != 0;
                var piWas = (change & L2MobileCoreChange.EnteringPinAllowedChanged) != 0;
                var puWas = (change & L2MobileCoreChange.EnteringPukAllowedChanged) != 0;

                // log, because the information might be interesting for debugging purposes
                if (!(piChanged || cpfWas || piWas || puWas))
                {
                    return;
                }
                logger.Log(TraceLevel.Verbose, "{0}: change={1}", "PinPukLogicModel.OnInfoChanged", change.ToString());

                if (piChanged || cpfWas)
                {
                    // Copied to a local so that a subscriber removed between the null check and
                    // the call cannot cause a null invocation.
                    var handler = PinOptionsShouldBeUpdated;
                    if (handler != null)
                    {
                        handler();
                    }
                }

                if (piChanged)
                {
                    int remainingPinAttempts; // dummy
                    // Only the permission matters here, and the attempt count is discarded. The
                    // check uses the last device whose PIN change was requested.
                    var isChangingPinAllowed = mobileCore.IsChangingPinAllowed(lastDeviceIdForChangingPin, out remainingPinAttempts);

                    if (!isChangingPinAllowed)
                    {
                        synchronization.Post(delegate
                            {
                                try
                                {
                                    secondaryWindows.AbortChangePin();
                                }
                                catch (Exception exception)
                                {
                                    logger.Log(TraceLevel.Error, exception);
                                }
                            });
                    }
                }

                if (cpfWas)
                {
                    bool simIsMinusExt; // dummy
                    int remainingPinAttempts; // dummy
                    bool savingPinIsAllowed; // dummy
                    bool pinIsSaved; // dummy
                    // Checked for the last toggled device. On refusal the abort carries true, so
                    // it targets the dialog opened in toggle mode.
                    var isTogglingOfPinRequestAllowed = mobileCore.IsTogglingPinAllowed(lastDeviceIdForTogglingPin, out simIsMinusExt, out remainingPinAttempts, out savingPinIsAllowed, out pinIsSaved);

                    if (!isTogglingOfPinRequestAllowed)
                    {
                        var pinShouldBeToggled = true;
                        AbortEnterOrTogglePinInAnyThread(pinShouldBeToggled);
                    }
                }

                if (piWas)
                {
                    bool savingPinIsAllowed;
                    bool pinIsSaved;
                    bool simIsMinusExt; // dummy
                    int remainingPinAttempts; // dummy
                    // Entering has no device id. On refusal the abort carries false, targeting the
                    // dialog opened for entering a PIN rather than toggling.
                    var isEnteringPinAllowed = mobileCore.IsEnteringPinAllowed(out remainingPinAttempts, out savingPinIsAllowed, out pinIsSaved, out simIsMinusExt);

                    if (!isEnteringPinAllowed)
                    {
                        var pinShouldBeToggled = false;
                        AbortEnterOrTogglePinInAnyThread(pinShouldBeToggled);
                    }
                }

                if (puWas)
                {
                    int remainingPukAttempts; // dummy
                    var isEnteringPukAllowed = mobileCore.IsEnteringPukAllowed(out remainingPukAttempts);

                    if (!isEnteringPukAllowed)
                    {
                        // The PUK and new-PIN windows are aborted in separate try blocks, so a
                        // failure closing the first still lets the second close.
                        synchronization.Post(delegate
                            {
                                try
                                {
                                    secondaryWindows.AbortEnterPuk();
                                }
                                catch (Exception exception)
                                {
                                    logger.Log(TraceLevel.Error, exception);
                                }
                                try
                                {
                                    secondaryWindows.AbortEnterNewPin();
                                }
                                catch (Exception exception)
                                {
                                    logger.Log(TraceLevel.Error, exception);
                                }
                            });
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Posted rather than sent; nothing in OnInfoChanged depends on the abort having finished.
        /// </summary>
        private void AbortEnterOrTogglePinInAnyThread(bool pinShouldBeToggled)
        {
            synchronization.Post(delegate
                {
                    try
                    {
                        secondaryWindows.AbortEnterOrTogglePin(pinShouldBeToggled);
                    }
                    catch (Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }
                });
        }

        /// <summary>
        /// Shared by the user's request and by the retry after a failed change. It checks
        /// permission for lastDeviceIdForChangingPin, shows the change dialog with the current
        /// remaining attempts, and starts the core change. Only a user action shows a warning when
        /// changing is not allowed.
        /// </summary>
        private void ChangePin(bool userAction)
        {
            int remainingPinAttempts;
            var isChangingPinAllowed = mobileCore.IsChangingPinAllowed(lastDeviceIdForChangingPin, out remainingPinAttempts);

            if (!isChangingPinAllowed)
            {
                logger.Log(TraceLevel.Warning, "{0}: PIN cannot be changed because it is not allowed.", "PinPukLogicModel.ChangePin");

                if (userAction)
                {
                    synchronization.Post(delegate
                        {
                            try
                            {
                                DisplayWarningMessageInGuiThread(MBB.Strings.DisconnBeforeChangePIN);
                            }
                            catch (Exception exception)
                            {
                                logger.Log(TraceLevel.Error, exception);
                            }
                        });
                }
                return;
            }
            var owner = userDialogs.MainForm;
            var arguments = new ChangePinArguments(owner, remainingPinAttempts);
            // The result is read right after Send returns, so this flow relies on Send running the
            // dialog to completion first.
            synchronization.Send(delegate
                {
                    try
                    {
                        secondaryWindows.DisplayChangePin(arguments);
                    }
                    catch (Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }
                });
            // Stays false when the dialog threw or was cancelled, which ends the flow without
            // touching the core.
            var enteredNotCancelled = arguments.Result.PinWasEntered;

            if (!enteredNotCancelled)
            {
                logger.Log(TraceLevel.Warning, "{0}: The user has cancelled changing the PIN.", "PinPukLogicModel.ChangePin");
                return;
            }

            logger.Log(TraceLevel.Info, "{0}: The user has started action in core to change PIN.", "PinPukLogicModel.ChangePin");
            // The outcome is reported through OnChangingPinFinished, which may reopen the dialog.
            mobileCore.ChangePin(lastDeviceIdForChangingPin, arguments.Result.OldPin, arguments.Result.NewPin);
        }

        /// <summary>
        /// On success this shows the changed message. On failure it runs the change flow again for
        /// the same device without the user-action flag; for example, a wrong old PIN gives success
        /// false, and the dialog comes back showing the attempts the core now reports. The loop
        /// ends when the user cancels, a change succeeds, or the core stops allowing changes, the
        /// last case without any warning.
        /// </summary>
        private void OnChangingPinFinished(bool success)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "{0}: success={1}", "PinPukLogicModel.OnChangingPinFinished", success.ToString());

                if (success)
                {
                    logger.Log(TraceLevel.Info, "{0}: PIN was changed with success.", "PinPukLogicModel.OnChangingPinFinished");
                    synchronization.Post(delegate
                        {
                            try
                            {
                                DisplayInformationMessageInGuiThread(MBB.Strings.PinChanged);
                            }
                            catch (Exception exception)
                            {
                                logger.Log(TraceLevel.Error, exception);
                            }
                        });
                    return;
                }
                var userAction = false;
                ChangePin(userAction);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void OnTogglingPinRequestFinished(bool success)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "{0}: success={1}", "PinPukLogicModel.OnTogglingPinRequestFinished", success.ToString());

                // Stopped whatever the outcome and before the message is queued, pairing with the
                // start in TogglePinRequest.
                progressBarLogic.StopProgressBarInAnyThread(ProgressbarType.TogglePinRequired);
                synchronization.Post(delegate
                    {
                        try
                        {
                            if (success)
                            {
                                DisplayInformationMessageInGuiThread(MBB.Strings.StringReqPinChanged);
                            }
                            else
                            {
                                DisplayWarningMessageInGuiThread(MBB.Strings.StringReqPinNotChanged);
                            }
                        }
                        catch (Exception exception)
                        {
                            logger.Log(TraceLevel.Error, exception);
                        }
                    });
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Shared by the toggle flow and by the handler's enter-PIN request. The dialog writes into
        /// arguments.Result, which callers read after Send returns.
        /// </summary>
        private void DisplayEnterOrTogglePinInAnyThread(Form owner, IEnterOrTogglePinArguments arguments)
        {
            synchronization.Send(delegate
                {
                    try
                    {
                        secondaryWindows.DisplayEnterOrTogglePin(owner, arguments);
                    }
                    catch (Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }
                });
        }

        /// <summary>
        /// The handler supplies the arguments, so its own result object receives what the user
        /// types; this method does not read the result.
        /// </summary>
        private void OnEnterPinRequired(IEnterOrTogglePinArguments arguments)
        {
            try
            {
                var owner = userDialogs.MainForm;
                DisplayEnterOrTogglePinInAnyThread(owner, arguments);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Same pattern as OnEnterPinRequired, here for the PUK dialog shown over the main form.
        /// </summary>
        private void OnEnterPukRequired(IEnterPukArguments arguments)
        {
            try
            {
                var owner = userDialogs.MainForm;
                synchronization.Send(delegate
                    {
                        try
                        {
                            secondaryWindows.DisplayEnterPuk(owner, arguments);
                        }
                        catch (Exception exception)
                        {
                            logger.Log(TraceLevel.Error, exception);
                        }
                    });
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Same pattern, here for the dialog asking for a new PIN.
        /// </summary>
        private void OnEnterNewPinRequired(IEnterNewPinArguments arguments)
        {
            try
            {
                var owner = userDialogs.MainForm;
                synchronization.Send(delegate
                    {
                        try
                        {
                            secondaryWindows.DisplayEnterNewPin(owner, arguments);
                        }
                        catch (Exception exception)
                        {
                            logger.Log(TraceLevel.Error, exception);
                        }
                    });
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void OnShowEnterPinProgressBar()
        {
            try
            {
                // Skipped when EnvironmentOpcoIsDefaultOpco or EnvironmentProductStartedIsSetup
                // returns true; OnRemoveEnterPinProgressBar still issues its stop call in that
                // case.
                if (coreGuiSeparation.EnvironmentOpcoIsDefaultOpco() || coreGuiSeparation.EnvironmentProductStartedIsSetup())
                {
                    logger.Log(TraceLevel.Info, "Do not display UnlockSim progress bar if default Opco or first run.");
                    return;
                }
                progressBarLogic.StartProgressBarInAnyThread(ProgressbarType.UnlockSim, MBB.Strings.ProgressBarUnlockSim);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void OnRemoveEnterPinProgressBar()
        {
            try
            {
                progressBarLogic.StopProgressBarInAnyThread(ProgressbarType.UnlockSim);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #region Convenience

        /// <summary>
        /// Called only from delegates posted through synchronization in this class. Information
        /// messages are not kept on top, unlike the warning variant below.
        /// </summary>
        private void DisplayInformationMessageInGuiThread(string message)
        {
            var arguments = new DisplayMessageArguments(Interfaces.Common.MessageType.OneOptionButton);
            arguments.MessageBoxCaption = coreGuiSeparation.OpcoProfileDisplayApplicationName;
            arguments.MessageBoxText = message;
            arguments.Icon = MessageBoxIcon.Information;
            arguments.TopMost = false;
            arguments.OptionButton1Text = MBB.Strings.ButtonOK;
            commonDialogs.DisplayMessage(arguments);
        }

        /// <summary>
        /// Same one-button box, but with a warning icon and TopMost set, so it stays above other
        /// windows.
        /// </summary>
        private void DisplayWarningMessageInGuiThread(string message)
        {
            var arguments = new DisplayMessageArguments(Interfaces.Common.MessageType.OneOptionButton);
            arguments.MessageBoxCaption = coreGuiSeparation.OpcoProfileDisplayApplicationName;
            arguments.MessageBoxText = message;
            arguments.Icon = MessageBoxIcon.Warning;
            arguments.TopMost = true;
            arguments.OptionButton1Text = MBB.Strings.ButtonOK;
            commonDialogs.DisplayMessage(arguments);
        }

        #endregion
    }
}
