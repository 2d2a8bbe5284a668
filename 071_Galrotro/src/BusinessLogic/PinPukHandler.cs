/*
 * Mediates SIM unlocking between the mobile core and the user interface. A request either goes to
 * the quick-start notifier, uses a PIN the device already holds, or raises a prompt event.
 * Subscribers fill in the prompt's Result, and that result is then passed back to the core. A
 * given PUK is followed by a new-PIN prompt, and EnterPuk receives both values in one call. After
 * each entry the core's finished event checks the SIM status again and may prompt again, while
 * InfoChanged aborts open prompts once the core no longer accepts entry. Two flags share one lock
 * so that only one PIN prompt and one PUK prompt are raised at a time.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    class PinPukHandler : IPinPukHandler
    {
        /// <summary>
        /// Static, so every handler instance writes to the same PIN logger.
        /// </summary>
        static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Pin, "PIN");

        /// <summary>
        /// The core is queried for whether entry is still allowed, and it is also the source of the
        /// two events subscribed in the constructor.
        /// </summary>
        private readonly IL2MobileCore mobileCore;
        private readonly IRunQuickStartSelection quickStartSelection;
        private readonly IQuickStartNotifierInterface quickStartNotifierInterface;
        private readonly IUiSynchronizationProvider uiSynchronizationProvider;

        /// <summary>
        /// Guards the two flags below. Each flag stays true while its prompt event is being raised,
        /// so a repeated request in that time returns at once instead of opening a second prompt.
        /// </summary>
        private readonly object userDecisionLock;
        private bool pinRequiredIsAlreadyInvoked;
        private bool pukRequiredIsAlreadyInvoked;

        /// <summary>
        /// Raised synchronously. Subscribers are expected to have set the arguments' Result before
        /// returning, because RequirePin reads it right after the call.
        /// </summary>
        public event Action<IPinRequiredArguments> EnterPinRequired;

        public event Action<IPukRequiredArguments> EnterPukRequired;

        public event Action<INewPinRequiredArguments> EnterNewPinRequired;

        public event MisaliaAction ShowEnterPinProgressBar;

        public event MisaliaAction RemoveEnterPinProgressBar;

        /// <summary>
        /// Raised from OnInfoChanged when the core no longer accepts a PIN, so the UI can close a
        /// prompt opened through EnterPinRequired.
        /// </summary>
        public event MisaliaAction AbortEnterPinRequired;

        public event MisaliaAction AbortEnterPukRequired;

        internal PinPukHandler(IL2MobileCore mobileCore, IRunQuickStartSelection quickStartSelection, IQuickStartNotifierInterface quickStartNotifierInterface, IUiSynchronizationProvider uiSynchronizationProvider)
        {
            this.mobileCore = mobileCore;
            this.quickStartSelection = quickStartSelection;
            this.quickStartNotifierInterface = quickStartNotifierInterface;
            this.uiSynchronizationProvider = uiSynchronizationProvider;

            // These subscriptions drive the re-prompt after each entry attempt and the aborting of
            // open prompts. Through them the core also keeps a reference to this handler.
            this.mobileCore.EnteringPinOrPukFinished += OnEnteringPinOrPukFinished;
            this.mobileCore.InfoChanged += OnInfoChanged;

            this.userDecisionLock = new object();
            this.pinRequiredIsAlreadyInvoked = false;
            this.pukRequiredIsAlreadyInvoked = false;
        }

        /// <summary>
        /// A detected quick start takes precedence: the notifier is told a PIN is required even
        /// when pinIsRequired is false, and no prompt event is raised.
        /// </summary>
        public void RequirePinOrPuk(bool pinIsRequired)
        {
            logger.Log(TraceLevel.Verbose, "{0}: pinIsRequired={1}", "RequirePinOrPuk", pinIsRequired.ToString());

            if (this.quickStartSelection.IsQuickStartDetected)
            {
                logger.Log(TraceLevel.Verbose, "{0}: QuickStart detected, invoking notifier", "RequirePinOrPuk");
                this.quickStartNotifierInterface.InvokePinRequired();
                return;
            }

            if (pinIsRequired)
            {
                logger.Log(TraceLevel.Verbose, "{0}: PIN is required", "RequirePinOrPuk");
                this.RequirePin();
            }
            else
            {
                logger.Log(TraceLevel.Verbose, "{0}: PUK is required", "RequirePinOrPuk");
                this.RequirePuk();
            }
        }

        /// <summary>
        /// Everything here sits inside the outer try, so any failure is logged and not passed to
        /// the caller, including one thrown by a prompt subscriber.
        /// </summary>
        public void RequirePin()
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "PinPukHandler.RequirePin");

                // Checked again because UnlockSimFinished calls RequirePin directly, without going
                // through RequirePinOrPuk.
                if (this.quickStartSelection.IsQuickStartDetected)
                {
                    logger.Log(
                        TraceLevel.Info, 
                        "{0}: QuickStart does not ask for PIN!", 
                        "PinPukHandler.RequirePin");
                    return;
                }

                int triesLeft;
                bool savePinByDevice; // If this is true we don't need to ask the user.
                bool savePinPossible;
                bool savePinCurrent;
                // The out values describe the prompt: the tries left, whether the device holds the
                // PIN, and whether saving is offered and currently chosen.
                var mobileCoreIsWaitingForUserChoiceRegardingPin = this.mobileCore.IsEnteringPinAllowed(
                    out triesLeft, 
                    out savePinByDevice, 
                    out savePinPossible, 
                    out savePinCurrent);
                if (mobileCoreIsWaitingForUserChoiceRegardingPin == false)
                {
                    // Connection changed until we started reacting to the event
                    return;
                }

                // The device holds the PIN, so the parameterless EnterPin is used and the user
                // sees only the progress bar.
                if (savePinByDevice)
                {
                    this.mobileCore.EnterPin();
                    this.InvokeShowEnterPinProgressBar();
                    logger.Log(
                        TraceLevel.Verbose, 
                        "{0}: PIN-saved; AsyncSetPin(xxxx) called", 
                        "PinPukHandler.RequirePin");
                    return;
                }

                // Built before the guard so the prompt shows the values just read, e.g.
                // AttemptsRemaining = 2 when the core reports two tries left.
                var pinRequired = new PinRequiredArguments { SavePinAllowed = savePinPossible, SavePin = savePinCurrent, AttemptsRemaining = triesLeft };
                // The test and the set happen under one lock, so two threads cannot both see false
                // and both raise the prompt.
                lock (this.userDecisionLock)
                {
                    if (this.pinRequiredIsAlreadyInvoked)
                    {
                        logger.Log(
                           TraceLevel.Info,
                           "{0}: Abort, the user is already asked about PIN.",
                           "PinPukHandler.RequirePin");
                        return;
                    }
                    this.pinRequiredIsAlreadyInvoked = true;
                }

                try
                {
                    this.InvokeEnterPinRequired(pinRequired);
                }
                finally // We need this to free the user decision lock in case the user presses Cancel and we throw an exception.
                {
                    lock (this.userDecisionLock)
                    {
                        this.pinRequiredIsAlreadyInvoked = false;
                    }
                }

                // Runs after the flag is cleared, so the core call and the progress bar happen
                // outside the one-prompt window.
                this.PinEntered("PinPukHandler.RequirePin", pinRequired.Result);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "RequirePin");
            }
        }

        /// <param name="functionName">For logging only.</param>
        /// <param name="result"></param>
        private void PinEntered(string functionName, IPinRequiredResult result)
        {
            // A cancelled prompt ends the flow without contacting the core. Otherwise the typed
            // PIN and the user's save choice go to the core, and the progress bar is shown until
            // OnEnteringPinOrPukFinished removes it.
            if (result.PinGiven == false)
            {
                logger.Log(TraceLevel.Verbose, "{0}: cancelled", functionName);
                return;
            }

            logger.Log(TraceLevel.Verbose, "{0}: EnterPin(xxxx)", functionName);
            this.mobileCore.EnterPin(result.Pin, result.SavePin);
            this.InvokeShowEnterPinProgressBar();
        }

        /// <summary>
        /// Works like RequirePin but has no device-held path. The quick-start check and
        /// IsEnteringPukAllowed sit outside the try, so an exception from them reaches the caller.
        /// </summary>
        public void RequirePuk()
        {
            logger.Log(TraceLevel.Verbose, "PinPukHandler.RequirePuk");

            if (quickStartSelection.IsQuickStartDetected)
            {
                logger.Log(
                    TraceLevel.Info,
                    "{0}: QuickStart does not ask for PUK!",
                    "PinPukHandler.RequirePuk");
                return;
            }

            int triesLeft;
            var mobileCoreIsWaitingForUserChoiceRegardingPuk = this.mobileCore.IsEnteringPukAllowed(out triesLeft);
            if (mobileCoreIsWaitingForUserChoiceRegardingPuk == false)
            {
                // Connection changed until we started reacting to the event
                return;
            }

            try
            {
                var pukRequired = new PukRequiredArguments { AttemptsRemaining = triesLeft };
                // The same one-prompt guard as for the PIN, but with its own flag, so a PIN prompt
                // and a PUK prompt do not block each other.
                lock (this.userDecisionLock)
                {
                    if (this.pukRequiredIsAlreadyInvoked)
                    {
                        logger.Log(
                           TraceLevel.Info,
                           "{0}: Abort, the user is already asked about PUK.",
                           "PinPukHandler.RequirePuk");
                        return;
                    }
                    this.pukRequiredIsAlreadyInvoked = true;
                }

                try
                {
                    this.InvokeEnterPukRequired(pukRequired);
                }
                finally // We need this to free the user decision lock in case the user presses Cancel and we throw an exception.
                {
                    lock (this.userDecisionLock)
                    {
                        this.pukRequiredIsAlreadyInvoked = false;
                    }
                }

                // The PUK flow continues here after the flag is cleared: PukEntered raises the
                // new-PIN prompt.
                this.PukEntered("PinPukHandler.RequirePuk", pukRequired.Result);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "RequirePuk()");
            }
        }

        /// <param name="functionName">For logging only.</param>
        /// <param name="result"></param>
        private void PukEntered(string functionName, IPukRequiredResult result)
        {
            // A given PUK leads to a new-PIN prompt whose arguments are built from that PUK, so
            // NewPinEntered reads both values from one result. Exceptions are logged here under
            // the RequirePuk name.
            try
            {
                if (result.PukGiven == false)
                {
                    logger.Log(TraceLevel.Warning, "{0}: cancelled", functionName);
                    return;
                }

                var newPinRequired = new NewPinRequiredArguments(result.Puk);
                this.InvokeEnterNewPinRequired(newPinRequired);
                this.NewPinEntered(functionName, newPinRequired.Result);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "RequirePuk()");
            }
        }

        /// <param name="functionName">For logging only.</param>
        /// <param name="result"></param>
        private void NewPinEntered(string functionName, INewPinRequiredResult result)
        {
            // The core receives the PUK together with the new PIN in one call. Cancelling the new
            // PIN drops the PUK as well, and nothing is sent.
            if (result.PinGiven)
            {
                logger.Log(TraceLevel.Info, "{0}: call DeviceAccessCalls.EnterPuk()", functionName);
                logger.Log(TraceLevel.Info, "EnterPuk xxxx");
                this.mobileCore.EnterPuk(result.Puk, result.Pin);
            }
            else
            {
                logger.Log(TraceLevel.Warning, "RequirePuk(): new PIN cancelled");
            }
        }

        private void InvokeEnterPinRequired(IPinRequiredArguments arguments)
        {
            // The delegate is copied to a local before the null check, so a subscriber removed
            // between the check and the call cannot cause a null invocation. Every Invoke helper
            // below uses the same pattern.
            var enterPinRequired = this.EnterPinRequired;
            if (enterPinRequired != null)
            {
                enterPinRequired(arguments);
            }
        }

        private void InvokeEnterPukRequired(IPukRequiredArguments arguments)
        {
            var enterPukRequired = this.EnterPukRequired;
            if (enterPukRequired != null)
            {
                enterPukRequired(arguments);
            }
        }

        private void InvokeEnterNewPinRequired(INewPinRequiredArguments arguments)
        {
            var enterNewPinRequired = this.EnterNewPinRequired;
            if (enterNewPinRequired != null)
            {
                enterNewPinRequired(arguments);
            }
        }

        private void InvokeShowEnterPinProgressBar()
        {
            var showProgressBarEvent = this.ShowEnterPinProgressBar;
            if (showProgressBarEvent != null)
            {
                // No PIN handling is needed in P2P Face Plate, thus we don't show the progress bar as data connection establishment cannot be cancelled at OTA SIM detection phase.
                var productData = BaseFactory.GetInstanceOf<IProductData>();
                if (productData.Started != SetupType.P2P)
                {
                    showProgressBarEvent();
                }
            }
        }

        private void InvokeRemoveEnterPinProgressBar()
        {
            var removeProgressBarEvent = this.RemoveEnterPinProgressBar;
            if (removeProgressBarEvent != null)
            {
                removeProgressBarEvent();
            }
        }

        /// <summary>
        /// Exceptions are caught here so that none is passed back into the mobile core's event
        /// raise.
        /// </summary>
        private void OnEnteringPinOrPukFinished()
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnEnteringPinOrPukFinished");
                this.UnlockSimFinished();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Runs after every PIN or PUK entry attempt. The progress bar is removed first, then the
        /// SIM status picks the next step: Locked asks for the PIN again, Blocked moves to the PUK,
        /// and any other status ends the flow.
        /// </summary>
        private void UnlockSimFinished()
        {
            this.InvokeRemoveEnterPinProgressBar();

            MisaliaAction unlockAction = null;
            var lockState = this.mobileCore.SimStatus;
            switch (lockState)
            {
                case L1SimStatus.Locked:
                    unlockAction = this.RequirePin;
                    break;

                case L1SimStatus.Blocked:
                    unlockAction = this.RequirePuk;
                    break;

                default:
                    // Nothing to do
                    break;
            }

            if (unlockAction != null)
            {
                // Posted to the UI synchronization provider instead of being called here, so the
                // prompt runs through that provider rather than inside the core's completion
                // callback. The posted state argument is ignored.
                this.uiSynchronizationProvider.Post(unused => unlockAction.Invoke(), false);
            }
        }

        private void OnInfoChanged(L2MobileCoreChange change)
        {
            try
            {
                // Bit tests on the change flags. For example, SimCardLockStatus combined with an
                // unrelated flag sets only pinChanged, and a change with neither flag returns at
                // once.
                var pinChanged = (change & L2MobileCoreChange.SimCardLockStatus) != 0;
                var pukChanged = (change & L2MobileCoreChange.SimCardBlockStatus) != 0;
                if (pinChanged == false && pukChanged == false)
                {
                    return;
                }

                logger.Log(TraceLevel.Verbose, "{0}: change={1}", "PinPukHandler.OnInfoChanged", change);

                if (pinChanged)
                {
                    int tries;
                    bool savePinDevice, savePinPossible, savePinCurrent;
                    // Only the return value matters here and the out values are discarded. If the
                    // core no longer accepts a PIN, an open PIN prompt is told to close.
                    var pinRequiredIsStillValid = this.mobileCore.IsEnteringPinAllowed(out tries, out savePinDevice, out savePinPossible, out savePinCurrent);
                    if (pinRequiredIsStillValid == false)
                    {
                        this.InvokeAbortEnterPinRequired();
                    }
                }

                if (pukChanged)
                {
                    int tries;
                    // Same check for the PUK: a prompt that is no longer valid is aborted.
                    var pukRequiredIsStillValid = this.mobileCore.IsEnteringPukAllowed(out tries);
                    if (pukRequiredIsStillValid == false)
                    {
                        this.InvokeAbortEnterPukRequired();
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void InvokeAbortEnterPinRequired()
        {
            var abortEnterPinRequiredEvent = this.AbortEnterPinRequired;
            if (abortEnterPinRequiredEvent != null)
            {
                abortEnterPinRequiredEvent();
            }
        }

        private void InvokeAbortEnterPukRequired()
        {
            var abortEnterPukRequiredEvent = this.AbortEnterPukRequired;
            if (abortEnterPukRequiredEvent != null)
            {
                abortEnterPukRequiredEvent();
            }
        }
    }
}
