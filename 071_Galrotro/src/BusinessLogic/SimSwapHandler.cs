/*
 * Reacts to SIM changes in the profile and decides whether the installed operator settings or
 * market segment must change, ending either in a restart event or in reactivating the core logic.
 * The constructor subscribes to the profile's SIM collection, so LinkToObjects must be called
 * before the first change is raised, because the handler uses the linked mobile core, product data
 * and core logic. A relevant change runs SimPropertyChangeHandler, then either DoChangeOpco (which
 * itself calls CheckMarketSegment) or CheckMarketSegment directly, and then CheckIfRestartNeeded,
 * which ends in FireRestartEvent or Resume. The flags isOpcoChanged, IsMarketSegmentChanged,
 * silentRestart, isFirstRunDone and IsWaitingForUserInput carry the decision between these steps.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    internal class SimSwapHandler : ISimSwapHandler
    {
        #region Fields (10) 

        private readonly Logger logger;

        /// <summary>
        /// Locks modification across threadds.
        /// </summary>
        private readonly object lockObj;

        /// <summary>
        /// Set by the handler from the installed operator's IsOpcoChanged, set true again after a
        /// successful change in DoChangeOpco, cleared when DoChangeOpco throws;
        /// CheckIfRestartNeeded reads it to decide on a restart.
        /// </summary>
        private bool isOpcoChanged;

        private Core.Interfaces.IMobileCore mobileCore;

        private AccountAndMarketSegmentRequester accountAndMarketSegmentRequester;

        private IProductData productData;

        private IL2CoreLogic coreLogic;

        /// <summary>
        /// The SIM being processed, assigned under lockObj; DoChangeOpco reads its HomeOpId and
        /// CheckMarketSegment its MarketSegment.
        /// </summary>
        private SimCard curSim;

        /// <summary>
        /// Set when the installed operator is the default one or when the market segment is asked
        /// in a first run; it only makes a restart silent outside a first setup, and nothing here
        /// resets it after the constructor.
        /// </summary>
        private bool silentRestart = false;

        /// <summary>
        /// Becomes true when a restart check runs or when the SIM has no known partner, so market
        /// segments are reset at most once during a first setup.
        /// </summary>
        private bool isFirstRunDone = false;

        #endregion Fields 

        #region Constructors (1) 

        internal SimSwapHandler()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "*SSH*");
            this.lockObj = new object();
            this.isOpcoChanged = false;
            this.IsMarketSegmentChanged = false;
            this.IsWaitingForUserInput = false;
            // The handler may fire as soon as this subscription exists, so LinkToObjects must
            // follow before the SIM collection raises changes.
            MisaliaSettings.Profile.Sims.PropertyChanged += this.SimPropertyChangeHandler;
            this.OpcoIsManualSelected = false;
            this.OpcoIsAutoSelected = false;
            this.silentRestart = false;
        }

        #endregion Constructors 

        #region Events (4) 

        public event MisaliaAction OpcoOrMarketSegmentChangedRestart;

        public event MisaliaAction NoGalrotroSim;

        public event MisaliaAction SuspendMIIPolling;

        public event MisaliaAction ResumeMIIPolling;

        #endregion Events 

        #region Properties (6) 

        /// <summary>
        /// Writable from outside but readable only here: setting it true makes CheckIfRestartNeeded
        /// treat the next check like an operator change.
        /// </summary>
        public bool IsMarketSegmentChanged { private get; set; }

        /// <summary>
        /// While true and not in quick start, the handler ignores every SIM change.
        /// </summary>
        public bool OpcoIsManualSelected { private get; set; }

        /// <summary>
        /// Becomes true once a current SIM with a non-empty HomeOpId is seen, and false again when
        /// the user cancels a dialog.
        /// </summary>
        public bool OpcoIsAutoSelected { get; private set; }

        public bool IsFirstRunDone
        {
            get
            {
                // Reports completion only while no dialog is pending; isFirstRunDone true with
                // IsWaitingForUserInput true yields false.
                return this.isFirstRunDone && !this.IsWaitingForUserInput;
            }
        }

        /// <summary>
        /// True when the last dialog result had DialogOk false.
        /// </summary>
        public bool IsSetupCanceled { get; private set; }

        /// <summary>
        /// True only while a dialog request is being awaited synchronously.
        /// </summary>
        public bool IsWaitingForUserInput { get; private set; }

        #endregion Properties 

        #region Methods (10) 

        // Internal Methods (1) 

        internal void LinkToObjects(
            Core.Interfaces.IMobileCore mobileCore, 
            AccountAndMarketSegmentRequester accountAndMarketSegmentRequester,
            IProductData productData,
            IL2CoreLogic coreLogic)
        {
            // All four collaborators are required; the handler and the dialog paths dereference
            // each of them without further checks.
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
        }

        // Private Methods (9) 

        private void SimPropertyChangeHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Checked before the sender, so a manual operator selection suppresses all
                // handling, including logging of the sender.
                if (this.OpcoIsManualSelected && !this.productData.IsQuickStart)
                {
                    this.logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): enter => exit => ManualSelect");
                    return;
                }

                this.logger.Log(TraceLevel.Verbose, "SimPropertyChangeHandler(): enter;");

                if (sender == null)
                {
                    return;
                }

                // A sender of any other type yields null here and ends the handling.
                SimCard sim = sender as SimCard;

                if (sim == null)
                {
                    this.logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): exit => sender not SimCard");
                    return;
                }

                bool isCurrent = sim.IsCurrent;

                // A missing event argument or property name becomes an empty string, which the
                // next filter rejects.
                string propertyName = e != null && e.PropertyName != null ? e.PropertyName : string.Empty;

                // Only IsCurrent and HomeOpId are handled; a change to any other SIM property
                // returns here.
                if (propertyName != "IsCurrent" && propertyName != "HomeOpId")
                {
                    this.logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): exit => PropertyName is different from IsCurrent and HomeOpId({0}): {1}", propertyName, isCurrent.ToString());
                    return;
                }

                // For example, when the old SIM reports IsCurrent becoming false, processing
                // continues with the SIM the mobile core now reports as current.
                if (!isCurrent)
                {
                    // The reported sim card is not the current one, so continue with the current sim card instead.
                    this.logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): Sim is not current: {0}", sim);
                    sim = this.mobileCore.CurrentSim;
                    if (sim == null)
                    {
                        this.logger.Log(TraceLevel.Warning, "SimPropertyChangeHandler(): exit => no current Sim;");
                        return;
                    }
                    else
                    {
                        this.logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): current Sim is: {0}", sim);
                    }
                }

                // Serializes concurrent SIM events so curSim and the decision flags are not mixed
                // between two changes.
                lock (this.lockObj)
                {
                    this.logger.Log(TraceLevel.Verbose, "SimPropertyChangeHandler(): BusinessLogic.SetActiveState(false)");
                    // Deactivated before the operator decision; reactivation happens only in
                    // Resume, which CheckIfRestartNeeded calls when no restart is fired.
                    this.coreLogic.SetActiveState(false, false);
                    this.curSim = sim;
                    string oldPartnerName = this.curSim.HomeOpId;
                    if (string.IsNullOrEmpty(oldPartnerName))
                    {
                        this.logger.Log(TraceLevel.Warning, "SimPropertyChangeHandler(): exit => Sim.HomeOpId IsNullOrEmpty");
                        return;
                    }
                    else
                    {
                        // Marked auto selected as soon as the SIM has a home operator id, before
                        // the partner lookup succeeds.
                        this.OpcoIsAutoSelected = true;
                        string oldPartnerFullName = string.Empty;
                        try
                        {
                            oldPartnerFullName = Opcos.List.GetPartnerName(oldPartnerName);
                            // An empty partner name means the home operator id is not in the
                            // operator list.
                            if (string.Compare(oldPartnerFullName, string.Empty, true) == 0)
                            {
                                // The no-SIM event is raised only outside quick start, and the
                                // first run is marked done so segments are not reset for this SIM
                                // later.
                                if (!this.productData.IsQuickStart && this.NoGalrotroSim != null)
                                    this.NoGalrotroSim();
                                this.logger.Log(TraceLevel.Warning, "SimPropertyChangeHandler(): exit => Sim = NoGalrotroSim");
                                isFirstRunDone = true;
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing partner lookup ends the handling without an operator or
                            // segment decision.
                            this.logger.Log(TraceLevel.Error, ex, "SimPropertyChangeHandler(): HomeOpId=" + oldPartnerName);
                            return;
                        }
                    }

                    // During a first setup the stored market segments are cleared once, before any
                    // segment comparison.
                    bool isFirstRun = (this.productData.Started == SetupType.FirstSetup);
                    if (isFirstRun && !this.isFirstRunDone)
                    {
                        MisaliaSettings.Profile.Sims.ResetMarketSegments();
                    }

                    IOpcoData currOpco = EnvironmentData.GetInstance().Opco;
                    // Compares the installed operator with the SIM's home operator id.
                    this.isOpcoChanged = currOpco.IsOpcoChanged(this.curSim.HomeOpId);

                    if (this.isOpcoChanged)
                    {
                        this.logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): isOpcoChanged = true;");
                        try
                        {
                            string oldPartnerFullName = Opcos.List.GetFullPartnerName(currOpco.VF_PLMN);
                            string newPartnerFullName = Opcos.List.GetFullPartnerName(this.curSim.HomeOpId);

                            // Coming from the default operator, the GUI is hidden and the
                            // following restart is marked silent.
                            if (currOpco.IsDefaultOPCO())
                            {
                                QualaliaStatus.GetQualaliaStatus().ShowGUI = false;
                                this.silentRestart = true;
                            }

                            this.logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): DoChangeOPCO;");
                            // DoChangeOpco continues with the market segment check when the
                            // settings change succeeds.
                            this.DoChangeOpco(oldPartnerFullName, newPartnerFullName);

                        }
                        catch (Exception ex)
                        {
                            this.logger.Log(TraceLevel.Error, ex, "SimPropertyChangeHandler(): exit");
                        }
                    }
                    else
                    {
                        this.logger.Log(TraceLevel.Info, "SimPropertyChangeHandler(): isOpcoChanged = false;");
                        // Same operator: the GUI stays visible and only the market segment can
                        // trigger a restart.
                        QualaliaStatus.GetQualaliaStatus().ShowGUI = true;
                        this.CheckMarketSegment();
                    }

                    this.logger.Log(TraceLevel.Verbose, "SimPropertyChangeHandler(): exit => success;");
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Compares the SIM's market segment with the installed one, asks the user during a first
        /// setup when the SIM has none, and finally runs the restart check unless a dialog already
        /// handled it.
        /// </summary>
        private void CheckMarketSegment()
        {
            bool withMarketSegments = false;
            bool askedInFirstRun = false;

            using (Tracer tracer = new Tracer(StackHandler.GetCaller()))
            {
                try
                {
                    withMarketSegments = OpcoSettings.Profile.Setup.AskMarketSegment;
                    if (!withMarketSegments)
                    // Markets are not configurable 
                    {
                        tracer.WriteTraceLine("AskMarketSegment is false");
                        return;
                    }

                    // Segment data is initialised from the currently installed operator's root
                    // directory before being queried.
                    MarketSegments.Init(EnvironmentData.GetInstance().Opco.OpcoRootDirectory);

                    bool isFirstRun = (this.productData.Started == SetupType.FirstSetup);

                    bool isChangeable = MarketSegments.Changeable(OpcoSettings.Profile, isFirstRun);

                    if (!isChangeable)
                    // Market Segment is not changeable...
                    {
                        return;
                    }

                    // A segment of "?" marks a SIM that carries no market segment.
                    bool noMarketSegmentInSim = (this.curSim.MarketSegment == "?");

                    // In a first setup with no segment on the SIM, the user is asked;
                    // askedInFirstRun stops the finally block from running a second restart check,
                    // since AskMarketSegmentInFirstRun runs its own.
                    if (isFirstRun)
                    {
                        if (noMarketSegmentInSim)
                        //ask MarketSegment 
                        {
                            silentRestart = true;
                            askedInFirstRun = true;
                            this.AskMarketSegmentInFirstRun();
                            return;
                        }
                    }

                    // A known segment that differs from the installed one switches the profiles
                    // and flags the change so the restart check fires.
                    if (!noMarketSegmentInSim && this.curSim.MarketSegment != EnvironmentData.GetInstance().Opco.MarketSegment)
                    {
                        ProfilesData.ChangeMarketSegment(curSim.MarketSegment);
                        this.IsMarketSegmentChanged = true;
                    }
                }
                catch (Exception exception)
                {
                    tracer.WriteErrorLine(exception);
                }
                finally
                {
                    // Skipped while a dialog is pending so the decision is not made before the
                    // user answers, and after the first run dialog, which already made it.
                    if (!IsWaitingForUserInput && !askedInFirstRun)
                        CheckIfRestartNeeded(withMarketSegments);
                }
            }
        }

        /// <summary>
        /// Decides between restart and resume: quick start, or silentRestart outside a first setup,
        /// restarts silently; other changes outside a first setup show the SIM selection dialog
        /// first and then restart; a first setup that is not silent, or no change at all, resumes.
        /// </summary>
        private void CheckIfRestartNeeded(bool withMarketSegmentList)
        {
            using (Tracer tracer = new Tracer())
            {
                // Marked done on every path, whether a restart follows or not.
                isFirstRunDone = true;
                if (this.IsMarketSegmentChanged || this.isOpcoChanged)
                {
                    bool isFirstRun = this.productData.Started == SetupType.FirstSetup;
                    // Example: not quick start, not first setup, silentRestart true gives silent;
                    // the same in a first setup gives not silent and leads to Resume.
                    bool silent = this.productData.IsQuickStart || (!isFirstRun && silentRestart);
                    tracer.WriteTraceLine("MarketSegment or OpcoChanged; silent={0};", silent);

                    if (silent)
                    {
                        // Restart should be silent; mostly caused by a SIM change with the same network operator (OpCo) as the OpCo of current WiFi & UMTS installation
                        this.FireRestartEvent();
                        return;
                    }

                    if (!isFirstRun)
                    {
                        // The user must confirm his country and/or OpCo explicitly
                        RequestSimSelectionDialog(withMarketSegmentList);

                        // The restart is raised whatever the user chose in the dialog, including a
                        // cancel.
                        this.FireRestartEvent();
                        return;
                    }
                }

                // If there is no need for a "restart" we need to resume, since we
                // have already deactivated before.
                Resume();
                tracer.WriteTraceLine("No restart.");
            }
        }

        /// <summary>
        /// Always re-enables the GUI; the core logic is reactivated and an ABC update run only when
        /// the ABC feature is on.
        /// </summary>
        private void Resume()
        {
            logger.Log(TraceLevel.Info, "Resume(): ShowGUI = true");
            // Enable splash screen as the countdown will be calculated and shown now
            QualaliaStatus.GetQualaliaStatus().ShowGUI = true;
            if (OpcoSettings.Profile.Features.ABC)
            {
                logger.Log(TraceLevel.Info, "Resume(): BL.SetActiveState(true); PerformAbcUpdate();");
                this.coreLogic.SetActiveState(true, false);
                this.coreLogic.PerformAbcUpdate();
            }
        }

        /// <summary>
        /// Brackets the synchronous dialog with IsWaitingForUserInput so IsFirstRunDone reads false
        /// while it is open.
        /// </summary>
        private void RequestSimSelectionDialog(bool withMarketSegmentList)
        {
            this.IsWaitingForUserInput = true;
            IAccountAndMarketSegmentRequestResult result =
                this.accountAndMarketSegmentRequester.RequestSimSelectionDialog(withMarketSegmentList);
            this.ProcessUsersChoice(result);
            this.IsWaitingForUserInput = false;
        }

        /// <summary>
        /// The restart check runs before ProcessUsersChoice, so it sees the flags as they were
        /// before this dialog's result is applied.
        /// </summary>
        private void AskMarketSegmentInFirstRun()
        {
            this.IsWaitingForUserInput = true;
            bool withMarketSegmentList = DataAccessor.OpcoSettings.Profile.Setup.AskMarketSegment;
            IAccountAndMarketSegmentRequestResult result = 
                this.accountAndMarketSegmentRequester.RequestMarketSegmentSelectionDialog(withMarketSegmentList);
            this.IsWaitingForUserInput = false;
            this.CheckIfRestartNeeded(withMarketSegmentList);
            this.ProcessUsersChoice(result);
        }

        /// <summary>
        /// An accepted dialog copies its segment-changed flag and clears the cancel state; a
        /// rejected one marks setup canceled and drops the auto selection.
        /// </summary>
        private void ProcessUsersChoice(IAccountAndMarketSegmentRequestResult marketSegmentViewData)
        {
            if (marketSegmentViewData.DialogOk)
            {
                this.IsMarketSegmentChanged = marketSegmentViewData.IsMarketSegmentChanged;
                this.IsSetupCanceled = false;
            }
            else
            {
                this.IsSetupCanceled = true;
                this.OpcoIsAutoSelected = false;
            }
        }

        /// <summary>
        /// Called by the OpcoChanged-Event, clean up & System restart needed.
        /// </summary>
        private void DoChangeOpco(string oldPartnerName, string newParternName)
        {
            // Polling is suspended first and resumed in the finally block, so it resumes even when
            // removing programs or changing settings throws.
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Remove Firewall, PreLoader
                    if (this.SuspendMIIPolling != null)
                    {
                        this.SuspendMIIPolling();
                    }

                    MisaliaSettings.RemoveOpcoPrograms();


                    // Switches the operator settings to the SIM's home operator; only a Successful
                    // result continues to the segment check and restart decision.
                    ChangeOpcoResults result = DataAccessor.OpcoSettings.Change(this.curSim.HomeOpId);

                    // Copy the new Opco contend
                    if (result == ChangeOpcoResults.Successful)
                    {
                        string resultMessage = "Old Partner=" + oldPartnerName + Environment.NewLine +
                            "New HomeOP=" + this.curSim.HomeOpId + Environment.NewLine +
                            "New Partner=" + newParternName + Environment.NewLine +
                            "ChangeOPCO=" + result;

                        tracer.WriteTraceLine(resultMessage);
                        this.isOpcoChanged = true;
                        this.CheckMarketSegment();
                    }
                }
                catch (Exception exception)
                {
                    // A failed change is no longer treated as an operator change.
                    this.isOpcoChanged = false;
                    tracer.WriteErrorLine(exception);
                }
                finally
                {
                    if (this.ResumeMIIPolling != null)
                    {
                        this.ResumeMIIPolling();
                    }
                }
            }
        }

        private void FireRestartEvent()
        {
            // Operator programs are removed again before the restart subscribers run.
            MisaliaSettings.RemoveOpcoPrograms();

            if (this.OpcoOrMarketSegmentChangedRestart != null)
            {
                this.OpcoOrMarketSegmentChangedRestart();
            }
        }

        #endregion Methods 
    }
}
