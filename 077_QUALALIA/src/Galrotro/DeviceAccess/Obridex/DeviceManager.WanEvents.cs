/*
 * Reacts to wireless WAN modem events for the device manager. It turns device details, network
 * availability, lost service, a missing SIM, operator lists and PPP status into updates of the
 * current device and SIM records, the callbacks flag set, the connection state held in RM and the
 * data session state. Every handler whose event data carries a tick count first passes it to
 * IsOutdated and returns at once when that is true. Most handlers also wrap their work in a try
 * that logs exceptions through LG and a finally that disposes a Tracer. Several one-shot handlers
 * share one pattern: an Add method subscribes the handler to an MWan event and subscribes a
 * matching Remove to MWan.CardNotDetected and q, and that Remove unsubscribes all three. CurDev
 * and CurSim are set by DeviceInfoReady, cleared by NoSimDetected and read by NetworkAvailable.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using QUALALIA.ConnectionServices.InterfaceWrapper;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Contracts.Managers;
using Galrotro.Vpn;
using Galrotro.Data;
using Galrotro.SettingsManager;
using Galrotro.ReportingManager;
using Galrotro.LogEngine;
namespace Galrotro.DeviceAccess.Obridex
{
    internal partial class DeviceManager      // Here is where the WAN events are handled
    {
        /// <summary>
        /// Fills CurDev and CurSim from DI once modem details are ready. It names the device, finds
        /// or adds the SIM by IMSI, drops an active call when the home operator changed, and copies
        /// every non-empty DI field onto the device. It then picks the LTE or WAN type, sets the
        /// international roaming mode and the preferred connection, and saves the device to the
        /// registry.
        /// </summary>
        private void DeviceInfoReady(object sender, TickCountEventArgs e) // event handler for modem info
        {
            // The Tracer is created before the try so the finally block can dispose it on every
            // exit path, including the early returns.
            Tracer tracer = new Tracer();
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                LG.Log(TraceLevel.Info, "======== DeviceInfoReady: " );
                if (CurDev == null)
                {
                    LG.Log(TraceLevel.Error, "DeviceInfoReady: CurDev is null");
                    return;
                }
                if (String.IsNullOrEmpty(CurDev.Name))
                {
                    CurDev.Name = DI.DeviceDriver;
                }
                string hopIdShort = DI.HomeOprId.ToString();
                // opcoChanged is computed from the raw string before "0" is turned into empty. A
                // HomeOprId of 0 still reaches IsOpcoChanged as "0", while every later check sees
                // an empty id and skips the operator change block and the India test.
                bool opcoChanged = EnvironmentData.GetInstance().Opco.IsOpcoChanged(hopIdShort);
                // From here on an empty string stands for an unknown home operator.
                if (hopIdShort == "0")
                {
                    hopIdShort = String.Empty;
                }
                MobileConnectProfile bag = MisaliaSettings.Profile;
                // The settings entry is looked up by modem model and may be null; in that case the
                // LTE/WAN block below leaves the device type unchanged.
                DeviceIdentification deviceInfoDetails = Settings.GetSettings.GetIdentificationEntryByModel(DI.ModemModel);

                if (String.IsNullOrEmpty(DI.Imsi))
                {
                    LG.Log(TraceLevel.Info, "IMSI is empty or zero.  IMSI sub-ranges won't be detected.");
                }
                else
                {
                    // A null result from the Sims lookup marks a SIM not seen before. It is added
                    // with the IMSI, the ICCID and an operator id corrected against the IMSI, and
                    // only in this case is the device's preferred connection reset to the operator
                    // profile's default.
                    CurSim = bag.Sims[DI.Imsi];
                    if (CurSim == null)
                    {
                        String opcoDetected = ObraTo.OpcoIdCorrector.CorrectLongerOpCos(hopIdShort, DI.Imsi);
                        CurSim = bag.Sims.Add(DI.Imsi, DI.IccId, opcoDetected);
                        CurDev.PreferredConnection = OpcoSettings.Profile.Misc.PreferredConnection;
                    }
                    // Marking the SIM current, remembering its IMSI on the device and setting
                    // CurrentIsVerified happen for both new and known SIMs.
                    CurSim.IsCurrent = true;
                    CurDev.LastIMSI = DI.Imsi;
                    bag.Sims.CurrentIsVerified = true;
                    // An ICCID already stored is kept; DI only fills a blank one.
                    if (String.IsNullOrEmpty(CurSim.IccId))
                    {
                        CurSim.IccId = DI.IccId;
                    }
                    // HomeOpId is rewritten when it is blank, or when a non-empty home id arrives
                    // and IsOpcoChanged reported true. Example: with a stored id, a new non-empty
                    // id and opcoChanged false, the stored id is kept. With a blank stored id it
                    // is set from the corrector even when the home id is empty.
                    if (String.IsNullOrEmpty(CurSim.HomeOpId) || (!String.IsNullOrEmpty(hopIdShort) && opcoChanged != false) )
                    {
                        CurSim.HomeOpId = ObraTo.OpcoIdCorrector.CorrectLongerOpCos(hopIdShort, DI.Imsi);
                    }

                    CurSim.SimSecurity = SimSettings.SimSecurity;
                    LG.Log(TraceLevel.Info, "SIM SELECTION: {0}", CurSim);
                }

                // Service modules are told whether the SIM list changed, and then the flag is
                // cleared. The operator change block below can set it again after this call, so a
                // later DeviceInfoReady passes true unless other code clears it first.
                MisaliaSettings.InitializeServiceModules(bag.Sims.Changed);
                if (bag.Sims.Changed)
                {
                    bag.Sims.Changed = false;
                }

                //
                // A*OPCO change (SimChange) is to be determined here and now, prior to any other action!
                // It is critical that this shortcut is taken, otherwise this
                // implementation could cause an unwanted OPCO related SIM redirection action!
                //
                if (!String.IsNullOrEmpty(hopIdShort))
                {
                    if (opcoChanged)
                    {
                        LG.Log(TraceLevel.Info, "DeviceInfoReady: OPCO change (VF_PLMN={0}) detected, OPCO={1}",
                               EnvironmentData.GetInstance().Opco.VF_PLMN, hopIdShort);
                        // Only the Connected, Connecting and PppConnected states end the call,
                        // with the SimChange reason, followed by MWan.FakeDisconnected(true). In
                        // other states nothing is disconnected, but Changed is still set and
                        // PpStat cleared.
                        if ((RM.WanConState == State.Connected) ||
                            (RM.WanConState == State.Connecting) ||
                            (RM.WanConState == State.PppConnected))
                        {
                            ConnectionCall call = SessionManager.GetInstance().GetSession().Call;
                            call.Disconnect(DisconnectReason.SimChange);
                            MWan.FakeDisconnected(true);
                        }
                        // This flag is set after InitializeServiceModules has already run above,
                        // so the current run does not reinitialise modules for the operator
                        // change.
                        bag.Sims.Changed = true;
                        // Profiles List (Erstania proved PP list clearing is required).
                        bag.Sims.PpStat.Clear();
                    }
                }

                // Get new modem/device information
                CurDev.IsNdis62 = (DI.WWanInterfaceType == WWanInterface.Ndis62);
                // Each device field is overwritten only by a non-empty DI value, so a field the
                // modem does not report keeps its last stored value.
                if (!String.IsNullOrEmpty(DI.ModemRevision))
                {
                    CurDev.FirmwareVersion = DI.ModemRevision;
                }
                if (!String.IsNullOrEmpty(DI.Imei))
                {
                    CurDev.IMEI = DI.Imei;
                }
                if (!String.IsNullOrEmpty(DI.Manufacturer))
                {
                    CurDev.Manufacturer = DI.Manufacturer;
                }
                if (!string.IsNullOrEmpty(DI.ModemModel))
                {
                    CurDev.Model = DI.ModemModel;
                }
                if (!string.IsNullOrEmpty(DI.DriverVersion))
                {
                    CurDev.DriverVersion = DI.DriverVersion;
                }
                if (deviceInfoDetails != null)
                {
                    // An LTE entry forces both connectivity and type to LTE. A non-LTE entry only
                    // changes a device currently typed LTE, demoting it to Wan with the entry's
                    // connectivity. A device not typed LTE is left as it was.
                    if (deviceInfoDetails.ConnectivityType == ConnectivityType.LTE)
                    {
                        CurDev.Connectivity = ConnectivityType.LTE;
                        CurDev.Type = DeviceType.LTE;
                    }
                    else
                    {
                        if (CurDev.Type == DeviceType.LTE)
                        {
                            // Could this occur?  (A card starting up in a 3G state, later changing to LTE...)
                            CurDev.Connectivity = deviceInfoDetails.ConnectivityType;
                            CurDev.Type = DeviceType.Wan;
                        }
                    }
                }

                // Update the RM.RoamingValue which controls services
                bool indiaOp;
                // The India branch needs all three conditions: a non-empty home id, IsIndiaOpco
                // returning true, and a model ImsiSwitcher supports. indiaOp then picks
                // ForceIndiaOp or IndiaSubRanged. Example: an empty home id short-circuits before
                // IsIndiaOpco is called, so the mode becomes Other.
                if (!String.IsNullOrEmpty(hopIdShort) && Opcos.IsIndiaOpco(hopIdShort, out indiaOp) && ImsiSwitcher.CardSupported(CurDev.Model))
                {
                    // India.  Set the RoamingValue value accordingly
                    if (indiaOp)
                    {
                        // Card is hardcoded to India operator so relax outbound service controls to allow email/browsing, etc.
                        RM.WanServData.InternationalRoaming = ImsiType.ForceIndiaOp;
                    }
                    else
                    {
                        // Card is operating in International Roaming mode, so ...
                        RM.WanServData.InternationalRoaming = ImsiType.IndiaSubRanged;
                    }
                }
                else
                {
                    RM.WanServData.InternationalRoaming = ImsiType.Other;
                }
                LG.Log(TraceLevel.Verbose, "DeviceInfoReady: FriendlyName={0}{1}FW={2}, ComPort={3}, InternationalRoaming={4}",
                                            CurDev.Name, Environment.NewLine, DI.ModemRevision, CurDev.ComPort,
                                            RM.WanServData.InternationalRoaming);
                // The device is written to the registry, and DeviceInfoReady added to callbacks,
                // only when the steps above finished without an exception or an early return.
                RegistryData.WriteLastRecentlyUsedDevice(CurDev);
                callbacks |= CallbackState.DeviceInfoReady;
                LG.Log(TraceLevel.Verbose, "DeviceInfoReady: AddingWanDevice is {0}", AddingWanDevice);
                // DevPreset is added as an event type on every completed run; the EventState bit
                // further down is set only when the preference changed.
                RM.AddWanEventType(EventType.DevPreset);
                // Supported connection preferences are fetched only while they are still None, so
                // a value already set is never replaced here.
                if (CurDev.SuppConnPrefs == ConnType.None)
                {
                    CurDev.SuppConnPrefs = DevSettings.OpServSel.GetSuppServSelPrefs();
                }
                PreferredWanConnection preferredCon = CurDev.PreferredConnection;
                // SetServSelPref works on a local copy passed by ref and returns true when it
                // altered it; only then is the new preference written back to CurDev.
                bool updatePreferred = DevSettings.OpServSel.SetServSelPref(ref preferredCon);
                if (updatePreferred)
                {
                    CurDev.PreferredConnection = preferredCon;
                    RM.WanEventData.EventState |= EventType.DevPreset;
                }
                // The preferred service is derived from the local copy, which matches CurDev
                // whether or not the write-back happened.
                ServiceType preferred = OpServSelection.PreferredService(preferredCon);
                // The stored user connection profile is loaded only when IsInheritedConnected is
                // false and IsOpcoSelected returns true.
                if (!CurDev.IsInheritedConnected && EnvironmentData.GetInstance().Opco.IsOpcoSelected())
                {
                    DevSettings.UsrConnProf.SetFromDataStore(preferred);
                }
                LG.Log(TraceLevel.Verbose, "DeviceInfoReady: At the end of DeviceInfoReady.");
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "DeviceInfoReady");
            }
            finally
            {
                // Modem3Gi is added in finally, so it is recorded for outdated events, for the
                // null-device return and after an exception too.
                RM.AddWanEventType(EventType.Modem3Gi);
                tracer.Dispose();
            }
        }

        internal void Disabled(object sender, WanEventArgs e) // MWan.Disabled event handler
        {
            Tracer tracer = new Tracer();
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                LG.Log(TraceLevel.Info, "======== Disabled: " );

                // Assigning None before OR-ing in WanSdkDisabled wipes every other callback flag,
                // such as NetworkAvailable, leaving only WanSdkDisabled set.
                callbacks = CallbackState.None;
                callbacks |= CallbackState.WanSdkDisabled;
                Session sess = SM.GetSession();

                // A session waiting in CancelDisconnect is moved to Inactive, and any other
                // session state is left alone. NetworkAvailable and NoService repeat this step.
                if (sess.SState == SessionState.CancelDisconnect)
                {
                    sess.SState = SessionState.Inactive;
                    LG.Log(TraceLevel.Verbose, "Disabled DATA SessionState is now Inactive.");
                }
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "Disabled");
            }
            finally
            {
                tracer.Dispose();
            }
        }

        internal void NetworkAvailable(object sender, NetworkAvailableEventArgs e) // MWan.NetworkAvailable event handler            
        {
            Tracer tracer = new Tracer();
            bool roaming = e.Roaming;
            ServiceType rat = e.ServiceType;
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                // The counter counts NetworkAvailable events. The initialisation block below runs
                // only when it equals 1, and every later event goes to the session and
                // connection-state handling instead.
                networkAvailableEvent++;        // NAe needs to happen more than once
                LG.Log(TraceLevel.Info, "======== NetworkAvailable: ({0}): roaming={1}, rat={2}", networkAvailableEvent, roaming, rat);
                // NoService and WwanOpActionFailed are cleared and both availability flags set
                // before the CurDev check, so they change even when no device is current.
                callbacks &= ~(CallbackState.NoService | CallbackState.WwanOpActionFailed);
                callbacks |= CallbackState.NetworkAvailable;
                callbacks |= CallbackState.FirstNetworkAvailableRecd;
                // RSSI is refreshed before the null device check, so it is updated even when the
                // handler then returns for lack of a device.
                RM.UpdateRssiManual(((MWanImplementation)MWan).GetRssi());
                if (CurDev == null)
                {
                    LG.Log(TraceLevel.Error, "No current device at Network Available");
                    return;
                }
                // A SIM known from DeviceInfoReady but without an ICCID gets one from DI here.
                if (CurSim != null &&
                    String.IsNullOrEmpty(CurSim.IccId))
                {
                    CurSim.IccId = DI.IccId;
                }
                RM.WanServData.Roaming = roaming;
                RM.WanServData.Bearer = ServiceType2ConnectionType(rat);
                LG.Log(TraceLevel.Verbose, "NetworkAvailable: Type={0}", RM.WanServData.Bearer);
                // get the carrier id
                int cId = (int)DI.CarrierId;
                // Carrier id polling does one 100 ms wait, then up to 13 more reads 500 ms apart
                // (i from 0 through 12). This blocks the handler's thread for up to 100 + 13 × 500
                // = 6600 ms. A value still 0 after that is stored as the operator id anyway.
                if (cId == 0)
                {
                    // Guess we didn't give it enough time to find out the carrier id
                    Thread.Sleep(100);
                    cId = (int)DI.CarrierId;
                }
                if (cId == 0)
                {
                    // As a last resort, loop around for a few seconds until we get the carrier id
                    for (int i = 0; i <= 12; ++i)
                    {
                        Thread.Sleep(500);
                        cId = (int)DI.CarrierId;
                        if (cId != 0)
                        {
                            break;
                        }
                    }
                }
                RM.CurrentNetwork.OperatorID = cId;
                RM.UpdateCurrentCarrierName(cId);

                // Detect the beginning of a new reconnection cycle.  Bump some counters and initialize others.
                if (networkAvailableEvent == 1)
                {
                    // On some networks the Operator info has to requested.  By default the SDK will do this
                    // for the device.  That has been removed and it is instead requested from here.
                    //
                    DI.SendUssdForOwnNumber();

                    // Fire an event here, for Operator-Network reporting initialization
                    s.Invoke(EventArgs.Empty);

                    // On the first event the connection state moves to NetworkAvailable only when
                    // no WAN device is being added.
                    if (AddingWanDevice == AddingState.None)
                    {
                        LG.Log(TraceLevel.Info, "NetworkAvailable: not AddingWanDevice.");
                        RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
                        LG.Log(TraceLevel.Verbose, "NetworkAvailable: ConState={0}", RM.WanConState);
                    }

                    LG.Log(TraceLevel.Verbose, "NetworkAvailable: Call MWan_GetOperatorSelectionMode");
                    OperatorSelection os = ((MWanImplementation)MWan).GetOperatorSelectionMode();
                    LG.Log(TraceLevel.Verbose, "NetworkAvailable: Returned from MWan_GetOperatorSelectionMode: OS={0}", os);
                    
                    // An inherited connection goes straight to MWanConnect; otherwise ConnectDone
                    // is added only if the selection mode query did not return Error.
                    if (CurDev.IsInheritedConnected)
                    {
                        MWanConnect();
                    }
                    else if (os != OperatorSelection.Error)
                    {
                        RM.AddWanEventType(EventType.ConnectDone);

                        // The flag makes the network-available report a one-off. The first pass
                        // sets the flag and adds the report with the stored time and the duration
                        // measured from the stored tick count to now. Later passes skip it while
                        // the flag stays true.
                        if(!isFirstQueryAvailableNetworksAllowed)
                        {
                            isFirstQueryAvailableNetworksAllowed = true;
                            // create network available reporting notification and inform all listeners
                            ReportingNotifications.AddNetworkAvailable(timeFirstQueryAvailableNetworksAllowed, Utilities.Duration100Millisecond(tickCountFirstQueryAvailableNetworksAllowed,Galrotro.Base.Contracts.TickProvider.GetTickCount()));
                        }
                    }
                    Galrotro.DataAccessor.Customization.Publisher.Publish( Hotspot.ConnectionProgressNetwork,
                                              DI.CarrierName,DI.CarrierName);
                    // The first event returns here, so it never reaches the session state step or
                    // the Disconnecting check below.
                    return;
                }
                Session ss = SM.GetSession();
                if (ss.SState == SessionState.CancelDisconnect)
                {
                    ss.SState = SessionState.Inactive;
                    LG.Log(TraceLevel.Info, "DATA SessionState is now Inactive.");
                }
                // A later event arriving while disconnecting logs any reason other than Normal and
                // resets it to Normal before FakeDisconnected(true) is called. The state is then
                // not set to NetworkAvailable.
                if (RM.WanConState == State.Disconnecting)
                {
                    // Race condition took place here, let this be handled as a Disconnected event
                    LG.Log(TraceLevel.Info, "ConState was Disconnecting, when NetworkAvailable was received.  Handle as Disconnected.");
                    if (ss.Call.GetDisconReason() != DisconnectReason.Normal)
                    {
                        LG.Log(TraceLevel.Error, "NetworkAvailable: DisconReason={0}", ss.Call.GetDisconReason());
                        ss.Call.UpdateDisconReason( DisconnectReason.Normal);
                    }
                    MWan.FakeDisconnected(true);
                    return;
                }
                // While the available-network list is being viewed the state is left alone;
                // OperatorInfoReady restores PreviousState when the list arrives.
                if (!RM.ViewingAvailableMobile)
                {
                    RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
                }
                LG.Log(TraceLevel.Verbose, "NetworkAvailable: ConState={0}", RM.WanConState);
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "NetworkAvailable");
            }
            finally
            {
                tracer.Dispose();
            }
        }

        //
        // Fixes Eris PRD-188, U5000 FN: UKReskin-2.30, 2.31
        //
        internal void NetworkAvailableAutoReconnectAdd()
        {
            // C# events keep duplicate subscriptions, so calling this twice without a Remove in
            // between subscribes twice, and one Remove undoes only one.
            MWan.NetworkAvailable   += NetworkAvailableAutoReconnect;
            MWan.CardNotDetected += NetworkAvailableAutoReconnectRemove;
            q += NetworkAvailableAutoReconnectRemove;
        }

        /// <summary>
        /// Adapter with the (object, EventArgs) shape that CardNotDetected and q need; it ignores
        /// its arguments.
        /// </summary>
        internal void NetworkAvailableAutoReconnectRemove(object sender, EventArgs e)
        {
            NetworkAvailableAutoReconnectRemove();
        }

        internal void NetworkAvailableAutoReconnectRemove()
        {
            // Removing a delegate that is not subscribed leaves the event unchanged, so this may
            // run more than once.
            MWan.NetworkAvailable  -= NetworkAvailableAutoReconnect;
            MWan.CardNotDetected   -= NetworkAvailableAutoReconnectRemove;
            q                      -= NetworkAvailableAutoReconnectRemove;
        }

        /// <summary>
        /// Makes one automatic reconnect attempt on the next NetworkAvailable after
        /// NetworkAvailableAutoReconnectAdd.
        /// </summary>
        internal void NetworkAvailableAutoReconnect(object sender, NetworkAvailableEventArgs e)
        {
            Tracer tracer=new Tracer();
            bool roaming = e.Roaming;
            ServiceType rat = e.ServiceType;
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                LG.Log(TraceLevel.Info, "======== NetworkAvailableAutoReconnect: roaming={0}; ServiceType={1}", roaming, rat);
                LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: Removing NetworkAvailableAutoReconnect callback handler.");
                // The handler unsubscribes before connecting, so only the first NetworkAvailable
                // after an Add triggers a reconnect, even if Connect raises further events.
                NetworkAvailableAutoReconnectRemove();
                callbacks &= ~(CallbackState.AutoReconnectFailed);
                LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: Callbacks is {0}", callbacks);
                // The WAN error is reset to Success right before Connect, so an earlier failure
                // does not stay recorded for the new attempt.
                LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: About to call MWan_Connect for an automatic reconnect attempt...");
                ((MWanImplementation)MWan).SetWanError(ErrorCode.Success, String.Empty);
                ((MWanImplementation)MWan).Connect();		// Automatically retry an Auto-Reconnect, this time Network Available			
                LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect:Returned from MWan_Connect");
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "NetworkAvailableAutoReconnect");
            }
            finally
            {
                tracer.Dispose();
            }
        }

        // Reconnect in case of network error such as notAttached3G
        // Note: Network Available event arrives before Connect returns (just fyi).
        //       Next issue associated with SDK, by time Connect returns Disconnected event arrives,
        //       reconnect flag gets reset!?
        internal void NetworkAvailableMakeAConnectAdd()
        {
            MWan.NetworkAvailable   += NetworkAvailableMakeAConnect;
            MWan.CardNotDetected   += NetworkAvailableMakeAConnectRemove;
            q += NetworkAvailableMakeAConnectRemove;
        }


        internal void NetworkAvailableMakeAConnectRemove(object sender, EventArgs e)
        {
            NetworkAvailableMakeAConnectRemove();
        }


        internal void NetworkAvailableMakeAConnectRemove()
        {
            MWan.NetworkAvailable  -= NetworkAvailableMakeAConnect;
            MWan.CardNotDetected   -= NetworkAvailableMakeAConnectRemove;
            q                      -= NetworkAvailableMakeAConnectRemove;
        }

        /// <summary>
        /// Works like the auto-reconnect handler but for a manual reconnect, and counts each
        /// attempt in SM.failedConnectionAttempts.
        /// </summary>
        internal void NetworkAvailableMakeAConnect(object sender, NetworkAvailableEventArgs e)
        {
            Tracer tracer = new Tracer();
            bool roaming = e.Roaming;
            ServiceType rat = e.ServiceType;

            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                // Remove callback right away so that this is only one spin thru
                NetworkAvailableMakeAConnectRemove();
                // Because removal came first, the late-disconnect return below also uses up the
                // subscription. The networkAvailableEvent counter is only logged here, never
                // changed.
                LG.Log(TraceLevel.Info, "======== NetworkAvailableMakeAConnect: ({0}): roaming={1}, rat={2}", networkAvailableEvent, roaming, rat);
                ConnectionCall call = SessionManager.GetInstance().GetConnectionCall();
                // Disconnecting or Suspending with a Normal reason is treated as a late
                // disconnect: FakeDisconnected(true) is called and no reconnect is made. With any
                // other reason, or in any other state, the reconnect goes ahead.
                if ((RM.WanConState == State.Disconnecting) ||
                    (RM.WanConState == State.Suspending))
                {
                    if (call.GetDisconReason() == DisconnectReason.Normal)
                    {       // handle as a late Disconnected event
                        LG.Log(TraceLevel.Info, "WanServData ConState was {0}", RM.WanConState);
                        MWan.FakeDisconnected(true);
                        return;
                    } 
                }
                callbacks &= ~(CallbackState.ManualReconnectFailed);
                RM.WanServData.Duration = 0;
                // The counter grows before Connect is called, so every attempt started here adds
                // one, whatever its outcome. The WAN duration is zeroed just before it.
                SM.failedConnectionAttempts++;

                ((MWanImplementation)MWan).SetWanError(ErrorCode.Success, String.Empty);
                ((MWanImplementation)MWan).Connect();	// Automatically retry a manual reconnect, this time Network Available
            }
            catch (Exception x)
            {
                // Unlike the other handlers, this one logs only the exception text, without the
                // handler name.
                LG.Log(TraceLevel.Error, x.ToString());
            }
            finally
            {
                tracer.Dispose();
            }
        }

        // automatic operator selection 
        internal void NetworkAvailableOpSelAdd()
        {
            MWan.NetworkAvailable   += NetworkAvailableOpSel;
            MWan.CardNotDetected   += NetworkAvailableOpSelRemove;
            q += NetworkAvailableOpSelRemove;
        }

        internal void NetworkAvailableOpSelRemove(object sender, EventArgs e)
        {
            NetworkAvailableOpSelRemove();
        }

        internal void NetworkAvailableOpSelRemove()
        {
            // When MWan is null only q is unsubscribed.
            if (MWan != null)
            {
                MWan.NetworkAvailable -= NetworkAvailableOpSel;
                MWan.CardNotDetected  -= NetworkAvailableOpSelRemove;
            }
            q                     -= NetworkAvailableOpSelRemove;
        }

        /// <summary>
        /// On each NetworkAvailable, checks whether the modem camped on the operator held in
        /// RM.SelectedNetwork.
        /// </summary>
        internal void NetworkAvailableOpSel(object sender, NetworkAvailableEventArgs e)
        {
            Tracer tracer = new Tracer(("roaming=" + e.Roaming + "; ServiceType=" + e.ServiceType));
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                // Any pending manual operator selection sync is cancelled before the comparison,
                // whatever its result.
                SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
                int currentOpId = (int)DI.CarrierId;
                RM.UpdateCurrentCarrierName(currentOpId);
                string currentOpIdShort;
                int intendedOp = RM.SelectedNetwork;
                // A SelectedNetwork of 0 skips normalisation and stays 0.
                if (intendedOp != 0)
                {
                    OpcoSettings.NormalizeOpcoId(intendedOp, out intendedOp, out currentOpIdShort);
                }
                // A zero carrier id or a match clears the selection and unsubscribes, while a
                // mismatch keeps the handler for the next event. Example: SelectedNetwork 0 with
                // carrier id 5 is a mismatch, so an error is logged and the handler stays
                // subscribed.
                if ((currentOpId == 0) || (currentOpId == intendedOp))
                {
                    LG.Log(TraceLevel.Verbose, "NetworkAvailableOpSel: Camped on correct network");
                    RM.SelectedNetwork = 0;
                    RM.CurrentNetwork.OperatorID = currentOpId;
                    NetworkAvailableOpSelRemove();
                }
                else
                {
                    LG.Log(TraceLevel.Error, "NetworkAvailableOpSel: CurrentNetwork (cId={0}!= SelectedNetwork={1}).", currentOpId, intendedOp);
                }
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "NetworkAvailableOpSel");
            }
            finally
            {
                tracer.Dispose();
            }
        }

        internal void NoService(object sender, WanEventArgs e) // MWan.NoService event handler
        {
            Tracer tracer = new Tracer();
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                LG.Log(TraceLevel.Info, "======== NoService: " );
                // The NetworkAvailable flag is swapped for NoService and the state forced to
                // NoNetwork, and then automatic operator selection is requested.
                callbacks &= ~(CallbackState.NetworkAvailable);
                callbacks |= CallbackState.NoService;

                RM.WanConState =  State.NoNetwork;

                LG.Log(TraceLevel.Verbose, "NoService: Not adding new device, Setting ConState to NoNetwork");
                DevSettings.OpServSel.SelectOperatorAutomatically();
                Session sess = SM.GetSession();
                if (sess.SState == SessionState.CancelDisconnect)
                {
                    sess.SState = SessionState.Inactive;
                    LG.Log(TraceLevel.Verbose, "NoService:DATA SessionState is now Inactive.");
                }
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "NoService");
            }
            finally
            {
                tracer.Dispose();
            }
        }

        internal void NoSimDetected(object sender, WanEventArgs e)           // MWan.NoSimDetected event handler
        {
            Tracer tracer = new Tracer();
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                LG.Log(TraceLevel.Info, "======== NoSimDetected: ");
                callbacks &= ~(CallbackState.NetworkAvailable | CallbackState.WwanOpActionFailed);
                // With no current device EstablishCurrentDevice is tried first; a true result ends
                // the handler without touching SIM state.
                if (CurDev == null)
                {
                    bool recognized = EstablishCurrentDevice(null);   // don't know the friendlyName.
                    if (recognized)
                    {
                        return;
                    }
                }

                // The device is marked not fresh and forgets its last IMSI, and the current SIM is
                // un-marked and dropped. A later DeviceInfoReady therefore looks the SIM up again
                // by IMSI.
                if (CurDev != null)
                {
                    LG.Log(TraceLevel.Info, "Mark card as not fresh.");
                    CurDev.IsFresh = false;
                    CurDev.LastIMSI = string.Empty;
                    if (CurSim != null)
                    {
                        CurSim.IsCurrent = false;
                    }
                    CurSim = null;
                }

                // With no device and a false first result, EstablishCurrentDevice runs a second
                // time here; only when this call is false is the SIM reported invalid.
                bool recognised = EstablishCurrentDevice(null);   // don't know the friendlyName.
                if (recognised)
                {
                    return;
                }

                RM.WanConState = State.InvalidSim;
                RM.AddWanEventType(EventType.InvalidSim);
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "NoSimDetected");
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Uses the same add/remove pattern, for the operator list event.
        /// </summary>
        internal void OperatorInfoReadyAdd()
        {
            MWan.OperatorInfoReady += OperatorInfoReady;
            MWan.CardNotDetected += OperatorInfoReadyRemove;
            q += OperatorInfoReadyRemove;
        }

        internal void OperatorInfoReadyRemove(object sender, EventArgs e)
        {
            OperatorInfoReadyRemove();
        }

        internal void OperatorInfoReadyRemove()
        {
            MWan.OperatorInfoReady -= OperatorInfoReady;
            MWan.CardNotDetected -= OperatorInfoReadyRemove;
            q -= OperatorInfoReadyRemove;
        }

        internal void OperatorInfoReady(object sender, OperatorInfoArrayEventArgs e)     // MWan.OperatorInfoReady event handler
        {
            MOperatorInfo[] opInfoArray = e.OpInfo;
            Tracer tracer = new Tracer();
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                LG.Log(TraceLevel.Info, "======== OperatorInfoReady: ");
                // The flag is set and the handler removed before anything is checked, so a list
                // arriving while none is being viewed is consumed and ignored.
                operatorInfoReceived = true;
                OperatorInfoReadyRemove();
                if (RM.ViewingAvailableMobile)
                {
                    // A null list triggers QueryAvailableNetworks(true) while viewing mode stays
                    // on. The handler is already unsubscribed, so a new list reaches this method
                    // only if it is added again.
                    if (opInfoArray == null)
                    {
                        LG.Log(TraceLevel.Info, "opInfoArray was null, try again to get operator info");
                        // Try getting the operator information again, it seems sometimes the first time we call
                        // get operator info, the driver returns nothing.
                        QueryAvailableNetworks(true);
                    }
                    else
                    {
                        // The viewing flag is cleared and the previous state restored before RM
                        // receives the list.
                        RM.ViewingAvailableMobile = false;
                        RM.WanConState = RM.PreviousState;
                        RM.HandleOperatorInfo(opInfoArray);
                    }
                }
                else
                {
                    LG.Log(TraceLevel.Verbose, "OperatorInfoReady: Not viewing available mobiles, so we will ignore the OperatorInfo");
                }
            }
            catch (Exception x)
            {
                LG.Log(TraceLevel.Error, x, "OperatorInfoReady");
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// This handler has no try/catch and no Tracer, so an exception here propagates to the code
        /// that raised the event.
        /// </summary>
        private void PPPStatus(Object sender, PPPStatusEventArgs e) // MWan.PPPStatus event handler
        {
            uint error =  e.Error;
            RasConnState rasStatus= e.RasStatus;
            if (IsOutdated(e.TickCount))
            {
                return;
            }
            LG.Log(TraceLevel.Info, "======== PPPStatus(cm): error={0}; rasStatus={1}", error, rasStatus);
            // On Connected, a reporting event is built from the current bearer, the roaming flag,
            // the carrier id as text, a zero byte count and the last LAC and cell id, and the
            // state becomes PppConnected. The error checks below still run afterwards.
            if (rasStatus == RasConnState.Connected)
            // Better do this here than react to the Rasman PPP status code of WrnConnected.
            {
                ulong bytesSentOrReceived = 0;  // Not used for cellular methods of /missing measurement (SessionManager.GetInstance().GetSession().Connection.Origin)
                ConnectionEstablishedEventArgs eventData = new ConnectionEstablishedEventArgs(e.TickCount, RM.WanServData.Bearer, RM.WanServData.Roaming, DI.CarrierId.ToString(), bytesSentOrReceived, sLastLAC, sLastCellId);
                ReportingNotifications.NotifyAboutPppConnectionEstablished(eventData);
                RM.WanConState =  State.PppConnected;
            }
            // Error 631 gets special handling only on Ndis62 interfaces or models "R201" and
            // "r201". There the stored PPP error becomes 0 and the reason Normal, and the return
            // skips the generic path. A 631 from any other model takes the generic path.
            if (error == 631 && (DI.WWanInterfaceType == WWanInterface.Ndis62 || DI.ModemModel.CompareTo("R201") == 0 ||DI.ModemModel.CompareTo("r201") == 0 ))
            {
                // We observed cases where the no network error on the R201 modem comes in as E631 as
                // opposed to what NetCommWrapper returns for DataConnected in the NDIS 6.2 mode.  This
                // code detects this and classifies it appropriately as a no network available error
                SM.GetSession().Call.PppError = 0;
                SM.GetSession().Call.UpdateDisconReason(DisconnectReason.Normal); 
                return;
            }
            else if (error != (uint)ErrorCode.Success)
            {
                CS.OnPermittedWwanOperationsChanged(true);
            }
            // Every error not caught by the special case above, including Success, is stored as
            // the call's PppError.
            SM.GetSession().Call.PppError = error;
        }
    }
}
