namespace Galrotro.DeviceAccess.Obridex
{
#region Using Directives

using System;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Base.Factory;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.ReportingManager;
using WanDevices = Galrotro.Data.WanDevices;
using Galrotro.DataAccessor;
using Galrotro.SettingsManager;
using Galrotro.Vpn;

#if !(PocketPC || Smartphone)
using System.Windows.Forms;
#endif // #if !(PocketPC || Smartphone)

#endregion Using Directives

    // ----------------------------------------------------------

    internal partial class DeviceManager
    {
        #region SimActivationCheck

        private void SacAbandonIfNoPower(object sender, PowerChangeEventArgs e)
        {
            switch (e.NewLevel)
            {
                case WanDevPowerLevel.Off:
                case WanDevPowerLevel.ReadyForDataCall:
                case WanDevPowerLevel.RadioOff:
                case WanDevPowerLevel.Restoring:
                case WanDevPowerLevel.RestoreLowPower:
                    SacAbandon();
                    break;
            }
        }

        private void SacAbandon()
        {
            if (!sacExited)
            {
                LG.Log(TraceLevel.Info, "SAC: SIM activation check abandoned.");
            }
            SacCleanup();
            sacExited = true;
        }

        private void SacCleanup()
        {
            MWan.UpdateRssi -= SacRetry;
            MWan.NoService -= SacContinue;
            MWan.NetworkAvailable -= SacExit;
            MWan.OperatorInfoReady -= SacEnd;
            MWan.PowerChange -= SacAbandonIfNoPower;
            MWan.CardNotDetected -= SacAbandon;
            q -= SacAbandon;
        }

        private void SimActivationCheck(SacPhase phase)
        {
            using (new Tracer())
            {
                if (phase == SacPhase.Start)
                {
                    if (sacCount > 0 && !sacExited)
                    {
                        SacAbandon();
                    }
                    LG.Log(TraceLevel.Info, "SAC: Started Sim activation check");
                    ++sacCount;
                    sacExited = false;
                    sacAvOprId = 0;
                }
                else if (phase == SacPhase.Retry)
                {
                    LG.Log(TraceLevel.Verbose, "SAC: Retry SIM activation check as signal is strong enough.");
                }
                else if (phase == SacPhase.Timeout)
                {
                    LG.Log(TraceLevel.Info, "SAC: Network state timeout");
                }
                else if (phase == SacPhase.Ignore)
                {
                    LG.Log(TraceLevel.Info, "SAC: Ignore unjustified NoService when got SearchingForCarrier");
                }
                else if (phase == SacPhase.Continue)
                {
                    SacCleanup();
                }

                if ((callbacks & CallbackState.CardDetected) == 0)
                {
                    SacAbandon();
                }
                if (sacExited)
                {
                    return;
                }

                string imsi = DI.Imsi;
                uint opr = DI.HomeOprId;
                string opl;
                if (opr != 0)
                {
                    opl = opr.ToString();
                }
                else if (!string.IsNullOrEmpty(imsi))
                {
                    opl = imsi.Substring(0, 5);
                }
                else if (phase == SacPhase.Start)
                {
                    // After unit restart with SIM in it, early check can still be done before SIM was detected
                    SacSyncEventArgs e1 = new SacSyncEventArgs(SacPhase.Proceed);
                    SY.RequestSync(this, e1, 15000);
                    return;
                }
                else
                {
                    opl = EnvironmentData.GetInstance().Opco.VF_PLMN;
                }

                uint rscCarrId = DI.CarrierId;
                if (phase == SacPhase.Start || phase == SacPhase.Proceed || phase == SacPhase.Ignore)
                {
                    if (rscCarrId == 0)
                    {
                        if (string.IsNullOrEmpty(DI.CarrierName) || DI.CarrierName == "Limited Service")
                        {
                            if (DevSettings.OpServSel.OnManualOperatorSelection)
                            {
                                DevSettings.OpServSel.SelectOperatorAutomatically();
                                LG.Log(TraceLevel.Verbose, "SAC: Restarted SIM activation check after switch to automatic operator selection.");
                                SacSyncEventArgs e1 = new SacSyncEventArgs(SacPhase.Restart);
                                SY.RequestSync(this, e1, 15000);
                                return;
                            }
                        }
                    }
                }
                string opm = opl.Substring(0, 3);
                if (phase != SacPhase.Continue && phase != SacPhase.Timeout && phase != SacPhase.End)
                {
                    if (MWan.Rssi <= rssiThreshold)
                    {
                        LG.Log(TraceLevel.Verbose, "SAC: Exit SIM activation check until signal is stronger.");
                        MWan.UpdateRssi += SacRetry;
                        MWan.PowerChange += SacAbandonIfNoPower;
                        MWan.CardNotDetected += SacAbandon;
                        q += SacAbandon;
                        return;
                    }
                }
                if (phase != SacPhase.Continue && phase != SacPhase.Timeout && phase != SacPhase.End)
                {
                    if ((callbacks & CallbackState.NetworkAvailable) != 0)
                    {
                        LG.Log(TraceLevel.Info, "SAC: SIM is activated.");
                        sacExited = true;
                        return;
                    }
                    else if ((callbacks & CallbackState.NoService) == 0 || phase == SacPhase.Ignore)
                    {
                        uint opTimeout = (uint)(OpcoSettings.Profile.Features.NetworkSearchTimeoutAuto * 1000);
                        LG.Log(TraceLevel.Info, "SAC: Checking network state.");
                        MWan.NetworkAvailable += SacExit;
                        MWan.NoService += SacContinue;
                        MWan.PowerChange += SacAbandonIfNoPower;
                        MWan.CardNotDetected += SacAbandon;
                        q += SacAbandon;
                        SacSyncEventArgs e1 = new SacSyncEventArgs(SacPhase.Timeout);
                        SY.RequestSync(this, e1, opTimeout);
                        return;
                    }
                }
                if (phase != SacPhase.End || sacAvOprId == 0)
                {
                    LG.Log(TraceLevel.Info, "SAC: Getting operator list.");
                    MWan.OperatorInfoReady += SacEnd;
                    MWan.PowerChange += SacAbandonIfNoPower;
                    MWan.CardNotDetected += SacAbandon;
                    q += SacAbandon;
                    MWan.QueryAvailableOperators();
                    return;
                }
                else
                {
                    string vf;
                    vf = sacAvOprId.ToString().Substring(0, 3);
                    bool wb = (vf != opm);
                    sacExited = true;
                    if (wb)
                    {
                        LG.Log(TraceLevel.Info, "SAC: SIM cannot be activated (roaming).");
                        LG.Log(TraceLevel.Info, "CR 105: Offer manual network selection.");
                        RM.AddWanEventType(EventType.TriggerSliDiagRoaming);
                    }
                    else
                    {
                        LG.Log(TraceLevel.Info, "SAC: SIM may require activation");
                        RM.AddWanEventType(EventType.TriggerSliDiagUnknown);
                    }
                }
            }
        }
        #endregion SimActivationCheck

