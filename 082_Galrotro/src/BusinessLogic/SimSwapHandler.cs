/*
 * Reacts to SIM property changes from the mobile core and decides whether the operator (opco)
 * profile or the market segment must change, and whether the application must restart.
 * SimPropertyChangeHandler is the entry point. Under a lock it pauses the core logic, picks the
 * current SIM, and then either switches the opco through DoChangeOpco or goes straight to
 * CheckMarketSegment. Both paths end in CheckIfRestartNeeded, which raises the restart event
 * (sometimes after a user dialog) or calls Resume to reactivate the core logic. The flags
 * isOpcoChanged, IsMarketSegmentChanged and silentRestart are set along the way and read by that
 * final decision. LinkToObjects must run before any SIM event can arrive.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Common;

namespace Galrotro.BusinessLogic
{
    internal class SimSwapHandler : ISimSwapHandler
    {
        private readonly Logger logger;
        /// <summary>
        /// Serializes SIM change handling so that two events cannot interleave their opco and
        /// market segment decisions.
        /// </summary>
        private readonly object lockObj;
        /// <summary>
        /// Set from the opco comparison in SimPropertyChangeHandler, set true after a successful
        /// switch and set false when the switch throws; CheckIfRestartNeeded reads it.
        /// </summary>
        private bool isOpcoChanged;

        /// <summary>
        /// The SIM whose HomeOpId and MarketSegment drive the current decision; it is replaced on
        /// each event that passes the filters.
        /// </summary>
        private SimCard curSim;
        /// <summary>
        /// When true outside first-run setup, a needed restart happens without the SIM selection
        /// dialog. It is set when leaving the default opco and before the first-run market segment
        /// dialog.
        /// </summary>
        private bool silentRestart;

        private IMobileCore mobileCore;

        private AccountAndMarketSegmentRequester accountAndMarketSegmentRequester;

        private IProductData productData;
        private IL2CoreLogic coreLogic;

        /// <summary>
        /// Raised by FireRestartEvent once an opco or market segment change calls for a restart.
        /// </summary>
        public event Action OpcoOrMarketSegmentChangedRestart;
        /// <summary>
        /// Raised when the current SIM's home operator has no partner name, unless the product runs
        /// in quick start mode.
        /// </summary>
        public event Action NoGalrotroSim;
        /// <summary>
        /// Raised at the start of DoChangeOpco; ResumeMIIPolling is raised from that method's
        /// finally block, so it follows on every exit path.
        /// </summary>
        public event Action SuspendMIIPolling;
        public event Action ResumeMIIPolling;

        /// <summary>
        /// Written from outside and by the market segment logic; only CheckIfRestartNeeded and the
        /// dialog handling read it.
        /// </summary>
        public bool IsMarketSegmentChanged { private get; set; }
        /// <summary>
        /// When this is set and quick start is off, SimPropertyChangeHandler ignores every SIM
        /// change.
        /// </summary>
        public bool OpcoIsManualSelected { private get; set; }

        /// <summary>
        /// Becomes true once a SIM with a non-empty home operator ID is handled, and false again
        /// when the user cancels a dialog.
        /// </summary>
        public bool OpcoIsAutoSelected { get; private set; }

        private bool isFirstRunDone;
        public bool IsFirstRunDone
        {
            // True only after a restart decision or a no-Galrotro-SIM result, and only while no
            // dialog is open, so callers never see completion while a user choice is pending.
            get { return isFirstRunDone && !IsWaitingForUserInput; }
        }

        public bool IsSetupCanceled { get; private set; }

        public bool IsWaitingForUserInput { get; private set; }

        /// <summary>
        /// All flags start cleared; the handler receives no SIM events until LinkToObjects
        /// subscribes it.
        /// </summary>
        internal SimSwapHandler()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Background, "*SSH*");
            lockObj = new object();
            isOpcoChanged = false;
            IsMarketSegmentChanged = false;
            IsWaitingForUserInput = false;
            OpcoIsManualSelected = false;
            OpcoIsAutoSelected = false;
            silentRestart = false;
        }

        /// <summary>
        /// Every argument is checked before any field is assigned, so a null argument leaves no
        /// partial links. The final subscription makes SIM property changes flow into
        /// SimPropertyChangeHandler.
        /// </summary>
        internal void LinkToObjects(IMobileCore mobileCore,
                                     AccountAndMarketSegmentRequester accountAndMarketSegmentRequester,
                                     IProductData productData,
                                     IL2CoreLogic coreLogic)
        {
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            if (accountAndMarketSegmentRequester == null)
            {
                throw new ArgumentNullException("accountAndMarketSegmentRequester");
            }

            if (productData == null)
            {
                throw new ArgumentNullException("productData");
            }

            if (coreLogic == null)
            {
                throw new ArgumentNullException("coreLogic");
            }

            this.mobileCore = mobileCore;
            this.accountAndMarketSegmentRequester = accountAndMarketSegmentRequester;
            this.productData = productData;
            this.coreLogic = coreLogic;

            this.mobileCore.UserProfileSimsPropertyChanged += SimPropertyChangeHandler;
        }

        private void SimPropertyChangeHandler(object sender, PropertyChangedEventArgs eventArgs)
        {
            try
            {
                // A manual opco selection takes precedence over SIM-driven detection, except in
                // quick start mode.
                if (OpcoIsManualSelected && !productData.IsQuickStart)
                {
                    logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): enter => exit => ManualSelect");
                    return;
                }
                logger.Log(TraceLevel.Verbose, "SimPropertyChangeHandler(): enter;");

                SimCard senderSim = sender as SimCard;
                if (senderSim == null)
                {
                    logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): exit => sender not SimCard");
                    return;
                }

                bool senderSimIsCurrent = senderSim.IsCurrent;
                string propName = eventArgs != null && eventArgs.PropertyName != null ? eventArgs.PropertyName : string.Empty;

                // Only a change of which SIM is current, or of its home operator, can affect the
                // opco, so other notifications are dropped. A null event argument maps to an empty
                // name and also exits here.
                if (propName != "IsCurrent" && propName != "HomeOpId")
                {
                    logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): exit => PropertyName is different from IsCurrent and HomeOpId({0}): {1}", propName, senderSimIsCurrent);
                    return;
                }

                // The event may come from a SIM that has just stopped being current, so the
                // decision is made on whichever SIM the mobile core now reports as current.
                if (!senderSimIsCurrent)
                {
                    logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): Sim is not current: {0}", senderSim);
                    senderSim = mobileCore.CurrentSim;
                    if (senderSim == null)
                    {
                        logger.Log(TraceLevel.Warning, "SimPropertyChangeHandler(): exit => no current Sim;");
                        return;
                    }
                    logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): current Sim is: {0}", senderSim);
                }

                lock (lockObj)
                {
                    logger.Log(TraceLevel.Verbose, "SimPropertyChangeHandler(): BusinessLogic.SetActiveState(false)");
                    // The core logic is paused before any decision; Resume reactivates it when no
                    // restart follows.
                    coreLogic.SetActiveState(false, false);

                    curSim = senderSim;
                    var newHomeOpId = curSim.HomeOpId;

                    if (string.IsNullOrEmpty(newHomeOpId))
                    {
                        logger.Log(TraceLevel.Warning, "SimPropertyChangeHandler(): exit => Sim.HomeOpId IsNullOrEmpty");
                        return;
                    }

                    OpcoIsAutoSelected = true;

                    try
                    {
                        // A home operator with no partner name is treated as a SIM outside the
                        // known operators. First-run completion is marked so that IsFirstRunDone
                        // can report true, and no opco or market segment work follows. A lookup
                        // that throws ends the handling here after logging.
                        string newPartnerName = Opcos.List.GetPartnerName(newHomeOpId);
                        if (newPartnerName == string.Empty)
                        {
                            if (!productData.IsQuickStart)
                            {
                                if (NoGalrotroSim != null)
                                {
                                    NoGalrotroSim();
                                }
                            }

                            logger.Log(TraceLevel.Warning, "SimPropertyChangeHandler(): exit => Sim = NoGalrotroSim");
                            isFirstRunDone = true;
                            return;
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception, "SimPropertyChangeHandler(): HomeOpId=" + newHomeOpId);
                        return;
                    }

                    // On the first event of a first-run setup the market segments are reset once;
                    // CheckIfRestartNeeded sets isFirstRunDone, so later events skip this step.
                    bool isFirstRunRegistration = productData.Started == SetupType.FirstRun;
                    if (isFirstRunRegistration && !isFirstRunDone)
                    {

                        mobileCore.ResetMarketSegments();
                    }

                    IOpcoData currentOpco = EnvironmentData.GetInstance().Opco;
                    // Compares the stored opco with the SIM's home operator; the result chooses
                    // between switching the opco and only checking the market segment.
                    isOpcoChanged = currentOpco.IsOpcoChanged(curSim.HomeOpId);

                    if (isOpcoChanged)
                    {
                        logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): isOpcoChanged = true;");
                        try
                        {
                            string oldPartnerName = Opcos.List.GetFullPartnerName(currentOpco.VF_PLMN);
                            string newPartnerName = Opcos.List.GetFullPartnerName(curSim.HomeOpId);

                            // Leaving the default opco hides the GUI and marks the restart as
                            // silent, so outside first run CheckIfRestartNeeded restarts without
                            // asking the user.
                            if (currentOpco.IsDefaultOPCO())
                            {
                                QualaliaStatus.GetQualaliaStatus().ShowGUI = false;
                                silentRestart = true;
                            }

                            logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): DoChangeOPCO;");
                            DoChangeOpco(oldPartnerName, newPartnerName);
                        }
                        catch (Exception exception)
                        {
                            logger.Log(TraceLevel.Error, exception, "SimPropertyChangeHandler(): exit");
                        }
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): isOpcoChanged = false;");
                        // With the same opco, the GUI is shown again and only the market segment
                        // may still change.
                        QualaliaStatus.GetQualaliaStatus().ShowGUI = true;
                        CheckMarketSegment();
                    }

                    logger.Log(TraceLevel.Verbose, "SimPropertyChangeHandler(): exit => success;");
                }
            }
            catch (Exception exc)
            {
                // Any failure in the handler is logged and not rethrown to the mobile core's event
                // raiser.
                logger.Log(TraceLevel.Error, exc);
            }
        }

        /// <summary>
        /// Decides whether the SIM's market segment must replace the profile's, asking the user
        /// during first run when the SIM does not report a segment.
        /// </summary>
        private void CheckMarketSegment()
        {
            bool askMarketSegment = false;
            bool askedInFirstRun = false;

            using (Tracer tracer = new Tracer(StackHandler.GetCaller()))
            {
                try
                {
                    askMarketSegment = OpcoSettings.Profile.Setup.AskMarketSegment;
                    if (!askMarketSegment)
                    {
                        tracer.WriteTraceLine("AskMarketSegment is false");
                        return;
                    }

                    // Market segment data is loaded from the current opco's directory before
                    // asking whether segments are changeable for this profile and setup type.
                    MarketSegments.Init(EnvironmentData.GetInstance().Opco.OpcoRootDirectory);

                    bool isFirstRunRegistration = productData.Started == SetupType.FirstRun;

                    bool isMarketSegmentChangeable = MarketSegments.Changeable(OpcoSettings.Profile, isFirstRunRegistration);

                    if (!isMarketSegmentChangeable)
                    {
                        return;
                    }

                    // The value "?" marks a SIM whose market segment is unknown.
                    bool isMarketSegmentUnknown = curSim.MarketSegment == "?";

                    // Example: a first-run setup with segment "?" sets silentRestart, opens the
                    // selection dialog and returns; the finally block then skips its check because
                    // askedInFirstRun is true.
                    if (isFirstRunRegistration)
                    {
                        if (isMarketSegmentUnknown)
                        {
                            silentRestart = true;
                            askedInFirstRun = true;
                            AskMarketSegmentInFirstRun();
                            return;
                        }
                    }

                    // A known segment that differs from the opco's current one is written to the
                    // profile and flagged, which makes CheckIfRestartNeeded restart.
                    if (!isMarketSegmentUnknown && curSim.MarketSegment != EnvironmentData.GetInstance().Opco.MarketSegment)
                    {
                        ProfilesData.ChangeMarketSegment(curSim.MarketSegment);
                        IsMarketSegmentChanged = true;
                    }
                }
                catch (Exception exc)
                {
                    tracer.WriteErrorLine(exc);
                }
                finally
                {
                    // The restart check is skipped while a dialog is still waiting and after the
                    // first run dialog, which already made it; it also runs after early returns and
                    // exceptions.
                    if (!IsWaitingForUserInput && !askedInFirstRun)
                    {
                        CheckIfRestartNeeded(askMarketSegment);
                    }
                }
            }
        }

        /// <summary>
        /// Marks first run as done, then restarts only if the opco or the market segment changed.
        /// Cases: quick start restarts silently. Outside first run, a set silentRestart also
        /// restarts silently; otherwise the SIM selection dialog is shown and the restart event
        /// fires after it whatever the dialog returns. During first run without quick start neither
        /// branch applies, and Resume runs as if nothing had changed.
        /// </summary>
        private void CheckIfRestartNeeded(bool withMarketSegmentList)
        {
            using (Tracer tracer = new Tracer())
            {
                isFirstRunDone = true;

                if (IsMarketSegmentChanged || isOpcoChanged)
                {
                    bool isFirstRunRegistration = productData.Started == SetupType.FirstRun;
                    bool restartSilent = productData.IsQuickStart || (!isFirstRunRegistration && silentRestart);

                    tracer.WriteTraceLine("MarketSegment or OpcoChanged; silent={0};", restartSilent);

                    if (restartSilent)
                    {
                        FireRestartEvent();
                        return;
                    }
                    else if (!isFirstRunRegistration)  // normal setup like from menu
                    {
                        RequestSimSelectionDialog(withMarketSegmentList);
                        FireRestartEvent();
                        return;
                    }
                }

                Resume();

                tracer.WriteTraceLine("No restart.");
            }
        }

        /// <summary>
        /// Shows the GUI. Only when the profile enables the ABC feature does it reactivate the core
        /// logic paused by SimPropertyChangeHandler and run an ABC update.
        /// </summary>
        private void Resume()
        {
            logger.Log(TraceLevel.Info, "Resume(): ShowGUI = true");
            QualaliaStatus.GetQualaliaStatus().ShowGUI = true;

            if (OpcoSettings.Profile.Features.ABC)
            {
                logger.Log(TraceLevel.Info, "Resume(): BL.SetActiveState(true); PerformAbcUpdate();");
                coreLogic.SetActiveState(true, false);
                coreLogic.PerformAbcUpdate();
            }
        }

        /// <summary>
        /// IsWaitingForUserInput stays true for the whole dialog call, which keeps IsFirstRunDone
        /// false while the user decides.
        /// </summary>
        private void RequestSimSelectionDialog(bool withMarketSegmentList)
        {
            IsWaitingForUserInput = true;
            IAccountAndMarketSegmentRequestResult result = accountAndMarketSegmentRequester.RequestSimSelectionDialog(withMarketSegmentList);

            ProcessUsersChoice(result);
            IsWaitingForUserInput = false;
        }

        /// <summary>
        /// The restart check runs as soon as the dialog returns, before ProcessUsersChoice applies
        /// the result; in a first-run setup without quick start it reaches Resume.
        /// </summary>
        private void AskMarketSegmentInFirstRun()
        {
            IsWaitingForUserInput = true;

            bool askMarketSegment = OpcoSettings.Profile.Setup.AskMarketSegment;

            IAccountAndMarketSegmentRequestResult marketSegmentViewData =
                accountAndMarketSegmentRequester.RequestMarketSegmentSelectionDialog(askMarketSegment);

            IsWaitingForUserInput = false;
            CheckIfRestartNeeded(askMarketSegment);
            ProcessUsersChoice(marketSegmentViewData);
        }

        /// <summary>
        /// On OK, the dialog's market segment flag is copied and cancellation is cleared; on
        /// cancel, setup is marked canceled and the automatic opco selection is withdrawn.
        /// </summary>
        private void ProcessUsersChoice(IAccountAndMarketSegmentRequestResult marketSegmentViewData)
        {
            if (marketSegmentViewData.DialogOk)
            {
                IsMarketSegmentChanged = marketSegmentViewData.IsMarketSegmentChanged;
                IsSetupCanceled = false;
            }
            else
            {
                IsSetupCanceled = true;
                OpcoIsAutoSelected = false;
            }
        }

        /// <summary>
        /// MII polling is suspended and opco programs are removed before OpcoSettings.Change. Only
        /// a Success result continues into CheckMarketSegment and so into the restart decision. An
        /// exception resets isOpcoChanged, and polling resumes in the finally block on every path.
        /// </summary>
        private void DoChangeOpco(string oldPartnerName, string newParternName)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    if (SuspendMIIPolling != null)
                    {
                        SuspendMIIPolling();
                    }

                    MisaliaSettings.RemoveOpcoPrograms();

                    ChangeOpcoResults changeOpcoResult = OpcoSettings.Change(curSim.HomeOpId);
                    if (changeOpcoResult == ChangeOpcoResults.Success)
                    {
                        string text =
                            "Old Partner=" + oldPartnerName + Environment.NewLine +
                            "New HomeOP=" + curSim.HomeOpId + Environment.NewLine +
                            "New Partner=" + newParternName + Environment.NewLine +
                            "ChangeOPCO=" + changeOpcoResult;

                        tracer.WriteTraceLine(text);

                        isOpcoChanged = true;
                        CheckMarketSegment();
                    }
                }
                catch (Exception exc)
                {
                    isOpcoChanged = false;

                    tracer.WriteErrorLine(exc);
                }
                finally
                {
                    if (ResumeMIIPolling != null)
                    {
                        ResumeMIIPolling();
                    }
                }
            }
        }

        /// <summary>
        /// Opco programs are removed before subscribers are told about the restart.
        /// </summary>
        private void FireRestartEvent()
        {
            MisaliaSettings.RemoveOpcoPrograms();

            if (OpcoOrMarketSegmentChangedRestart != null)
            {
                OpcoOrMarketSegmentChangedRestart();
            }
        }
    }
}
