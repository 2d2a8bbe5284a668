/*
 * Drives SIM unlocking by asking the user for a PIN, or for a PUK and then a new PIN, through
 * events, and passes the answers to the mobile core. EnterPinOrPuk picks the path. EnterPin and
 * EnterPuk first ask the core whether entry is allowed and how many attempts remain, then raise a
 * prompt event whose subscribers fill in the arguments' Result before the answer is forwarded.
 * After each attempt the core's EnteringPinOrPukFinished event comes back into UnlockSimFinished,
 * which removes the progress bar and prompts again if the SIM still needs a PIN or PUK. When
 * QuickStart is detected no prompt is raised, and exceptions are logged rather than rethrown.
 */
namespace Galrotro.BusinessLogic
{
    using System;
    using System.Diagnostics;
    using Galrotro.Core.Contracts;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;

    internal class PinPukHandler : IPinPukHandler
    {
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L2, "PIN");
        private readonly IL2MobileCore mobileCore;
        private readonly IRunQuickStartSelection quickStartSelection;
        private readonly IQuickStartNotifierInterface quickStartNotifierInterface;

        /// <summary>
        /// Guards the two flags below. Each flag stays set while its prompt event runs, so a second
        /// EnterPin or EnterPuk call arriving meanwhile, from another thread or from inside a
        /// handler, returns instead of opening a second prompt.
        /// </summary>
        private readonly object userDecisionLock;
        private bool pinRequiredIsAlreadyInvoked;
        private bool pukRequiredIsAlreadyInvoked;

        public event Action<IEnterOrTogglePinArguments> EnterPinRequired;
        public event Action<IEnterPukArguments> EnterPukRequired;
        public event Action<IEnterNewPinArguments> EnterNewPinRequired;

        public event Action ShowEnterPinProgressBar;
        public event Action RemoveEnterPinProgressBar;

        internal PinPukHandler(IL2MobileCore mobileCore, IRunQuickStartSelection quickStartSelection, IQuickStartNotifierInterface quickStartNotifierInterface)
        {
            this.mobileCore = mobileCore;
            this.quickStartSelection = quickStartSelection;
            this.quickStartNotifierInterface = quickStartNotifierInterface;

            // Every finished PIN or PUK attempt reports back through this subscription, which is
            // how a failed attempt leads to a new prompt.
            this.mobileCore.EnteringPinOrPukFinished += this.OnEnteringPinOrPukFinished;

            this.userDecisionLock = new object();
            this.pinRequiredIsAlreadyInvoked = false;
            this.pukRequiredIsAlreadyInvoked = false;
        }

