/*
 * Reacts to mobile WAN interface callbacks: power changes, carrier search, roaming, connect and
 * disconnect, inherited connections and failed disconnects. It also runs the delayed follow-up
 * work that these callbacks schedule. Each callback first drops events whose tick count IsOutdated
 * rejects. It then updates shared state: RM.WanConState, the callbacks bit flags, the session from
 * SM and the connection statistics. Several flows queue delayed requests through SY.RequestSync
 * with a millisecond delay, and the Sync_ methods re-queue their own request while a condition
 * holds, so they work as polling loops. Device re-detection goes through SearchForDevices and
 * EstablishCurrentDevice, and is postponed through deviceChangeUnhandled while a connection is
 * active.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

using Galrotro.Base.Win32;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Internals;
using Galrotro.SettingsManager;
using Galrotro.LogEngine;
using MessageID  = Galrotro.Base.Contracts.MessageID;
using MsgTransport  = Galrotro.Data.MsgTransport;
using RasFlags   = Galrotro.Data.RasFlags;
using State      = Galrotro.Data.State;
using WAN        = Galrotro.Data.WAN;
using EventType  = Galrotro.Data.EventType;
using DisconnectReason = Galrotro.Data.DisconnectReason;
using ConnectionType   = Galrotro.Data.ConnectionType;
using DeviceType = Galrotro.Data.DeviceType;
using VersionSet = Galrotro.Data.VersionSet;
using MWan = QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.MWan;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.Platform;

#pragma warning disable 0168


// Device related methods.

namespace QUALALIA.ConnectionServices
{
  public partial class DeviceManager
  {
#pragma warning disable 169

    #region MWan callbacks

    /// <summary>
    /// Result of a requested power level change. A successful full-power report advances the state
    /// only when an enable was pending (Qc). Power-down in Qtfdb is done in two steps, TX RF first
    /// and then RX RF. All exceptions are logged and swallowed, so the event source never sees a
    /// throw.
    /// </summary>
    internal void RequestedPowerChange(object sender, RequestedPowerChangeEventArgs e)
    {
        WanResult result = e.Result;
        WanDevPowerLevel newLevel = e.NewLevel;

        using(new Tracer())
        try
        {
          // Stale events, judged by their tick count, are dropped before any state or flag is
          // touched.
          if (IsOutdated(e.TickCount)) return;

          // Deselection is postponed until after UpdatePowerLevel, so the new level is recorded
          // before EstablishCurrentDevice(null) picks a device again.
          var deselectOldDevAfterPowerOff = false;
          LG.Log(TraceLevel.Info, "======== RequestedPowerChange: ");

          if (result == WanResult.WAN_RESULT_SUCCESS)
          {
            if (newLevel == WanDevPowerLevel.WAN_DEV_FULL_POWER)
            {
              // A full-power report in any state other than Qc only updates the stored level
              // below; it gives no feedback and makes no state change.
              if (RM.WanConState == State.Qc) {
                LG.Log(TraceLevel.Info, "Enable Mobile Device was successful, Power level has been set to {0}.", newLevel.ToString());
                RM.WanConState = State.NtDisconnectedInit;
                if (this.GiveFeedbackOnPowerChange) {
                  RM.AddException(new QualaliaException(MessageID.MESSAGE_ENABLE_MOBILE_DEVICE_SUCCESSFUL));
                }
              }
            }
            else
            {
              // First half of the two-step power-down: an RF_OFF result while disabling asks for
              // RX off and returns at once. None of the bookkeeping below (flag clear,
              // UpdatePowerLevel, feedback reset, operations notification) runs for this
              // intermediate result.
              if ((RM.WanConState == State.Qtfdb) && (newLevel == WanDevPowerLevel.WAN_DEV_RF_OFF))
              {
                LG.Log(TraceLevel.Info, "TxRf successfully turned off by DisableCurrentWanDev, now turn RxRf off from RequestedPowerChange.");
                MWan.PowerLevel = WanDevPowerLevel.WAN_DEV_RF_RX_OFF;
                return; // DO NOT continue with this function!
              }
              if (RM.WanConState == State.Qtfdb) {
                LG.Log(TraceLevel.Info, "Disable Mobile Device was successful, Power level has been set to {0}.", newLevel.ToString());
                if (this.GiveFeedbackOnPowerChange) {
                  RM.AddException(new QualaliaException(MessageID.MESSAGE_DISABLE_MOBILE_DEVICE_SUCCESSFUL));
                }
                // Clearing DisablingDevice ends the disable operation; SearchingForCarrier also
                // clears this bit.
                this.callbacks &= ~CallbackState.DisablingDevice;
                if (this.deselectingOldDev) deselectOldDevAfterPowerOff = true;
              }
            }
            // The second argument records whether the change succeeded; the failure branch passes
            // false with the reported level.
            UpdatePowerLevel(newLevel, true);

            if (deselectOldDevAfterPowerOff)
              EstablishCurrentDevice(null);
          }
          else
          {
            // A failed disable still clears DisablingDevice and may trigger deselection, so a
            // failed power-off does not leave the disable flag set or block a pending device
            // switch.
            if (RM.WanConState == State.Qtfdb) {
              LG.Log(TraceLevel.Error, "Error when turning power off: new power level is {0}.\nError reason: {1}",
                     newLevel.ToString(), result.ToString());
              RM.AddException(new QualaliaException(MessageID.MESSAGE_DISABLE_MOBILE_DEVICE_FAILED));

              this.callbacks &= ~CallbackState.DisablingDevice;
              if (this.deselectingOldDev) deselectOldDevAfterPowerOff = true;
            }
            else if (RM.WanConState == State.Qc) {
              LG.Log(TraceLevel.Error, "Error when turning power on: new power level is {0}.\nError reason: {1}",
                     newLevel.ToString(), result.ToString());
              RM.AddException(new QualaliaException(MessageID.MESSAGE_ENABLE_MOBILE_DEVICE_FAILED));
            }
            else
            {
              LG.Log(TraceLevel.Error, "Error when setting power level: new power level is {0}.\nError reason: {1}",
                     newLevel.ToString(), result.ToString());           
            }
            UpdatePowerLevel(newLevel, false);

            if (deselectOldDevAfterPowerOff)
              EstablishCurrentDevice(null);
          }

          // Feedback is one-shot. It is reset after every outcome except the RF_OFF early return,
          // so later power changes show no message unless the flag is set again.
          GiveFeedbackOnPowerChange = false;

          // Lets listeners re-evaluate which WWAN operations are allowed now that the power level
          // has changed.
          CS.OnPermittedWwanOperationsChanged(false);
        }
        catch (Exception exc)
        {
          LG.Log(TraceLevel.Error, exc, "RequestedPowerChange");
        }
    }

    /// <summary>
    /// The device reports that it is searching for a network. The state drops to not-available
    /// unless a connection is running or being set up. The signal strength is zeroed, and one-shot
    /// follow-ups are started: the SFN timeout and the SIM activation check.
    /// </summary>
    internal void SearchingForCarrier(object sender, SearchingForCarrierEventArgs e)
    {
        bool simPinChecked = e.SimPinChecked;
        // Created outside the try and disposed in finally, so the trace also covers the early
        // returns.
        Tracer tracer = new Tracer(simPinChecked);
        
        try
        {
          if (this.IsOutdated(e.TickCount))
          {
              return;
          }

          LG.Log(TraceLevel.Info, "======== SearchingForCarrier: simPinChecked={0}", simPinChecked.ToString());

          // Under certain circumstances, the state is already Connected. If so, do not change the state:
          if (RM.WanConState == State.DataSession)
          {
            LG.Log(TraceLevel.Info, "Got SFC while Connected.");
            return;
          }

          // Disable, connect and auto-reconnect are all considered over once the device is
          // searching again; the switch below can re-add the auto-reconnect bit.
          this.callbacks &= ~(CallbackState.DisablingDevice | CallbackState.Connecting | CallbackState.NetworkAvailableAutoReconnect); // reset callbacks
 
          // One-shot. The flag is cleared and an automatic SFN timeout is scheduled after
          // NetworkSearchTimeoutAuto seconds, for example 30 becomes 30000 ms. The request is
          // tagged AutomaticSFNTimeout so StopAutomaticSFNTimeout can cancel it.
          if (this.SFNTimeoutActive)
          {
            this.SFNTimeoutActive = false;
            var e2 = new AutomaticSFNTimeoutSyncEventArgs();
            SY.RequestSync(this, e2, (uint)(1000 * OpcoSettings.Profile.Features.NetworkSearchTimeoutAuto), SyncDelayKind.AutomaticSFNTimeout);
          }

          // With no current device, try to establish one. If one is found, the rest of this event
          // is skipped: no session, state or signal changes.
          if (CurDev == null) {
            var found = EstablishCurrentDevice(null);
            if (found) return;
          }

          Session uSession = SM.GetSession();
          // A cancelled disconnect is closed out by returning the session to Inactive.
          if (uSession.SState == SessionState.CancelDisconnect) {
            uSession.SState = SessionState.Inactive;
            LG.Log(TraceLevel.Verbose, "SearchingForCarrier: DATA SessionState is now Inactive.");
          }

          switch (RM.WanConState) {
          case State.Connecting: // this is the standard connection procedure
                                 // --> don't enstablish a new wan device here to avoid errors!
            LG.Log(TraceLevel.Verbose, "SearchingForCarrier: when state was Connecting");
            // The handler is added only when the bit is not already set, so repeated searching
            // events while connecting do not add it twice.
            if ((this.callbacks & CallbackState.NetworkAvailableAutoReconnect) == 0)
            {
               LG.Log(TraceLevel.Verbose, "SearchingForCarrier: Adding NetworkAvailableAutoReconnect handler.");
               this.callbacks |= CallbackState.NetworkAvailableAutoReconnect;
               NetworkAvailableAutoReconnectAdd();
            }
            break;
          case State.DataSession: // when connected & SFC --> very odd
                                  // this might happen because of IP passthrough
            // --> do not establish a new wan device because this will break this connection
            break;
          default: // this happens if there is no connection attempt in progress,
            RM.WanConState = State.NtDisconnectedQcInit; // Service Not Available
            break;
          }
          
          // No carrier means no signal, so the stored strength is zeroed until a later event sets
          // it.
          RM.WanServData.SignalStrength = 0;

          // The flag is cleared before the check starts, so the SIM activation check runs at most
          // once per time the flag is raised.
          if (this.requireSimActivationCheck)
          {
            this.requireSimActivationCheck = false;
            SimActivationCheck(SacPhase.Start);
          }
        }
        catch (Exception exc)
        {
          LG.Log(TraceLevel.Error, exc, "SearchingForCarrier");
        }
        finally
        {
          tracer.Dispose();
        }
    }

    /// <summary>
    /// Stores the roaming flag. Statistics get a change record only while a data session exists or
    /// is being torn down, so roaming changes outside a session are not counted.
    /// </summary>
    internal void SetRoaming(object sender, SetRoamingEventArgs e)
    {
        bool roaming = e.Roaming;

        if (IsOutdated(e.TickCount))
        {
            return;
        }

        LG.Log(TraceLevel.Info, "======== SetRoaming: roaming={0}; ConState={1}", roaming.ToString(), RM.WanConState);
        RM.WanServData.Roaming = roaming;

        if (RM.WanConState == State.DataSession || RM.WanConState == State.DisconnectWwan)
        {
            StatisticData.ReportChange(e.TickCount, roaming);
        }
    }

    // Self-established connection callback from NWA API to say "I'm trying."
    internal void Connecting(object sender, WanEventArgs e)
    {
        if (IsOutdated(e.TickCount))
        {
            return;
        }

        LG.Log(TraceLevel.Info, "======== Connecting ");

        // Marks the current connection call as starting its first transmit and receive.
        SM.GetConnectionCall().FirstTxRx = true;
    }

    // Self-established connection callback from NWA API to say "We've just connected."
    internal void Connected(object sender, ConnectedEventArgs e)
    {
        // Tells the first Connected callback of a connection from later ones using the
        // CallbackState.Connected bit. MWanConnectedFirst sets that bit and Disconnected clears
        // it. Exceptions, including the one MWanConnectedFirst rethrows, are logged here.
        try {
          if (IsOutdated(e.TickCount)) {
            LG.Log(TraceLevel.Info, "======== Connected: outdated");
            return;
          }

          object temp1 = e.CarrierDescription;
          ServiceType temp2 = e.ServiceType;
          LG.Log(TraceLevel.Info, "======== Connected: Carrier={0}, RAT={1}, first={2}", e.CarrierDescription, temp2.ToString(), ((this.callbacks & CallbackState.Connected) == 0) ? "true" : "false");
          // Maps the reported service type to the bearer used for statistics and RM.WanServData.
          ConnectionType bearer = ServiceType2ConnectionType(temp2);
				
          if ((this.callbacks & CallbackState.Connected) == 0) { // first cb after actual connection
            RegistryData.MaiKpi("$*$C06");
            MWanConnectedFirst(e.TickCount, bearer);
          }
          else {
            MwanConnectedSecond(e.TickCount, bearer);
          }
        }
        catch (Exception exc) {
            LG.Log(TraceLevel.Error, exc, "Connected");
        }
    }

    /// <summary>
    /// A connection already set up outside this code was found on the device. It is flagged on the
    /// current device and, if a connect was pending (NtConnect), taken over through MWanConnect.
    /// </summary>
    internal void InheritedConnectionDetected(object sender, InheritedConnectionDetectedEventArgs e)
    {
      WanInheritFlags inheritFlags = e.InheritFlags;
      
      using (var tracer = new Tracer(inheritFlags))
      {
        try
        {

          if (IsOutdated(e.TickCount))
          {
            LG.Log(TraceLevel.Info, "======== InheritedConnectionDetected: outdated");
            return;
          }

          // Carrier and service come from DI, not from the event arguments.
          string tempCarrier = DI.CarrierName;
          // Converts between the two enum types through int, so it relies on their numeric values
          // matching.
          ServiceType tempService = (ServiceType)((int)DI.ServiceType);
          ConnectionType bearer = ServiceType2ConnectionType(tempService);

          LG.Log(TraceLevel.Info, "======== InheritedConnectionDetected: Carrier=" + tempCarrier + ", RAT=" + tempService.ToString());

          if (CurDev == null) {
            LG.Log(TraceLevel.Error, "No current device.");
          }
          else {
            this.CurDev.IsInheritedConnected = true;
            // Only bit 0 of the inherit flags is used: flags 0x3 give NoDisconnect true, and 0x2
            // gives false.
            this.CurDev.NoDisconnect = ((int)inheritFlags & 0x1) != 0;
          }

          if (RM.WanConState == State.NtConnect) {
            MWanConnect();
          }
        }
        catch (Exception exc) {
          LG.Log(TraceLevel.Error, exc, "InheritedConnectionDetected");
        }
      }
    }

    /// <summary>
    /// Only logs; no state changes on Disconnecting.
    /// </summary>
    internal void Disconnecting(object sender, WanEventArgs e)
    {
        if (IsOutdated(e.TickCount))
        {
            return;
        }

        LG.Log(TraceLevel.Info, "======== Disconnecting");
    }

    // Self-established connection callback from NWA API to say "We've just disconnected."
    internal void Disconnected(object sender, FakeableWanEventArgs e)
    {
        // IsFaked appears only in the trace text. Faked and real disconnects go through the same
        // steps.
        using (var tracer = new Tracer("IsFaked=" + e.IsFaked.ToString()))
        {
          try
          {
            if (IsOutdated(e.TickCount)) return;

            LG.Log(TraceLevel.Info, "======== Disconnected: ConState is {0}", RM.WanConState);

            RegistryData.MaiKpi("$*$D06");

            var uSession = SM.GetSession();
            // A missing session id is only logged; processing goes on with that session object.
            if (uSession.SessionID == Guid.Empty) {
              LG.Log(TraceLevel.Error, "Disconnected: No WAN/DATA session");
            }

            if (uSession.SState == SessionState.Inactive) // session declared inactive by obridex
            {
              // An "extra" disconnect from Nwd often comes when going "Airplane Mode", so don't reconnect
              // there is nothing more to do for us (obridex)
              return;
            }

            // The session becomes Inactive here, so a repeated Disconnected for the same session
            // stops at the check above unless something has made it active again.
            uSession.SState = SessionState.Inactive;
                
            // Clearing Connected makes the next Connected callback count as the first of a new
            // connection.
            this.callbacks &= ~(CallbackState.Connected);

            // If the sync runner is suspended when the link drops, the disconnect reason is
            // overwritten before the report below uses it.
            if (SY.RunState == SyncRunState.Suspend) uSession.Call.UpdateDisconReason(DisconnectReason.NDIS_DISCONNECT_AFTER_CONNECT);

            // make a connection report:
            uSession.Call.ReportConnectionEnd();

            // go thru all connection checks again:
            NetworkAvailableMakeAConnectRemove();

            if (CurDev != null)
            {
              LG.Log(TraceLevel.Verbose, "CurDev={0}{1}", this.CurDev.Name, this.CurDev.ActivityStatus.ToString());
            }
            else
            {
              LG.Log(TraceLevel.Verbose, "No Current device");
            }

            // The connection state is updated before any device work, because SearchForDevices
            // acts only in states that are not connecting or connected.
            RM.UpdateWanConStateAtDisconnect();

            // Handles a device change that SearchForDevices put off while a connection was active.
            if (this.deviceChangeUnhandled)
            {
              //In case a new device (no 3G) was added during connection, got to Qtfd after disconnect
              var dev = CurDev;
              // Uses the event's tick, so SearchForDevices' check against TickLastDeviceDetection
              // compares event time, not current time.
              SearchForDevices(false, e.TickCount);
              this.deviceChangeUnhandled = false;

              // If the search switched the current device, it has already been set up, so the
              // preferred-device and COM port steps are skipped.
              if (CurDev != dev) return;
            }
       
            // DetectWanDev toggled the r.CurDevice or order might change with every connect
            if ((PrefDev != null) && (CurDev != PrefDev)) {
              LG.Log(TraceLevel.Info, "Device order changed");
              // Re-selects when a preferred device exists and is not the current one; otherwise
              // only the COM port is refreshed.
              EstablishCurrentDevice(null);
            }
            else {
              UpdateComPort();
            }
          }
          catch (Exception exc) {
            LG.Log(TraceLevel.Error, exc, "Disconnected");
          }
        }
    }

    /// <summary>
    /// A disconnect request failed. Unless a data session is still running, a disconnect is faked
    /// so that waiting code, such as device establishment, does not stay stuck.
    /// </summary>
    internal void DisconnectFailed(object sender, DisconnectFailedEventArgs e)
    {
        using(new Tracer())
        try
        {
            if (IsOutdated(e.TickCount))
            {
                return;
            }

            LG.Log(TraceLevel.Info, "======== DisconnectFailed: ConState is {0}", RM.WanConState);

            // In ConfigManager.cs when trying to establish current device, we first try to disconnect
            // from current wan device. Outcome of this check decides what next step is.
            // If disconnect was successful, EstablishCurrentDevice proceeds as designed.
            // If disconnect fails, do not allow disconnect but also make sure we are not stuck here.

            if (RM.WanConState != State.DataSession)
            {
                MWan.FakeDisconnected(true);
            }
        }
        catch (Exception exc)
        {
            LG.Log(TraceLevel.Error, exc, "DisconnectFailed");
        }
    }
    #endregion

    /// <summary>
    /// Runs on the first Connected callback of a connection. It sets the Connected bit, records
    /// start time and ticks, and moves to DataSession. It activates the session, reports statistics
    /// and refreshes the SIM's own number. If the optimizer exists, its restart is scheduled after
    /// 2000 ms. Outer exceptions are logged and rethrown to Connected.
    /// </summary>
    private void MWanConnectedFirst(long tickCount, ConnectionType bearer)
    {
        using (var trc = new Tracer("ServiceType=" + bearer.ToString())) {
          try {
            LG.Log(TraceLevel.Info, "Connected first callback");
            // Set first, so even if a later step throws, the next Connected callback is treated as
            // a repeat and not as a new connection.
            this.callbacks |= CallbackState.Connected;

            RM.WanServData.ConnectionStarted = DateTime.Now;
            RM.StartTicks = Utilities.TickCount;
            SM.DisconPhase = DisconnectReason.STATE_FIRST;

            // With manual operator selection, the displayed carrier name is refreshed from the
            // carrier id the device now reports.
            if (DevSettings.OpServSel.OnManualOperatorSelection)
            {
              RM.UpdateCurrentCarrierName((int)DI.CarrierId);
            }

            RM.WanConState = State.DataSession;

            RegistryData.MaiKpi("$*$C07");

            Session uSession = SM.GetSession();
            uSession.SState = SessionState.Active;

            // Inner try: a failure in statistics or phone number handling is only logged, so the
            // optimizer scheduling below still runs.
            try
            {
                // statistical data with bearer information
                if (sLastLAC == null) sLastLAC = string.Empty;
                // Null LAC and cell id are replaced by empty strings before reporting.
                if (sLastCellId == null) sLastCellId = string.Empty;
                StatisticData.ReportConnected(tickCount, bearer, RM.WanServData.Roaming, DI.CarrierId.ToString(), sLastLAC, sLastCellId);
                RM.WanServData.Bearer = bearer;

                // check which cellular number your device has:
                string phoneNo = DI.SubNumber;
                // A number of zero or one character, for example "" or "+", counts as unknown, and
                // the device is asked to find its own number by USSD.
                if (phoneNo.Length <= 1)
                {
                    DI.SendUssdForOwnNumber();
                }
                else if (this.CurSim != null)
                {
                    // The stored number is replaced when it is empty or differs from the device
                    // number. It is stored in international form built from the SMSC phone and
                    // trunk prefixes, while the comparison uses the raw device number.
                    if (string.IsNullOrEmpty(this.CurSim.OwnNumber) || (string.Compare(CurSim.OwnNumber, phoneNo) != 0))
                    {
                        this.CurSim.OwnNumber = Tools.GetInternationalPhoneNumber(phoneNo, OpcoSettings.Profile.OpcoData.SmscPhonePrefix, OpcoSettings.Profile.OpcoData.SmscTrunkPrefix);
                        LG.Log(TraceLevel.Info, "\tcurrent phone number updated with: {0}", phoneNo);
                    }

                    // When a home SIM has been activated successfully, don't ask for phone number any longer, period.
                    MisaliaSettings.Profile.Sims.CurrentIsVerified = true;

                    // Unfortunately, CurSim.cs contains DeviceIccId as property, as well as Sims.cs. 
                    if (string.IsNullOrEmpty(CurSim.IccId))
                      CurSim.IccId = DI.IccId;
                }
                else
                {
                    LG.Log(TraceLevel.Info, "=======>>> no phone number known at all!!");
                }
            }
            catch (Exception exc)
            {
                //just continue without writing misalia
                LG.Log(TraceLevel.Error, exc, "Connected");
            }

            // The optimizer restart is only scheduled when an optimizer instance exists.
            if (ObraTo.TO != null)
            {
              var e2 = new StartOptimizerWhenConnectedSyncEventArgs();
              SY.RequestSync(this, e2, 2000);
            }
          }
          catch (Exception exc)
          {
            LG.Log(TraceLevel.Error, exc, "MWanConnectedFirst");
            // Rethrown after logging; Connected catches and logs it again.
            throw;
          }
        }
    }

    /// <summary>
    /// Polls while a data session exists. If the optimizer is already active, it checks again after
    /// 10 s. Otherwise it stops and starts the optimizer and checks again after 4 s. The loop ends
    /// on the first run that finds the state is no longer DataSession.
    /// </summary>
    internal void Sync_StartOptimizerWhenConnected()
    {
        using (new Tracer())
        {
            try
            {
                if (RM.WanConState == State.DataSession)
                {
                    var e2 = new StartOptimizerWhenConnectedSyncEventArgs();

                    if (ObraTo.TO.IsActive)
                    {
                        //TO is active, but roaming check was run. try again after a bit of time           
                        SY.RequestSync(this, e2, 10000);
                    }
                    else
                    {
                        ObraTo.TO.Stop();
                        ObraTo.TO.Start();
                        SY.RequestSync(this, e2, 4000);
                    }
                }
            }

            catch(Exception ex)
            {
              LG.Log(TraceLevel.Error, ex.Message);
            }
      }
    }

    /// <summary>
    /// Handles Connected callbacks after the first in a connection: only a statistics change record
    /// and the stored bearer are updated.
    /// </summary>
    private void MwanConnectedSecond(long tickCount, ConnectionType bearer)
    {
            // statistical data with network and service information (called twice or more times per connection)

            StatisticData.ReportChange(tickCount, bearer);
            RM.WanServData.Bearer = bearer;
    }

    #region autoconnect

    /// <summary>
    /// Polls once a second for a network before connecting; lookIfCamped counts the attempts. When
    /// NetworkAvailable is set, the counter resets and the session connects. When the counter
    /// reaches maxNStateChecks, it resets and a faked disconnect ends the attempt. With a limit of
    /// N, that gives N retries, and the N+1th call gives up.
    /// </summary>
    internal void Sync_ConnectIfCamped(bool reconnect)
    {
        using (var tracer = new Tracer(reconnect))
        {
          try {
            if ((this.callbacks & CallbackState.NetworkAvailable) == 0 && this.lookIfCamped < maxNStateChecks) { // there is no network
              // wait and try again in a second:
              tracer.WriteTraceLine("There is no network, wait 1 second and try again.");

              this.lookIfCamped++;
              var e2 = new ConnectIfCampedSyncEventArgs(reconnect);
              SY.RequestSync(this, e2, 1000); // 1 second
            }
            else if ((this.callbacks & CallbackState.NetworkAvailable) == CallbackState.NetworkAvailable) {
              // there is a network
              this.lookIfCamped = 0;
              tracer.WriteTraceLine("Current network state is Camped, proceed to Connect.");

              SessionManager.SM.GetSession().Call.ConnectToWan(reconnect);
            }
            else if (this.lookIfCamped == maxNStateChecks) {
              // no conclusion about The Network was reached in max. time (30 sec.)
              // --> abort WAN setup, unless Visible Connection is in progress
              this.lookIfCamped = 0; // reset for next attempt
              tracer.WriteTraceLine("After " + maxNStateChecks + " checks, we are still not camped on a network. Connect attempt will be abandoned.");

              MWan.FakeDisconnected(true); // service not available
            }
          }

          catch(Exception ex)
          {
            LG.Log(TraceLevel.Error, ex.Message);
          }
        }
    }

    /// <summary>
    /// Chooses which mass storage devices to convert into modems, then runs the conversion and
    /// returns its result. The professional product converts all, whatever the vendor. Vendor names
    /// are compared exactly and case-sensitively, and any other vendor gets None.
    /// </summary>
    internal bool ConvertMassStorageDevices()
    {
			string vendorName =  Galrotro.Data.EnvironmentData.GetInstance().Product.Vendor;

      using (new Tracer(vendorName))
      {
				MassStorageModel model;

				if (Galrotro.Data.EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
				{
					model = MassStorageModel.All;
				}
				else if (vendorName == "Welterex")
				{
          model = MassStorageModel.First; 
				}
				else if (vendorName == "Galvorio")
				{
					model = MassStorageModel.GalvorioDevices;
				}
				else if (vendorName == "ZTE")
				{
					model = MassStorageModel.ZteDevices;
				}
				else if (vendorName == "Option")
				{
					model = MassStorageModel.OptionZCDFlashback;
				}
				else
				{
          model = MassStorageModel.None;
				}

        var converter = new MassStorageConverter(model);
        return converter.Convert();
      }
    }

    /// <summary>
    /// Re-detects mobile WAN devices and selects the current one. It is skipped while a device is
    /// being added, or when the given tick is older than TickLastDeviceDetection.
    /// </summary>
    internal void SearchForDevices(bool convert, long tick)
        // Finds and enumerates all mobile WAN devices and set r.PrefDevice
    {
        using (var tr = new Tracer())
        try {
          if (this.AddingWanDevice != AddingState.Idle || tick < TickLastDeviceDetection) {
            return;
            }

          if (convert) {
            LG.Log(TraceLevel.Info, "Conversion of mass storage devices to modems.");
            ConvertMassStorageDevices();
            }

          // Only outside an active, starting or ending connection, and outside NtNotCamped;
          // detection here could disturb a live connection.
          if ((RM.WanConState != State.DataSession)
              && (RM.WanConState != State.Connecting)
              && (RM.WanConState != State.DisconnectWwan)
              && (RM.WanConState != State.NtNotCamped)) {
            // only react in certain states
                          
            LG.Log(TraceLevel.Info, "ConState is {0}, therefore we will search for devices added or removed.", RM.WanConState.ToString());
            // Initializing marks the state while detection and establishment run.
            RM.WanConState = State.Initializing;
                          
            // find which interfaces are currently present
            DetectAndProbeDevices(ProbeMethod.ExcludeAllNewDevices, DeviceType.MOBILE);

            // select device for default Establish later on:
            if (MWan != null)
              EstablishCurrentDevice(null);
            else
              LG.Log(TraceLevel.Info, "EstablishCurrentDevice did not run because MWan==null");
                          
          }
          else {
            LG.Log(TraceLevel.Info, "ConState is {0}, therefore we do not search for devices. Exiting search.", RM.WanConState.ToString());
            // BUT note that if a new device is added when ConState changes
            // from Connected to Disconnected, it is detected due to iDeviceChangeUnhandled=True
            deviceChangeUnhandled = true;
            }
        }
        catch (Exception exc) {
            LG.Log(TraceLevel.Error, exc);
        }
    }

    /// <summary>
    /// Convenience overload that stamps the search with the current tick count.
    /// </summary>
    internal void SearchForDevices(bool convert){ SearchForDevices(convert, Utilities.TickCount); }

#endregion // autoconnect

    #region manual network selection

    /// <summary>
    /// Handles a progress bar timeout. Only manual operator selection is handled: if the selected
    /// network was not registered in time, selection rolls back to automatic and a reselection
    /// failure message is queued.
    /// </summary>
    internal void Sync_ProgressBarTimeout(ProgressBarAction action)
    {
        using (var tracer = new Tracer(action))
        {
          try {
            switch (action) {
              case ProgressBarAction.ManuallySelectOperator:
                tracer.WriteTraceLine("Not registered on selected network at timeout. WanConState=" + RM.WanConState);
                // The carrier name is refreshed both before and after switching to automatic, so
                // the display follows whatever the device reports at each step.
                RM.UpdateCurrentCarrierName((int)DI.CarrierId);
                // roll back to automatic:
                NetworkAvailableOpSelRemove();
                DevSettings.OpServSel.SelectOperatorAutomatically();
                RM.UpdateCurrentCarrierName((int)DI.CarrierId);
                DevSettings.OpServSel.UseChosenServSelPref();
                CS.OnPermittedWwanOperationsChanged(false);
                RM.AddException(new QualaliaException(MessageID.MESSAGE_OPERATOR_RESELECTION_FAILED));
                break;
              default:
                tracer.WriteTraceLine("Progress bar type not supported, do nothing");
                break;
            }
          }

          catch(Exception ex)
          {
            LG.Log(TraceLevel.Error, ex.Message);
          }
        }
    }

    /// <summary>
    /// Schedules Sync_ProgressBarTimeout after NetworkSearchTimeout seconds, converted to
    /// milliseconds; for example 60 gives 60000 ms.
    /// </summary>
    internal void CallTimeoutFunction(ProgressBarAction action)
    {
        using (var tracer = new Tracer(action))
        {
          try {
            var e1 = new ProgressBarTimeoutSyncEventArgs(action);
            var msec = (uint)(1000 * OpcoSettings.Profile.Features.NetworkSearchTimeout);

            // in the case of ManuallySelectOperator, an existing delay request might interfere (as a fallback after 3 sec.)
            if (action == ProgressBarAction.ManuallySelectOperator)
              SY.RequestSync(this, e1, msec, SyncDelayKind.ManualSelectOperator);
            else
              SY.RequestSync(this, e1, msec);
          }

          catch(Exception ex)
          {
            LG.Log(TraceLevel.Error, ex.Message);
          }
        }
    }

    #endregion // manual network selection

    #region SFN timeout

    /// <summary>
    /// Records the SFN timeout as a WAN event type; exceptions are logged.
    /// </summary>
    internal void OnAutomaticSFNTimeout()
    {
        using(new Tracer())
        try
        {
          RM.AddWanEventType(EventType.SilentfreeNetwork_SFNTimeout);
        }
        catch(Exception exc)
        {
          LG.Log(TraceLevel.Error, exc);
        }
    }

    /// <summary>
    /// Counterpart to the scheduling in SearchingForCarrier: it clears the pending flag and cancels
    /// any queued AutomaticSFNTimeout request by its kind.
    /// </summary>
    internal void StopAutomaticSFNTimeout()
    {
      this.SFNTimeoutActive = false;
			SY.CancelSyncRequest(SyncDelayKind.AutomaticSFNTimeout);
    }
    #endregion
  }
}
