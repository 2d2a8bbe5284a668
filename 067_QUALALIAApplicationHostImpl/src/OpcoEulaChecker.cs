/*
 * Makes sure an opco is chosen and its EULA accepted at startup, and on first run also runs the
 * SIM and market-segment setup. CheckOpcoFoundAndEulaShown must run first because it sets the
 * status, product data and logger that the other methods use. It then retries CheckOpcoEula.
 * CheckOpcoEula chooses a path: first run with the device SDK waits for the device and SIM; first
 * run without it goes to opco selection or the no-SIM checks; later runs only show the EULA for
 * the current PLMN. Every path ends in ShowEula, which either accepts silently from product and
 * opco settings or shows the EULA dialog. Several paths raise ExitAction so the host quits or
 * resets the GUI.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Contracts;
using Galrotro.Core.Remoting;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;
using Galrotro.View.SecondaryWindows;
using Galrotro.CommonDialogs;
using Galrotro.Common;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Model;
using IGuiAdapter = Galrotro.Gui.Interfaces.Adapter.IGuiAdapter;

namespace QUALALIA.ApplicationHost.Impl
{
    // this class may not access any GuiLogic, since GuiLogicFactory may not be initialized yet!
    internal class OpcoEulaChecker
    {
        /// <summary>
        /// Number of 100 ms polls, about 60 seconds, that the SIM-found path waits for the sim-swap
        /// handler before falling back to the no-SIM checks.
        /// </summary>
        private const int MaxWaitCountsWhenSimFound = 600;
        /// <summary>
        /// Set in CheckOpcoFoundAndEulaShown, like productData and logger; the constructor leaves
        /// all three unset.
        /// </summary>
        private QualaliaStatus qualaliaStatus;
        private Logger logger;
        private readonly PeriodicUpdater periodicUpdater;
        private readonly ISimSwapHandler simSwapHandler;
        private readonly IAccountAndMarketSegmentRequester accountAndMarketSegmentRequester;
        private readonly IOpcoData opcoHandler;
        private IProductData productData;

        private readonly ExitHandler exitHandler;
        private readonly IGuiAdapter guiAdapter;
        private readonly IL2MobileCore mobileCore;
        private readonly IL0GlobalSettings globalSettings;
        private readonly IPinPukLogicModel pinPukLogic;

        /// <summary>
        /// Raised through FireExitAction to ask the host to quit the GUI or reset on exit; with no
        /// subscriber the request is dropped.
        /// </summary>
        internal event Action<QualaliaExitMode> ExitAction;

        internal void CheckOpcoFoundAndEulaShown(bool checkWithDeviceAccessSdk)
        {
            using (var myTracer = new Tracer("Use sdk:" + checkWithDeviceAccessSdk))// developer trace
            {
                try
                {
                    qualaliaStatus = QualaliaStatus.GetQualaliaStatus();
                    productData = BaseFactory.GetInstanceOf<IProductData>();
                    logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

                    // The Eula flag stays true while checking and is cleared only on acceptance;
                    // the other exits leave it set.
                    qualaliaStatus.Eula = true;
                    while (!exitHandler.MisaliaShouldExit)
                    {
                        var eulaAccepted = false;
                        try
                        {
                            // An exception here, such as a non-numeric VF_PLMN reaching int.Parse,
                            // ends the loop without accepting.
                            eulaAccepted = CheckOpcoEula(checkWithDeviceAccessSdk);
                        }
                        catch (Exception ex)
                        {
                            myTracer.WriteErrorLine("CheckOpcoEula {0}", ex);
                            break;
                        }
                        if (eulaAccepted)
                        {
                            qualaliaStatus.Eula = false;
                            myTracer.WriteTraceLine("Eula Accepted, QualaliaStatus=" + qualaliaStatus + Environment.NewLine +
                                                    "VF_COUNTRY=" + opcoHandler.VF_COUNTRY
                                                    + ";VF_PLMN=" + opcoHandler.VF_PLMN);

                            if (qualaliaStatus.ChangeOpcoAborted)
                            {
                                myTracer.WriteTraceLine("ChangeOpcoAborted!");
                                FireExitAction(QualaliaExitMode.QuitQualaliaGui);
                            }
                            else
                            {
                                myTracer.WriteTraceLine("OpcoFoundAndEulaShown!");
                            }
                            return;
                        }
                        // Outside first run a refused EULA does not block startup; the method
                        // returns and leaves the Eula flag set.
                        if (productData.Started != SetupType.FirstRun)
                        {
                            // not in first run, so no eula needed
                            myTracer.WriteTraceLine("Eula not accepted, but not in first run, so we assume not needed");
                            return;
                        }
                        // user does not accept eula
                        myTracer.WriteTraceLine("OpcoEulaChecker: Ask user to cancel setup!");
                        if (DisplayMessages.DisplayQuestion(Strings.CancelSetupProcess))
                        {
                            // Writes this fixed value as the user setup time before requesting a
                            // reset on exit.
                            productData.SetUserSetupTime("00000000000000");
                            myTracer.WriteTraceLine("CancelSetupProcess!");
                            FireExitAction(QualaliaExitMode.ResetOnExit);
                            return;
                        }
                        // retry until it's OK  
                        checkWithDeviceAccessSdk = false;
                    }
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        private void FireExitAction(QualaliaExitMode exitmode)
        {
            Action<QualaliaExitMode> a = ExitAction;
            if (a != null)
            {
                logger.Log(TraceLevel.Info, "OpcoEulaChecker ExitAction {0}", exitmode);
                a(exitmode);
            }
        }

        private bool CheckOpcoEula(bool checkWithDeviceAccessSdk)
        {
            using (var myTracer = new Tracer())
            {
                bool accepted = false;
                // Example: on first run with the SDK it calls FirstRunChecks; without the SDK and
                // with the default opco it shows opco selection; without the SDK and with a
                // non-default opco it runs the no-SIM checks.
                if (productData.Started == SetupType.FirstRun)
                {
                    if (checkWithDeviceAccessSdk)
                    {
                        accepted = FirstRunChecks();
                        Splasher.Close();
                    }
                    else
                    {
                        if (opcoHandler.IsDefaultOPCO())
                        {
                            Splasher.Close();
                            accepted = SelectOPCO();
                        }
                        else
                        {
                            accepted = FirstRunNoSimChecks();
                        }
                    }
                }
                else
                {
                    // normal splash process
                    myTracer.WriteTraceLine("CloseSplasher: " + qualaliaStatus + Environment.NewLine +
                                            "VF_COUNTRY=" + opcoHandler.VF_COUNTRY
                                            + ";VF_PLMN=" + opcoHandler.VF_PLMN);
                    Splasher.Close();
                    // int.Parse throws on a non-numeric VF_PLMN, and the caller's catch then ends
                    // the retry loop.
                    OpcoEntry currentOpco = Opcos.List.ReadOpcoEntry(int.Parse(opcoHandler.VF_PLMN));
                    accepted = ShowEula(myTracer, currentOpco, true);
                }
                return accepted;
            }
        }

        private bool FirstRunChecks()
        {
            bool simFound = false;
            bool eulaAccepted = false;

            using (var myTracer = new Tracer())
            {
                // The SIM wait runs only when a sim-swap set CheckOpcoEulaWait. The flag is
                // cleared at once so the wait does not repeat. Without it simFound stays false and
                // the no-SIM checks run.
                if (qualaliaStatus.CheckOpcoEulaWait)
                {
                    // wait to sdk read sim after detecting sim-swap
                    qualaliaStatus.CheckOpcoEulaWait = false;
                    if (!ConnectionServices.StartupDone)
                    {
                        // Polls up to 300 times at 400 ms, about 120 seconds, for connection
                        // startup, then goes on even if startup never finished.
                        for (int attempt = 0; attempt < 150 * 2; attempt++)
                        {
                            Thread.Sleep(400);
                            if (ConnectionServices.StartupDone)
                            {
                                break;
                            }
                        }
                    }
                    myTracer.WriteTraceLine("StartupDone=" + ConnectionServices.StartupDone);

                    Thread.Sleep(7000);

                    // we need to geather startup information first
                    var deviceStateChecker = new DeviceStateChecker(mobileCore, guiAdapter, globalSettings, pinPukLogic);
                    // Collects the device state; only its SimFound result decides between the SIM
                    // path and the no-SIM path.
                    deviceStateChecker.CheckDeviceLoop();
                    simFound = deviceStateChecker.SimFound;

                    myTracer.WriteTraceLine(MisaliaSettings.Profile + Environment.NewLine + qualaliaStatus);
                }
                if (simFound)
                {
                    eulaAccepted = FirstRunChecksWhenSimFound(myTracer);
                }
                else
                {
                    eulaAccepted = FirstRunNoSimChecks();
                }
                return eulaAccepted;
            }
        }

        private bool FirstRunChecksWhenSimFound(Tracer myTracer)
        {
            var retry = 0;
            bool eulaAccepted = false;
            myTracer.WriteTraceLine("FirstRunChecks: waiting for SimSwapHandler receiving Sim ...");
            while (true)
            {
                // On success it checks in this order: setup canceled, then default opco (go to
                // selection), then EULA. Publishing the build and quitting follow only when the
                // EULA is accepted.
                if (simSwapHandler.IsFirstRunDone)
                {
                    if (simSwapHandler.IsSetupCanceled)
                    {
                        return false;
                    }
                    OpcoEntry currentOpco = Opcos.List.ReadOpcoEntry(int.Parse(opcoHandler.VF_PLMN));
                    if (opcoHandler.IsDefaultOPCO())
                    {
                        Splasher.Close();
                        return SelectOPCO();
                    }
                    eulaAccepted = ShowEula(myTracer, currentOpco, true);
                    myTracer.WriteTraceLine("FirstRunChecks: SimSwapHandler found Sim!");
                    if (eulaAccepted)
                    {
                        Customization.Publisher.NewBuildDone(currentOpco.PLMN);
                        FireExitAction(QualaliaExitMode.QuitQualaliaGui);
                    }
                    return eulaAccepted;
                }
                // Post-increment compares the old value, so the timeout branch is reached on the
                // 602nd pass, after 601 sleeps of 100 ms.
                if (retry++ > MaxWaitCountsWhenSimFound)
                {
                    // While the handler waits for user input the counter restarts, so the wait has
                    // no upper bound.
                    if (simSwapHandler.IsWaitingForUserInput)
                    {
                        // we wait as long as the user wants too
                        retry = 0;
                    }
                    else
                    {
                        // timeout!
                        eulaAccepted = FirstRunNoSimChecks();
                        break;
                    }
                }
                // Pumps Windows messages between sleeps so the UI stays responsive while this loop
                // blocks its thread.
                Application.DoEvents();
                Thread.Sleep(100);
            }
            myTracer.WriteTraceLine("FirstRunChecks: waiting for SimSwapHandler timeout!");
            return eulaAccepted;
        }

        private bool FirstRunNoSimChecks()
        {
            using (var myTracer = new Tracer())
            {
                // With an auto-selected opco no dialog is shown; the result is true only if the
                // EULA was already accepted or this is a quick start.
                if (simSwapHandler.OpcoIsAutoSelected)
                {
                    myTracer.WriteTraceLine("FirstRunChecks: simSwapHander.IsOpcoAutoSelect");
                    return productData.EulaAlreadyAccepted || productData.IsQuickStart;
                }
                else
                {
                    // Marks the opco as manually chosen before any selection or EULA dialog runs.
                    simSwapHandler.OpcoIsManualSelected = true;
                    // opco is not tty-selected
                    if (opcoHandler.IsDefaultOPCO())
                    {
                        Splasher.Close();
                        return SelectOPCO();
                    }
                    OpcoEntry currentOpco = Opcos.List.ReadOpcoEntry(int.Parse(opcoHandler.VF_PLMN));
                    if (currentOpco != null)
                    {
                        Splasher.Close();
                        // Prefixes are copied from the opco entry only when none is stored yet or
                        // the stored one differs; otherwise the current values are kept.
                        if (opcoHandler.VF_PHONE_PREFIX == String.Empty || // first run
                            opcoHandler.VF_PHONE_PREFIX != currentOpco.SmscPhonePrefix) // opco change
                        {
                            opcoHandler.VF_PHONE_PREFIX = currentOpco.SmscPhonePrefix;
                            opcoHandler.VF_TRUNK_PREFIX = currentOpco.SmscTrunkPrefix;
                            opcoHandler.VF_DisplayLocalNumber = currentOpco.DisplayLocalNumber;
                        }
                        bool eulaAccepted = ShowEula(myTracer, currentOpco, true);
                        if (eulaAccepted)
                        {
                            // publish Partnerfile
                            myTracer.WriteTraceLine("OpcoEulaChecker.CheckOpcoEula().Calling dialog AskForMarketSegment 1");
                            // A canceled market-segment dialog rejects the run even though the
                            // EULA was accepted, and nothing is published.
                            if (!AskForMarketSegment())
                            {
                                myTracer.WriteErrorLine("Account type selection is canceled !");
                                return false;
                            }

                            Customization.Publisher.NewBuildDone(currentOpco.PLMN);
                            FireExitAction(QualaliaExitMode.QuitQualaliaGui);
                            return true;
                        }
                        else
                        {
                            myTracer.WriteErrorLine("Eula is not accepted !");
                            return false;
                        }
                    }
                    else
                    {
                        // An unknown PLMN closes the splash and returns false, so the caller's
                        // first-run loop asks whether to cancel setup.
                        myTracer.WriteErrorLine("PLMN " + opcoHandler.VF_PLMN + " not found!");
                        Splasher.Close();
                        return false;
                    }
                }
            }
        }

        private bool SelectOPCO()
        {
            bool eulaAccepted = false;
            string oldOpcoName = string.Empty;
            OpcoEntry oldOpcoEntry = null;
            using (var myTracer = new Tracer())
            {
                try
                {
                    // Quick start skips the dialog; the finally block still calls ResumeM3Poll
                    // even though polling was not suspended here.
                    if (productData.IsQuickStart)
                    {
                        return true;
                    }
                    periodicUpdater.SuspendM3Poll();
                    var form = new frmOpCoSelect();
                    // Polling stays suspended while the modal selection and EULA dialogs are open;
                    // the finally block resumes it on every exit, including exceptions.
                    DialogResult result = form.ShowDialog(guiAdapter.MainForm);
                    myTracer.WriteTraceLine("frmOpCoSelect: RC=" + result);
                    if (result == DialogResult.OK)
                    {
                        // OPCO changed
                        oldOpcoName = form.SelectedOpCo;
                        Opcos.List.SetNewOPCO(oldOpcoName);
                        oldOpcoEntry = Opcos.List.ReadOpcoEntry(int.Parse(opcoHandler.VF_PLMN));
                        // Passes false so ShowEula skips the loaded profile's AskEULA and reads
                        // the per-opco file through OpcoSpecificAskEula.
                        eulaAccepted = ShowEula(myTracer, oldOpcoEntry, false);
                    }
                    else
                    {
                        myTracer.WriteTraceLine("No OPCO selected");
                        eulaAccepted = false;
                    }
                    if (eulaAccepted)
                    {
                        opcoHandler.SetDefaultOPCO(false);
                        string opCoName = Opcos.List.GetFullPartnerName(EnvironmentData.GetInstance().Opco.VF_PLMN);
                        // Only when the partner name resolves to UnknownOpco are the opco programs
                        // removed and the settings switched to the selected PLMN. The new opco is
                        // then reactivated, its market segments loaded and the string cache
                        // cleared before the market-segment dialog appears.
                        if (opCoName.Equals("UnknownOpco", StringComparison.OrdinalIgnoreCase))
                        {
                            MisaliaSettings.RemoveOpcoPrograms();
                            ChangeOpcoResults res = OpcoSettings.Change(oldOpcoEntry.PLMN);
                            myTracer.WriteTraceLine("ChangeOpcoResults:" + res);
                            if (res == ChangeOpcoResults.Ok)
                            {
                                // activate new good values
                                Opcos.List.SetNewOPCO(oldOpcoName);
                                MarketSegments.Init(EnvironmentData.GetInstance().Opco.OpcoRootDirectory);
                                // set global Opco strings
                                StringsResolverProxy.ClearCache();

                                // publish Partnerfile
                                myTracer.WriteTraceLine("OpcoEulaChecker.SelectOPCO(). Calling dialog AskForMarketSegment");
                                if (!AskForMarketSegment())
                                {
                                    // Canceling the market-segment dialog puts back the
                                    // default-opco flag, so selection is offered again on the next
                                    // run.
                                    opcoHandler.SetDefaultOPCO(true);
                                    return false;
                                }

                                Customization.Publisher.NewBuildDone(oldOpcoEntry.PLMN);
                                opcoHandler.SetDefaultOPCO(false);

                                // activate after setting the correct strings!
                                if (guiAdapter.MainForm != null)
                                {
                                    // Quits the GUI only if a main form exists, after the opco
                                    // strings have been refreshed.
                                    FireExitAction(QualaliaExitMode.QuitQualaliaGui);
                                }
                            }
                        }
                        // Reapplies the selected opco on every accepted path, whether or not the
                        // settings change above took place.
                        Opcos.List.SetNewOPCO(oldOpcoName);
                    }
                    else
                    {
                        myTracer.WriteTraceLine("Reset OPCO");
                        // opco selection may be repeated in next run
                        opcoHandler.SetDefaultOPCO(true);
                    }
                    return eulaAccepted;
                }
                finally
                {
                    periodicUpdater.ResumeM3Poll();
                }
            }
        }


        private bool ShowEula(Tracer myTracer, OpcoEntry oe, bool opCoSelected)
        {
            bool eulaAccepted = false;
            myTracer.WriteTraceLine("ShowEula: " + oe + ";OPCOselected=" + FormatHandler.TF(opCoSelected));

            // Checked in order: quick start, accepted EULA, already-accepted flag, the profile's
            // AskEULA (only when opCoSelected is true), then the per-opco AskEULA. Only when none
            // of these accept does the dialog appear.
            if (productData.IsQuickStart)
            {
                SetEulaAccepted("UnknownOpco");
                return true;
            }
            if (productData.AcceptedEULA)
            {
                myTracer.WriteTraceLine("AcceptedEULA: OK");
                return true;
            }
            if (productData.EulaAlreadyAccepted)
            {
                myTracer.WriteTraceLine("IsEulaAccepted: OK");
                eulaAccepted = true;
            }
            else if (opCoSelected && !OpcoSettings.Profile.Setup.AskEULA)
            {
                // no EULA needed! We accept it silently
                SetEulaAccepted(OpcoSettings.Profile.OpcoData.Country);
                myTracer.WriteTraceLine("AskEULA: false");
                eulaAccepted = true;
            }
            else if (!OpcoSpecificAskEula())
            {
                // no EULA needed! We accept it silently
                SetEulaAccepted("UnknownOpco");
                myTracer.WriteTraceLine("OpcoSpecificAskEula: OK");
                eulaAccepted = true;
            }
            else
            {
                // Still having the default opco here is treated as a user cancel: the setup time
                // is reset and the GUI is asked to quit.
                if (opcoHandler.IsDefaultOPCO())
                {
                    // user has pressed cancel !
                    myTracer.WriteTraceLine("Still default Opco");
                    productData.SetUserSetupTime("00000000000000");
                    FireExitAction(QualaliaExitMode.QuitQualaliaGui);
                    return false;
                }

                var eulaForm = new frmEulaAccept();
                eulaForm.EulaPath = opcoHandler.EulaPath;
                myTracer.WriteTraceLine("EULA=" + eulaForm.EulaPath);
                // switch off run-timer of SetupIdleTimeout()
                guiAdapter.MainForm.Enabled = false;
                // The setup time is saved and replaced while the dialog is open; it is restored
                // only when the user accepts, so refusing leaves the replacement value in place.
                var oldQualaliaStartSetUpTime = productData.GetUserSetupTime();
                productData.SetUserSetupTime("00000000000000");
                DialogResult result = eulaForm.ShowEula(guiAdapter.MainForm);
                eulaForm.Dispose();
                eulaForm = null;
                guiAdapter.MainForm.Enabled = true;

                if (result == DialogResult.OK)
                {
                    productData.SetUserSetupTime(oldQualaliaStartSetUpTime);
                    // set and write EULA flag
                    eulaAccepted = true;
                    myTracer.WriteTraceLine("SetEulaAccepted");
                    // The acceptance is recorded with the opco entry's country; a null entry would
                    // throw here.
                    productData.SetEulaAccepted(oe.Country);
                }
                else
                {
                    myTracer.WriteTraceLine("Eula NOT accepted");
                    eulaAccepted = false;
                }
            }
            return eulaAccepted;
        }

        private void SetEulaAccepted(string country)
        {
            // Does not overwrite an acceptance already recorded, so the first country written is
            // kept.
            if (!productData.EulaAlreadyAccepted)
            {
                logger.Log(TraceLevel.Info, "SetEulaAccepted {0}", country);
                productData.SetEulaAccepted(country);

            }
        }

        private bool OpcoSpecificAskEula()
        {
            // Reads the opco settings file fresh from disk for the current PLMN and country
            // instead of using the loaded profile.
            var fn = Opcos.GetOpcoFileName(opcoHandler.VF_PLMN, opcoHandler.VF_COUNTRY);
            var opcoTemp = OpcoSettings.ReadFromXmlFile(fn, opcoHandler.OpcoRootDirectory);
            return opcoTemp.Setup.AskEULA;
        }

        internal bool AskForMarketSegment()
        {
            // The tracer is created outside the try and disposed in the finally block, so every
            // return path closes it.
            var myTracer = new Tracer(StackHandler.GetCaller());

            try
            {
                var ProductData = BaseFactory.GetInstanceOf<IProductData>();
                var profileAskMarketSegment = OpcoSettings.Profile.Setup.AskMarketSegment;
                myTracer.WriteTraceLine("AskMarketSegment=" + profileAskMarketSegment + ";IsNewBuild=" + ProductData.Started + ";IsQualaliaProfessional=" + ProductData.IsQualaliaProfessional);
                // this function is called repeatedly and we want to ensure that it does nothing when the dialogue shall not be shown.
                if (ProductData.Started == SetupType.FirstRun && guiAdapter.MainForm != null)
                {
                    // show account seletion dialog, if  AskMarketSegment="true"
                    if (!OpcoSettings.Profile.Setup.AskMarketSegment)
                    {
                        myTracer.WriteTraceLine("Exit AskMarketSegment");
                        return true;
                    }
                    // Returns true without a dialog when the profile's market segment cannot be
                    // changed.
                    if (!MarketSegments.Changeable(OpcoSettings.Profile, true))
                    {
                        return true;
                    }
                    // show account seletion dialog, if  AskMarketSegment="true"
                    var accountAndMarketSegmentResult = accountAndMarketSegmentRequester.RequestMarketSegmentSelectionDialog(true);
                    return accountAndMarketSegmentResult.DialogOk;
                }
                myTracer.WriteTraceLine("Exit IsNewBuild");
                return true;
            }
            catch (Exception e)
            {
                myTracer.WriteErrorLine(e);
                // Any exception is logged and counted as a cancel, so callers treat it like a
                // refused selection.
                return false;
            }
            finally
            {
                myTracer.Dispose();
            }
        }

        internal OpcoEulaChecker(IGuiAdapter guiAdaper, ISimSwapHandler simSwapHander,
                                 PeriodicUpdater periodicUpdater, ExitHandler exitHandler, IL2MobileCore mobileCore, IAccountAndMarketSegmentRequester accountAndMarketSegmentRequester, IL0GlobalSettings globalSettings, IPinPukLogicModel pinPukLogic)
        {
            this.pinPukLogic = pinPukLogic;
            // The opco data is taken from the environment singleton once, at construction, and
            // used for the checker's whole lifetime.
            this.opcoHandler = EnvironmentData.GetInstance().Opco;
            this.periodicUpdater = periodicUpdater;
            this.simSwapHandler = simSwapHander;
            this.accountAndMarketSegmentRequester = accountAndMarketSegmentRequester;
            this.guiAdapter = guiAdaper;
            this.exitHandler = exitHandler;
            this.mobileCore = mobileCore;
            this.globalSettings = globalSettings;
        }
    }
}
