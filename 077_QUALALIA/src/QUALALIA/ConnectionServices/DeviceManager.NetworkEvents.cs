using System;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.DeviceAccess.Internals;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.SettingsManager;
using Galrotro.Common;
using Galrotro.WwanWrapper;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

using Galrotro.TrafficOptimiser;
using ConnectionState = Galrotro.Data.State;

namespace QUALALIA.ConnectionServices
{
    public partial class DeviceManager
    {
        #region Device Adding

        /// <summary>
        /// Handle the Network Available event by querying device info
        /// and updating the current var curDev.
        /// This will handle both a vendor specific initial connection, or
        /// if not vendor specific, then MWan_Connect will be called
        /// when the AdditionalDevices dialog is clicked.
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">not used, but returned from MWan wrapper</param>
        internal void NetworkAvailable(object sender, NetworkAvailableEventArgs e)
        {
            Tracer t = new Tracer();

            try
            {
                bool roaming = e.Roaming;
                ServiceType serviceType = e.ServiceType;

                // Events stamped before the current device state are dropped before any counter or
                // flag changes, so a stale NetworkAvailable cannot bump networkAvailableEvent and
                // be mistaken for the first one.
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                networkAvailableEvent++;
                LG.Log(TraceLevel.Info, "======== NetworkAvailable: ({0}): roaming={1}, rat={2}", networkAvailableEvent.ToString(), roaming.ToString(), serviceType.ToString());
                
                // NoCallback and NoService are cleared together before NetworkAvailable is set, so
                // the flags never say both "no service" and "network available" at once.
                callbacks &= (~(CallbackState.NoCallback | CallbackState.NoService));
                callbacks |= CallbackState.NetworkAvailable;
                callbacks |= CallbackState.FirstNetworkAvailableRecd;

                // RSSI is refreshed before the CurDev null check, so the signal reading is updated
                // even when the handler returns early for lack of a device.
                RM.UpdateRssiManual(MWan.GetRssi());

                StopAutomaticSFNTimeout();

                if (CurDev == null)
                {
                    LG.Log(TraceLevel.Error, "No current device at Network Available");
                    return;
                }

                // The ICCID is only filled in when it is null or empty, so a value already held
                // for this SIM is never overwritten here.
                if (CurSim != null&&string.IsNullOrEmpty(CurSim.IccId))
                    CurSim.IccId = DI.IccId;
                RM.WanServData.Roaming = roaming;
                RM.WanServData.Bearer = ServiceType2ConnectionType(serviceType);

                LG.Log(TraceLevel.Verbose, "NetworkAvailable: Type={0}", RM.WanServData.Bearer.ToString());
                
                int carrierId = (int)DI.CarrierId;
                RM.CurrentNetwork.OperatorID = carrierId;
                RM.UpdateCurrentCarrierName(carrierId);

                
                // The first-event branch runs once per instance, because the counter only grows
                // and is compared to exactly 1. Every later event falls through to the session
                // handling below instead.
                if (networkAvailableEvent == 1)
                {
                    // This is the first attempt by the Sierra Manager to
                    // query device information.  From this point onwards
                    // until the end of this session, other components must
                    // call SierraDevice for device information (to ensure that
                    // we don't compete with ourselves in a race condition)

                    DI.SendUssdForOwnNumber();

                    //SendUssdCommandUltracard:
                    if (OpcoSettings.Profile.HasUltraCard)
                        UC.SendUssdCommand(USSD.UltraCardCmd,
                            OpcoSettings.Profile.UltraCard.Status);

                    //  We are starting up
                    if (AddingWanDevice == AddingState.NotAdding)
                    {
                        // Wan has already been added, so update
                        // ResourceManager, which will subsequently fire
                        // OnConStateChanged so that the TrayApp
                        // knows to display any additional devices that
                        // were not fully added at startup.
                        LG.Log(TraceLevel.Info, "NetworkAvailable: not AddingWanDevice.");
                        RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
                        LG.Log(TraceLevel.Verbose, "NetworkAvailable: ConState={0}", RM.WanConState.ToString());

                    }
                    // Send the QueryAvailableNetworks command,
                    // which will cause the Operator Info to be displayed
                    LG.Log(TraceLevel.Verbose, "NetworkAvailable: Call MWan_GetOperatorSelectionMode");
                    OperatorSelection os = MWan.GetOperatorSelectionMode();
                    LG.Log(TraceLevel.Verbose, "NetworkAvailable: Returned from MWan_GetOperatorSelectionMode: OS={0}", os.ToString());
                    
                    // An inherited connection goes straight to connect, and operator selection
                    // mode is then ignored. When the mode is NotSupported and there is no
                    // inherited connection, neither branch runs.
                    if( CurDev.IsInheritedConnected)
                    {
                        MWanConnect();
                    }
                    else if (os != OperatorSelection.NotSupported)
                    {
                        RM.AddWanEventType(EventType.Data);
                        // The flag makes the first-availability duration be recorded once only.
                        // The entry pairs the stored start time with the elapsed time since the
                        // stored tick count, measured in 100 ms units.
                        if (!isFirstQueryAvailableNetworkAllowed)
                        {
                            isFirstQueryAvailableNetworkAllowed = true;
                            Galrotro.ReportingManager.ReportingManager.ReportingSettings.ReportingUsage.NetworkAvailables
                                .Add(timeFirstQueryAvailableNetworkAllowed, Utilities.Duration100Millisecond(tickCountFirstQueryAvailableNetworkAllowed, Utilities.TickCount));
                        }
                    }

                    Customization.Publisher.Publish(Hotspot.AvailableMobile,
                        DI.CarrierName, (object)DI.CarrierName);

                    //{end of first-connect behaviour}
                    return;
                }// if (networkAvailableEvent == 1)


                // We have already been through network available once or more

                // Handle the event differently according to same session or is a new session

                Session s = SM.GetSession();
                
                // A pending cancel-disconnect is dropped to Inactive, because the network has
                // returned before the disconnect finished.
                if (s.SState == SessionState.CancelDisconnect)
                {
                    s.SState = SessionState.Inactive;

                    LG.Log(TraceLevel.Info, "DATA SessionState is now Inactive.");

                }


                // If a disconnect was under way, the event is turned into a faked Disconnected
                // with reason Bearer. It returns without setting NetworkAvailable, so the
                // disconnect path decides the next state.
                if (RM.WanConState == ConnectionState.Disconnecting)
                {

                    LG.Log(TraceLevel.Info, "ConState was Disconnecting, when NetworkAvailable was received.  Handle as Disconnected.");

                    // inConnectionCall class prefers to get its DisconnectReason from ActivationState
                    if (s.Call.GetDisconReason() != DisconnectReason.Bearer)
                    {
                        LG.Log(TraceLevel.Error, "MAIMAI NetworkAvailable: {0}", s.Call.GetDisconReason().ToString());
                        s.Call.UpdateDisconReason(DisconnectReason.Bearer);
                    }

                    MWan.FakeDisconnected(true);
                    return;
                }
                else if (!(RM.ViewingAvailableMobile))
                {

                    RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
                    LG.Log(TraceLevel.Verbose, "NetworkAvailable: ConState was set to NotConnected");

                }
                LG.Log(TraceLevel.Verbose, "NetworkAvailable: ConState is {0}", RM.WanConState.ToString());

                
            }
            catch (System.Exception ex)
            {
                LG.Log(TraceLevel.Error, ex, "NetworkAvailable");
            }
            finally
            {
                t.Dispose();
            }
            
        }