        // ------------------------------------------------------

        #region UpdatePhoneNumInSIMData

        internal void UpdatePhoneNumInSIMData()
        {
            Tracer w = new Tracer();
            try
            {
                if (string.IsNullOrEmpty(DI.SubNumber))
                {
                    LG.Log(TraceLevel.Warning, "DI.SubNumber is empty");
                    return;
                }
                if (CurSim == null)
                {
                    LG.Log(TraceLevel.Warning, "CurSim is null");
                    return;
                }
                if (!string.IsNullOrEmpty(CurSim.OwnNumber) && string.Compare(CurSim.OwnNumber, DI.SubNumber) != 0)
                {
                    LG.Log(TraceLevel.Warning, "DI.SubNumber != CurSim.OwnNumber: {0} != {1}", DI.SubNumber, CurSim.OwnNumber);
                }
                CurSim.OwnNumber = Tools.GetInternationalPhoneNumber(DI.SubNumber, OpcoSettings.Profile.OpcoData.SmscPhonePrefix, OpcoSettings.Profile.OpcoData.SmscTrunkPrefix);
                MisaliaSettings.Profile.Sims.CurrentIsVerified = true;
                RM.AddWanEventType(EventType.SimDataChanged);
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e, "UpdatePhoneNumberInSIMData");
            }
            finally
            {
                w.Dispose();
            }
        }
        #endregion UpdatePhoneNumInSIMData
        // ------------------------------------------------------

