/*
 * Wraps the WAN device layer (MWan) as a single shared instance. It drives connect and disconnect,
 * radio power changes and SIM PIN/PUK operations, and maps device power levels and failures onto
 * ResourceManager states and queued messages. Other managers are reached through static properties
 * that read ObraTo on every access. The CallbackState flags in callbacks are shared across calls:
 * disconnect checks and clears them, and power and PIN requests set CardUnstable. Initialize has
 * to run once so the SDK start and stop events hook and unhook the MWan listeners. The exit-time
 * handlers come in pairs: one performs the disconnect or power-down, and its WaitFor twin attaches
 * the exit waiter to the matching completion events.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.Common;
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Internals;
using Galrotro.LogEngine;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Error = System.Diagnostics.TraceLevel;

namespace QUALALIA.ConnectionServices
{
  /// <summary>
  /// The Device Manager wraps the actual connection functionality, managing device states and errors.
  /// </summary>
  public partial class DeviceManager
  {
    private const int maxQAO = 3;
    private const int maxNStateChecks = 30;

    private int retryQAO;

    private const int maxStableChecks = 10;
    private const ComPortDeselection comPortDeselectionMethod = ComPortDeselection.Deselect;
    private const string ComPortAutoSelect = "";
    private const string ComPortDeselect = "None";
    private const string ComPortInOemUse = "OemUse";
    private const int rssiThreshold = -80;
    private const int imsiWaitTime = 15000;
    private const int networkStateTimeout = 300000;
    private const int noServiceTrustDelay = 2000;
    private bool operatorInfoReceived = true;
    private bool ignorePuk2Request = true;
    /// <summary>
    /// Lazily created by GetDeviceManager and returned to every caller afterwards.
    /// </summary>
    private static DeviceManager deviceManager;

    internal bool OperatorInfoReceived
    {
      get { return operatorInfoReceived; }
      set { operatorInfoReceived = value; }
    }

    /// <summary>
    /// Makes Initialize idempotent, so the SDK events are subscribed at most once per instance.
    /// </summary>
    private bool initialized;
    private bool SFNTimeoutActive;
    private DeviceSettings devSettings;
    private SimSettings simSettings;
    private WAN curDev;
    private SIM curSim;

    private int networkAvailableEvent;
    private bool unlockAtStartup;
    private AddingState addingWanDevice;
    private long tickLastDeviceDetection;
    /// <summary>
    /// Bit flags of CallbackState: DisconnectFromWan reads NetworkAvailable and
    /// NetworkAvailableAutoReconnect, and power and PIN requests OR in CardUnstable.
    /// </summary>
    private CallbackState callbacks;
    private bool requireSimActivationCheck;

    /// <summary>
    /// Any exception is logged and rethrown to the caller. Outside the Connected and Suspended
    /// states, only the auto-reconnect handler removal below takes effect.
    /// </summary>
    internal void DisconnectFromWan(DisconnectReason reason)
    {
      using (var trc = new Tracer(reason.ToString()))
      {
        try
        {
          // Removing the handler and clearing its flag together keeps the flag true only while the
          // handler is registered.
          if ((Callbacks & CallbackState.NetworkAvailableAutoReconnect) != 0)
          {
            trc.WriteTraceLine("Taking NetworkAvailableAutoReconnect callback handler off.");
            trc.WriteTraceLine("Progress bar timed out: WanConState was " + RM.WanConState.ToString());
            NetworkAvailableAutoReconnectRemove();
            Callbacks &= ~CallbackState.NetworkAvailableAutoReconnect;
          }

          if ((RM.WanConState == State.Connected) || (RM.WanConState == State.Suspended))
          {
            // The state becomes Disconnecting before either disconnect path runs, so both paths
            // start from the same state.
            RM.WanConState = State.Disconnecting;
            RegistryData.MaiKpi("$*$D04");
            Session session = SM.GetSession();
            if (session.AucState == AuthenticationType.Challenge || (callbacks & CallbackState.NetworkAvailable) == 0)
            {
              trc.WriteTraceLine("Call Disconnected here, because we have not yet sent the Connect call, therefore we won't get a Disconnected callback.");

              // The fake Disconnected takes the place of the device callback. This path returns
              // before StatisticData is told about the disconnect.
              MWan.FakeDisconnected(true);
              return;
            }

            // Clearing the stored error first means a later GetLastWanError reports only what this
            // Disconnect produced.
            MWan.SetWanError(ErrorCode.None, string.Empty);
            MWan.Disconnect();
            RegistryData.MaiKpi("$*$D05");

            // Statistics are recorded only on the real-disconnect path, stamped with the current
            // tick and the caller's reason.
            StatisticData.ReportDisconnect(Utilities.TickCount, reason);
          }
        }
        catch (Exception ex)
        {
          LG.Log(
            Error.Error, ex);

          throw;
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// Has two paths. If the device is not inherited-connected and the user profile is dirty, the
    /// profile is reloaded and a network-available connect handler is added, and the method returns
    /// false even when this succeeds. Otherwise MWan.Connect is called directly and its result is
    /// returned. A profile reload failure fakes a disconnect so listeners still see the attempt
    /// end.
    /// </summary>
    internal bool MWanConnect()
    {
      using (var trc = new Tracer())
      {
        try
        {
          bool ret = true;
          ConnectionCall call = SM.GetSession().Call;

          if (!CurDev.IsInheritedConnected && (DevSettings.UsrConnProf.IsDirty))
          {
            // The service type comes from the stored preferred WAN connection, passed through
            // OpServSelection.
            ServiceType serviceType = OpServSelection.PreferredService(ProfilesData.ReadPreferredWanConnection());
            ret = DevSettings.UsrConnProf.SetFromDataStore(serviceType);
            if (ret)
            {
              NetworkAvailableMakeAConnectAdd();
            }
            else
            {
              LG.Log(
                Error.Error, "MWanConnect: UsrConnProf was not set successfully by PCTelWrapper or WAN SDK");
              LG.Log(
                Error.Info, "Connection Attempt abandoned.");
              // The reason is recorded before the fake disconnect, so handlers of that event can
              // read FailedInternally.
              SM.GetSession().Call.UpdateDisconReason(DisconnectReason.FailedInternally);
              MWan.FakeDisconnected(true);
              return false;
            }
          }
          else
          {
            // Cleared on every direct attempt, so only the first connect after an inherited
            // connection skips the profile reload check.
            CurDev.IsInheritedConnected = false;
            if (RM.WanConState == State.Disconnected || RM.WanConState == State.Disconnecting)
            {
              if (call.GetDisconReason() == DisconnectReason.None) // no call aborted => dont reconnect
              {
                // Returns before the attempt counter changes and before PreConnect runs.
                return false;
              }
            }

            LG.Log(
              Error.Info, "About to call MWan.Connect...");
            // Counted before the outcome is known, so it rises on every direct attempt that
            // reaches this point.
            SM.failedConnectionAttempts++;
            if (ObraTo.TO != null)
            {
              ObraTo.TO.PreConnect();
            }
            RegistryData.MaiKpi("$*$C04");
            // Clears any earlier error so a failure reported by Connect is not mixed up with an
            // old one.
            MWan.SetWanError(ErrorCode.None, string.Empty);
            if (MWan.Connect())
            {
              return true;
            }
            return false;
          }

          // Reached only after a successful profile reload that added the connect handler.
          return false;
        }
        catch (Exception ex)
        {
          LG.Log(
            Error.Error, ex);

          throw;
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// Forwards to MWan and traces the code and description it returns. The out parameter is always
    /// set by MWan.
    /// </summary>
    internal ErrorCode GetLastWanError(out string description)
    {
      using (Tracer trc = new Tracer())
      {
        ErrorCode wanErorCode = ErrorCode.None;

        wanErorCode = MWan.GetLastWanError(out description);
        trc.WriteTraceLine("MWanErrorCode=" + wanErorCode.ToString()
          + ", description=" + description);
        return wanErorCode;
      }
    }

    /// <summary>
    /// Exit handler that performs the disconnect. It acts only when the state is Connected.
    /// </summary>
    internal void DisconnectOnExit(object sender, AtExitEventArgs e)
    {
      if (RM.WanConState == State.Connected)
      {
        ObraTo.Disconnect(DisconnectReason.SoftwareExit);
      }
    }

    /// <summary>
    /// Exit waiter twin: the same Connected test decides whether the exit waiter hooks both the
    /// success and failure events, so either outcome releases the wait.
    /// </summary>
    internal void WaitForDisconnectOnExit(object sender, AtExitEventArgs e)
    {
      if (RM.WanConState == State.Connected)
      {
        EventHandler<EventArgs> waitCallback = e.Waiter;
        MWan.Disconnected += waitCallback.Invoke;
        MWan.DisconnectFailed += waitCallback.Invoke;
      }
    }

    /// <summary>
    /// PowerUnknown marks a user request: KeepDisabled is cleared, the live level is read, and
    /// error messages are shown. A true result means power-up is underway or was already underway.
    /// False means nothing was changed.
    /// </summary>
    internal bool EnableCurrentWanDev(WanDevPowerLevel currentLevel)
    {
      using (Tracer trc = new Tracer(currentLevel.ToString()))
      {
        bool displayErrors = false;

        if (currentLevel == WanDevPowerLevel.PowerUnknown)
        {
          CurDev.KeepDisabled = false;

          currentLevel = MWan.PowerLevel;

          displayErrors = true;
        }

        // Refreshes the ResourceManager state from the level before any decision below, treating
        // it as a requested change.
        UpdatePowerLevel(currentLevel, true);

        if (currentLevel == WanDevPowerLevel.PowerFull)
        {
          LG.Log(
            Error.Info, "EnableCurrentWanDev: device was already on full power");
          if (displayErrors)
          {
            RM.AddException(new QualaliaException(MessageID.DeviceIsOnFullPower));
          }

          // Only a user request gets the DeviceIsOnFullPower message. An internal caller just gets
          // false.
          return false;
        }

        if (RM.WanConState == State.EnablingPower)
        {
          LG.Log(
            Error.Info, "EnableCurrentWanDev: device is already being enabled");

          // True with no new request, because a change is already pending.
          return true;
        }

        // if undeclared power features and reading was unknown,
        // then just leave it
        if (currentLevel == WanDevPowerLevel.PowerUnknown)
        {
          LG.Log(
            Error.Info, "EnableCurrentWanDev: Device doesn't support power management.");

          return false;
        }

        LG.Log(
          Error.Info, "EnableCurrentWanDev: about to set power to Full.");

        RM.WanConState = State.EnablingPower;
        // Passes along whether this was a user request, for whatever handles the resulting power
        // change.
        GiveFeedbackOnPowerChange = displayErrors;

        MWan.PowerLevel = WanDevPowerLevel.PowerFull;

        // A failed set only queues CannotEnableRadio. The state, flag and return value below are
        // set all the same.
        if (!MWan.PropertySetSuccessfully)
        {
          trc.WriteErrorLine(
            "set PowerLevel failed.");
          RM.AddException(new QualaliaException(MessageID.CannotEnableRadio));
        }

        callbacks |= CallbackState.CardUnstable;
      }

      return true;
    }

    /// <summary>
    /// With checkOnly the method computes whether a power change would be made or is already
    /// pending, and touches neither KeepDisabled, ResourceManager state nor the device. A true
    /// result means a change is in progress or would be. PowerUnknown marks a user request, as in
    /// EnableCurrentWanDev.
    /// </summary>
    internal bool DisableCurrentWanDev(WanDevPowerLevel currentLevel, bool checkOnly)
    {
      bool displayErrors;
      bool doStuff;

      using (new Tracer())
      {
        displayErrors = false;

        if (currentLevel == WanDevPowerLevel.PowerUnknown)
        {
          if (!checkOnly)
          {
            CurDev.KeepDisabled = true;

            displayErrors = true;
          }

          // The live level is read even when checkOnly is set, so the decision below uses the real
          // level.
          currentLevel = MWan.PowerLevel;
        }

        if (!checkOnly)
        {
          UpdatePowerLevel(currentLevel, true);
        }

        // decide what power-type to change, if any
        switch (currentLevel)
        {
          // Already off in software or hardware: nothing to do, and a user request gets
          // DeviceAlreadyDisabled.
          case WanDevPowerLevel.PowerDisabled:
          case WanDevPowerLevel.PowerHardwareDisabled:
            LG.Log(
              Error.Info, "DisableCurrentWanDev: device was already disabled");

            if (displayErrors)
            {
              RM.AddException(new QualaliaException(MessageID.DeviceAlreadyDisabled));
            }

            doStuff = false;
            break;

          // Intermediate levels are skipped when already manually disabled. They return true if
          // disabling is already pending, because a change is still expected. Otherwise they fall
          // into the default handling.
          case WanDevPowerLevel.PowerUnknown:
          case WanDevPowerLevel.PowerMinimum:
          case WanDevPowerLevel.PowerTransmittingRf:
          case WanDevPowerLevel.PowerReceivingRf:
            if (RM.WanConState == State.ManualDisable)
            {
              // if already disabled, leave it.
              LG.Log(
                Error.Info, "DisableCurrentWanDev: device was already disabled");
              doStuff = false;

              break;
            }
            if (RM.WanConState == State.DisablingPower)
            {
              LG.Log(
                Error.Info, "DisableCurrentWanDev: device is already being disabled");

              doStuff = true;

              break;
            }
            goto default;

          default:
            // Options are tried in order: full radio off if supported, then transmit off, then the
            // receive fallback. The first one that applies wins.
            WanDevPowerLevel supportedLevels = MWan.SupportedPowerLevels;

            if (!checkOnly)
            {
              GiveFeedbackOnPowerChange = displayErrors;
            }

            // For example, a device whose supported mask includes PowerDisabled always gets a full
            // disable here, whatever its current level.
            if ((supportedLevels & WanDevPowerLevel.PowerDisabled) != 0)
            {
              if (!checkOnly)
              {
                LG.Log(
                  Error.Info, "DisableCurrentWanDev: turn radio off.");

                RM.WanConState = State.DisablingPower;
                MWan.PowerLevel = WanDevPowerLevel.PowerDisabled;

                if (!MWan.PropertySetSuccessfully)
                {
                  LG.Log(
                   Error.Error, "set PowerLevel failed.");
                  RM.AddException(new QualaliaException(MessageID.CannotDisableRadio));
                }

                callbacks |= CallbackState.CardUnstable;
              }

              doStuff = true;

              break;
            }

            // Needs transmit-off support, and the current level must lack the PowerTransmittingRf
            // bit. For example, a mask without PowerDisabled but with PowerTransmittingRf, on a
            // level without that bit, requests PowerTransmittingRf and returns true.
            if ((supportedLevels & WanDevPowerLevel.PowerTransmittingRf) != 0
              && (currentLevel & WanDevPowerLevel.PowerTransmittingRf) == 0)
            {
              if (!checkOnly)
              {
                LG.Log(
                  Error.Info, "DisableCurrentWanDev: turn TxRf off.");

                RM.WanConState = State.DisablingPower;
                MWan.PowerLevel = WanDevPowerLevel.PowerTransmittingRf;

                if (!MWan.PropertySetSuccessfully)
                {
                  LG.Log(
                    Error.Error, "set PowerLevel failed.");
                  RM.AddException(new QualaliaException(MessageID.CannotDisableRadio));
                }

                callbacks |= CallbackState.CardUnstable;
              }

              doStuff = true;

              break;
            }

            // Final fallback. It sets the same state and CardUnstable flag as the branches above.
            if ((supportedLevels & WanDevPowerLevel.PowerReceivingRf) != 0)
            {
              if (!checkOnly)
              {
                LG.Log(
                  Error.Info, "DisableCurrentWanDev: turn RxRf off.");

                RM.WanConState = State.DisablingPower;
                MWan.PowerLevel = WanDevPowerLevel.PowerTransmittingRf;

                if (!MWan.PropertySetSuccessfully)
                {
                  LG.Log(
                    Error.Error, "set PowerLevel failed.");
                  RM.AddException(new QualaliaException(MessageID.CannotDisableRadio));
                }

                callbacks |= CallbackState.CardUnstable;
              }

              doStuff = true;

            }
            else
            {
              // No usable level is supported: a user-visible CannotDisableRadio is queued and
              // feedback is switched off, since no power change event will follow.
              if (!checkOnly)
              {
                LG.Log(
                  Error.Info, "DisableCurrentWanDev: device could not be disabled.  supportedLevels = " + supportedLevels.ToString()
                    + ". CurrentLevel = " + currentLevel.ToString());

                RM.AddException(new QualaliaException(MessageID.CannotDisableRadio));
                GiveFeedbackOnPowerChange = false;
              }

              doStuff = false;
            }
            break;
        }
      }

      return doStuff;
    }

    /// <summary>
    /// Acts only if a current device exists and is marked DisableOnExit. Passing the live level
    /// rather than PowerUnknown means KeepDisabled stays untouched and no user messages appear.
    /// Unknown or already-disabled levels return false.
    /// </summary>
    internal bool PowerDownOnDeselect(bool checkOnly)
    {
      if (CurDev != null
        && CurDev.DisableOnExit)
      {
        WanDevPowerLevel level = MWan.PowerLevel;

        switch (level)
        {
          case WanDevPowerLevel.PowerUnknown:
          case WanDevPowerLevel.PowerDisabled:
          case WanDevPowerLevel.PowerHardwareDisabled:
            break;

          default:
            return DisableCurrentWanDev(level, checkOnly);
        }
      }

      return false;
    }

    /// <summary>
    /// Exit handler that performs the power-down. Exceptions are logged and rethrown.
    /// </summary>
    internal void PowerDownOnDeselect(object sender, AtExitEventArgs e)
    {
      using (Tracer trc = new Tracer())
      {
        try
        {
          PowerDownOnDeselect(false);
        }
        catch (Exception ex)
        {
          LG.Log(
            Error.Error, ex.ToString());

          throw;
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// Exit waiter twin: runs the same decision with checkOnly, and hooks the waiter to
    /// RequestedPowerChange only when a power change is or would be in progress.
    /// </summary>
    internal void WaitForPowerDownOnDeselect(object sender, AtExitEventArgs e)
    {
      using (Tracer trc = new Tracer())
      {
        try
        {
          bool requiresWait = PowerDownOnDeselect(true);

          if (requiresWait)
          {
            MWan.RequestedPowerChange += e.Waiter.Invoke;
          }
        }
        catch (Exception ex)
        {
          LG.Log(
            Error.Error, ex.ToString());

          throw;
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// Maps a power-level bit mask to a ResourceManager state, in priority order: unknown is
    /// ignored, then hardware-disabled, disabled, full, minimum, receive-plus-transmit, and
    /// not-supported. A mask matching none leaves the state unchanged. For example, a mask carrying
    /// both PowerDisabled and PowerFull maps to ManualDisable.
    /// </summary>
    internal void UpdatePowerLevel(WanDevPowerLevel level, bool requested)
    {
      using (Tracer trc = new Tracer(level.ToString() + ", " + requested.ToString()))
      {
        if (level == WanDevPowerLevel.PowerUnknown)
        {
          return;
        }

        if ((level & WanDevPowerLevel.PowerHardwareDisabled) != 0)
        {
          RM.WanConState = State.HardwareDisable;
          return;
        }

        if ((level & WanDevPowerLevel.PowerDisabled) != 0)
        {
          // An unrequested disable after an earlier power change is reported with the ambiguous
          // SwOrHwDisabled state, not ManualDisable.
          if (PowerChangeSeen
            && !requested)
          {
            trc.WriteTraceLine("Not first PowerChange & PowerChange was not requested, therefore might be HardwareDisabled.");
            RM.SetWanConState(ResourceManager.ExtState.SwOrHwDisabled);
            return;
          }
          RM.WanConState = State.ManualDisable;
          return;
        }

        if ((level & WanDevPowerLevel.PowerFull) != 0)
        {
          RM.SetWanConState(ResourceManager.ExtState.FullPower);
          return;
        }

        if ((level & WanDevPowerLevel.PowerMinimum) != 0)
        {
          RM.SetWanConState(ResourceManager.ExtState.MinPower);
          return;
        }

        if ((level & WanDevPowerLevel.PowerReceivingRf) != 0
          && (level & WanDevPowerLevel.PowerTransmittingRf) != 0)
        {
          RM.WanConState = State.ManualDisable;
          return;
        }

        if ((level & WanDevPowerLevel.PowerNotSupported) != 0)
        {
          RM.SetWanConState(ResourceManager.ExtState.UnsupportedPower);
          return;
        }
      }
    }

    /// <summary>
    /// The result is taken from the SIM status read back after the set, not only from
    /// PropertySetSuccessfully. PinOnly and PukOnly give false, SimPinOff returns bSecurity, and
    /// SimPinOn returns its negation. Any other status keeps the PropertySetSuccessfully value. For
    /// example, bSecurity true with a read-back of SimPinOn gives false.
    /// </summary>
    internal bool ChangeSimSecurity(string pinValue, bool bSecurity)
    {
      using (Tracer trc = new Tracer(bSecurity.ToString()))
      {
        try
        {
          MWan.SetSimSecurity(pinValue, bSecurity);
          bool ret = MWan.PropertySetSuccessfully;

          //do not trust the PCTEL wrapper.
          SimSecurity simSecurity = GetSimStatus(MWanEvent.None);

          switch (simSecurity)
          {
            case SimSecurity.SimPinPinOnly:
            case SimSecurity.SimPinPukOnly:
              ret = false;
              break;
            case SimSecurity.SimPinOff:
              ret = bSecurity;
              break;
            case SimSecurity.SimPinOn:
              ret = !bSecurity;
              break;
          }

          return ret;
        }
        catch (Exception ex)
        {
          LG.Log(
            Error.Error, ex.ToString());

          throw;
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// PIN2 changes pass Pin2Required explicitly. PIN1 changes use MWan's default overload.
    /// </summary>
    internal bool ChangePin(string newvalue, string oldvalue, bool isPin2)
    {
      using (Tracer trc = new Tracer(isPin2))
      {
        try
        {
          if (isPin2)
          {
            return
              MWan.ChangePin(newvalue, oldvalue, ESimStatus.Pin2Required);
          }
          return
            MWan.ChangePin(newvalue, oldvalue);
        }
        catch (Exception ex)
        {
          LG.Log(
            Error.Error, ex.ToString());

          throw;
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// Sends a code only when the SIM lock state matches the option: PIN1 for Pin, PUK1 for Puk,
    /// PUK2 for Puk2. Any mismatch is traced and nothing is sent. Unlike most methods here,
    /// exceptions are logged and swallowed.
    /// </summary>
    internal void SetPIN(string value, PinPuk option, string PINvalue)
    {
      using (Tracer trc = new Tracer(option))
      {
        try
        {
          if (CurDev == null)
          {
            trc.WriteErrorLine(
              "CurDev == null");
            return;
          }
          if (SimSettings.SimLockState == SimLockState.UnlockWithPin1 && option == PinPuk.Pin)
          {
            // Flagged before the send, so the device state change that follows an unlock is
            // expected.
            callbacks |= CallbackState.CardUnstable;

            // For PIN1, value is the PIN and the second argument is empty. The PUK paths below
            // pass PINvalue first and value second.
            if (!MWan.SetPin(value, string.Empty))
            {
              // After a rejected code the remaining-attempt counts are refreshed first, then the
              // state and the Incorrect event are set.
              UpdatePinPukStatus();

              RM.WanConState = State.Disconnected;
              RM.AddWanEventType(
                EventType.IncorrectPin);
            }
            return;
          }

          if (SimSettings.SimLockState == SimLockState.UnlockWithPuk1 && option == PinPuk.Puk)
          {
            callbacks |= CallbackState.CardUnstable;

            if (!MWan.SetPin(PINvalue, value))
            {
              UpdatePinPukStatus();

              RM.WanConState = State.Disconnected;
              RM.AddWanEventType(
                EventType.IncorrectPuk);
            }

            return;
          }

          if (SimSettings.SimLockState == SimLockState.UnlockWithPuk2 && option == PinPuk.Puk2)
          {
            // The PUK2 path does not set the CardUnstable flag, unlike the PIN1 and PUK1 paths.
            if (!MWan.SetPin(PINvalue, value))
            {
              UpdatePinPukStatus();

              RM.WanConState = State.Disconnected;
              RM.AddWanEventType(
                EventType.IncorrectPuk2);
            }
            return;
          }

          trc.WriteErrorLine(
            "default: SimLockState=" + SimSettings.SimLockState + ", option=" + option);
        }
        catch (Exception ex)
        {
          LG.Log(
            Error.Error, ex);
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// Copies the device's four remaining-attempt counters into the profile's SIM status, and logs
    /// them first. Errors are logged and swallowed.
    /// </summary>
    internal void UpdatePinPukStatus()
    {
      using (Tracer trc = new Tracer())
      {
        try
        {
          WanPinStatus wps = MWan.PinStatus;

          LG.Log(
            Error.Info, WpsToString(wps));

          MisaliaSettings.Profile.Sims.PpStat.Update(
            wps.Pin1AttemptsRemaining, wps.Pin2AttemptsRemaining, wps.Puk1AttemptsRemaining, wps.Puk2AttemptsRemaining);
        }
        catch (Exception ex)
        {
          LG.Log(
            Error.Error, ex);
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// For example, counts 3, 3, 10 and 10 produce "Remaining Pin1=3 Pin2=3 Puk1=10 Puk2=10".
    /// </summary>
    internal string WpsToString(WanPinStatus wps)
    {
      string msg = "Remaining Pin1=";
      msg += wps.Pin1AttemptsRemaining.ToString();
      msg += " Pin2=" + wps.Pin2AttemptsRemaining.ToString();
      msg += " Puk1=" + wps.Puk1AttemptsRemaining.ToString();
      msg += " Puk2=" + wps.Puk2AttemptsRemaining.ToString();

      return msg;

    }

    /// <summary>
    /// Passes the bytes, length and coding scheme through to MWan unchanged.
    /// </summary>
    internal void SendUssdCommand(Byte[] ByteArray, int iMsgLen, Byte my_CBS_scheme)
    {

      MWan.SendUssdCommand(ByteArray, iMsgLen, my_CBS_scheme);

    }

    internal void SetNoServiceDisconnect()
    {
      using (new Tracer())
      {
        MWan.SetNoServiceDisconnect(60);
      }
    }

    /// <summary>
    /// Private, so the only way to get an instance is GetDeviceManager.
    /// </summary>
    private DeviceManager()
    {
      initialized = false;
    }

    /// <summary>
    /// Always returns true. Later calls do nothing once the SDK handlers are attached.
    /// </summary>
    internal bool Initialize()
    {
      if (!initialized)
      {
        WSDK.Starting += RegisterMWanListeners;
        WSDK.Stopped += DeregisterMWanListeners;
        initialized = true;
      }

      return true;
    }


    /// <summary>
    /// Gets the shared device manager, creating it on first use.
    /// </summary>
    /// <returns>The device manager.</returns>
    internal static DeviceManager GetDeviceManager()
    {
      // Creation happens under a lock on the type object, so concurrent first calls all get one
      // instance.
      lock (typeof(DeviceManager))
      {
        if (deviceManager == null)
        {
          deviceManager = new DeviceManager();
        }

        return deviceManager;
      }
    }

    /// <summary>
    /// These accessors read ObraTo on every access, so they always return its current references.
    /// </summary>
    private static ObraTo CS
    {
      get
      {
        return ObraTo.CS;
      }
    }

    private static Synchronizer SY
    {
      get
      {
        return ObraTo.SY;
      }
    }

    private static ResourceManager RM
    {
      get
      {
        return ObraTo.RM;
      }
    }

    private static SessionManager SM
    {
      get
      {
        return ObraTo.SM;
      }
    }

    private static SmsManager SMS
    {
      get
      {
        return ObraTo.SMS;
      }
    }

    private static PhonebookManager PB
    {
      get
      {
        return ObraTo.PB;
      }
    }

    private static DeviceInfoCache DI
    {
      get
      {
        return ObraTo.DI;
      }
    }

    private static HandleUssdCommands UC
    {
      get
      {
        return ObraTo.UC;
      }
    }

    private static MWan MWan
    {
      get
      {
        return ObraTo.MWan;
      }
    }

    private static WanSdk WSDK
    {
      get
      {
        return ObraTo.WANSDK;
      }
    }

    private static Galrotro.LogEngine.Logger LG
    {
      get
      {
        return ObraTo.logger;
      }
    }

    internal DeviceSettings DevSettings
    {
      get
      {
        return devSettings;
      }
      private set
      {
        devSettings = value;
      }
    }

    internal SimSettings SimSettings
    {
      get
      {
        return simSettings;
      }
      private set
      {
        simSettings = value;
      }
    }

    /// <summary>
    /// The first WAN entry in the profile, whether present or not.
    /// </summary>
    internal WAN FirstDev
    {
      get
      {
        return MisaliaSettings.Profile.Wans.FindFirst(delegate(WAN dev)
        {
          return true;
        });
      }
    }

    /// <summary>
    /// The first WAN entry in the profile whose IsPresent is true.
    /// </summary>
    internal WAN PrefDev
    {
      get
      {
        return MisaliaSettings.Profile.Wans.FindFirst(delegate(WAN dev)
        {
          return dev.IsPresent;
        });
      }
    }
    public event EventHandler<CsEventArgs> DeviceDeselected;
    /// <summary>
    /// Raises DeviceDeselected only when there are subscribers, with empty CsEventArgs.
    /// </summary>
    internal void OnDeviceDeselected()
    {
      if (DeviceDeselected != null)
      {
        DeviceDeselected(this,
           new CsEventArgs());
      }
    }

    internal WAN CurDev
    {
      get
      {
        return curDev;
      }
      private set
      {
        curDev = value;
      }
    }

    internal SIM CurSim
    {
      get
      {
        return curSim;
      }
      private set
      {
        curSim = value;
      }
    }

    private static UInt32 sacCount;

    private bool sacExited;

    private int sacAvOprId;


    private bool powerChangeSeen;
    private bool giveFeedbackOnPowerChange;

    private string sLastCellId = string.Empty;

    private string sLastLAC = string.Empty;

    private string newPort = String.Empty;
    private int lookIfCamped;
    private bool deviceChangeUnhandled;
    private bool deselectingOldDev;
    /// <summary>
    /// Tick of the last COM port deselection, set by OnComPortDeselected and compared in
    /// IsOutdated.
    /// </summary>
    private long comPortDeselectedTick;
    private bool isFirstQueryAvailableNetworkAllowed;
    private DateTime timeFirstQueryAvailableNetworkAllowed;
    private long tickCountFirstQueryAvailableNetworkAllowed;

    internal bool PowerChangeSeen
    {
      get
      {
        return powerChangeSeen;
      }
      set
      {
        powerChangeSeen = value;
      }
    }

    internal bool GiveFeedbackOnPowerChange
    {
      get
      {
        return giveFeedbackOnPowerChange;
      }
      set
      {
        giveFeedbackOnPowerChange = value;
      }
    }

    internal string NewPort
    {
      get { return newPort; }
      set { newPort = value; }
    }

    internal int LookIfCamped
    {
      get
      {
        return lookIfCamped;
      }
      set
      {
        lookIfCamped = value;
      }
    }

    internal AddingState AddingWanDevice
    {
      get
      {
        return addingWanDevice;
      }
      set
      {
        addingWanDevice = value;
      }
    }

    internal long TickLastDeviceDetection
    {
      get
      {
        return tickLastDeviceDetection;
      }
      set
      {
        tickLastDeviceDetection = value;
      }
    }

    internal CallbackState Callbacks
    {
      get
      {
        return callbacks;
      }
      set
      {
        callbacks = value;
      }
    }


    internal void OnComPortDeselected()
    {
      comPortDeselectedTick = Utilities.TickCount;
    }

    /// <summary>
    /// Queued work is stamped with a tick. Work stamped strictly before the last deselection is
    /// outdated. For example, a deselection at tick 5000 makes work stamped 4800 outdated, but work
    /// stamped 5000 is not.
    /// </summary>
    internal bool IsOutdated(long tick)
    {
      if (tick < comPortDeselectedTick)
      {
        LG.Log(
          Error.Info, "Function {0} on queue is outdated; can be ignored", StackHandler.GetCaller());

        return true;
      }

      return false;
    }


    /// <summary>
    /// Does nothing without a current device. SetServSelPref may swap the preference for a
    /// supported one through the ref argument. The swapped value is only logged, not written back
    /// to CurDev.
    /// </summary>
    internal void ServiceSelectionPreferenceChanged()
    {
      using (Tracer trc = new Tracer())
      {
        if (CurDev == null)
        {
          return;
        }

        PreferredWanConnection preferred = CurDev.PreferredConnection;
        if (DevSettings.OpServSel.SetServSelPref(ref preferred))
        {
          LG.Log(
            Error.Error, "Service selection preference {0} not supported, selected best supported one, instead.", preferred.ToString());
        }
      }
    }

    /// <summary>
    /// Both location values start as empty strings and are read-only here.
    /// </summary>
    internal string SLastLAC
    {
      get
      {
        return sLastLAC;
      }
    }

    internal string SLastCellId
    {
      get
      {
        return sLastCellId;
      }
    }
  }
}