        /// <summary>
        /// Add NetworkAvailableAutoReconnec as a event handler.
        /// </summary>
        internal void NetworkAvailableAutoReconnectAdd()
        {
            // The handler also comes off when the card is not detected or m fires, so one pending
            // reconnect cannot outlive the device it was meant for.
            MWan.NetworkAvailable += NetworkAvailableAutoReconnect;
            MWan.CardNotDetected += NetworkAvailableAutoReconnectRemove; // XUW0101794 - Card not detected should cancel the operation
            m += NetworkAvailableAutoReconnectRemove;
        }

        /// <summary>
        /// Remove NetworkAvailableAutoReconnect as an event handler.
        /// </summary>
        internal void NetworkAvailableAutoReconnectRemove(object sender, EventArgs e)
        {
            NetworkAvailableAutoReconnectRemove();
        }

        /// <summary>
        /// Remove NetworkAvailableAutoReconnect as an event handler.
        /// </summary>
        internal void NetworkAvailableAutoReconnectRemove()
        {
            // Removal mirrors the three subscriptions in the Add method; the two must stay in step
            // or a handler is left attached.
            MWan.NetworkAvailable -= NetworkAvailableAutoReconnect;
            MWan.CardNotDetected -= NetworkAvailableAutoReconnectRemove; // XUW0101794 - Card not detected should cancel the operation
            m -= NetworkAvailableAutoReconnectRemove;
        }
        