        #region LocationUpdate
        internal void LocationUpdate(object sender, LocationUpdateEventArgs lArgs)
        {
            Tracer w = new Tracer();
            try
            {
                #region LocationUpdate Notification

                uint rncId;
                uint cellId;
                MWan.DecodeCellIdentity(lArgs.CellId, out rncId, out cellId);

                // CR105 Publish LAC/Cell ID updates

                PublishLacCell(lArgs.Lac.ToString(), rncId.ToString(), cellId.ToString());

                // Cache Cell,RNC,LAC
                sLastCellId = cellId.ToString();
                sLastRNC = rncId.ToString();
                sLastLAC = lArgs.Lac.ToString();

                if (RM.WanConState == State.Connected || RM.WanConState == State.ReconnectionPaused)
                {
                    LG.Log(TraceLevel.Info, "======== LocationUpdate: LAC={0}; CELL={1}", sLastLAC, sLastCellId);

                    LocationChangedEventArgs ls =
                        new LocationChangedEventArgs(lArgs.TickCount, sLastLAC, sLastCellId);

                    ReportingNotifications.NotifyAboutLocationChanged(ls);
                }

                #endregion
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e);
            }
            finally
            {
                w.Dispose();
            }
        }

        private void PublishLacCell(string lac, string baseStation, string cell)
        {
            try
            {
                LG.Log(TraceLevel.Verbose, "PublishLacCell: LAC={0} -> {1}; CELL={2}- > {3}; RNC={4}- > {5}",
                    sLastLAC, lac, sLastCellId, cell, sLastRNC, baseStation);

                if (sLastLAC != lac)
                {
                    Galrotro.DataAccessor.Customization.Publisher.Publish(Hotspot.LacGenerated, lac, lac);
                }
                if (sLastRNC != baseStation)
                {
                    Galrotro.DataAccessor.Customization.Publisher.Publish(Hotspot.BaseStationGenerated, baseStation, baseStation);
                }
                if (sLastCellId != cell)
                {
                    Galrotro.DataAccessor.Customization.Publisher.Publish(Hotspot.CellGenerated, cell, cell);
                }
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e, "PublishLacCell");
            }
        }

        #endregion LocationUpdate

        // ------------------------------------------------------


        #region EnableExtendedErrorMessages

        private void EnableExtendedErrorMessages()
        {
            using (new Tracer())
            {
                MWan.SendRawData("AT+CMEE=1\r");
            }
        }
        #endregion EnableExtendedErrorMessages

        // ------------------------------------------------------

        #region Configure Interface Tracing
 
        private bool TraceExtErrMsgEnable(object sender, TraceFilterDataTxEventArgs e)
        {
            return e.Command.StartsWith("AT+CMEE");
        }

        private bool TraceExtErrMsgs(object sender, TraceFilterDataRxEventArgs e)
        {
            return e.IsErrResponse = e.Response.StartsWith("+CME ERROR:");
        }

        private void LogExtErrMsgs(object sender, DeviceMonitorRxEventArgs e)
        {
            if (e.Received.StartsWith("+CME ERROR:"))
            {
                LG.Log(TraceLevel.Verbose, "Extended Error Message: {0}", e.Received);
            }
        }

        private bool TraceAllCommands(object sender, TraceFilterDataTxEventArgs e)
        {
            return true;
        }

        private bool TraceAllResponses(object sender, TraceFilterDataRxEventArgs e)
        {
            e.IsErrResponse = false;
            return true;
        }

        private bool TraceDeviceMonitoringNormally(object sender, TraceFilterDevMonEventArgs e)
        {
            return true;
        }

        private bool TraceUsefulSmsEvents(object sender, TraceFilterSmsEvtEventArgs e)
        {
            switch (e.Event)
            {
                case WanSmsEvent.StoreFull:
                case WanSmsEvent.MessageReceived:
                case WanSmsEvent.ReceiveFailed:
                case WanSmsEvent.SendSucceeded:
                    return true;
                default:
                    return false;
            }
        }

        private bool TraceAllSmsEvents(object sender, TraceFilterSmsEvtEventArgs e)
        {
            return true;
        }

        private bool TraceUsefulPbEvents(object sender, TraceFilterPbEvtEventArgs e)
        {
            switch (e.Event)
            {
                case WanPbEvents.PhoneNrReady:
                case WanPbEvents.SimPhNrReady:
                    return true;
                default:
                    return false;
            }
        }

        private bool TraceAllPbEvents(object sender, TraceFilterPbEvtEventArgs e)
        {
            return true;
        }

        private bool TraceRareUpdateEvents(object Sender, TraceFilterUpdEvtEventArgs e)
        {
            switch (e.Event)
            {
                case UpdateEvents.RadioSoftwareVersion:
                case UpdateEvents.SerialNumber:
                    return false;
            }
            return true;
        }

        private bool TraceAllUpdateEvents(object sender, TraceFilterUpdEvtEventArgs e)
        {
            return true;
        }

        internal bool EnableInterfaceTrace()
        {
            int settingVal = Settings.GetSettings.Intern.WanInterfaceTrace;
            bool tracing = settingVal > 0;
            QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.IntfcTraceConfig.Tracing(tracing);
            return tracing;
        }

        internal void ConfigureInterfaceTrace()
        {
            int settingVal = Settings.GetSettings.Intern.WanInterfaceTrace;
            if (settingVal == 1)
            {
                MWan.TraceFilterSmsEvt += TraceUsefulSmsEvents;
                MWan.TraceFilterPbEvt += TraceUsefulPbEvents;
                MWan.TraceFilterUpdEvt += TraceRareUpdateEvents;
            }
            else if (settingVal >= 2)
            {
                MWan.TraceFilterSmsEvt += TraceAllSmsEvents;
                MWan.TraceFilterPbEvt += TraceAllPbEvents;
                MWan.TraceFilterUpdEvt += TraceAllUpdateEvents;
            }

            if (settingVal >= 1 && settingVal < 3)
            {
                MWan.TraceFilterDataTx += TraceExtErrMsgEnable;
                MWan.TraceFilterDataRx += TraceExtErrMsgs;
            }
            else if (settingVal == 3)
            {
                // Note TraceAllResponses sets IsErrResponse := false for compatibiliy with TraceExtErrMsgs
                MWan.TraceFilterDataTx += TraceAllCommands;
                MWan.TraceFilterDataRx += TraceAllResponses;
            }
            else if (settingVal == 4)
            {
                MWan.TraceFilterDevMon += TraceDeviceMonitoringNormally;
            }
            MWanDeviceData.Tracing = settingVal == 4;
            MWan.DeviceMonitorRx += LogExtErrMsgs;
        }
        internal void ResetInterfaceTrace()
        {
            MWan.TraceFilterDataTx -= TraceExtErrMsgEnable;
            MWan.TraceFilterDataRx -= TraceExtErrMsgs;

            MWan.TraceFilterDataTx -= TraceAllCommands;
            MWan.TraceFilterDataRx -= TraceAllResponses;

            MWan.TraceFilterDevMon -= TraceDeviceMonitoringNormally;

            MWan.TraceFilterSmsEvt -= TraceUsefulSmsEvents;
            MWan.TraceFilterPbEvt -= TraceUsefulPbEvents;

            MWan.TraceFilterSmsEvt -= TraceAllSmsEvents;
            MWan.TraceFilterPbEvt -= TraceAllPbEvents;

            MWan.TraceFilterUpdEvt -= TraceRareUpdateEvents;
            MWan.TraceFilterUpdEvt -= TraceAllUpdateEvents;

            MWanDeviceData.Tracing = false;
            MWan.DeviceMonitorRx -= LogExtErrMsgs;
        }
        #endregion Configure Interface Tracing

        // ------------------------------------------------------

        private static ConnectionType ServiceType2ConnectionType(ServiceType serviceType)
        {
            ConnectionType w;
            if ((serviceType & ServiceType.Type1) != 0)
            {
                w = ConnectionType.GPRSCharged;
            }
            else if ((serviceType & ServiceType.CDMA1xEvdo) != 0)
            {
                w = ConnectionType.CdmaEvdo;
            }
            else if ((serviceType & ServiceType.CDMA1xRtt) != 0 && (serviceType & ServiceType.CDMA) != 0)
            {
                w = ConnectionType.CdmaHybrid;
            }
            else if ((serviceType & ServiceType.CDMA1xRtt) != 0)
            {
                w = ConnectionType.Cdma1x;
            }
            else if ((serviceType & ServiceType.CDMA) != 0)
            {
                w = ConnectionType.Cdma3x;
            }
            else if ((serviceType & ServiceType.Blindlogon) != 0)
            {
                w = ConnectionType.MacroUmts;
            }
            else if ((serviceType & ServiceType.ProGPRS) != 0)
            {
                w = ConnectionType.GPRSProfessional;
            }
            else if ((serviceType & ServiceType.Region) != 0)
            {
                w = ConnectionType.Unknown;
            }
            else if ((serviceType & ServiceType.Undefined) != 0)
            {
                w = ConnectionType.Undefined;
            }
            else if ((serviceType & ServiceType.Gsm) != 0)
            {
                w = ConnectionType.Gsm;
            }
            else
            {
                w = ConnectionType.Unknown;
                LG.Log(TraceLevel.Warning, "unknown service type {0}", serviceType.ToString("X"));
            }
            return w;
        }

        internal static event Action<EventArgs> FirstNetworkAvailable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                s = (Action<EventArgs>)Delegate.Combine(s, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                s = (Action<EventArgs>)Delegate.Remove(s, value);
            }
        }

        internal bool OperatorInfoReceived { get { return operatorInfoReceived; } set { operatorInfoReceived = value; } }
        // ------------------------------------------------------
        internal void DisconnectFromWan(DisconnectReason reason)
        {
            Tracer w = new Tracer(reason.ToString());
            try
            {
                if ((Callbacks & CallbackState.NetworkAvailableAutoReconnect) != 0)
                {
                    w.WriteTraceLine("Taking NetworkAvailableAutoReconnect callback handler off.");
                    w.WriteTraceLine("Progress bar timed out: WanConState was " + RM.WanConState.ToString());
                    NetworkAvailableAutoReconnectRemove();
                    Callbacks &= ~CallbackState.NetworkAvailableAutoReconnect;
                }

                if (RM.WanConState == State.Connected || RM.WanConState == State.StopReconnecting)
                {
                    RM.WanConState = State.Terminating;

                    Session s = SM.GetSession();
                    if (s.AucState == AuthenticationType.NonPrimaryBrowser ||
                        (callbacks & CallbackState.NetworkAvailable) == 0)
                    {
                        w.WriteTraceLine("Call Disconnected here, because we have not yet sent the Connect call, therefore we won't get a Disconnected callback.");

                        MWan.FakeDisconnected(true);
                    }
                    else
                    {
                        MWan.SetWanError(ErrorCode.NoError, string.Empty);
                        MWan.Disconnect();
                        string description = string.Empty;
                        ulong nativeStatusCode = 0;
                        ReportingNotifications.NotifyAboutConnectionBreaking(
                            new ConnectionBrokenEventArgs(reason, description, nativeStatusCode));
                    }
                }
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e);
                throw;
            }
            finally
            {
                w.Dispose();
            }
        }
        // ------------------------------------------------------
        internal bool MWanConnect()
        {
            Tracer w = new Tracer();
            try
            {
                bool mwanSetSuccess = true;
                ConnectionCall call = SM.GetSession().Call;
                if (!CurDev.IsInheritedConnected && DevSettings.UsrConnProf.IsDirty)
                {
                    ServiceType preferredService = OpServSelection.PreferredService(ProfilesData.ReadPreferredWanConnection());
                    mwanSetSuccess = DevSettings.UsrConnProf.SetFromDataStore(preferredService);
                    if (mwanSetSuccess)
                    {
                        NetworkAvailableMakeAConnectAdd();
                    }
                    else
                    {
                        LG.Log(TraceLevel.Error, "MWanConnect: UsrConnProf was not set successfully by PCTelWrapper or WAN SDK");
                        LG.Log(TraceLevel.Info, "Connection Attempt abandoned.");
                        SM.GetSession().Call.UpdateDisconReason(DisconnectReason.BadConnectionProfile);
                        MWan.FakeDisconnected(true);
                        return false;
                    }
                }
                else
                {
                    CurDev.IsInheritedConnected = false;

                    if (RM.WanConState == State.Terminating
                        || RM.WanConState == State.Connect)
                    {
                        if ((call.GetDisconReason() == DisconnectReason.NetworkNotAvailable))
                        {
                            return false;
                        }
                    }


                    LG.Log(TraceLevel.Info, "About to call MWan.Connect...");
                    SM.failedConnectionAttempts++;
                    MWan.SetWanError(ErrorCode.NoError, string.Empty);

                    if (MWan.Connect())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e);
                throw;
            }
            finally
            {
                w.Dispose();
            }
        }
        // ------------------------------------------------------
        internal ErrorCode GetLastWanError(out string description)
        {
            using (Tracer w = new Tracer())
            {
                ErrorCode rc = ErrorCode.NoError;
                rc = MWan.GetLastWanError(out description);
                w.WriteTraceLine("MWanErrorCode=" + rc.ToString() + ", description=" + description);
                return rc;
            }
        }
    }
}
