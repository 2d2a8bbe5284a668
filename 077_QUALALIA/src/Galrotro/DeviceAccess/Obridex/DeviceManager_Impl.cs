/*
 * Part of DeviceManager that handles the mobile broadband device's power level, SIM PIN and PUK
 * entry, and what happens to the device when the application exits. To enable or disable the
 * device, the code first maps the current level to a connection state through UpdatePowerLevel,
 * then writes MWan.PowerLevel, checks MWan.PropertySetSuccessfully and ORs CardUnstable into the
 * callbacks flags. Exit handlers come in pairs: one performs the action, and its WaitFor twin
 * attaches the AtExitEventArgs waiter to the MWan event that ends that action, using checkOnly to
 * ask whether a change will happen without making it. PUK unlock tries the device first; on
 * Windows 7 it falls back to a service round trip whose completion handler reads the PUK and the
 * new PIN back from the tmpPuk and tmpNewPin fields. Nested SyncEventArgs classes carry deferred
 * calls back into the DeviceManager.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.Data.WanDevices;
using Galrotro.LogEngine;

using IWC = Galrotro.DeviceAccess.Interfaces.IWanConnection;

namespace Galrotro.DeviceAccess.Obridex
{
    internal partial class DeviceManager
    {
        #region attributes

        /// <summary>
        /// Phases passed to SimActivationCheck through SacSyncEventArgs; Start is fixed at 0 and
        /// the rest follow in declaration order.
        /// </summary>
        private enum SacPhase
        {
            Start = 0,
            Proceed,
            Restart,
            Retry,
            Continue,
            Ignore,
            Timeout,
            End
        }

        private enum ComPortDeselection
        {
            Deselect = 0,
            KeepSelected,
            AutoSelect
        }

        /// <summary>
        /// A shared handler that ignores its argument, for places that need an
        /// Action&lt;EventArgs&gt; but no work.
        /// </summary>
        private static Action<System.EventArgs> doNothing = (System.EventArgs e) => { };

        #endregion attributes

        #region Disconnect

        /// <summary>
        /// Disconnects only when RM.WanConState is exactly Connected; in any other state, including
        /// one still in progress, the device is left as it is.
        /// </summary>
        internal void DisconnectOnExit(object sender, AtExitEventArgs e)
        {
            if (RM.WanConState == State.Connected)
            {
                ObraTo.Disconnect(DisconnectReason.ApplicationClosing);
            }
        }

        /// <summary>
        /// Attaches the exit waiter to both Disconnected and DisconnectFailed so the wait ends on
        /// either outcome; when the state is not Connected, no handler is attached at all. The
        /// handlers are not detached here.
        /// </summary>
        internal void WaitForDisconnectOnExit(object sender, AtExitEventArgs e)
        {
            if (RM.WanConState == State.Connected)
            {
                // The waiter is copied into an EventHandler<EventArgs> local so that its Invoke
                // method group matches the MWan event signatures.
                System.EventHandler<System.EventArgs> proceed = e.Waiter;

                MWan.Disconnected += proceed.Invoke;
                MWan.DisconnectFailed += proceed.Invoke;
            }
        }

        #endregion Disconnect

        #region SetPowerOption

        /// <summary>
        /// Unspecified means the caller does not know the level: the live MWan.PowerLevel is read,
        /// KeepDisabled is cleared, and only in this case the already-on exception and later
        /// power-change feedback are enabled. Returns true when a change was requested or one is
        /// already in progress. Returns false when the device is already at full power or reports
        /// no power management.
        /// </summary>
        internal Boolean EnableCurrentWanDev(WanDevPowerLevel currentLevel)
        {
            using (Tracer trace = new Tracer(currentLevel.ToString()))
            {
                Boolean powerlevel_unspecified = false;
                if (currentLevel == WanDevPowerLevel.Unspecified)
                {
                    CurDev.KeepDisabled = false;
                    currentLevel = MWan.PowerLevel;
                    powerlevel_unspecified = true;
                }
                // Called with requested=true before any decision is made, so the connection state
                // reflects the level the device reports now.
                UpdatePowerLevel(currentLevel, true);

                if (currentLevel == WanDevPowerLevel.FullPower)
                {
                    LG.Log(TraceLevel.Info, "EnableCurrentWanDev: device was already on full power");

                    if (powerlevel_unspecified) { RM.AddException(new QualaliaException(MessageID.ALREADY_ON_OBRIDEX)); }

                    return false;
                }

                if (RM.WanConState == Data.State.Enabling)
                {
                    LG.Log(TraceLevel.Info,
                        "EnableCurrentWanDev: device is already being enabled");
                    return true;
                }

                // Reached only when the caller passed Unspecified and MWan.PowerLevel also
                // returned Unspecified.
                if (currentLevel == WanDevPowerLevel.Unspecified)
                {
                    LG.Log(TraceLevel.Info, "EnableCurrentWanDev: Device doesn't support power management.");
                    return false;
                }

                LG.Log(TraceLevel.Info,
                    "EnableCurrentWanDev: about to set power to Full.");
                // The state is set to Enabling before the write, so a second call made during the
                // change stops at the Enabling check above instead of writing again.
                RM.WanConState = State.Enabling;
                GiveFeedbackOnPowerChange = powerlevel_unspecified;
                MWan.PowerLevel = WanDevPowerLevel.FullPower;

                // A failed write records an exception but still returns true and leaves the state
                // at Enabling.
                if (!MWan.PropertySetSuccessfully)
                {
                    trace.WriteErrorLine("set PowerLevel failed.");
                    RM.AddException(new QualaliaException(MessageID.VMCF_ERR_POWE_UP));
                }
                // CardUnstable is ORed in whether or not the write succeeded.
                this.callbacks |= CallbackState.CardUnstable;

                return true;
            }
        }

        /// <summary>
        /// With checkOnly true, nothing is changed: no KeepDisabled, no UpdatePowerLevel, no state
        /// or level write, no exception. The return value only says whether a power change would be
        /// requested. Otherwise it tries the supported levels in this order: Off, then TxRfOff if
        /// it is not already set, then RxRfOff. Example: supported = TxRfOff|RxRfOff and current =
        /// TxRfOff with the state not Disabled: Off is skipped, TxRfOff is skipped because it is
        /// already set, and RxRfOff is written.
        /// </summary>
        internal Boolean DisableCurrentWanDev(WanDevPowerLevel currentLevel, Boolean checkOnly)
        {
            using (new Tracer(currentLevel + ", " + checkOnly))
            {
                Boolean powerlevel_unspecified = false;
                if (currentLevel == WanDevPowerLevel.Unspecified)
                {
                    // With checkOnly true, KeepDisabled and the flag that enables the
                    // already-disabled exception stay untouched even for Unspecified.
                    if (!checkOnly)
                    {
                        CurDev.KeepDisabled = true;
                        powerlevel_unspecified = true;
                    }
                    currentLevel = MWan.PowerLevel;
                }
                if (!checkOnly)
                {
                    UpdatePowerLevel(currentLevel, true);
                }

                switch (currentLevel)
                {
                    case WanDevPowerLevel.Off:
                    case WanDevPowerLevel.Unsupported:
                        LG.Log(TraceLevel.Info,
                            "DisableCurrentWanDev: device was already disabled");

                        if (powerlevel_unspecified) { RM.AddException(new QualaliaException(MessageID.OBRIDEX_ERR_DEVICE_ALREADY_DISABLED)); }

                        return false;

                    // These partial levels count as already disabled only when the state says
                    // Disabled. Disabling counts as a change in progress and returns true. In
                    // other states the code falls through to the level selection.
                    case WanDevPowerLevel.Unspecified:
                    case WanDevPowerLevel.Minimum:
                    case WanDevPowerLevel.TxRfOff:
                    case WanDevPowerLevel.RxRfOff:
                        if (RM.WanConState == State.Disabled)
                        {
                            LG.Log(TraceLevel.Info,
                                "DisableCurrentWanDev: device was already disabled");
                            return false;
                        }

                        if (RM.WanConState == Data.State.Disabling)
                        {
                            LG.Log(TraceLevel.Info,
                                "DisableCurrentWanDev: device is already being disabled");
                            return true;
                        }
                        break;
                }

                WanDevPowerLevel supportedLevels = MWan.SupportedPowerLevels;
                if (!checkOnly)
                {
                    GiveFeedbackOnPowerChange = powerlevel_unspecified;
                }
                // SupportedPowerLevels is a flag set, so each candidate level is tested by
                // masking.
                if ((supportedLevels & WanDevPowerLevel.Off) != 0)
                {
                    if (!checkOnly)
                    {
                        LG.Log(TraceLevel.Info,
                            "DisableCurrentWanDev: turn radio off.");
                        RM.WanConState = State.Disabling;
                        MWan.PowerLevel = WanDevPowerLevel.Off;

                        if (!MWan.PropertySetSuccessfully)
                        {
                            LG.Log(TraceLevel.Error, "set PowerLevel failed.");
                            RM.AddException(new QualaliaException(MessageID.VMCF_ERR_POWER_DOWN));
                        }
                        this.callbacks |= CallbackState.CardUnstable;
                    }
                    return true;
                }
                if ((supportedLevels & WanDevPowerLevel.TxRfOff) != 0
                    && (currentLevel & WanDevPowerLevel.TxRfOff) == 0)
                {
                    if (!checkOnly)
                    {
                        LG.Log(TraceLevel.Info,
                            "DisableCurrentWanDev: turn TxRf off.");
                        RM.WanConState = State.Disabling;
                        MWan.PowerLevel = WanDevPowerLevel.TxRfOff;
                        
                        if (!MWan.PropertySetSuccessfully)
                        {
                            LG.Log(TraceLevel.Error, "set PowerLevel failed.");
                            RM.AddException(new QualaliaException(MessageID.VMCF_ERR_POWER_DOWN));
                        }
                        this.callbacks |= CallbackState.CardUnstable;
                    }
                    return true;
                }
                if ((supportedLevels & WanDevPowerLevel.RxRfOff) != 0)
                {
                    if (!checkOnly)
                    {
                        LG.Log(TraceLevel.Info,
                            "DisableCurrentWanDev: turn RxRf off.");
                        RM.WanConState = State.Disabling;
                        MWan.PowerLevel = WanDevPowerLevel.RxRfOff;
                        
                        if (!MWan.PropertySetSuccessfully)
                        {
                            LG.Log(TraceLevel.Error, "set PowerLevel failed.");
                            RM.AddException(new QualaliaException(MessageID.VMCF_ERR_POWER_DOWN));
                        }
                        this.callbacks |= CallbackState.CardUnstable;
                    }
                    return true;
                }

                // None of Off, TxRfOff or RxRfOff can be used, so the device stays as it is and
                // the call reports false.
                if (!checkOnly)
                {
                    LG.Log(TraceLevel.Info,
                        "DisableCurrentWanDev: device could not be disabled." +
                        "  supportedLevels = " + supportedLevels.ToString() +
                        ". CurrentLevel = " + currentLevel.ToString());

                    RM.AddException(new QualaliaException(MessageID.VMCF_ERR_POWER_DOWN));

                    // do not give feedback on PowerChange events, to avoid unnecessary exceptions
                    GiveFeedbackOnPowerChange = false;
                }
                return false;
            }
        }

        #endregion SetPowerOption

        #region Power Down on De-Select

        /// <summary>
        /// Acts only when there is a current device flagged DisableOnExit and its live level is
        /// neither Unspecified, Off nor Unsupported. The real level is passed on, never
        /// Unspecified, so KeepDisabled is not changed and no already-disabled exception is raised.
        /// </summary>
        internal Boolean PowerDownOnDeselect(Boolean checkOnly)
        {
            if (CurDev != null && CurDev.DisableOnExit)
            {
                WanDevPowerLevel currentLevel = MWan.PowerLevel;

                if (currentLevel == WanDevPowerLevel.Unspecified)
                { return false; }

                if (currentLevel != WanDevPowerLevel.Off
                    && currentLevel != WanDevPowerLevel.Unsupported)
                {
                    return DisableCurrentWanDev(currentLevel, checkOnly);
                }
            }
            return false;
        }

        /// <summary>
        /// Exit handler that performs the power-down; any exception is logged and rethrown.
        /// </summary>
        internal void PowerDownOnDeselect(object sender, AtExitEventArgs e)
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    PowerDownOnDeselect(false);
                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Exit handler that only asks, through checkOnly, whether a power-down will be requested.
        /// If it will, the waiter is attached to RequestedPowerChange; otherwise nothing is
        /// attached.
        /// </summary>
        internal void WaitForPowerDownOnDeselect(object sender, AtExitEventArgs e)
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    Boolean powerChangeExpected;

                    powerChangeExpected = PowerDownOnDeselect(true);

                    if (powerChangeExpected)
                    {
                        System.EventHandler<System.EventArgs> proceed = e.Waiter;
                        MWan.RequestedPowerChange += proceed.Invoke;
                    }
                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, ex.ToString());
                    throw;
                }
            }
        }

        #endregion Power Down on De-Select

        #region Power Change handling

        /// <summary>
        /// Maps a power-level flag set to a connection state, testing in this priority: Unspecified
        /// (ignored), Unsupported, Off, FullPower, Minimum, both Rf flags off, NewSpecification.
        /// Example: FullPower|Minimum gives FullPower. TxRfOff alone, without RxRfOff or
        /// NewSpecification, matches no branch and leaves the state unchanged.
        /// </summary>
        internal void UpdatePowerLevel(WanDevPowerLevel level, Boolean requested)
        {
            using (Tracer trace = new Tracer(level.ToString() + ", " + requested.ToString()))
            {
                if (level == WanDevPowerLevel.Unspecified)
                {
                    return;
                }

                if ((level & WanDevPowerLevel.Unsupported) != 0)
                {
                    RM.WanConState = State.Unsupported;
                    return;
                }

                if ((level & WanDevPowerLevel.Off) != 0)
                {// when device is disabled
                    // An Off level that was not requested, seen after an earlier power change, may
                    // come from a hardware switch and gets the combined extended state. A first
                    // change, or a requested one, counts as a software disable. PowerChangeSeen is
                    // only read here.
                    if (PowerChangeSeen && !requested)
                    {
                        trace.WriteTraceLine("Not first PowerChange & PowerChange was not requested, therefore might be HardwareDisabled.");
                        RM.SetWanConState(ResourceManager.ExtState.SwOrHwDisabled);
                    }
                    else
                    {
                        RM.WanConState = State.SwDisabled;
                    }
                }
                else
                {
                    if ((level & WanDevPowerLevel.FullPower) != 0)
                    {// maxPower overrides any lower power setting
                        RM.SetWanConState(ResourceManager.ExtState.FullPower);
                    }
                    else
                    {
                        if ((level & WanDevPowerLevel.Minimum) != 0)
                        {
                            RM.SetWanConState(ResourceManager.ExtState.MinPower);
                        }
                        else
                        {//with low power comes low state
                            if (   (level & WanDevPowerLevel.TxRfOff) != 0
                                && (level & WanDevPowerLevel.RxRfOff) != 0)
                            {
                                RM.WanConState = Data.State.SwDisabled;
                            }
                            else if ((level & WanDevPowerLevel.NewSpecification) != 0)
                            {
                                RM.SetWanConState(ResourceManager.ExtState.UnsupportedPower);
                            }
                        }
                    }
                }
            }
        }

        #endregion Power Change handling

        #region SetPIN

        #region ChangePin

        /// <summary>
        /// The result of the property write is overridden by the SIM status read afterwards: locked
        /// or too many attempts gives false, SimSecurityOn gives true only when enabling was asked,
        /// and SimSecurityOff gives true only when disabling was asked. Example: bSecurity=true but
        /// status SimSecurityOff gives false. Any other status keeps PropertySetSuccessfully. Only
        /// the flag goes to the tracer, not the PIN.
        /// </summary>
        internal Boolean ChangeSimSecurity(string pinValue, Boolean bSecurity)
        {
            using (Tracer trace = new Tracer(bSecurity.ToString()))
            {
                try
                {
                    ((MWanImplementation)MWan).SetSimSecurity(pinValue, bSecurity);

                    Boolean returned = MWan.PropertySetSuccessfully;

                    SimSecurity currentStatus = GetSimStatus(MWanEvent.None);
                  
                    switch (currentStatus)
                    {
                        case SimSecurity.TooManyAttempts:
                        case SimSecurity.CardLocked:
                            returned = false;
                            break;
                        case SimSecurity.SimSecurityOn:
                            returned = bSecurity;
                            break;
                        case SimSecurity.SimSecurityOff:
                            returned = !bSecurity;
                            break;
                    }
                    return returned;
                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// isPin2 selects the overload that takes ESimStatus.Pin2Verify, and the device result is
        /// returned unchanged. Exceptions are logged and rethrown.
        /// </summary>
        internal Boolean ChangePin(string newvalue, string oldvalue, Boolean isPin2)
        {
            using (Tracer trace = new Tracer(isPin2))
            {
                try
                {
                    if (isPin2)
                    { return ((MWanImplementation)MWan).ChangePin(newvalue, oldvalue, ESimStatus.Pin2Verify); }
                    else
                    { return ((MWanImplementation)MWan).ChangePin(newvalue, oldvalue); }
                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, ex.ToString());
                    throw;
                }
            }
        }

        #endregion ChangePin

        #region SetPin

        /// <summary>
        /// Acts only for three pairs of SimLockState and option: Pin1 with UnlockWithPin1, Puk with
        /// UnlockWithPuk1, Puk2 with UnlockWithPuk2. Any other pair logs an error and returns. The
        /// meaning of the arguments changes by branch: for Pin1, value is the PIN; for Puk, value
        /// is the PUK and PINvalue the new PIN. Unlike ChangePin, exceptions are logged and
        /// swallowed.
        /// </summary>
        internal void SetPIN(string value, PinPuk option, String PINvalue)
        {
            using (Tracer trace = new Tracer(option))
            {
                try
                {
                    if (CurDev == null)
                    {
                        trace.WriteErrorLine("CurDev == null");
                        return;
                    }
                
                    if (SimSettings.SimLockState == SimLockState.UnlockWithPin1 && option == PinPuk.Pin1)
                    {
                        // CardUnstable is set before the attempt, so it stays set even when the
                        // device rejects the PIN.
                        this.callbacks |= CallbackState.CardUnstable;
                        if (!((MWanImplementation)MWan).SetPin(value, ""))
                        {
                            // On rejection the attempt counters are refreshed before the state and
                            // the SimPinRequired event are set, so whoever handles that event sees
                            // the current counts.
                            UpdatePinPukStatus();
                            RM.WanConState = Data.State.Enabled_no_connection;
                            RM.AddWanEventType(Data.EventType.SimPinRequired);
                        }
                        return;
                    }

                    if (SimSettings.SimLockState == SimLockState.UnlockWithPuk1 && option == PinPuk.Puk)
                    {
                        this.callbacks |= CallbackState.CardUnstable;

                        SetPuk(value, PINvalue);
                        return;
                    }

                    if (SimSettings.SimLockState == SimLockState.UnlockWithPuk2 && option == PinPuk.Puk2)
                    {
                        // Here value is the PUK2 and PINvalue the new PIN, in the same
                        // new-PIN-first order used in SetPukViaOBRIDEX.
                        if (!((MWanImplementation)MWan).SetPin(PINvalue, value))
                        {
                            UpdatePinPukStatus();
                            RM.WanConState = Data.State.Enabled_no_connection;
                            RM.AddWanEventType(Data.EventType.SimPuk2Required);
                        }
                        return;
                    }
                    trace.WriteErrorLine(
                        "default: SimLockState=" + SimSettings.SimLockState + ", option="  + option
                        );
                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, ex);
                }
            }

        }

        #region SetPuk  

        /// <summary>
        /// The service fallback runs only when the device refused the PUK and the OS is Windows 7;
        /// on other systems a failure ends with the state set by SetPukViaOBRIDEX.
        /// </summary>
        private void SetPuk(string puk, string newPin)
        {
            LG.Log(TraceLevel.Info, "*DmW* SetPuk(): Enter;");

            // On failure, SetPukViaOBRIDEX has already refreshed the attempt counters and raised
            // SimPukRequired before any fallback runs.
            bool SetPukViaObridex = SetPukViaOBRIDEX(puk, newPin);

            if (OsVersionHandler.OsVersion == OsType.Win7 && !SetPukViaObridex)
            {
                SetPukViaService(puk, newPin);
            }
        }

        private bool SetPukViaOBRIDEX(string puk, string newPin)
        {
            LG.Log(TraceLevel.Info, "*DmW* SetPukViaOBRIDEX(): Enter;");

            // The new PIN goes first and the PUK second, the same order SetPIN uses for PUK2.
            bool ret = ((MWanImplementation)MWan).SetPin(newPin, puk);

            if (!ret)
            {
                UpdatePinPukStatus();
                RM.WanConState = Data.State.Enabled_no_connection;
                RM.AddWanEventType(Data.EventType.SimPukRequired);

                LG.Log(TraceLevel.Warning, "*DmW* SetPukViaOBRIDEX(): MWan.SetPin = false;"); 
            }

            return ret;
        }

        /// <summary>
        /// Writes "puk;newPin;IMEI" (IMEI trimmed) encrypted to a file in the temp folder,
        /// subscribes to the completion event, then passes the file path to the service. The result
        /// arrives later in OnUnblockingPinFinished.
        /// </summary>
        private void SetPukViaService(string puk, string newPin)
        {
            LG.Log(TraceLevel.Info, "*DmW* SetPukViaService(): Enter;"); 

            // The values are kept in fields because the completion event carries only a result,
            // and OnUnblockingPinFinished needs them to repeat the unlock once the service has
            // started it.
            tmpPuk = puk;
            tmpNewPin = newPin;

            string cmd = puk + ";" + newPin + ";" + curDev.IMEI.Trim();
            string path = Path.Combine(Path.GetTempPath(), "enctmp.txt");

            LG.Log(TraceLevel.Info, "*DmW* SetPukViaService(): path = {0}", path); 

            ProtectionHandler.TryEncryptToFile(cmd, false, path);

            // The subscription is made before UnblockPin, so a completion raised during that call
            // is still handled.
            this.processToServiceCommunicator.UnblockingPinFinished += OnUnblockingPinFinished;

            this.processToServiceCommunicator.UnblockPin(path); 
        }

        private void OnUnblockingPinFinished(UnblockingPinFinishedEventArgs args)
        {
            // The handler detaches itself first, so each request is handled once and a later
            // SetPukViaService call does not add a second subscription.
            this.processToServiceCommunicator.UnblockingPinFinished -= OnUnblockingPinFinished;

            LG.Log(TraceLevel.Info, "*DmW* OnUnblockingPinFinished arrived. Result = " + args.Result.ToString());

            // The service gives the request id of its unblock, 0 or less when it was not started:
            // the PUK is then not entered again, and the attempt counters are read anew.
            if (args.Result > 0)
            {
                ((MWanImplementation)MWan).SetPin(tmpNewPin, tmpPuk);
            }
            else
            {
                UpdatePinPukStatus();
                RM.WanConState = Data.State.Enabled_no_connection;
                RM.AddWanEventType(Data.EventType.SimPukRequired);
            }

            // The held PUK and PIN are cleared after either outcome.
            tmpPuk = string.Empty;
            tmpNewPin = string.Empty;
        }


        #endregion SetPuk  

        #endregion SetPin

        /// <summary>
        /// Reads PinStatus once, logs it and stores the four remaining-attempt counts in the order
        /// Pin1, Pin2, Puk1, Puk2. Errors are logged and swallowed, so the failure paths that call
        /// it still go on to set the state and raise their event.
        /// </summary>
        internal void UpdatePinPukStatus()
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    WanPinStatus wps = MWan.PinStatus;
                    LG.Log(TraceLevel.Info, WpsToString(wps));
                    MisaliaSettings.Profile.Sims.PpStat.Update(
                        wps.Pin1AttemptsRemaining,
                        wps.Pin2AttemptsRemaining,
                        wps.Puk1AttemptsRemaining,
                        wps.Puk2AttemptsRemaining);
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }

        /// <summary>
        /// Example: counts 3, 3, 10, 10 give "Remaining Pin1=3 Pin2=3 Puk1=10 Puk2=10".
        /// </summary>
        internal string WpsToString(WanPinStatus wps)
        {
            string ret = "Remaining Pin1=" + wps.Pin1AttemptsRemaining.ToString()
                + " Pin2=" + wps.Pin2AttemptsRemaining.ToString()
                + " Puk1=" + wps.Puk1AttemptsRemaining.ToString()
                + " Puk2=" + wps.Puk2AttemptsRemaining.ToString();

            return ret;
        }

        /// <summary>
        /// Passes the fixed argument 60 to MWanImplementation.SetNoServiceDisconnect inside a trace
        /// scope.
        /// </summary>
        internal void SetNoServiceDisconnect()
        {
            using (new Tracer())
            {
                ((MWanImplementation)MWan).SetNoServiceDisconnect(60);
            }
        }

        #endregion SetPIN

        #region Async handling

        /// <summary>
        /// Each nested SyncEventArgs subclass stores its arguments at construction and, on Execute,
        /// calls the matching Sync_ method. The sender must be a DeviceManager: with any other
        /// sender, the "as" cast yields null and the call throws NullReferenceException.
        /// </summary>
        private class HandleUpdateIndicesSyncEventArgs : SyncEventArgs
        {
            internal HandleUpdateIndicesSyncEventArgs() { }

            public override void Execute(Object sender)
            {
                DeviceManager dm = (sender as DeviceManager);
                dm.Sync_HandleUpdateIndices();
            }
        }

        /// <summary>
        /// The reconnect flag is captured when the event is created and passed unchanged to
        /// Sync_ConnectIfCamped.
        /// </summary>
        private class ConnectIfCampedSyncEventArgs : SyncEventArgs
        {
            private Boolean reconnect;

            internal ConnectIfCampedSyncEventArgs(Boolean reconnect)
            {
                this.reconnect = reconnect;
            }

            public override void Execute(Object sender)
            {
                DeviceManager dm = (sender as DeviceManager);
                dm.Sync_ConnectIfCamped(reconnect);
            }
        }

        /// <summary>
        /// Carries the ProgressBarAction to Sync_ProgressBarTimeout.
        /// </summary>
        private class ProgressBarTimeoutSyncEventArgs : SyncEventArgs
        {
            private ProgressBarAction action;

            internal ProgressBarTimeoutSyncEventArgs(ProgressBarAction action)
            {
                this.action = action;
            }

            public override void Execute(Object sender)
            {
                DeviceManager dm = (sender as DeviceManager);
                dm.Sync_ProgressBarTimeout(action);
            }
        }

        /// <summary>
        /// A SIM activation check step that can go stale. sacCount is read without an instance, so
        /// it is a static counter of the outer class. The step runs only if the check has not
        /// exited and the counter still equals the value captured at creation. Example: created
        /// with sacCount=4, and the counter moves to 5 before Execute, so the step is skipped.
        /// </summary>
        private class SacSyncEventArgs : SyncEventArgs
        {
            private uint invCount;
            private SacPhase nextPhase;

            internal SacSyncEventArgs(SacPhase followUpPhase)
            {
                // The counter value is fixed here, at construction, not when Execute runs.
                this.invCount = sacCount;
                this.nextPhase = followUpPhase;
            }

            public override void Execute(Object sender)
            {
                DeviceManager dm = (sender as DeviceManager);

                if (!dm.sacExited && sacCount == invCount)
                {
                    dm.SimActivationCheck(nextPhase);
                }
            }
        }

        #endregion Async handling
    }

}