        /// <summary>
        /// Handler for NetworkAvailable event.  
        /// 
        /// Part of the strategy to increase the robustness of anomaly where
        /// 
        ///  - QUALALIA doesn't connect on logon
        ///  - SFN is not selectable
        ///  - user has to extract the laptop battery/remove device/insert device for QUALALIA to connect
        /// 
        /// This strategy can be summarised thus:
        /// 
        /// FOR i = 1 until n DO
        ///     CardNotDetected callback?  Do no more.
        ///     NetworkAvailable callback? 
        ///         Restore configuration state
        ///         Clear Pending Operations
        ///         Perform Operation                
        ///         IF SUCCESS Exit
        ///         ELSE (Remain in loop, to retry)
        ///     ELSE
        ///         IF not specially configured,
        ///             do nothing
        ///         ELSE
        ///             pulse the WAN Device
        ///         END IF
        ///     END IF
        /// END FOR
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">event arguments</param>
        internal void NetworkAvailableAutoReconnect(object sender, NetworkAvailableEventArgs e)
        {
            Tracer t = new Tracer();

            try
            {
                bool roaming = e.Roaming;
                ServiceType serviceType = e.ServiceType;

                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                LG.Log(TraceLevel.Info, "======== NetworkAvailableAutoReconnect: roaming={0}; ServiceType={1}", roaming.ToString(), serviceType.ToString());

                LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: Removing NetworkAvailableAutoReconnect callback handler.");
                // The handler detaches itself before connecting, so it runs at most once per Add,
                // even if another NetworkAvailable arrives during Connect.
                NetworkAvailableAutoReconnectRemove();

                callbacks &= ~CallbackState.NetworkAvailableAutoReconnect; // It's implicit

                LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: Callbacks is {0}", callbacks.ToString());


                LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect: About to call MWan_Connect for an automatic reconnect attempt...");
                if (ObraTo.TO != null)
                {
                    // TO is optional; the pre-connect step is skipped when it has not been
                    // created.
                    ObraTo.TO.PreConnect();
                }
                // The WAN error is reset to UnknownOperation before Connect, so a failure reported
                // afterwards cannot be confused with an earlier error.
                MWan.SetWanError(ErrorCode.UnknownOperation, "");
                MWan.Connect();
                LG.Log(TraceLevel.Verbose, "NetworkAvailableAutoReconnect:Returned from MWan_Connect");
            }
            catch (System.Exception ex)
            {
                LG.Log(TraceLevel.Error, ex, "NetworkAvailableAutoReconnect");
            }
            finally
            {
                t.Dispose();
            }
        }

        #endregion

        #region AUTO RECONNECT
        /// <summary>
        /// Add NetworkAvailableMakeAConnec as a event handler.
        /// </summary>
        internal void NetworkAvailableMakeAConnectAdd()
        {
            MWan.NetworkAvailable += NetworkAvailableMakeAConnect;
            MWan.CardNotDetected += NetworkAvailableMakeAConnectRemove; // XUW0101794 - Card not detected should cancel the operation
            m += NetworkAvailableMakeAConnectRemove;
        }

        /// <summary>
        /// Remove NetworkAvailableMakeAConnect as an event handler.
        /// </summary>
        internal void NetworkAvailableMakeAConnectRemove(object sender, EventArgs e)
        {
            NetworkAvailableMakeAConnectRemove();
        }

        /// <summary>
        /// Remove NetworkAvailableMakeAConnect as an event handler.
        /// </summary>
        internal void NetworkAvailableMakeAConnectRemove()
        {
            MWan.NetworkAvailable -= NetworkAvailableMakeAConnect;
            MWan.CardNotDetected -= NetworkAvailableMakeAConnectRemove; // XUW0101794 - Card not detected should cancel the operation
            m -= NetworkAvailableMakeAConnectRemove;
        }

