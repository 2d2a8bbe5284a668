/*
 * Runs the first-start gate that decides whether the main window appears.
 * CheckOpcoFoundAndEulaShown repeats CheckOpcoEula until an operator (OPCO) is settled and its
 * EULA accepted, or until the user cancels setup. For a new setup, CheckOpcoEula first waits for
 * connection startup and a settled modem state, and it may let the user pick among several new
 * devices. It then either runs SelectOPCO or resolves the operator from the stored PLMN. ShowEula
 * decides whether the EULA dialog is needed at all, and paths that reboot or exit clear
 * StartVisiblePart before calling ServiceManager.DoExitActions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using Galrotro.BusinessLogic;
using Galrotro.Common;
using Galrotro.CommonDialogs;
using Galrotro.Core.Remoting;
using Galrotro.Data;
using snl = Galrotro.LogEngine;
using Galrotro.Model.Connection;
using da = Galrotro.DataAccessor;
using Galrotro.ReportingManager;
using Galrotro.Resources;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Base.Win32;
using Galrotro.DeviceAccess.Factory;
using Galrotro.SettingsManager;
using Galrotro.View.SecondaryWindows;
using QUALALIA.ApplicationHost.Impl.SecondaryWindows;

namespace QUALALIA.ApplicationHost.Impl
{
    class FirstRun
    {
        /// <summary>
        /// The caller reads this after CheckOpcoFoundAndEulaShown; it starts true and is cleared
        /// just before each call to DoExitActions.
        /// </summary>
        internal bool StartVisiblePart { get; private set; }

        /// <summary>
        /// qualaliaStatus, logger, opcd and prd are assigned in CheckOpcoFoundAndEulaShown rather
        /// than in the constructor, so the private methods rely on it running first.
        /// </summary>
        QualaliaStatus qualaliaStatus;
        snl.Logger logger;
        ServiceManager serviceManager;
        AsyncModule3Calls asyncModule3Calls;
        IOpcoData opcd;
        IProductData prd;
        /// <summary>
        /// Main form, disabled while the EULA dialog is open.
        /// </summary>
        Form theGui;

        internal FirstRun(GuiInteractor theGuiInteractor, ServiceManager serviceManager, AsyncModule3Calls asyncModule3Calls)
        {
            this.serviceManager = serviceManager;
            this.asyncModule3Calls = asyncModule3Calls;
            StartVisiblePart = true;
            theGui = theGuiInteractor.MainForm;
        }

        /// <summary>
        /// Loops until CheckOpcoEula succeeds without an aborted operator change, or until the user
        /// confirms cancelling setup; any exception ends the loop and is only traced.
        /// </summary>
        internal void CheckOpcoFoundAndEulaShown()
        {
            snl.Tracer myTracer = new snl.Tracer();
            try
            {
                qualaliaStatus = QualaliaStatus.GetQualaliaStatus();
                opcd = EnvironmentData.GetInstance().Opco;
                prd = BaseFactory.GetInstanceOf<IProductData>();

                logger = snl.LoggerProvider.GetKnownLogger(snl.KnownLoggerType.MiscellaneousLogger);
                // Eula stays true while the check is in progress and is cleared once CheckOpcoEula
                // returns true.
                qualaliaStatus.Eula = true;

                while (true)
                {
                    // After the first pass, the finally in CheckOpcoEula has cleared
                    // CheckOpcoEulaWait, so repeated passes skip the startup wait and the operator
                    // selection.
                    if (CheckOpcoEula())
                    {
                        qualaliaStatus.Eula = false;
                        myTracer.WriteTraceLine("CloseSplasher: " + qualaliaStatus + Environment.NewLine +
                            "VF_COUNTRY=" + opcd.VF_COUNTRY + ";VF_PLMN=" + opcd.VF_PLMN);
                        if (qualaliaStatus.ChangeOpcoAborted)
                        {
                            myTracer.WriteTraceLine("ChangeOpcoAborted!");
                            StartVisiblePart = false;
                            serviceManager.DoExitActions(QualaliaExitMode.Reboot);
                        }
                        else
                        {
                            myTracer.WriteTraceLine("OpcoFoundAndEulaShown!");
                            // CheckOpcoEula's reboot path may have cleared StartVisiblePart; for a
                            // new setup that value is kept, otherwise it is forced back on.
                            if (prd.Started != SetupType.New)
                                StartVisiblePart = true;
                            break;
                        }
                    }
                    else
                    {
                        // Declining the cancel question repeats the loop, giving the user another
                        // pass.
                        if (DisplayMessages.DisplayQuestion(Strings.CancelSetupProcess))
                        {
                            // Overwrites the stored user setup time before exiting.
                            prd.SetUserSetupTime("00000000000000");
                            myTracer.WriteTraceLine("CancelSetupProcess!");
                            StartVisiblePart = false;
                            serviceManager.DoExitActions(QualaliaExitMode.Exit);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                myTracer.WriteErrorLine(ex);
            }
            finally
            {
                myTracer.Dispose();
            }
        }

        /// <summary>
        /// Returns true when operator and EULA are settled or no selection is needed. Returns false
        /// when selection, EULA or market segment is declined, when no operator entry exists for
        /// the PLMN, or when anything throws; a VF_PLMN that is not an integer makes Int32.Parse
        /// throw and so yields false.
        /// </summary>
        bool CheckOpcoEula()
        {
            snl.Tracer myTracer = new snl.Tracer();
            bool showOpcoSelection = false;
            try
            {
                if (prd.Started == SetupType.New)
                {
                    // Waiting happens only while CheckOpcoEulaWait is set, and the finally below
                    // clears it on every exit.
                    if (qualaliaStatus.CheckOpcoEulaWait)
                    {
                        IMobileConnectionServices mcs = DeviceAccessFactory.GetInstanceOf<IMobileConnectionServices>();
                        State state = State.NetworkConnectionFailed;
                        // Polls StartupDone every 400 ms for up to 300 tries, about 120 s, then
                        // waits a fixed 7 s more.
                        for (int i = 0; i < 300; i++)
                        {
                            Thread.Sleep(400);
                            if (ConnectionServices.StartupDone == true)
                                break;
                        }
                        myTracer.WriteTraceLine("StartupDone=" + ConnectionServices.StartupDone);
                        Thread.Sleep(7000);
                        State lastState = State.NetworkConnectionFailed;
                        ConnectionData cd = mcs.ReadMobileConnectionData();

                        lastState = cd.ConnectionState;
                        // Waits in 1 s steps for a break state; each change of state resets the
                        // counter. For example, with WaitSimReady 10 and a change at step 5, about
                        // 9 more seconds follow, so the loop ends only on a break state or after a
                        // quiet stretch of about WaitSimReady seconds.
                        if (!IsBreakState(lastState))
                            for (int i = 0; i < Settings.GetSettings.Intern.WaitSimReady; i++)
                            {
                                Thread.Sleep(1000);
                                state = mcs.ReadMobileConnectionData().ConnectionState;
                                myTracer.WriteTraceLine("Loop: " + i + ":" + state);
                                if (IsBreakState(state))
                                    break;
                                if (lastState != state)
                                {
                                    lastState = state;
                                    i = 0;
                                }
                            }
                        // When the user confirmed a choice in the multiple-device dialog, polls up
                        // to 8 times at 1.5 s intervals, about 12 s, for a break state.
                        if (CheckMultipleDevices())
                            for (int i = 0; i < 8; i++)
                            {
                                Thread.Sleep(1500);
                                state = mcs.ReadMobileConnectionData().ConnectionState;
                                myTracer.WriteTraceLine("Dev: " + state);
                                if (IsBreakState(state))
                                    break;
                            }
                        Splasher.Close();
                        state = mcs.ReadMobileConnectionData().ConnectionState;
                        // Operator selection is offered only when the modem is not in a roaming or
                        // SIM-locked state.
                        showOpcoSelection = !IsBreakState(state);

                        myTracer.WriteTraceLine("State=" + state + "; showOpcoSelection=" + showOpcoSelection + Environment.NewLine +
                            da.MisaliaSettings.Profile.ToString() + Environment.NewLine + qualaliaStatus);
                    }
                    // showOpcoSelection stays false whenever the wait was skipped, so such a pass
                    // falls through to return true.
                    if (showOpcoSelection)
                    {
                        prd.IsOpcoManualSelect = true;
                        // While the default operator is still set, the choice is left to
                        // SelectOPCO; otherwise the operator comes from the stored PLMN.
                        if (opcd.IsDefaultOPCO())
                        {
                            Splasher.Close();
                            qualaliaStatus.CheckOpcoEulaWait = false;
                            return SelectOPCO();
                        }
                        OpcoEntry oe = Opcos.List.ReadOpcoEntry(Int32.Parse(opcd.VF_PLMN));
                        if (oe != null)
                        {
                            Splasher.Close();

                            // Copies the SMSC phone and trunk prefixes and the local-number
                            // display flag from the entry when the stored phone prefix is empty or
                            // differs.
                            if (opcd.VF_PHONE_PREFIX == string.Empty || opcd.VF_PHONE_PREFIX != oe.SmscPhonePrefix)
                            {
                                opcd.VF_PHONE_PREFIX = oe.SmscPhonePrefix;
                                opcd.VF_TRUNK_PREFIX = oe.SmscTrunkPrefix;
                                opcd.VF_DisplayLocalNumber = oe.DisplayLocalNumber;
                            }

                            // After the EULA is accepted, the market-segment answer decides
                            // between returning false and publishing the new build for this PLMN,
                            // then rebooting and returning true.
                            if (ShowEula(myTracer, oe, true))
                            {
                                //check for multiple market segment
                                if (!serviceManager.Userdialogs.AskForMarketSegment())
                                {
                                    myTracer.WriteErrorLine("Account type selection is canceled !");
                                    qualaliaStatus.CheckOpcoEulaWait = false;
                                    return false;
                                }
                                else
                                {
                                    da.Customization.Publisher.NewBuildDone(oe.PLMN);
                                    StartVisiblePart = false;
                                    qualaliaStatus.CheckOpcoEulaWait = false;
                                    serviceManager.DoExitActions(QualaliaExitMode.Reboot);
                                    return true;
                                }
                            }
                            else
                            {
                                myTracer.WriteErrorLine("Eula is not accepted !");
                                qualaliaStatus.CheckOpcoEulaWait = false;
                                return false;
                            }
                        }
                        else
                        {
                            myTracer.WriteErrorLine("PLMN " + opcd.VF_PLMN + " not found!");
                            Splasher.Close();
                            qualaliaStatus.CheckOpcoEulaWait = false;
                            return false;
                        }
                    }
                    qualaliaStatus.CheckOpcoEulaWait = false;
                    return true;
                }
                else
                {
                    // For a setup that is not new, only the EULA is checked, against the entry for
                    // the stored PLMN, with opCoSelected true.
                    Splasher.Close();
                    OpcoEntry oe = Opcos.List.ReadOpcoEntry(Int32.Parse(opcd.VF_PLMN));
                    return ShowEula(myTracer, oe, true);
                }
            }
            catch (Exception ex)
            {
                myTracer.WriteErrorLine(ex);
                return false;
            }
            finally
            {
                // Clearing here covers every return and the exception path.
                qualaliaStatus.CheckOpcoEulaWait = false;
                myTracer.Dispose();
            }
        }

        /// <summary>
        /// Break states are the roaming and SIM-lock states; reaching one ends the polling loops
        /// and suppresses operator selection.
        /// </summary>
        private static bool IsBreakState(State state)
        {
            State s = state;
            switch (s)
            {
                case State.Roaming:
                case State.LockedSimPinNeeded:
                case State.LockedInvalidSim:
                case State.LockedSimRetriesDecreased:
                case State.LockedWrongPin:
                case State.LockedSimRetriesLeft:
                case State.LockedSimPukNeeded:
                case State.LockedSimPukRetriesLeft:
                case State.RoamingEmergancyCallsOnly:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts WAN devices that are new with IsShowoff equal to TFU.U, and shows the selection
        /// dialog only when more than one qualifies. Returns true only when the dialog closes with
        /// OK and the chosen device's actions run without throwing; an exception is logged and
        /// yields false.
        /// </summary>
        private bool CheckMultipleDevices()
        {
            WanDevices wds = da.MisaliaSettings.Profile.Wans.ReadCloned();
            int devices = 0;
            foreach (WanDevice wd in wds)
                if (wd.IsNew == true && wd.IsShowoff == TFU.U)
                    devices++;
            if (devices > 1)
            {
                logger.Log(TraceLevel.Info, string.Format("Found {0} devices", devices));
                frmMultipleDevices dlg = new frmMultipleDevices(asyncModule3Calls);
                dlg.DeviceList = wds;
                dlg.FillDeviceListBox();
                DialogResult dr = dlg.ShowDialog(serviceManager.ShowDialogOwner);
                if (dr == DialogResult.OK)
                {
                    try
                    {
                        logger.Log(TraceLevel.Info, "CheckMultipleDevices: Default=" + dlg.SelectedDevice.Name);
                        if (dlg.SelectedDevice.Action != Action.Nothing)
                        {
                            logger.Log(TraceLevel.Info, "CheckMultipleDevices: Action=" + dlg.SelectedDevice.Action);
                            dlg.SelectedDevice.doActions();
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex, "CheckMultipleDevices");
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// M3 polling is suspended for the whole method and resumed in finally, including the early
        /// return when automatic operator selection is on.
        /// </summary>
        bool SelectOPCO()
        {
            bool result = false;
            string selectedOPCO = string.Empty;
            OpcoEntry newOE = null;
            snl.Tracer myTracer = new snl.Tracer();
            serviceManager.SuspendM3Poll();
            try
            {
                IProductData pd = EnvironmentData.GetInstance().Product;
                if (pd.IsOpcoAutoSelect)
                    return true;

                pd.IsOpcoManualSelect = true;

                frmOpCoSelect fosDlg = new frmOpCoSelect();

                DialogResult dr = fosDlg.ShowDialog(serviceManager.ShowDialogOwner);
                myTracer.WriteTraceLine("frmOpCoSelect: RC=" + dr.ToString());
                if (dr == DialogResult.OK)
                {
                    selectedOPCO = fosDlg.SelectedOpCo;
                    // VF_PLMN is read after SetNewOPCO. ShowEula gets opCoSelected false, so the
                    // profile AskEULA shortcut is skipped and the default-operator flag is cleared
                    // before any dialog.
                    Opcos.List.SetNewOPCO(selectedOPCO);
                    newOE = Opcos.List.ReadOpcoEntry(Int32.Parse(opcd.VF_PLMN));
                    result = ShowEula(myTracer, newOE, false);
                }
                else
                {
                    myTracer.WriteTraceLine("No OPCO selected");
                    result = false;
                }
                if (result == true)
                {
                    opcd.SetDefaultOPCO(false);
                    string manufacturer = Opcos.List.GetFullPartnerName(EnvironmentData.GetInstance().Opco.VF_PLMN);
                    // The comparison is case-insensitive: Default, DEFAULT and similar names take
                    // the settings-change path.
                    if (manufacturer.ToLower().Equals("default"))
                    {
                        // Only a Done result continues to the market-segment question; any other
                        // result falls through to the final SetNewOPCO and returns true.
                        da.ChangeOpcoResults cor = da.OpcoSettings.Change(newOE.PLMN);
                        myTracer.WriteTraceLine("ChangeOpcoResults:" + cor.ToString());
                        if (cor == da.ChangeOpcoResults.Done)
                        {
                            Opcos.List.SetNewOPCO(selectedOPCO);
                            StringsResolverProxy.ClearCache();
                            //check for multiple market segment
                            if (!serviceManager.Userdialogs.AskForMarketSegment())
                            {
                                // Cancelling the segment question restores the default-operator
                                // flag and reports failure.
                                opcd.SetDefaultOPCO(true);
                                return false;
                            }
                            else
                            {
                                da.Customization.Publisher.NewBuildDone(newOE.PLMN);
                                opcd.SetDefaultOPCO(false);
                                // The reboot happens only when a dialog owner exists; without one
                                // the method returns true and the caller continues.
                                if (serviceManager.ShowDialogOwner != null)
                                {
                                    StartVisiblePart = false;
                                    serviceManager.DoExitActions(QualaliaExitMode.Reboot);
                                }
                            }
                        }
                    }
                    Opcos.List.SetNewOPCO(selectedOPCO);
                }
                else
                {
                    myTracer.WriteTraceLine("Reset OPCO");
                    // A cancelled selection or a declined EULA restores the default-operator flag.
                    opcd.SetDefaultOPCO(true);
                }

                return result;
            }
            finally
            {
                serviceManager.ResumeM3Poll();
                myTracer.Dispose();
            }
        }

        /// <summary>
        /// Grants acceptance without a dialog, checked in this order, when: the EULA was accepted
        /// globally; it was accepted for opcd's country; the current profile does not ask for it
        /// and the operator was already selected; or the operator's own XML file does not ask for
        /// it. Only otherwise shows the dialog.
        /// </summary>
        private bool ShowEula(snl.Tracer myTracer, OpcoEntry oe, bool opCoSelected)
        {
            bool result = false;

            myTracer.WriteTraceLine("ShowEula: " + oe + ";OPCOselected=" + FormatHandler.TF(opCoSelected));

            if (prd.AcceptedEULA == true)
            {
                myTracer.WriteTraceLine("AcceptedEULA: OK");
                result = true;
            }
            else if (prd.IsEulaAccepted(opcd.VF_COUNTRY))
            {
                myTracer.WriteTraceLine("IsEulaAccepted: OK");
                result = true;
            }
            else if (opCoSelected && !(da.OpcoSettings.Profile.Setup.AskEULA))
            {
                myTracer.WriteTraceLine("AskEULA: false");
                result = true;
            }
            else if (!OpcoSpecificAskEula())
            {
                myTracer.WriteTraceLine("OpcoSpecificAskEula: OK");
                result = true;
            }
            else
            {
                frmEulaAccept fea = new frmEulaAccept();
                fea.EulaPath = opcd.EulaPath;
                myTracer.WriteTraceLine("EULA=" + fea.EulaPath);

                if (!opCoSelected)
                {
                    opcd.SetDefaultOPCO(false);
                }

                // The main form stays disabled exactly while the dialog is shown.
                theGui.Enabled = false;

                // The stored setup time is saved and overwritten while the dialog is open, and
                // written back only on OK, so a declined EULA leaves the overwritten value.
                string utst = prd.GetUserSetupTime();
                prd.SetUserSetupTime("00000000000000");
                DialogResult dr = fea.ShowEula(serviceManager.ShowDialogOwner);

                fea.Dispose();
                fea = null;

                theGui.Enabled = true;

                if (dr == DialogResult.OK)
                {
                    prd.SetUserSetupTime(utst);
                    result = true;
                    myTracer.WriteTraceLine("SetEulaAccepted");
                    // Records acceptance for oe.Country, while the IsEulaAccepted check above
                    // looks up opcd.VF_COUNTRY.
                    prd.SetEulaAccepted(oe.Country);
                }
                else
                {
                    myTracer.WriteTraceLine("Eula NOT accepted");
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the operator XML file named from the current PLMN and country under
        /// OpcoRootDirectory on every call, and returns its Setup.AskEULA.
        /// </summary>
        private bool OpcoSpecificAskEula()
        {
            string fileName = Opcos.GetOpcoFileName(opcd.VF_PLMN, opcd.VF_COUNTRY);
            OPCO opco = da.OpcoSettings.ReadFromXmlFile(fileName, opcd.OpcoRootDirectory);
            if (opco.Setup.AskEULA)
            { return true; }
            return false;
        }
    }
}