        public void EnterPinOrPuk(bool pinIsRequired)
        {
            try
            {
                this.logger.Log(TraceLevel.Verbose, "{0}: pinIsRequired={1}", "RequirePinOrPuk", pinIsRequired.ToString());

                // In QuickStart mode the PIN/PUK choice is ignored: the notifier is called in
                // either case and no prompt is raised.
                if (this.quickStartSelection.IsQuickStartDetected)
                {
                    this.logger.Log(TraceLevel.Verbose, "{0}: QuickStart detected, invoking notifier", "RequirePinOrPuk");
                    this.quickStartNotifierInterface.InvokePinRequired();
                    return;
                }

                // Either the PIN or the PUK is required
                if (pinIsRequired)
                {
                    this.logger.Log(TraceLevel.Verbose, "{0}: PIN is required", "RequirePinOrPuk");
                    this.EnterPin();
                }
                else
                {
                    this.logger.Log(TraceLevel.Verbose, "{0}: PUK is required", "RequirePinOrPuk");
                    this.EnterPuk();
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        public void EnterPin()
        {
            try
            {
                this.logger.Log(TraceLevel.Verbose, "PinPukHandler.RequirePin");

                if (this.quickStartSelection.IsQuickStartDetected)
                {
                    this.logger.Log(TraceLevel.Info, "{0}: QuickStart does not ask for PIN!", "PinPukHandler.RequirePin");
                    return;
                }

                int pinRemainingAttempts;
                bool shouldSavePin;
                bool savingPinIsAllowed;
                bool pinIsSaved;

                // The core reports whether a PIN may be entered now. Through the out parameters it
                // also gives the remaining attempts and the save-PIN state that go into the prompt
                // arguments. A false result ends the call without any prompt.
                var pinEntryIsAllowed = this.mobileCore.IsEnteringPinAllowed(out pinRemainingAttempts, out shouldSavePin,
                                                                        out savingPinIsAllowed, out pinIsSaved);

                if (!pinEntryIsAllowed)
                {
                    return;
                }

                // When the core says the PIN should be saved, the user is not asked. The core's
                // parameterless EnterPin is called, and the progress bar stays up until
                // EnteringPinOrPukFinished removes it.
                if (shouldSavePin)
                {
                    this.mobileCore.EnterPin();

                    this.InvokeShowEnterPinProgressBar();

                    this.logger.Log(TraceLevel.Info, "{0}: PIN-saved; AsyncSetPin(xxxx) called", "PinPukHandler.RequirePin");
                    return;
                }

                IEnterOrTogglePinArguments arguments = new EnterOrTogglePinArguments
                {
                    SavingPinIsAllowed = savingPinIsAllowed,
                    PinIsSaved = pinIsSaved,
                    RemainingPinAttempts = pinRemainingAttempts
                };

                // The check and the set happen under one lock, so only one caller gets to prompt.
                // A later caller logs and returns without touching the flag.
                lock (this.userDecisionLock)
                {
                    if (this.pinRequiredIsAlreadyInvoked)
                    {
                        this.logger.Log(TraceLevel.Info, "{0}: Abort, the user is already asked about PIN.", "PinPukHandler.RequirePin");
                        return;
                    }

                    this.pinRequiredIsAlreadyInvoked = true;
                }

                // The finally clears the flag even if a subscriber throws, so one failed prompt
                // does not block every later PIN prompt.
                try
                {
                    this.InvokeEnterPinRequired(arguments);
                }
                finally
                {
                    lock (this.userDecisionLock)
                    {
                        this.pinRequiredIsAlreadyInvoked = false;
                    }
                }

                // Result is read here, after the event has returned, so subscribers must have set
                // it by then. The flag is already cleared at this point, so a retry started by the
                // core's finish event can open a new prompt.
                this.PinEntered("PinPukHandler.RequirePin", arguments.Result);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        private void PinEntered(string functionName, IEnterOrTogglePinResult result)
        {
            // A cancelled prompt sends nothing to the core and shows no progress bar, so the SIM
            // state is left as it was.
            if (!result.PinWasEntered)
            {
                this.logger.Log(TraceLevel.Info, "{0}: cancelled", functionName);
                return;
            }

            this.logger.Log(TraceLevel.Info, "{0}: EnterPin(xxxx)", functionName);
            // The save choice from the prompt goes to the core together with the PIN. The progress
            // bar shown next is removed in UnlockSimFinished.
            this.mobileCore.EnterPin(result.EnteredPin, result.PinShouldBeSaved);

            this.InvokeShowEnterPinProgressBar();
        }

        public void EnterPuk()
        {
            int pukRemainingAttempts;

            try
            {
                this.logger.Log(TraceLevel.Verbose, "PinPukHandler.RequirePuk");

                if (this.quickStartSelection.IsQuickStartDetected)
                {
                    this.logger.Log(TraceLevel.Info, "{0}: QuickStart does not ask for PUK!", "PinPukHandler.RequirePuk");
                    return;
                }

                // This is the same gate as for the PIN: the core decides whether a PUK may be
                // entered and how many attempts remain, and false ends the call without any
                // prompt.
                var pukEntryIsAllowed = this.mobileCore.IsEnteringPukAllowed(out pukRemainingAttempts);

                if (!pukEntryIsAllowed)
                {
                    return;
                }

                IEnterPukArguments arguments = new EnterPukArguments
                {
                    RemainingPukAttempts = pukRemainingAttempts
                };

                // This follows the same single-prompt rule as EnterPin but uses its own flag, so a
                // PIN prompt and a PUK prompt do not block each other.
                lock (this.userDecisionLock)
                {
                    if (this.pukRequiredIsAlreadyInvoked)
                    {
                        this.logger.Log(TraceLevel.Info, "{0}: Abort, the user is already asked about PUK.", "PinPukHandler.RequirePuk");
                        return;
                    }

                    this.pukRequiredIsAlreadyInvoked = true;
                }

                try
                {
                    this.InvokeEnterPukRequired(arguments);
                }
                finally
                {
                    lock (this.userDecisionLock)
                    {
                        this.pukRequiredIsAlreadyInvoked = false;
                    }
                }

                this.PukEntered("PinPukHandler.RequirePuk", arguments.Result);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        private void PukEntered(string functionName, IEnterPukResult result)
        {
            if (!result.PukWasEntered)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: cancelled", functionName);
                return;
            }

            // A successful PUK entry is not sent yet. The PUK is carried into the new-PIN
            // arguments, and the new-PIN result returns it together with the new PIN.
            IEnterNewPinArguments newArguments = new EnterNewPinArguments(result.EnteredPuk);

            this.InvokeEnterNewPinRequired(newArguments);

            this.NewPinEntered(functionName, newArguments.Result);
        }

        private void NewPinEntered(string functionName, IEnterNewPinResult result)
        {
            if (result.PinWasEntered)
            {
                this.logger.Log(TraceLevel.Info, "{0}: call DeviceAccessCalls.EnterPuk()", functionName);
                this.logger.Log(TraceLevel.Info, "EnterPuk xxxx");
                // The PUK and the new PIN go to the core in one call, both taken from the new-PIN
                // result.
                this.mobileCore.EnterPuk(result.EnteredPuk, result.EnteredPin);
            }
            else
            {
                // Cancelling the new PIN throws away the PUK that was already entered, and nothing
                // reaches the core.
                this.logger.Log(TraceLevel.Warning, "RequirePuk(): new PIN cancelled");
            }
        }

        private void InvokeEnterPinRequired(IEnterOrTogglePinArguments arguments)
        {
            // Copying the delegate into a local before the null check means a subscriber removed
            // on another thread between the check and the call cannot cause a null invocation. The
            // other Invoke helpers use the same pattern.
            var handler = this.EnterPinRequired;

            if (handler != null)
            {
                handler(arguments);
            }
        }

        private void InvokeEnterPukRequired(IEnterPukArguments arguments)
        {
            var handler = this.EnterPukRequired;

            if (handler != null)
            {
                handler(arguments);
            }
        }

        private void InvokeEnterNewPinRequired(IEnterNewPinArguments arguments)
        {
            var handler = this.EnterNewPinRequired;

            if (handler != null)
            {
                handler(arguments);
            }
        }

        private void InvokeShowEnterPinProgressBar()
        {
            var handler = this.ShowEnterPinProgressBar;

            if (handler != null)
            {
                handler();
            }
        }

        private void InvokeRemoveEnterPinProgressBar()
        {
            var handler = this.RemoveEnterPinProgressBar;

            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// This reacts to the core's finish event. Any exception from the follow-up prompts is
        /// logged here and does not propagate into the core's event invocation.
        /// </summary>
        private void OnEnteringPinOrPukFinished()
        {
            try
            {
                this.logger.Log(TraceLevel.Info, "OnEnteringPinOrPukFinished");

                this.UnlockSimFinished();
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        private void UnlockSimFinished()
        {
            // The progress bar shown by EnterPin or PinEntered is removed first, whatever the
            // outcome.
            this.InvokeRemoveEnterPinProgressBar();

            var simStatus = this.mobileCore.SimStatus;

            // If the SIM is still PinRequired after the attempt, the PIN prompt opens again with
            // the core's new attempt count. PukRequired switches to the PUK flow, and any other
            // status ends the flow after only removing the progress bar.
            switch (simStatus)
            {
                case L1SimStatus.PinRequired:
                    this.EnterPin();
                    return;

                case L1SimStatus.PukRequired:
                    this.EnterPuk();
                    return;
            }
        }
    }
}