        /// <summary>
        /// Handler for NetworkAvailable event.
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">event arguments</param>
        internal void NetworkAvailableMakeAConnect(object sender, NetworkAvailableEventArgs e)
        {
            Tracer t = new Tracer();
            try
            {
                bool roaming = e.Roaming;
                ServiceType serviceType = e.ServiceType;

                if (IsOutdated(e.TickCount))
                {
                    return;
                }
                // The handler detaches right after the outdated check and before anything that can
                // throw, so an exception further down never leaves it attached.
                NetworkAvailableMakeAConnectRemove();
                LG.Log(TraceLevel.Info, "======== NetworkAvailableMakeAConnect: ({0}): roaming={1}, rat={2}", networkAvailableEvent.ToString(), roaming.ToString(), serviceType.ToString());

                ConnectionCall conCall = SM.GetConnectionCall();
                
                

                //****Get State at Entry 
                if (RM.WanConState == ConnectionState.Disconnecting || RM.WanConState == ConnectionState.Connecting)
                {
                    if (conCall.GetDisconReason() == DisconnectReason.Bearer)
                    {
                        LG.Log(TraceLevel.Info, "WanServData ConState was {0}", RM.WanConState.ToString());
                        MWan.FakeDisconnected(true);
                        return;
                    }
                }
                callbacks &= ~CallbackState.NetworkAvailableMakeAConnect; // It's implicit

                // Duration is zeroed and the failed-attempt count raised before Connect, so the
                // attempt counts as failed until a later success changes it.
                RM.WanServData.Duration = 0;
                SM.failedConnectionAttempts++;

                if (ObraTo.TO != null)
                {
                    ObraTo.TO.PreConnect();
                }
                MWan.SetWanError(ErrorCode.UnknownOperation, "");
                MWan.Connect();
            }
            catch (System.Exception ex)
            {
                LG.Log(TraceLevel.Error, ex.ToString());
            }
            finally
            {
                t.Dispose();
            }
        }
        #endregion

        #region AUTO OPERATOR SELECTION
        /// <summary>
        /// Add NetworkAvailableOpSel as a event handler.
        /// </summary>
        internal void NetworkAvailableOpSelAdd()
        {
            MWan.NetworkAvailable += NetworkAvailableOpSel;
            MWan.CardNotDetected += NetworkAvailableOpSelRemove; // XUW0101794 - Card not detected should cancel the operation
            m += NetworkAvailableOpSelRemove;
        }

        /// <summary>
        /// Remove NetworkAvailableOpSel as an event handler.
        /// </summary>
        internal void NetworkAvailableOpSelRemove(object sender, System.EventArgs e)
        {
            NetworkAvailableOpSelRemove();
        }

        /// <summary>
        /// Remove NetworkAvailableOpSel as an event handler.
        /// </summary>
        internal void NetworkAvailableOpSelRemove()
        {
            
            // Unlike the other Remove methods, this one checks MWan for null, so it can run after
            // the wrapper has gone. The m subscription is still removed.
            if (MWan != null)
            {
                MWan.NetworkAvailable -= NetworkAvailableOpSel;
                MWan.CardNotDetected -= NetworkAvailableOpSelRemove; // XUW0101794 - Card not detected should cancel the operation
            }
            m -= NetworkAvailableOpSelRemove;
        }

        /// <summary>
        /// Handler for NetworkAvailable event.  
        /// 
        /// This function will unconditionally force the NetworkAvailable call, since if
        /// Operator Selection mode is manual, at this point we have changed to Automatic,
        /// which will result in a registration change, hence the network available event. 
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">event arguments</param>
        internal void NetworkAvailableOpSel(object sender, NetworkAvailableEventArgs e)
        {
            bool roaming = e.Roaming;
            ServiceType serviceType = e.ServiceType;
            Tracer t = new Tracer("roaming=" + roaming.ToString() + "; ServiceType=" + serviceType.ToString());
            try
            {
                
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                
                // A pending manual-select sync is cancelled, since registration has now changed.
                SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);


                int carrierId = (int)DI.CarrierId;
                RM.UpdateCurrentCarrierName(carrierId);

                // SelectedNetwork holds the full extended id, or 0 when nothing is selected. Only
                // a non-zero value is normalised to the bare opco id, because that is what
                // CarrierId is compared against.
                int selNetwOpcoIdOnly = RM.SelectedNetwork; // This will contain full extended operator id, e.g. 1601100 or 1604100, or may be 0.
                if (selNetwOpcoIdOnly != 0)
                {
                    string unused;
                    OpcoSettings.NormalizeOpcoId (selNetwOpcoIdOnly, out selNetwOpcoIdOnly, out unused); // this will make it e.g. 1101, i.e. just be opco Id.
                }
                
                // A carrier id of 0 counts as a match as well. Only on a match is the selection
                // cleared and the handler removed; on a mismatch it stays attached and waits for
                // the next registration.
                if (carrierId == 0 || carrierId == selNetwOpcoIdOnly)
                {
                   
                    LG.Log(TraceLevel.Verbose, "NetworkAvailableOpSel: Camped on correct network");

                    RM.SelectedNetwork = 0;
                    RM.CurrentNetwork.OperatorID = carrierId;
                    NetworkAvailableOpSelRemove();
                }
                else
                {
                    LG.Log(TraceLevel.Error, "NetworkAvailableOpSel: CurrentNetwork (cId={0}!= SelectedNetwork={1}).", carrierId.ToString(), selNetwOpcoIdOnly.ToString());
                }

            }
            catch (System.Exception ex)
            {
                LG.Log(TraceLevel.Error, ex, "NetworkAvailableOpSel");
            }
            finally
            {
                t.Dispose();
            }//end of event handler
        }




