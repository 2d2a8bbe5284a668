using System;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.LegacyWrapper;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Holds data class members needed for Connecting.
    /// This information is exposed to Reporting for basic Connection
    /// indications and Diagnosis purposes.
    ///
    /// Members:
    ///
    /// 1) disconnectPhaseAndReason field:
    /// The kind of disconnection follows (a) the phase in the connecting sequence
    /// and (b) the reason.
    /// A stable connection is supposed to be terminated only by the user or a
    /// critical exception, not for other reasons (e.g. timeouts etc.)
    /// On connection failure, the disconnect event is asynchronously reported to Reporting. 
    /// </summary>
    internal class ConnectionCall
    {
        #region Static members: Shortcuts for module providers.

        static ObraTo CS { get { return ObraTo.CS; } }
        static DeviceManager DM { get { return ObraTo.DM; } }
        static ResourceManager RM { get { return ObraTo.RM; } }
        static Galrotro.LogEngine.Logger LG { get { return ObraTo.logger; } }
        static Synchronizer SY { get { return ObraTo.SY; } }
        static DeviceInfoCache DI { get { return ObraTo.DI; } }
        static SessionManager SM { get { return ObraTo.SM; } }

        #endregion


       
        #region Ctor and Dtor and related Methods

        /// <summary>
        /// To be called on Disconnect, for every new Connect... 
        /// </summary>
        private void ResetReportingData()
        {
          // Clearing phase and reason together sets both to zero, meaning no phase and no reason
          // recorded.
          pppError = 0;
          disconPhaseAndReason = 0;   /* Unknown */
          imei = String.Empty;
        }

        /// <summary>
        /// Starts with cleared reporting data so the first connect reports from a known state.
        /// </summary>
        internal ConnectionCall()
        {
            ResetReportingData();
        }

        #endregion              



        #region Internal Methods and Properties


        /// <summary> The very first access and set-up of RxBytesTotal et al. </summary>
        /// <remarks> First is static. Doesn't change later. </remarks>
        internal bool FirstTxRx { get; set; }

        /// <summary> 
        /// The "restart" values for Tx and Rx delivered by WanGetStatus() on Wan connection start.
        /// later modified by SDK auto-reset (WanResetStatistics()).
        /// </summary>
        internal UInt64 TxBase { get; set; }

        /// <summary> 
        /// The "restart" values for Tx and Rx delivered by WanGetStatus() on Wan connection start.
        /// later modified by SDK auto-reset (WanResetStatistics()).
        /// </summary>
        internal UInt64 RxBase { get; set; }


        /// <summary> Retrieves upper 8 bit value. </summary>
        internal DisconnectReason GetDisconPhase()  { return (disconPhaseAndReason & DisconnectReason.DisconPhaseMask); }

        /// <summary> Retrieves lower 8 bit value. </summary>
        internal DisconnectReason GetDisconReason() { return (disconPhaseAndReason & DisconnectReason.DisconReasonMask); }


        /// <summary> 
        /// Updates upper 8 bit value.
        /// </summary>
        internal void UpdateDisconPhase(DisconnectReason newPhase)
        {
            // check for allowed bit patterns only
            if ((newPhase | DisconnectReason.DisconPhaseMask) != DisconnectReason.DisconPhaseMask)
            {
                // Rejects any bit outside the phase mask, leaving the stored value unchanged.
                ObraTo.logger.Log(System.Diagnostics.TraceLevel.Error, "UpdateDisconPhase: Invalid Parameter.");
                return;
            }

            // Clears only the phase bits first, so the stored reason survives the phase update.
            disconPhaseAndReason &= DisconnectReason.DisconReasonMask; // zero upper byte.
            disconPhaseAndReason |= newPhase;                          // update upper byte.
        }


        /// <summary> 
        /// Updates lower 8 bit value.
        /// "More specific" reasons will not be overwritten by "less specific" reasons.
        /// </summary>
        internal void UpdateDisconReason(DisconnectReason newReason)
        {
            // Check for allowed bit patterns only.
            if ((newReason | DisconnectReason.DisconReasonMask) != DisconnectReason.DisconReasonMask)
            {
                // Rejects any bit outside the reason mask, leaving the stored value unchanged.
                ObraTo.logger.Log(System.Diagnostics.TraceLevel.Error, "UpdateDisconReason: Invalid Parameter.");
                return;
            }

            // Once a credit, service or subscriber reason, or the late-resources reason, is
            // stored, later reasons are ignored until ResetReportingData.
            if (IsAbcReason() ||                                     // no overwriting for these.
                (disconPhaseAndReason & DisconnectReason.GetLateFromServerResources) == DisconnectReason.GetLateFromServerResources) // or this.
            {
                ObraTo.logger.Log(System.Diagnostics.TraceLevel.Info, "Don't overwrite DisconReason:" + GetDisconReason());
                return;
            }

            ObraTo.logger.Log(System.Diagnostics.TraceLevel.Info, "UpdateDisconReason to " + newReason + " " + disconPhaseAndReason);
            // Clears only the reason bits, keeping the current phase.
            disconPhaseAndReason &= DisconnectReason.DisconPhaseMask; // zero lower byte.
            disconPhaseAndReason |= newReason;                        // update lower byte.
        }

        #endregion

        #region Private variables, properties and methods

        private DisconnectReason disconPhaseAndReason;       
        private UInt32     pppError;    
        
        private String     imei;                // summary of available device information

        /// <summary>
        /// True if the stored value contains all bits of any one of the three sticky reasons.
        /// </summary>
        private bool IsAbcReason()
        {
            if ((disconPhaseAndReason & DisconnectReason.BadCredit) == DisconnectReason.BadCredit ||
                (disconPhaseAndReason & DisconnectReason.NoService) == DisconnectReason.NoService ||
                (disconPhaseAndReason & DisconnectReason.BadSubscriber) == DisconnectReason.BadSubscriber)
                return true;
            else
                return false;
        }


        internal UInt32 PppError    { get { return pppError; } set { pppError = value; } }


        /// <summary> Summary of available error information about the connection. </summary>
        public override String ToString()
        {
          return "DisconnReason=" + disconPhaseAndReason + Environment.NewLine +
               "   PppError=" + pppError;
        }
        #endregion



        #region Use cases: Connection

        /// <summary>
        /// Starts the WAN connection on the current device.
        /// </summary>
        /// <param name="reconnect">
        /// Whether this is a reconnect.
        /// </param>
        internal void ConnectToWan(bool reconnect)
        {
            // Tracer records the reconnect flag; the flag does not otherwise change this method.
            Tracer t=new Tracer(reconnect);

            try
            {
                // Without a current device no connect is tried; a hard WAN failure is queued
                // instead.
                if (DM.CurDev == null)
                {
                    RM.AddException(new QualaliaException(MessageID.HARD_WAN_FAILURE));
                    return;
                }

                // Remembers the IMEI at connect so DeviceStillPresent can later detect a swapped
                // or removed device.
                imei = DM.CurDev.IMEI;
                LG.Log(System.Diagnostics.TraceLevel.Info, "Stored IMEI at connect=" + imei);

                if (DM.MWanConnect() == false)
                    RM.AddException(new QualaliaException(MessageID.HARD_WAN_FAILURE));
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so callers never see connect errors from
                // here.
                LG.Log(System.Diagnostics.TraceLevel.Error, e);
            }
            finally             { t.Dispose(); } 
        }


        internal void Disconnect(DisconnectReason reason)
        {
            // The reason is recorded before disconnecting, so reporting triggered by the
            // disconnect can read it.
            UpdateDisconReason(reason);
            DM.DisconnectFromWan(reason);
        }
        #endregion


        #region Asynch connection sequence reporting

        /// <summary> 
        /// First callback from WanProvider upon asynchronous
        /// disconnect signalled by SDK. 
        /// Remark: dr can be Unknown, because we don't hit DM.WanDisconnect
        /// on normal and connected termination.
        /// </summary>
        internal void ReportConnectionEnd()
        {
          Tracer t=new Tracer();
       
          try
          {
            GetDisconnectionErrorSyncEventArgs secTrigger;
            CardNotDetectedTimeoutSyncEventArgs boardTrigger;

            //
            // Exceptional Control Flow: No valid disconnect reason recorded.
            // 
            if (GetDisconPhase() == DisconnectReason.NoDisconnectPhase)
            {
              LG.Log(System.Diagnostics.TraceLevel.Error, "Invalid Disconnect phase!");
              RM.UpdateWanConStateAtDisconnect();
              return;
            }

            
            // Trigger a sync request when the device is not present
            // in order to close the session for the user.

            if (!DeviceStillPresent())
            {
              t.WriteTraceLine("No device, do report with disconReason ByUser");
              // A missing device overrides the reason with ByUser unless a sticky reason is
              // already stored.
              UpdateDisconReason(DisconnectReason.ByUser);
            }


            //
            // Main control flow:
            //
            DisconnectReason dr = GetDisconReason();
            LG.Log(System.Diagnostics.TraceLevel.Info, "Disconn Reason=" + dr); 

            #region Doing explicit reporting for the following unambiguous disconnects...
            // Known final reasons report at once; FSM errors defer to delayed sync requests for
            // more detail.
            switch (dr)
            {
              #region ByUser or WanSdk disconnectionises
              case DisconnectReason.ByUser                          :
              case DisconnectReason.ByAutoDialerBecauseCardRemoved      :
              case DisconnectReason.ByAutoDialerBecauseSimCardChange :
              case DisconnectReason.BadBalance                       :
              case DisconnectReason.BadCredit                        :
              case DisconnectReason.BadSubscriber                    :
              case DisconnectReason.NoService                        :
                DoReport(Galrotro.DeviceAccess.Constants.SUCCESS);
                break;
              #endregion

              #region This explicitly wasn't anticipated by Wan SDK Dox
              // Reported as success but with a hard WAN failure queued for the user.
              case DisconnectReason.GetLateFromServerResources :
                RM.AddException(new QualaliaException(MessageID.HARD_WAN_FAILURE));
                DoReport(Galrotro.DeviceAccess.Constants.SUCCESS);
                break;   
              #endregion
            
              #region This should never occur
              // No report is made here, so no session close follows for this reason.
              case DisconnectReason.CouldNotCampOnSelectedOperator :
                LG.Log(System.Diagnostics.TraceLevel.Error, "Got deprecated DisconnectReason CouldNotCampOnSelectedOperator");
                break;
              #endregion

              #region These come asynchronously from within internal FSM
              case DisconnectReason.WanUnknown          :
              case DisconnectReason.DeviceNotFunctional :
              case DisconnectReason.RegistrationFailed  :
              case DisconnectReason.PdpActivationError  :
              case DisconnectReason.OtherError          :
                LG.Log(System.Diagnostics.TraceLevel.Info, "Put GetDisconnectionError on RS queue.");

                secTrigger = new GetDisconnectionErrorSyncEventArgs();
                // After 500 ms GetDisconnectionError gathers PPP or SDK error details.
                SY.RequestSync(this, secTrigger, 500, SyncDelayKind.GetDisconnectionError);

                LG.Log(System.Diagnostics.TraceLevel.Info, "Put GetDisconnectionError on RS queue.");
                
                boardTrigger= new CardNotDetectedTimeoutSyncEventArgs();
                // After 5000 ms CardNotDetectedTimeout reports as a fallback; DoReport cancels
                // both pending requests, so whichever reports first wins.
                SY.RequestSync(this, boardTrigger, 5000, SyncDelayKind.CardNotDetectedTimeout);
                break;
              #endregion

              default:
                LG.Log(System.Diagnostics.TraceLevel.Error, "DisconnectReason " + dr + " was not processed in Module 3!");
                break;
            }
            #endregion

          } // end try
          catch (Exception e)
          {
            LG.Log(System.Diagnostics.TraceLevel.Error, e);
          }
          finally { t.Dispose(); } 
        }



        /// <summary> 
        /// Asynchronous call 1 of 3 from SDK concerning a disconnection.
        /// This call tries to gather information about the error. This
        /// stage-0-call (Connect or PPP) may then mean that:
        /// 1) the reporting ends (informing "higher layers" about
        /// having established a broken connection).
        /// 2) the reporting may be extended to "deeper" diagnosis.
        /// </summary>
        internal void GetDisconnectionError()
        {
            Tracer t=new Tracer();

            try
            {
                DisconnectReason dr = GetDisconReason();

                #region disconnect phase may be undefined ==> NDP
                // GetDisconnectionError may run without a phase set; it assumes the connecting
                // phase so DoReport can send the failure.
                if (GetDisconPhase() == DisconnectReason.NoDisconnectPhase)
                {
                    UpdateDisconPhase(DisconnectReason.StageZeroConnectingPhase);
                    t.WriteErrorLine("DisconnectPhase was 0000, set to Connecting.");
                }
                #endregion

              t.WriteTraceLine("disconnectPhaseAndReason=" + disconPhaseAndReason + ", pppError=" + pppError.ToString());  
                               
              #region If PPP error was reported, report it accordingly.
              // A PPP error takes priority over any SDK error and is reported with the PPP code.
              if (pppError != 0)
              {
                  // The user sees the error only for unexpected reasons while not connected.
                  if (!IsGoodDisconnectReason(dr) &&
                        RM.WanConState != Galrotro.Data.State.ConnectedLazy &&
                        RM.WanConState != Galrotro.Data.State.ConnectedCooperative)
                      RM.AddException(new OneParamException("PPP error on Connect", 
                          MessageID.PPP_ERROR, pppError.ToString()));

                  // The reason update is ignored if a sticky reason is already stored.
                  UpdateDisconReason(DisconnectReason.SpecificSdkError);
                  DoReport(pppError.ToString());
                  return;
              }
              #endregion


              string msg = String.Empty;
              // Default zero means no SDK error, which is also kept when the device is gone.
              ErrorCode errCode = new ErrorCode();

              if (DeviceStillPresent())
                errCode = (ErrorCode)DM.GetLastWanError(out msg);
                 

              #region If 2003 error was reported, report it accordingly.
              if (errCode != 0)
                {
                  t.WriteTraceLine("WanError=" + errCode);
              
                  if (errCode == ErrorCode.ERROR_CARD_NOT_DETECTED)
                  {
                      // Card-not-detected is reported as user disconnect; dr is re-read because
                      // the update may be refused.
                      UpdateDisconReason(DisconnectReason.ByUser);                // hide abstraction leak
                      dr = GetDisconReason(); 
                  }

                  if (!IsGoodDisconnectReason(dr) &&
                     RM.WanConState != Galrotro.Data.State.ConnectedLazy &&
                     RM.WanConState != Galrotro.Data.State.ConnectedCooperative)
                  {
                      RM.AddException(new OneParamException("WAN SDK error on Connect",
                          MessageID.ERROR_ON_CONNECT, msg));
                  }

                  DoReport(Enum.GetName(typeof(ErrorCode), errCode));
                  return;
                }
                #endregion


              #region But this is the normal error-free break-down case
              // No error code and no device: treated as a user removing the stick.
              if (!DeviceStillPresent()) // No errCode when the stick is pulled.
              {
                // Use cases ABC:
                // The device was not present, we assume this error with
                // a higher priority:
                UpdateDisconReason(DisconnectReason.ByUser);
                DoReport(Galrotro.DeviceAccess.Constants.SUCCESS);
                return;
              }
              #endregion

              // Device present and no error: nothing is reported here, leaving
              // CardNotDetectedTimeout to report later.
              LG.Log(System.Diagnostics.TraceLevel.Info, "disconPhaseAndReason=" + disconPhaseAndReason);              
                
            } // end try
            catch (Exception e)
            {
                LG.Log(System.Diagnostics.TraceLevel.Error, e);
                return;
            }
            finally             { t.Dispose(); } 
        }



      /// <summary> 
      /// Third and last attempt to gather information about aborted
      /// connection, called as SyncRequest by Synchronizer. 
      /// </summary>
      internal void CardNotDetectedTimeout()
      {          
          Tracer t=new Tracer();

          try
          {
            t.WriteTraceLine("disconnectPhaseAndReason=" + disconPhaseAndReason + ", pppError=" + pppError.ToString());


            #region No 2003 was issued, but In case we know that the device was
            // pulled, we report this as an abnormal disconnect.
            if (!DeviceStillPresent())
            {
              UpdateDisconReason(DisconnectReason.ByUser);
            }

            // Any reason other than ByUser at this final stage is shown as a hard WAN failure.
            if (GetDisconReason() != DisconnectReason.ByUser)
            {
              RM.AddException(new QualaliaException(MessageID.HARD_WAN_FAILURE));
            }
            #endregion
          } // end try
          catch (Exception e)
          {
            LG.Log(System.Diagnostics.TraceLevel.Error, e);
            return;
          }
          finally 
          { 
            // Reports from finally, so it runs even after a caught exception and ends the
            // sequence.
            DoReport(Galrotro.DeviceAccess.Constants.SUCCESS);
            t.Dispose(); 
          } 
      }



        #region Post production

        /// <summary> The ultimate reporting method for disconnection. </summary>
        /// <param name="errCode">Code emitted by/at error condition (3X sdk, ppp, 
        /// OBRIDEX application etc.)</param>
        private void DoReport(String errCode)
        {
            Tracer t=new Tracer();

            try
            {
            
            LG.Log(System.Diagnostics.TraceLevel.Info, "disconPhaseAndReason=" + disconPhaseAndReason + ", error code=" + errCode + " .");

            // Logged only; the report still goes out without a reason.
            if (GetDisconReason() == DisconnectReason.NoDisconnectReason)
              LG.Log(System.Diagnostics.TraceLevel.Error, "DoReport: DR==Unknown");

            // Cancels both pending follow-ups so the same disconnect is not reported twice.
            SY.CancelSyncRequest(SyncDelayKind.GetDisconnectionError);
            SY.CancelSyncRequest(SyncDelayKind.CardNotDetectedTimeout);

            #region Switch: Phase in Connecting FSM
            // Connecting-phase failures carry network details; connected-phase breaks carry no
            // statistics.
            switch (GetDisconPhase())
            {
                case DisconnectReason.StageZeroConnectingPhase:
                    ConnectingFailedData cfd = new ConnectingFailedData(
                        disconPhaseAndReason,
                        errCode,
                        CurrentInformation.Network.RadioAccessTechnology,
                        CurrentInformation.Network.Roaming,
                        DI.CarrierId.ToString(),
                        CurrentInformation.Network.Lac,
                        CurrentInformation.Network.CellId
                        );

                    ReportingNotifications.NotifyAboutConnectingFailed(cfd);
                    break;


                case DisconnectReason.ConnectedPhase:
                    // in real world case, we don't report any statistics
                    // because sdk data transfers remain unknown at this time.
                    UInt64 tx = 0; 
                    ConnectionBrokenEventArgs cbd = new ConnectionBrokenEventArgs(
                        disconPhaseAndReason, String.Empty, tx);

                    ReportingNotifications.NotifyAboutConnectionBroken(cbd);
                    break;

                default:
                    LG.Log(System.Diagnostics.TraceLevel.Error, "Invalid DisconnectPhase in DoReport()");
                    break;
            }
            #endregion

            // Cleared after reporting so the next connect starts without a stale phase, reason or
            // PPP error.
            ResetReportingData();
            
            
            // Leave this as last line.
            if (RM.WanConState != Galrotro.Data.State.ConnectedCooperative    &&
                RM.WanConState != Galrotro.Data.State.ConnectionInitializing  &&
                RM.WanConState != Galrotro.Data.State.ConnectedLazy           )                                                 
            {
              SM.GetSession().Close();  
            }

            } // end try
            catch (Exception e)
            {
                LG.Log(System.Diagnostics.TraceLevel.Error, e);
                return;
            }
            finally { t.Dispose(); }
        }
        #endregion


        /// <summary> good reasons... </summary>
        private bool IsGoodDisconnectReason(DisconnectReason r) 
        {
            // Only user and auto-dialer disconnects count as good; errors are then not shown to
            // the user.
            switch (r)
            {
                case DisconnectReason.ByUser:
                    return true;
               
                case DisconnectReason.ByAutoDialerBecauseCardRemoved:
                    return true;
                
                case DisconnectReason.ByAutoDialerBecauseSimCardChange:
                    return true;

                default:
                    return false;
            }
        }


        /// <summary> 
        /// Checks whether the device used at connect is still attached.
        /// </summary> 
        private bool DeviceStillPresent()
        {
          if (DM.CurDev == null)
          {
            LG.Log(System.Diagnostics.TraceLevel.Info, "DeviceStillPresent: CurDev null");
            return false;
          }

          // A different IMEI or a non-stick device counts as not present, even if some device is
          // attached.
          if ((DM.CurDev.IMEI != imei) || 
            (DM.CurDev.ActivityStatus == Galrotro.Data.ActivityMode.NotAStick))
          {
            LG.Log(System.Diagnostics.TraceLevel.Info, "DeviceStillPresent: imei=" + imei + ", CurDev.Imei=" + DM.CurDev.IMEI);
            return false;
          }
          LG.Log(System.Diagnostics.TraceLevel.Info, "Device is still present");
          return true;
        }
        #endregion


        #region Sync requests

        /// <summary>
        /// Runs GetDisconnectionError on the sender, which must be a ConnectionCall.
        /// </summary>
        private class GetDisconnectionErrorSyncEventArgs : SyncEventArgs
        {
            public GetDisconnectionErrorSyncEventArgs()
            {
                // Cleanup strategy; its meaning is defined by the synchronizer.
                ExecutionStrategy = SyncExecStrategy.Cleanup;
            }

            public override void Execute(object sender)
            {
                ConnectionCall call = (ConnectionCall)sender;
                call.GetDisconnectionError();
            }
        }

        /// <summary>
        /// Runs CardNotDetectedTimeout on the sender, which must be a ConnectionCall.
        /// </summary>
        private class CardNotDetectedTimeoutSyncEventArgs : SyncEventArgs
        {
            public CardNotDetectedTimeoutSyncEventArgs()
            {
                ExecutionStrategy = SyncExecStrategy.Cleanup;
            }

            public override void Execute(object sender)
            {
                ConnectionCall call = (ConnectionCall)sender;
                call.CardNotDetectedTimeout();
            }
        }

        #endregion
    }
}
