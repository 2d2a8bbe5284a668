/*
 * Connects DeviceManager to the WWAN wrapper's card, network, connection and power events, and
 * handles the card and device events among them. RegisterMWanListeners and DeregisterMWanListeners
 * attach and detach one matching set of handlers on MWan, DI.DeviceInfoReady, m and the profile's
 * Wans collection, so they are meant to be called as a pair. The card handlers share the callbacks
 * bit flags, CurDev, CurSim, DevSettings, SimSettings and RM.WanConState. Detection and lock
 * events set bits and choose a device, DeviceInfoReady fills the device and SIM records from DI,
 * and CardNotDetected, DeviceDeselectedCleanup and Disabled reset the bits. Most handlers first
 * pass the event's tick count to IsOutdated and return without changing anything when it reports
 * true. A Wans "UpdateIndices" change is turned into a sync request, and Sync_HandleUpdateIndices
 * re-establishes the device only while no connection is active or changing.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Win32;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.TrafficOptimiser;
using Galrotro.WwanWrapper;
using OpcIdAndName = System.Collections.Generic.KeyValuePair<string, string>;
using Galrotro.Common;
using Galrotro.NtServiceMessaging;
using Galrotro.SettingsManager;
using System.Windows.Forms;
using Galrotro.Platform.Primitives;
using Galrotro.Platform.Utility;


namespace QUALALIA.ConnectionServices
{
    public partial class DeviceManager
    {
        #region WWanListener event connectors

        /// <summary>
        /// Has an event handler signature, so it can itself be attached to an event. C# events do
        /// not drop duplicate subscriptions, so a second call without DeregisterMWanListeners in
        /// between attaches every handler again and each event then runs its handler twice.
        /// </summary>
        private void RegisterMWanListeners(object sender, CsEventArgs args)
        {
            using (Tracer t = new Tracer())
            {
                // The subscriptions run in sequence inside one try, so an exception part way
                // through leaves the earlier handlers attached and the later ones missing; the
                // caller is not told, because the exception is only logged.
                try
                {
                    MWan.Initializing += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.Initializing);
                    MWan.CardDetected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.CardDetectedEventArgs>(this.CardDetected);
                    MWan.CardLocked += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.CardLocked);
                    MWan.CardUnlocked += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.FakeableWanEventArgs>(this.CardUnlocked);
                    MWan.CardNotDetected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.CardNotDetected);
                    // DeviceDeselectedCleanup is attached to this instance's own m event rather
                    // than to MWan.
                    this.m += new EventHandler<CsEventArgs>(this.DeviceDeselectedCleanup);
                    // DeviceInfoReady comes from DI, not from MWan, and is where the device and
                    // SIM records are filled in.
                    DI.DeviceInfoReady += new EventHandler<CsEventArgs>(this.DeviceInfoReady);

                    MWan.NetworkAvailable += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.NetworkAvailableEventArgs>(this.NetworkAvailable);
                    MWan.NoService += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.NoService);
                    MWan.NoSimDetected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.NoSimDetected);
                    MWan.SearchingForCarrier += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.SearchingForCarrierEventArgs>(this.SearchingForCarrier);
                    MWan.SetRoaming += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.SetRoamingEventArgs>(this.SetRoaming);

                    MWan.Disabled += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.Disabled);
                    MWan.Connecting += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.Connecting);
                    MWan.Connected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.ConnectedEventArgs>(this.Connected);
                    MWan.InheritedConnectionDetected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.InheritedConnectionDetectedEventArgs>(this.InheritedConnectionDetected);
                    MWan.Disconnecting += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.Disconnecting);
                    MWan.Disconnected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.FakeableWanEventArgs>(this.Disconnected);
                    MWan.DisconnectFailed += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.DisconnectFailedEventArgs>(this.DisconnectFailed);

                    MWan.DevicePowerChange += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.DevicePowerChangeEventArgs>(this.DevicePowerChange);
                    MWan.RequestedPowerChange += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.RequestedPowerChangeEventArgs>(this.RequestedPowerChange);
                    MWan.PPPStatus += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.PPPStatusEventArgs>(this.PPPStatus);
                    MWan.LocationUpdate += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.LocationUpdateEventArgs>(this.LocationUpdate);

                    // Only the "UpdateIndices" property name leads to any action;
                    // WansPropertyChanged ignores every other change on this collection.
                    MisaliaSettings.Profile.Wans.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(
                        this.WansPropertyChanged);

                }
                catch (Exception exc)
                {
                    LG.Log(System.Diagnostics.TraceLevel.Error, exc);
                }
            }
        }

        /// <summary>
        /// Mirrors RegisterMWanListeners line for line, and the two lists must stay in step.
        /// Removing with a freshly created delegate works because C# delegates compare equal by
        /// target and method, and removing a handler that is not attached does nothing and does not
        /// throw.
        /// </summary>
        private void DeregisterMWanListeners(object sender, CsEventArgs args)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    MWan.Initializing -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.Initializing);
                    MWan.CardDetected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.CardDetectedEventArgs>(this.CardDetected);
                    MWan.CardLocked -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.CardLocked);
                    MWan.CardUnlocked -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.FakeableWanEventArgs>(this.CardUnlocked);
                    MWan.CardNotDetected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.CardNotDetected);
                    this.m -= new EventHandler<CsEventArgs>(this.DeviceDeselectedCleanup);
                    DI.DeviceInfoReady -= new EventHandler<CsEventArgs>(this.DeviceInfoReady);

                    MWan.NetworkAvailable -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.NetworkAvailableEventArgs>(this.NetworkAvailable);
                    MWan.NoService -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.NoService);
                    MWan.NoSimDetected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.NoSimDetected);
                    MWan.SearchingForCarrier -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.SearchingForCarrierEventArgs>(this.SearchingForCarrier);
                    MWan.SetRoaming -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.SetRoamingEventArgs>(this.SetRoaming);

                    MWan.Disabled -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.Disabled);
                    MWan.Connecting -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.Connecting);
                    MWan.Connected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.ConnectedEventArgs>(this.Connected);
                    MWan.InheritedConnectionDetected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.InheritedConnectionDetectedEventArgs>(this.InheritedConnectionDetected);
                    MWan.Disconnecting -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(this.Disconnecting);
                    MWan.Disconnected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.FakeableWanEventArgs>(this.Disconnected);
                    MWan.DisconnectFailed -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.DisconnectFailedEventArgs>(this.DisconnectFailed);

                    MWan.DevicePowerChange -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.DevicePowerChangeEventArgs>(this.DevicePowerChange);
                    MWan.RequestedPowerChange -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.RequestedPowerChangeEventArgs>(this.RequestedPowerChange);
                    MWan.PPPStatus -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.PPPStatusEventArgs>(this.PPPStatus);
                    MWan.LocationUpdate -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.LocationUpdateEventArgs>(this.LocationUpdate);

                    MisaliaSettings.Profile.Wans.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(
                        this.WansPropertyChanged);

                }
                catch (Exception exc)
                {
                    LG.Log(System.Diagnostics.TraceLevel.Error, exc);
                }
            }
        }

        /// <summary>
        /// Does not re-establish the device in the notifying thread; it only hands a
        /// HandleUpdateIndicesSyncEventArgs to SY.RequestSync. The name test is an exact,
        /// case-sensitive string comparison, and a null PropertyName matches nothing.
        /// </summary>
        void WansPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpdateIndices")
            {
                HandleUpdateIndicesSyncEventArgs s = new HandleUpdateIndicesSyncEventArgs();
                SY.RequestSync(this, s);
            }
        }

        /// <summary>
        /// Calls EstablishCurrentDevice(null) only when a preferred device exists, MWan is set, and
        /// the WAN connection is not Connected, Reconnecting, Connecting or Disconnecting, so the
        /// device is never re-selected while a connection is active or changing. Exceptions are
        /// reduced to their message, logged and not rethrown.
        /// </summary>
        internal void Sync_HandleUpdateIndices()
        {
            using (Tracer t = new Tracer())
            {
                try
                {
					// Worked case: with PrefDev set and RM.WanConState equal to Connecting, the
					// third test fails, the && chain stops, and only the info line is logged.
					// RM.WanConState is read before the MWan null test, because && evaluates left
					// to right.
					if (PrefDev != null 
						&& RM.WanConState != State.Connected
						&& RM.WanConState != State.Reconnecting
						&& RM.WanConState != State.Connecting
						&& RM.WanConState != State.Disconnecting
						&& MWan != null)
                    {
                        EstablishCurrentDevice(null);
                    }
					else
					{
						LG.Log(System.Diagnostics.TraceLevel.Info, "WansPropertyChanged:Did not call EstablishCurrentDevice");
					}
                }
                catch (Exception e)
                {
                    LG.Log(System.Diagnostics.TraceLevel.Error, e.Message);
                }
            }
        }


        /// <summary>
        /// Records a disconnect reason only when SM.DisconPhase shows a WAN data or voice
        /// disconnect already initiated. Any other opcode, or either opcode outside those phases,
        /// leaves SM.DisconReason unchanged.
        /// </summary>
        private void M3OpCodeEventHandler(object sender, M3OpCodeEventArgs args)
        {
            switch (args.Opc)
            {
                // A user stop during an initiated disconnect is recorded as a user abort.
                case OpCode.UserStopDevice:
                    if (SM.DisconPhase == ResourceManager.ExtState.WANDataDisconInitiated ||
                        SM.DisconPhase == ResourceManager.ExtState.WANVoiceDisconInitiated)
                    {
                        SM.DisconReason = DisconnectReason.UserAbort;
                    }
                    break;
                // A disconnect detected during an initiated disconnect is recorded as unexpected.
                case OpCode.UnexpDisconnectDetected:
                    if (SM.DisconPhase == ResourceManager.ExtState.WANDataDisconInitiated ||
                        SM.DisconPhase == ResourceManager.ExtState.WANVoiceDisconInitiated)
                    {
                        SM.DisconReason = DisconnectReason.Unexpected;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion 

        #region MWanSdk callback handlers

        /// <summary>
        /// processes the Initializing event from the wwan event listener
        /// </summary>
        internal void Initializing(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                // A stale event leaves PowerChangeSeen untouched.
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                LG.Log(System.Diagnostics.TraceLevel.Info, "======== Initializing");
                // Clears PowerChangeSeen so that power changes are tracked afresh from this start
                // of initialisation.
                PowerChangeSeen = false;
            }
        }

        /// <summary>
        /// processes the CardDetect event from the wwan event listener
        /// </summary>
        internal void CardDetected(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.CardDetectedEventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                LG.Log(System.Diagnostics.TraceLevel.Info, "======== CardDetected");

                // These three flags are set on each detection that passes IsOutdated, before any
                // early return below, so they hold even when the handler stops at the
                // DataCardMayDisconnect check.
                this.unlockAtStartup = true;
                this.ignorePuk2Request = true;
                SFNTimeoutActive = true;

                // A wrong SDK state is only logged; the handler carries on regardless.
                if (WSDK.State != SdkState.Running)
                {
                    LG.Log(System.Diagnostics.TraceLevel.Error, "WanSdkState should be Running");
                }


                // Roaming type starts at None on each detection; DeviceInfoReady sets it again
                // from the home operator ID.
                RM.WanServData.InternationalRoaming = ImsiType.None;


                // Set before any early return, so CardDetected is recorded even when the handler
                // stops further down.
                callbacks |= CallbackState.CardDetected;

                // PowerChangeSeen survives only through the DataCardMayDisconnect and
                // DataCardMayConnect states; in every other state a detection clears it.
                if(RM.WanConState != State.DataCardMayDisconnect && RM.WanConState != State.DataCardMayConnect)
                {
                    PowerChangeSeen = false;
                }

                // In DataCardMayDisconnect with no current device, or one whose ComPort is empty,
                // the handler stops here: CardUnstable is not set, no search runs and the state
                // stays DataCardMayDisconnect.
                if (RM.WanConState == State.DataCardMayDisconnect)
                {
                    if (CurDev == null || CurDev.ComPort == string.Empty)
                    {
                        return;
                    }
                }

                callbacks |= CallbackState.CardUnstable;

                // Runs for every detection that gets past the DataCardMayDisconnect check, whether
                // or not a device is already known.
                EnableExtendedErrorMessages();

                // SearchForDevices(false) may set CurDev, which is why the next test reads CurDev
                // again instead of using an else branch.
                if (null == CurDev)
                {
                    this.SearchForDevices(false);
                }

                if (null != CurDev)
                {
                    // Only a known device moves the state to CardDetect and invalidates the stored
                    // operator and service selection; with an unknown device RM.WanConState stays
                    // as it was.
                    RM.WanConState = State.CardDetect;
                    DevSettings.OpServSel.Invalidate();
                    LG.Log(System.Diagnostics.TraceLevel.Info, "CardDetected: a known Wan device was found");
                }
                else
                {
                    LG.Log(System.Diagnostics.TraceLevel.Info, "CardDetected: an unknown Wan device was found.  CurDev remains null.");
                }
            }
        }

        /// <summary>
        /// processes the CardLocked event from the wwan event listener
        /// </summary>
        internal void CardLocked(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            // Records the locked state, makes sure the current device is the up-to-date one,
            // updates its freshness and IMSI marker, and then asks GetSimStatus about the SIM.
            using (Tracer t = new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }

                    // The PIN/PUK status is refreshed only on the first lock event since the
                    // CardLocked bit was last cleared; repeated lock events skip it. The bit is
                    // cleared by CardUnlocked, and callbacks is reset by Disabled, CardNotDetected
                    // and DeviceDeselectedCleanup.
                    if ((this.callbacks & CallbackState.CardLocked) == 0)
                    {
                        this.UpdatePinPukStatus();
                    }

                    // Setting CardLocked and clearing CardUnlocked together keeps the two bits
                    // from being set at once after this handler.
                    callbacks |= CallbackState.CardLocked;
                    callbacks &= ~CallbackState.CardUnlocked;

                    bool baseEstablish;
                    // When EstablishCurrentDevice returns true the handler stops and GetSimStatus
                    // is not called for this event; when it returns false the handler continues,
                    // and CurDev may still be null.
                    if (null == CurDev)
                    {
                        baseEstablish = this.EstablishCurrentDevice(null);
                        if (baseEstablish)
                        {
                            return;
                        }
                    }

                    if(null != CurDev)
                    {
                        // A preferred device that differs from the current one triggers the same
                        // re-establish step, with the same early return on true.
                        if (null != PrefDev && CurDev != PrefDev)
                        {
                            LG.Log(System.Diagnostics.TraceLevel.Info, "Current device is out of date");
                            baseEstablish = this.EstablishCurrentDevice(null);
                            if (baseEstablish)
                            {
                                return;
                            }
                        }

                        // SavePin is kept only on the lock event that first marks a fresh card.
                        // Example: first lock with IsFresh true keeps SavePin and sets IsFresh
                        // false; the next lock finds IsFresh false and clears SavePin.
                        if (!CurDev.IsFresh)
                        {
                            LG.Log(System.Diagnostics.TraceLevel.Info, "Reset SavePin flag; card is not fresh.");
                            CurDev.SavePin = false;
                        }
     
                        LG.Log(System.Diagnostics.TraceLevel.Info, "Mark card as not fresh.");


                        CurDev.IsFresh = false;

                        // An empty LastIMSI becomes "-", so it is no longer empty; DeviceInfoReady
                        // overwrites it with DI.Imsi whenever that is non-empty.
                        if (CurDev.LastIMSI == string.Empty)
                        {
                            CurDev.LastIMSI = "-";
                        }

                    }

                    // Runs even when CurDev is still null, as long as neither re-establish call
                    // returned true.
                    this.GetSimStatus(e.WanEvent);
                }
                catch (Exception x)
                {
                    // Exceptions are logged and swallowed, so the event source does not see a
                    // failure.
                    LG.Log(System.Diagnostics.TraceLevel.Error, x, "CardLocked");
                }
            }
        }

        /// <summary>
        /// processes the CardNotDetected event from the wwan event listener
        /// </summary>
        internal void CardNotDetected(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }

                    LG.Log(System.Diagnostics.TraceLevel.Info, "======== CardNotDetected: ");

                    // Records whether a connection was cut by the card going away, so that
                    // MWan.FakeDisconnected can be raised only after the device references below
                    // have been cleared.
                    bool fakeDisconnect = false;

                    if (WSDK.State != SdkState.Running)
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Error, "WanSdkState should be Running");
                    }

					// 'fakeDisconnect = true' should be before setting the state in case if event notification is happening
					if ((RM.WanConState == State.Connecting) 
					|| (RM.WanConState == State.Reconnecting)
					|| (RM.WanConState == State.Connected)
					|| (RM.WanConState == State.Disconnecting))
					{
						// Connection end is reported with reason Unexpected before
						// RM.SetWanConState runs, because that call overwrites the state this test
						// reads.
						SM.DisconReason = DisconnectReason.Unexpected;
						SM.GetConnectionCall().ReportConnectionEnd();
						fakeDisconnect = true;
					}

                    // Every later test in this handler reads RM.WanConState as left by
                    // SetWanConState with CardNotDetected, not the state the card had before it
                    // was removed.
                    StopAutomaticSFNTimeout();
                    RM.SetWanConState(ResourceManager.ExtState.CardNotDetected);

                    // First-start path: no first device recorded, a current device, and a
                    // hardware-disabled state. The card is marked not fresh with its IMSI cleared
                    // and re-established; only a true result ends the handler, otherwise it
                    // continues to the full clear below without entering the next branch.
                    if ((null == FirstDev) && (null != CurDev) && (RM.WanConState == State.HardwareDisabled))
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Info, "HardwareDisabled and no first device set (first-time startup).\tMark card as not fresh and reselect.");
                        CurDev.IsFresh = false;
                        CurDev.LastIMSI = string.Empty;
                        bool baseEstablish = this.EstablishCurrentDevice(null);
                        if (baseEstablish)
                        {
                            return;
                        }

                    }
                    else if ((RM.WanConState == State.HardwareDisabled) || (RM.WanConState == State.VoiceModeDisabled) || ((CurDev != null) && CurDev.ActivityStatus == ActivityMode.Offline) || RM.WanConState == State.DataCardMayDisconnect)
                    {
                        // For disabled hardware or voice mode, an offline device, or
                        // DataCardMayDisconnect, only the callback bits are reset; CurDev, CurSim
                        // and both settings objects are kept for when the card returns.
                        this.callbacks = CallbackState.None;
                        return;
                    }

                    // IsCurrent is cleared on the stored objects before the references are
                    // dropped, so the device and SIM records no longer show as current.
                    if (CurDev != null)
                    {
                        CurDev.IsCurrent = false;
                    }
                    if (CurSim != null)
                    {
                        CurSim.IsCurrent = false;
                    }
                    CurDev = null;
                    CurSim = null;
                    DevSettings = null;
                    this.SimSettings = null;
                    this.callbacks = CallbackState.None;		// go back to the normal thing, since there is nothing else being handled 

                    // Raised only after the device and SIM references are null, so handlers of the
                    // fake disconnect see no current device.
                    if(fakeDisconnect)
                    {

                        MWan.FakeDisconnected(true);
                    }
                    this.UpdateWansShowoffs(false, true);
                    
                    // CardChanged is queued and permitted operations are reported as changed
                    // (false) after the clear, so consumers read the emptied state.
                    RM.AddWanEventType(EventType.CardChanged);

                    CS.OnPermittedWwanOperationsChanged(false);
                }
                catch (Exception x)
                {
                    // Unlike the other handlers in this region, the exception is rethrown after
                    // logging and reaches whoever raised CardNotDetected.
                    LG.Log(System.Diagnostics.TraceLevel.Error, x, "CardNotDetected");
                    throw;
                }

            }
        }

        /// <summary>
        /// Runs on the m event with no IsOutdated check. It calls SM.Remove, resets every callback
        /// bit, queues CardChanged and reports permitted operations changed; CurDev, CurSim and the
        /// settings objects are left as they are.
        /// </summary>
        internal void DeviceDeselectedCleanup(object sender, CsEventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                SM.Remove();
                this.callbacks = CallbackState.None;
                RM.AddWanEventType(EventType.CardChanged);

                CS.OnPermittedWwanOperationsChanged(false);

            }
        }

        /// <summary>
        /// processes the CardUnlocked event from the wwan event listener
        /// </summary>
        internal void CardUnlocked(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.FakeableWanEventArgs e)
        {
            // Starts the timing for the first available-network query, clears stored PpStat data,
            // marks the device not fresh, and asks GetSimStatus with a SIM activation check
            // requested.
            using (Tracer t = new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }

                    LG.Log(System.Diagnostics.TraceLevel.Info, "======== CardUnlocked");
                    // Tick count and wall-clock time are both taken at unlock and stored together
                    // with the cleared flag, so each of the three fields starts over from this
                    // moment.
                    this.tickCountFirstQueryAvailableNetworkAllowed = Utilities.TickCount;
                    this.timeFirstQueryAvailableNetworkAllowed = DateTime.Now;
                    this.isFirstQueryAvailableNetworkAllowed = false;

                    // The PpStat collection is cleared on every unlock, whether or not a device is
                    // known.
                    MisaliaSettings.Profile.Sims.PpStat.Clear();
                    if (CurDev != null)
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Info, "Mark card as not fresh.");
                        CurDev.IsFresh = false;
                        if (CurDev.LastIMSI == string.Empty)
                        {
                            CurDev.LastIMSI = "-";
                        }
                    }

                    // Set before GetSimStatus so that the check is pending when the SIM status is
                    // handled.
                    this.requireSimActivationCheck = true;
                    this.GetSimStatus(e.WanEvent);

                    // Resets networkAvailableEvent to 0 on each unlock.
                    networkAvailableEvent = 0;

                    // Clears CardLocked, so the next CardLocked event refreshes PIN/PUK status
                    // again.
                    callbacks &= ~CallbackState.CardLocked;
                }
                catch (Exception x)
                {
                    LG.Log(System.Diagnostics.TraceLevel.Error, x, "CardUnlocked");
                }

            }
        }

        /// <summary>
        /// Copies the data DI has gathered into CurDev and, when an IMSI is present, selects or
        /// creates the SIM record. It also detects a change of home operator, sets the roaming type
        /// and service preferences, and saves the device. A null CurDev is logged and nothing is
        /// updated.
        /// </summary>
        private void DeviceInfoReady(object sender, CsEventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }

                    LG.Log(System.Diagnostics.TraceLevel.Info, "======== DeviceInfoReady: ");

                    if (null == CurDev)
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Error, "DeviceInfoReady: CurDev is null");
                        return;
                    }

                    // DI.DeviceDriver is used as the name only when none is set; an existing name
                    // is kept.
                    if (string.IsNullOrEmpty(CurDev.Name))
                    {
                        CurDev.Name = DI.DeviceDriver;
                    }

					// IsOpcoChanged sees the raw string before "0" is turned into empty. Example:
					// HomeOprId 0 gives "0" to IsOpcoChanged, then homeOperatrorID becomes empty,
					// so the operator-change block and the India roaming test are skipped.
					string homeOperatrorID = DI.HomeOprId.ToString();
					bool isOpcoChanged = EnvironmentData.GetInstance().Opco.IsOpcoChanged(homeOperatrorID);

					if (homeOperatrorID == "0")
					{
						homeOperatrorID = string.Empty;
					}

					MobileConnectProfile profile = MisaliaSettings.Profile;
					// Looked up by modem model; a null result leaves connectivity and device type
					// untouched further down.
					Galrotro.SettingsManager.DeviceIdentification devIdent = Settings.GetSettings.GetIdentificationEntryByModel(DI.ModemModel);
					// With no IMSI, CurSim keeps whatever value it already had and no SIM fields
					// are updated.
					if (string.IsNullOrEmpty(DI.Imsi))
					{
						LG.Log(System.Diagnostics.TraceLevel.Info, "IMSI is empty or zero.  IMSI sub-ranges won't be detected.");					
					}
					else
					{
						// An IMSI not yet in the profile adds a new SIM record with its ICCID and
						// corrected operator ID, and the device's preferred connection is reset to
						// the operator profile's default.
						CurSim = profile.Sims[DI.Imsi];
						if (CurSim == null)
						{
							string OpcoId = CorrectLongerOpCos(homeOperatrorID, DI.Imsi);
																
							CurSim = profile.Sims.Add(DI.Imsi, DI.IccId, OpcoId);
							CurDev.PreferredConnection = OpcoSettings.Profile.Misc.PreferredConnection;
						}

						// The selected SIM is flagged current, its IMSI becomes the device's last
						// IMSI, and the profile's current SIM is marked verified.
						CurSim.IsCurrent = true;
						CurDev.LastIMSI = DI.Imsi;
						profile.Sims.CurrentIsVerified = true;

						// ICCID is filled in only when the stored record has none.
						if (string.IsNullOrEmpty(CurSim.IccId))
						{
							CurSim.IccId = DI.IccId;
						}

						// HomeOpId is rewritten when it is missing, or when a non-empty home
						// operator ID comes with an operator change. Example: a stored ID with
						// homeOperatrorID empty is kept as it is.
						if ((string.IsNullOrEmpty(CurSim.HomeOpId)) || (!string.IsNullOrEmpty(homeOperatrorID) &&  isOpcoChanged == true))
						{
							CurSim.HomeOpId = CorrectLongerOpCos(homeOperatrorID, DI.Imsi);

						}

						// SimSettings must be set when an IMSI is present; a null value throws
						// into the catch below and the remaining device fields are not updated.
						CurSim.SimSecurity = SimSettings.SimSecurity;
						LG.Log(System.Diagnostics.TraceLevel.Info, "SIM SELECTION: {0}", CurSim.ToString());
					}

					// InitializeServiceModules receives the Changed flag, which is then cleared,
					// so the next call starts from false unless the operator-change block sets it
					// again.
					MisaliaSettings.InitializeServiceModules(profile.Sims.Changed);
					if (profile.Sims.Changed)
					{
						profile.Sims.Changed = false;
					}

					if (!string.IsNullOrEmpty(homeOperatrorID) )
					{
						// On an operator change an active, connecting or reconnecting session is
						// disconnected with reason OpcoSwitch and a fake disconnect is raised.
						// Sims.Changed is set after InitializeServiceModules has already run, so
						// it takes effect on the next DeviceInfoReady.
						if (isOpcoChanged == true)
						{
							LG.Log(System.Diagnostics.TraceLevel.Info, "DeviceInfoReady: OPCO change (VF_PLMN={0}) detected, OPCO={1}",
								EnvironmentData.GetInstance().Opco.VF_PLMN, homeOperatrorID);

							if (this.RM.WanConState == State.Connected 
							|| this.RM.WanConState == State.Connecting 
							|| this.RM.WanConState == State.Reconnecting)
							{
								ConnectionCall activeSessionCall = SM.GetSession().Call;

								activeSessionCall.Disconnect(DisconnectReason.OpcoSwitch);
								MWan.FakeDisconnected(true);
							}

							profile.Sims.Changed = true;
							profile.Sims.PpStat.Clear();

							RM.AddWanEventType(EventType.OpcoChanged);
						}
					}

					// True only when DI reports exactly the Ndis62 interface type.
					CurDev.IsNdis62 = (QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WWanInterface.Ndis62 == DI.WWanInterfaceType);

					// Each of these fields is copied only when DI has a non-empty value; an empty
					// value keeps what CurDev already holds.
					if (!string.IsNullOrEmpty(DI.ModemRevision))
					{
						CurDev.FirmwareVersion = DI.ModemRevision;
					}

					if (!string.IsNullOrEmpty(DI.Imei))
					{
						CurDev.IMEI = DI.Imei;
					}
					if (!string.IsNullOrEmpty(DI.Manufacturer))
					{
						CurDev.Manufacturer = DI.Manufacturer;
					}
					if (!string.IsNullOrEmpty(DI.ModemModel))
					{
						CurDev.Model = (DI.ModemModel);
					}
					if (!string.IsNullOrEmpty(DI.DriverVersion))
					{
						CurDev.DriverVersion = DI.DriverVersion;
					}

					// An Imode model forces Imode connectivity and WCDMA type. A non-Imode model
					// whose device is still WCDMA takes its connectivity from the identification
					// entry and becomes UMTS; other device types are left alone.
					if (null != devIdent)
					{
						if (devIdent.ConnectivityType == ConnectivityType.Imode)
						{
							CurDev.Connectivity = ConnectivityType.Imode;
							CurDev.Type = DeviceType.WCDMA;
						}
						else if (CurDev.Type == DeviceType.WCDMA)
						{
							// reset drive to UMTS
							CurDev.Connectivity = devIdent.ConnectivityType;
							CurDev.Type = DeviceType.UMTS;
						}
					}

					// Stays false unless IsOpcoIndia's out argument sets it; the call is skipped
					// when homeOperatrorID is empty, and the else branch then sets None.
					bool isInternationRoamingSupported = false;

					// Example: an India operator whose out flag is true, on a model ImsiSwitcher
					// supports, gives India_Indian_SIM; the same operator with the flag false
					// gives India_International_SIM; any other case gives None.
					if (!string.IsNullOrEmpty(homeOperatrorID) && Opcos.IsIndiaOpco(homeOperatrorID, out isInternationRoamingSupported) && ImsiSwitcher.CardSupported(CurDev.Model))
					{
						if (isInternationRoamingSupported)
						{
							RM.WanServData.InternationalRoaming = ImsiType.India_Indian_SIM;
						}
						else
						{
							RM.WanServData.InternationalRoaming = ImsiType.India_International_SIM;
						}
					}
					else
					{
						RM.WanServData.InternationalRoaming = ImsiType.None;
					}

					LG.Log(System.Diagnostics.TraceLevel.Verbose, "DeviceInfoReady: FriendlyName={0}{1}FW={2}, ComPort={3}, InternationalRoaming={4}",
						CurDev.Name, Environment.NewLine, DI.ModemRevision, CurDev.ComPort, RM.WanServData.InternationalRoaming.ToString());
					
					// Written only after every CurDev field above has been updated, so the stored
					// device carries the new values.
					RegistryData.WriteLastRecentlyUsedDevice(CurDev);

					callbacks |= CallbackState.DeviceInfoReady;

					LG.Log(System.Diagnostics.TraceLevel.Verbose, "DeviceInfoReady: AddingWanDevice is {0}", AddingWanDevice.ToString());

					RM.AddWanEventType(EventType.CardChanged);
					
					// Supported connection preferences are taken from the operator and service
					// selection only while still zero.
					if ((int)CurDev.SuppConnPrefs == 0)
					{

						CurDev.SuppConnPrefs = DevSettings.OpServSel.GetSuppServSelPrefs();
					}

					// SetServSelPref works on a copy passed by ref; only when it returns true is
					// the adjusted value stored back and CardChanged added to EventState.
					PreferredWanConnection cp = CurDev.PreferredConnection;
					if (DevSettings.OpServSel.SetServSelPref(ref cp))
					{
						CurDev.PreferredConnection = cp;
						RM.WanEventData.EventState |= EventType.CardChanged;
					}

					// The preferred service comes from cp after any adjustment. The user
					// connection profile is loaded from the data store only when the device is not
					// inherited-connected and an operator has been selected.
					QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.ServiceType sp = OpServSelection.PreferredService(cp);
					if (!CurDev.IsInheritedConnected && EnvironmentData.GetInstance().Opco.IsOpcoSelected())
					{
						DevSettings.UsrConnProf.SetFromDataStore(sp);
					}

					LG.Log(System.Diagnostics.TraceLevel.Verbose, "DeviceInfoReady: At the end of DeviceInfoReady.");
				}
				catch (Exception x)
				{
					// Exceptions are logged and swallowed, leaving any fields already set in
					// place.
					LG.Log(System.Diagnostics.TraceLevel.Error, x, "DeviceInfoReady");
				}
			}
		}

        /// <summary>
        /// processes the Disabled event from the wwan event listener
        /// </summary>
        internal void Disabled(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    if (IsOutdated(e.TickCount))
                    {
                        return;
                    }

                    LG.Log(System.Diagnostics.TraceLevel.Info, "======== Disabled: ");

                    // The two steps leave callbacks holding only WanSdkDisabled; every earlier
                    // card bit is dropped.
                    callbacks = CallbackState.None;

                    callbacks |= CallbackState.WanSdkDisabled;

                    Session sessionD = SM.GetSession();
                    // Only a data session waiting in CancelDisconnect is moved to Inactive;
                    // sessions in any other state are left unchanged.
                    if (sessionD.SState == SessionState.CancelDisconnect)
                    {
                        sessionD.SState = SessionState.Inactive;
                        LG.Log(System.Diagnostics.TraceLevel.Verbose, "Disabled DATA SessionState is now Inactive.");
                    }
                }
                catch (Exception x)
                {
                    // Exceptions are logged and not rethrown.
                    LG.Log(System.Diagnostics.TraceLevel.Error, x, "Disabled");
                }
            }
        }
        #endregion
    }
}