        #endregion


        /// <summary>
        /// Handle the NoService event.
        /// Only bother reacting to this if it occurs when AddingWanDevice at
        /// first start-up physical device.
        /// If so, switch to Automatic operator selection, and leave it to a
        /// NetworkAvailable event to retry sending QueryAvailableNetworks.
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">event arguments</param>
        internal void NoService(object sender, WanEventArgs e)
        {
            Tracer t = new Tracer();
            
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                LG.Log(TraceLevel.Info, "======== NoService: ");

                // NoService moves the state to Nonetwork and returns operator selection to
                // automatic, so a later NetworkAvailable can retry the operator query.
                callbacks &= ~CallbackState.ConnectOnStart; // It's implicit
                callbacks |= CallbackState.NoService;
                RM.WanConState = ConnectionState.Nonetwork;

                LG.Log(TraceLevel.Verbose, "NoService: Not adding new device, Setting ConState to NoNetwork");

                DevSettings.OpServSel.SelectOperatorAutomatically();

                Session s = SM.GetSession();

                if (s.SState == SessionState.CancelDisconnect)
                {
                    s.SState = SessionState.Inactive;
                    LG.Log(TraceLevel.Verbose, "NoService:DATA SessionState is now Inactive.");
                }

            }
            catch (System.Exception ex)
            {
                LG.Log(TraceLevel.Error, ex, "NoService");
            }
            finally
            {
                t.Dispose();
            }
        }





        /// <summary>
        /// Handle the NoSimDetected event.  Stop the SierraDevice polls.
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">event arguments</param>
        internal void NoSimDetected(object sender, WanEventArgs e)
        {
            Tracer t = new Tracer();
            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                LG.Log(TraceLevel.Info, "======== NoSimDetected: ");

                // Re-establishing the device is tried twice: first when there is no current
                // device, then again after the current device has been marked stale. A true result
                // means another device was taken up, so the NoSim state must not be set.
                callbacks &= ~CallbackState.ConnectOnStart; // It's implicit
                callbacks &= ~CallbackState.NoCallback; // It's implicit


                bool ok;
                if( CurDev == null )
                {
                    ok = EstablishCurrentDevice( null );
                    if (ok) // bail out immediately, if we are doing the right thing again
                        return;
                }
                

                if (CurDev != null)
                {
                    LG.Log(TraceLevel.Info, "Mark card as not fresh.");
 
                    // Clearing the fresh flag and the last IMSI, and releasing the SIM, forces
                    // EstablishCurrentDevice to treat the card as new rather than reuse its old
                    // SIM identity.
                    CurDev.IsFresh = false;
                    CurDev.LastIMSI = string.Empty;
                    if( CurSim != null )
                        CurSim.IsCurrent = false;
                    CurSim = null;
                }

                ok = EstablishCurrentDevice(null);
                if (ok) // bail out immediately, if we are doing the right thing again
                    return;


                // NoSim is only reached when no device could be established.
                RM.WanConState = ConnectionState.NoSim;
                RM.AddWanEventType(EventType.DeviceNotRecognized);
            }
            catch (System.Exception ex)
            {
                LG.Log(TraceLevel.Error, ex, "NoSimDetected");
            }
            finally
            {
                t.Dispose();
            }
        }

        /// <summary>
        /// Add OperatorInfoReady as a event handler.
        /// </summary>
        internal void OperatorInfoReadyAdd()
        {
            MWan.OperatorInfoReady += OperatorInfoReady;
            MWan.CardNotDetected += OperatorInfoReadyRemove; // XUW0101794 - Card not detected should cancel the operation
            m += OperatorInfoReadyRemove;
        }

        /// <summary>
        /// Remove OperatorInfoReady as an event handler.
        /// </summary>
        internal void OperatorInfoReadyRemove(object sender, System.EventArgs e)
        {
            OperatorInfoReadyRemove();
        }

        /// <summary>
        /// Remove OperatorInfoReady as an event handler.
        /// </summary>
        internal void OperatorInfoReadyRemove()
        {
            MWan.OperatorInfoReady -= OperatorInfoReady;
            MWan.CardNotDetected -= OperatorInfoReadyRemove; // XUW0101794 - Card not detected should cancel the operation
            m -= OperatorInfoReadyRemove;
        }

        /// <summary>
        /// Handle the OperatorInfoReady event by virtue of giving SessionManager
        /// the opInfoArray and asking it to publish into OperatorInfoCollection.
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">event arguments</param>
        internal void OperatorInfoReady(object sender, OperatorInfoArrayEventArgs e)    
        {
            MOperatorInfo[] opInfoArray = e.OpInfo;
            Tracer t = new Tracer();

            try
            {
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                LG.Log(TraceLevel.Info, "======== OperatorInfoReady: ");

                operatorInfoReceived = true;

                // The handler detaches before its null check, so a null array is followed by a
                // fresh QueryAvailableNetworks call, which is expected to subscribe again.
                OperatorInfoReadyRemove();

                // Operator lists that arrive when the list is not on show are dropped.
                // PreviousState is restored before the list is handed on, so the state leaves the
                // viewing mode.
                if (RM.ViewingAvailableMobile)
                {
                    if (opInfoArray == null)
                    {
                        LG.Log(TraceLevel.Info, "opInfoArray was null, try again to get operator info");
                        QueryAvailableNetworks(true);
                        return;
                    }
                    RM.ViewingAvailableMobile = false;
                    RM.WanConState = RM.PreviousState;
                    RM.HandleOperatorInfo(opInfoArray);
                }
                else
                {
                    LG.Log(TraceLevel.Verbose, "OperatorInfoReady: Not viewing available mobiles, so we will ignore the OperatorInfo");
                }
            }
            catch (System.Exception ex)
            {
                LG.Log(TraceLevel.Error, ex, "OperatorInfoReady");
            }
            finally
            {
                t.Dispose();
            }
        }

        /// <summary>
        /// Handle the Packet Switched Domain status event.  Used for reporting purpose now.  In the past a POTS bearer relied on it.
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">event arguments</param>
        private void PPPStatus(object sender, PPPStatusEventArgs e)                
        {
            uint error = e.Error;
            RasConnState rasStatus = e.RasStatus;
                
            if (IsOutdated(e.TickCount))
            {
                return;
            }

            LG.Log(TraceLevel.Info, "======== PPPStatus(cm): error={0}; rasStatus={1}", error.ToString(), rasStatus.ToString());
            
            if (rasStatus == RasConnState.Connected)
            {
                //DEFECT FIX - Screen changes after sometime of connecting
                StatisticData.ReportPPPConnected(e.TickCount, RM.WanServData.Bearer, RM.WanServData.Roaming, DI.CarrierId.ToString(), sLastLAC, sLastCellId);
                RM.WanConState = ConnectionState.Connected;

				CS.SendM3Event(QualaliaM3Event.Wan);

                // Record the PPP Connected time manually in the MAIKPI file.
                RegistryData.MaiKpi("$*$C05");

            }
            // For error 631 on an MBN interface the PPP error is cleared and the reason set to
            // Bearer. Returning early skips the permitted-operations refresh and keeps 631 from
            // being stored.
            if (error == 631 && DI.WWanInterfaceType == WWanInterface.Mbn)
            {
                SM.GetSession().Call.PppError = 0;
                SM.GetSession().Call.UpdateDisconReason(DisconnectReason.Bearer);
                return;
            }
           

                 
            // Any other non-zero error refreshes the permitted WWAN operations before the error is
            // stored on the call.
            if (error != 0)
            {
                
                CS.OnPermittedWwanOperationsChanged(true);
                
            }
            SM.GetSession().Call.PppError = error;

        }

      /// <summary>
        /// Handle the power change event.
        /// </summary>
        /// <param name="sender">object that initiated this event</param>
        /// <param name="e">event arguments</param>
        internal void DevicePowerChange(object sender, DevicePowerChangeEventArgs e)
        {
            WanDevPowerLevel powerLevel = e.NewLevel;
            Tracer t = new Tracer();
            
            try
            {
                
                if (IsOutdated(e.TickCount))
                {
                    return;
                }

                LG.Log(TraceLevel.Info, "======== DevicePowerChange: powerLevel={0}", powerLevel.ToString());

                // NotSupported power levels are ignored in full, with no state or flag change.
                if (powerLevel == WanDevPowerLevel.NotSupported) // This is the normal mode of operation for Sierra.
                {
                    return;
                }

                bool openRestricted = false;
                bool showoffWifiSwitched = false;
                bool ok;

                // See if we can switch back to the first device for a non existent device, 
                // e.g. inherited connected does not have the first device.
                //
                if (CurDev == null)
                {
                    // Without a current device, any power-down or absent level clears NoCallback
                    // before the device is looked up again, so the next device event is not
                    // suppressed.
                    if (powerLevel == WanDevPowerLevel.NotPresent
                        || powerLevel == WanDevPowerLevel.PlugAndPlay
                        || powerLevel == WanDevPowerLevel.Off
                        || powerLevel == WanDevPowerLevel.LowPower
                        || powerLevel == WanDevPowerLevel.Offline)
                    {
                        callbacks &= ~CallbackState.NoCallback;
                    }

                    ok = EstablishCurrentDevice(null);
                    if (ok) // If we discover that we think we can use a new device, just back out.
                        return;

                    if (CurDev == null)
                    {
						LG.Log(TraceLevel.Error, "Got power change callback, but device is unknown (CurDev == null).  Do nowt.");
                        return;
                    }
                }


				// The activity status is read before any handling, so the Showoff checks further
				// down see the value as it was on entry.
				ActivityMode activityStatus = curDev.ActivityStatus;



                // The order of the branches matters: Enabling and Disabling are checked before the
                // Managed-card cases, so a device being switched by the user is never moved to
                // OpenRestrictedDevice.
                if (RM.WanConState == ConnectionState.EnablingDevice)
                {
                    if (powerLevel == WanDevPowerLevel.On)
                    {
                        LG.Log(TraceLevel.Info, "Enable Mobile Device was successful, Power level has been set to {0}.", powerLevel.ToString());
                        RM.WanConState = ConnectionState.NotConnected;

                        if (GiveFeedbackOnPowerChange)
                        {
                            RM.AddException(new QualaliaException(MessageID.EnableSuccess));
                        }

                        if( (CurDev == null) || (CurDev.ComPort == string.Empty)  )
                        {
                            //this will search for devices but not disable the card ports
                            SearchForDevices(false);
                        }
                    }
                    else
                    {
                        LG.Log(TraceLevel.Error, "Error when turning power on: new power level is {0}.", powerLevel.ToString());
                        RM.AddException(new QualaliaException(MessageID.EnableFail));
                    }

                    // Feedback is a one-shot; it is cleared after each enable result, whether it
                    // worked or failed.
                    GiveFeedbackOnPowerChange = false;
                }
                else if (RM.WanConState == ConnectionState.DisablingDevice)
                {
                    // Any of these four levels counts as a successful disable, so nothing is done;
                    // every other level is reported as a failure.
                    if (powerLevel == WanDevPowerLevel.PlugAndPlay
                        || powerLevel == WanDevPowerLevel.Off
                        || powerLevel == WanDevPowerLevel.LowPower
                        || powerLevel == WanDevPowerLevel.Offline)
                    {
                    }
                    else
                    {
                        LG.Log(TraceLevel.Error, "Error when turning power off: new power level is {0}.", powerLevel.ToString());
                        RM.AddException(new QualaliaException(MessageID.DisableFail));
                        GiveFeedbackOnPowerChange = false;

                    }
                }
                else if (RM.WanConState == ConnectionState.OpenRestrictedDevice &&
                         powerLevel == WanDevPowerLevel.On)
                {
                    // If just turned on
                    GetSimStatus(MWanEvent.OpenPort);
                    if (curDev.IsShowoff == TFU.Yes)
                    {
                        openRestricted = true;
                    }
                }
                else if (curDev.Connectivity == ConnectivityType.Managed &&
                            RM.WanConState == ConnectionState.OpenRestrictedDevice &&
                            powerLevel == WanDevPowerLevel.PlugAndPlay)
                {
                    /// Here we have an open restricter card that has failed to turn otherwise, and we don't know how
                    /// it happened - either way, if we haven't added a wan and we are succesfully in our first event and
                    /// we are a managed card, go ahead and try to enable the card, and return.
                    /// 
                    EnableCurrentWanDev(powerLevel);
                }
                else if (curDev.Connectivity == ConnectivityType.Managed &&
                         RM.WanConState != ConnectionState.OpenRestrictedDevice)
                {
                    if (powerLevel == WanDevPowerLevel.Off || 
                        powerLevel == WanDevPowerLevel.NotPresent)
                    {
                        // A Managed card that goes Off or NotPresent outside the restricted state
                        // moves into it, and the Showoff Wi-Fi result is captured for the update
                        // at the end.
                        StopAutomaticSFNTimeout();
                            RM.WanConState = ConnectionState.OpenRestrictedDevice;
                            //IFE ticket 451
                            WasShowoffPoweredOff(powerLevel, activityStatus, out showoffWifiSwitched);
                        
                    }
                }




                if (powerLevel == WanDevPowerLevel.NotPresent)
                {
                    callbacks &= ~CallbackState.NoCallback;

                    // FirstDev being null means first-time start-up. The card is marked stale so
                    // that a NotPresent can reselect a device; a successful reselect ends the
                    // handler.
                    if (FirstDev == null)
                    {
                        LG.Log(TraceLevel.Info, "Power level is {0}.  No first device set (first-time startup).\tMark card as not fresh and reselect.",powerLevel.ToString());
                        CurDev.IsFresh = false;
                        CurDev.LastIMSI = string.Empty;
                        ok = EstablishCurrentDevice(null);
                        if (ok)
                            return;
                    }
                }
                else if (RM.WanConState == ConnectionState.OpenRestrictedDevice)
                    callbacks |= CallbackState.CardUnstable;


                LG.Log(TraceLevel.Info, "Power level is {0}.", powerLevel.ToString());
                

                UpdatePowerLevel(powerLevel, false);


                // This call overwrites the openRestricted value set in the OpenRestrictedDevice
                // branch above.
                WasShowoffPoweredOn(powerLevel, activityStatus, out openRestricted); // only needed to set openRestricted local var


                // Only the first known (not Unknown) power level counts as the first message. An
                // Unknown level leaves PowerChangeSeen unset, so the next real level is still
                // treated as first.
                bool firstPowerMsg = !PowerChangeSeen;
                if (powerLevel != WanDevPowerLevel.Unknown)
                    PowerChangeSeen = true;
                


                // On the first message, a device that should be enabled but reports a level other
                // than On, NotPresent or Unknown is enabled, and the handler returns before the
                // Showoff update.
                if (firstPowerMsg && CurDev.EnableOnStart && !CurDev.KeepDisabled &&
                   powerLevel != WanDevPowerLevel.Unknown && powerLevel != WanDevPowerLevel.On && powerLevel != WanDevPowerLevel.NotPresent)
                {
                    //BUG FIX NO: 181 dated 21/11/07 - Mod NDIS device behavior
                    EnableCurrentWanDev(powerLevel);
                    return;					
                }
                else if (powerLevel == WanDevPowerLevel.DrvThenPnP 
                         || (firstPowerMsg && powerLevel != WanDevPowerLevel.Unknown && powerLevel != WanDevPowerLevel.NotPresent 
                             && powerLevel != WanDevPowerLevel.PlugAndPlay && powerLevel != WanDevPowerLevel.On ))
                {

                    LG.Log(TraceLevel.Info, "DevicePowerChange: Unsupported power state, switch back to intended state.");     
                    if (CurDev.KeepDisabled || powerLevel == WanDevPowerLevel.Off)
                    {
                        DisableCurrentWanDev(powerLevel, false);
                    }
                    else
                    {
                        EnableCurrentWanDev(powerLevel);
                    }       
                }

                if (powerLevel != WanDevPowerLevel.On && CurDev.KeepDisabled)
                {
                    //IFE ticket 451
                    callbacks &= ~CallbackState.NoCallback;
                }
                //IFE ticket 451
                UpdateWansShowoffs(openRestricted, showoffWifiSwitched);

            }
            catch (System.Exception ex)
            {
                LG.Log(TraceLevel.Error, ex, "DevicePowerChange");
            }
            finally
            {
                t.Dispose();
            }

        }
    }
}
