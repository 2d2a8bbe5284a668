/*
 * Extends DeviceManager with a SIM activation check, phone number and operator-ID correction, cell
 * location publishing, WAN interface trace filters and a service-type mapping. The nested
 * SyncEventArgs classes carry deferred calls: the sync mechanism later runs Execute with the
 * DeviceManager as sender, and Execute forwards to the matching method. SimActivationCheck is a
 * phase machine re-entered through SacSyncEventArgs timers and MWan event handlers. It shares
 * sacCount, sacExited and sacAvOprId with those handlers, and SacCleanup removes the handlers each
 * phase registered. ConfigureInterfaceTrace and ResetInterfaceTrace are a matching pair that add
 * and remove the same trace filter handlers.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.DataAccessor;
using Galrotro.DataAccessor.Customization;
using Galrotro.Platform;
using Galrotro.SettingsManager;
using Galrotro.DeviceAccess;
using Galrotro.DeviceAccess.Internals;
using Galrotro.Base;

namespace QUALALIA.ConnectionServices
{
	public partial class DeviceManager
	{
		/// <summary>
		/// Like the other SyncEventArgs subclasses below, it carries a deferred call, and Execute
		/// casts the sender to DeviceManager, so the sync request must pass a DeviceManager. This
		/// one also sets its execution strategy to Cleanup.
		/// </summary>
		private class AutomaticSFNTimeoutSyncEventArgs : SyncEventArgs
		{
			public AutomaticSFNTimeoutSyncEventArgs()
			{
				ExecutionStrategy = SyncExecStrategy.Cleanup;
			}
			public override void Execute(object sender)
			{
				DeviceManager DevMan = (DeviceManager)sender;
				DevMan.OnAutomaticSFNTimeout();
			}
		}
		private class ConnectIfCampedSyncEventArgs : SyncEventArgs
		{
			private bool reconnect;
			/// <summary>
			/// Stores the flag so that the queued call passes the value given when it was
			/// requested, not one read at run time.
			/// </summary>
			internal ConnectIfCampedSyncEventArgs(bool reconnect)
			{
				this.reconnect = reconnect;
			}
			public override void Execute(object sender)
			{
				DeviceManager DevMan = (DeviceManager)sender;
				DevMan.Sync_ConnectIfCamped(reconnect);
			}
		}
		private class ProgressBarTimeoutSyncEventArgs : SyncEventArgs
		{
			private ProgressBarAction action;
			internal ProgressBarTimeoutSyncEventArgs(ProgressBarAction action)
			{
				this.action = action;
			}
			public override void Execute(object sender)
			{
				DeviceManager DevMan = (DeviceManager)sender;
				DevMan.Sync_ProgressBarTimeout(action);
			}
		}
		private class HandleUpdateIndicesSyncEventArgs : SyncEventArgs
		{
			internal HandleUpdateIndicesSyncEventArgs() { }
			public override void Execute(object sender)
			{
				DeviceManager DevMan = (DeviceManager)sender;
				DevMan.Sync_HandleUpdateIndices();
			}
		}
		private class StartOptimizerWhenConnectedSyncEventArgs : SyncEventArgs
		{
			internal StartOptimizerWhenConnectedSyncEventArgs() { }
			public override void Execute(object sender)
			{
				DeviceManager DevMan = (DeviceManager)sender;
				DevMan.Sync_StartOptimizerWhenConnected();
			}
		}
		private enum ComPortDeselection { Deselect = 0, KeepSelected, AutoSelect }
		#region "SIM activation check"
		/// <summary>
		/// Start begins a new run and Proceed and Restart follow 15-second waits. Continue, Timeout
		/// and End skip the signal-strength and network-state checks and go straight to the
		/// operator-list step.
		/// </summary>
		private enum SacPhase { Start = 0, Proceed, Restart, Retry, Continue, Timeout, End }
		/// <summary>
		/// Schedules a later phase of the SIM activation check and carries the run it was created
		/// for.
		/// </summary>
		private class SacSyncEventArgs : SyncEventArgs
		{
			private uint invCount;
			private SacPhase nextPhase;
			internal SacSyncEventArgs(SacPhase followUpPhase)
			{
				// Captures the static run counter so that Execute can tell whether a newer check
				// has started since this request was queued.
				invCount = DeviceManager.sacCount;
				nextPhase = followUpPhase;
			}
			public override void Execute(object sender)
			{
				DeviceManager DevMan = (DeviceManager)sender;
				// Drops stale requests: after SacAbandon or a successful exit sacExited is set,
				// and a fresh Start increments sacCount, so a phase queued for an older run never
				// runs.
				if (DevMan.sacExited || (DeviceManager.sacCount != invCount))
					return;
				DevMan.SimActivationCheck( nextPhase);
			}
		}
		/// <summary>
		/// Logs only when a run was still active, so repeated abandons do not log twice. It always
		/// unregisters the handlers and marks the run as exited.
		/// </summary>
		private void SacAbandon()
		{
			if (!sacExited)
				LG.Log(TraceLevel.Info, "SAC: SIM activation check abandoned.");
			SacCleanup();
			sacExited = true;
		}
		/// <summary>
		/// Removes each handler that SimActivationCheck may have added, so later MWan events no
		/// longer re-enter an ended run.
		/// </summary>
		private void SacCleanup()
		{	// unregister event listeners not needed any more
			MWan.UpdateRssi -= SacRetry;
			MWan.NoService -= SacContinue;
			MWan.NetworkAvailable -= SacExit;
			MWan.OperatorInfoReady -= SacEnd;
			MWan.PowerChange -= SacAbandonIfNoPower;
			MWan.CardNotDetected	-= SacAbandon;
			m -= SacAbandon;
		}

		/// <summary>
		/// The method re-enters itself through SacSyncEventArgs and MWan handlers. Each phase
		/// either returns while waiting for an event or timer, or moves on to the next check. The
		/// run ends when sacExited is set.
		/// </summary>
		private void SimActivationCheck(SacPhase phase)
		{
			using (new Tracer())
			{
				if (phase == SacPhase.Start)
				{
					// A new Start replaces any active run: that run is abandoned first, and the
					// count increment then invalidates its queued sync requests.
					if (sacCount > 0 && !sacExited)
						SacAbandon();
					LG.Log(TraceLevel.Info, "SAC: Started Sim activation check");
					sacCount++;
					sacExited = false; sacAvOprId = 0;
				}
				else if (phase == SacPhase.Retry) {
					LG.Log(TraceLevel.Verbose, "SAC: Retry SIM activation check as signal is strong enough.");
				}
				else if (phase == SacPhase.Timeout) {
					LG.Log(TraceLevel.Info, "SAC: Network state timeout");
				}
				// Without a detected card the check cannot go on. SacAbandon sets sacExited, which
				// makes the next test return.
				if ((callbacks & CallbackState.CardDetected) == 0)
				{
					SacAbandon();
				}
				if (sacExited)
					return;

				uint carrOprId;
				string opid;
				string imsi = DI.Imsi;

				// The operator ID comes from the home operator ID if it is nonzero, else from the
				// first five IMSI digits. For example, IMSI "23415..." gives "23415".
				uint homeoprid = DI.HomeOprId;
				if (homeoprid != 0)
					opid = homeoprid.ToString();
				else if (!string.IsNullOrEmpty(imsi))
					opid = imsi.Substring(0, 5);
				else
				{
					// With no ID source yet, only Start waits 15 s and retries as Proceed. Later
					// phases fall back to the opco PLMN instead.
					if (phase == SacPhase.Start)
					{
						SacSyncEventArgs SacSync_ARGS = new SacSyncEventArgs(SacPhase.Proceed);
						SY.RequestSync(this, SacSync_ARGS, 15000); 
						return;
					}
					opid = EnvironmentData.GetInstance().Opco.VF_PLMN;
				}
				carrOprId = DI.CarrierId;
				if (phase == SacPhase.Start || phase == SacPhase.Proceed)
				{
					// With no carrier, or only limited service, while manual operator selection is
					// on, the device is switched to automatic selection. The check restarts 15 s
					// later so the network can be found first.
					if (carrOprId == 0 && ( string.IsNullOrEmpty(DI.CarrierName) ||(DI.CarrierName == "Limited Service")) && DevSettings.OpServSel.OnManualOperatorSelection)
					{	// select automatic network operator mode
						DevSettings.OpServSel.SelectOperatorAutomatically();
						LG.Log(TraceLevel.Verbose, "SAC: Restarted SIM activation check after switch to automatic operator selection.");
						SacSyncEventArgs SacSync_ARGS = new SacSyncEventArgs(SacPhase.Restart);
						SY.RequestSync(this, SacSync_ARGS, 15000); 
						return;
					}
				}
				// Takes the first three digits of the operator ID, e.g. "23415" gives "234". The
				// final step compares this against the available operator.
				string mycc = opid.Substring(0, 3);
				// With a weak signal the run pauses and registers SacRetry on RSSI updates, plus
				// abandon handlers for power loss and card removal.
				if (phase != SacPhase.Continue && phase != SacPhase.Timeout && phase != SacPhase.End && MWan.Rssi <= rssiThreshold)
				{
					LG.Log(TraceLevel.Verbose, "SAC: Exit SIM activation check until signal is stronger.");
					MWan.UpdateRssi += SacRetry;
					MWan.PowerChange += SacAbandonIfNoPower;
					MWan.CardNotDetected += SacAbandon;
					m += SacAbandon;
					return;
				}
				if (phase != SacPhase.Continue && phase != SacPhase.Timeout && phase != SacPhase.End)
				{
					// A network that is already available means the SIM works, so the run ends
					// without querying operators.
					if ((callbacks & CallbackState.NetworkAvailable) != 0)
					{
						LG.Log(TraceLevel.Info, "SAC: SIM is activated.");
						sacExited = true;
						return;
					}
					else if ((callbacks & CallbackState.NoService) == 0)
					{
						LG.Log(TraceLevel.Info, "SAC: Checking network state.");
						MWan.NetworkAvailable += SacExit;
						MWan.NoService += SacContinue;
						MWan.PowerChange += SacAbandonIfNoPower;
						MWan.CardNotDetected += SacAbandon;
						m += SacAbandon;
						SacSyncEventArgs SacSync_ARGS = new SacSyncEventArgs(SacPhase.Timeout);
						SY.RequestSync(this, SacSync_ARGS, 300000); 
						return;
					}
				}
				// Any phase except End, and End before an available operator ID was recorded,
				// starts an asynchronous operator query. SacEnd is registered for
				// OperatorInfoReady.
				if (phase != SacPhase.End || sacAvOprId == 0)
				{
					LG.Log(TraceLevel.Info, "SAC: Getting operator list.");
					MWan.OperatorInfoReady += SacEnd;
					MWan.PowerChange += SacAbandonIfNoPower;
					MWan.CardNotDetected += SacAbandon;
					m += SacAbandon;
					((MWanImplementation)MWan).QueryAvailableOperators();
				}
				else
				{
					// Compares the first three digits of the available operator ID with the SIM's.
					// For example, 26202 against "234" is a mismatch and is treated as roaming.
					bool availoprmismatch = sacAvOprId.ToString().Substring(0, 3) != mycc;
					sacExited = true;
					if (availoprmismatch)
						LG.Log(TraceLevel.Info, "SAC: SIM cannot be activated (roaming).");
					else
					{
						LG.Log(TraceLevel.Info, "SAC: SIM may require activation");
						// Raises the offline notification only when the available network is in
						// the SIM's own country.
						RM.AddWanEventType(EventType.Wan2ConOfflineNotify);
					}
				}
			}	// exit of using
		}
		#endregion

		#region "SIM phone number check"
		/// <summary>
		/// Needs a non-empty subscriber number and a current SIM, and returns with a warning
		/// otherwise. A different stored number is logged but still overwritten. Exceptions are
		/// logged and not rethrown.
		/// </summary>
		internal void UpdatePhoneNumInSIMData()
		{
			using (new Tracer())
			{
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
					// Converts the subscriber number to international form using the opco's SMSC
					// phone and trunk prefixes before storing it on the current SIM.
					CurSim.OwnNumber = Tools.GetInternationalPhoneNumber(DI.SubNumber, OpcoSettings.Profile.OpcoData.SmscPhonePrefix, OpcoSettings.Profile.OpcoData.SmscTrunkPrefix);
					MisaliaSettings.Profile.Sims.CurrentIsVerified = true;
                    RM.AddWanEventType(EventType.Wan2ConPhoneNrChanged);
				}
				catch (Exception ex)
				{
					LG.Log(TraceLevel.Error, ex, "UpdatePhoneNumberInSIMData");
				}
			}
		}
		#endregion

		#region "Correct opco IDs for indian users"
		/// <summary>
		/// Returns the corrected operator ID. Donor opcos are resolved through the opco list entry
		/// using the IMSI, IDs starting with "40575" go through CorrectIndianOpCos, and any other
		/// ID is returned unchanged. Errors are logged and rethrown.
		/// </summary>
		internal string CorrectLongerOpCos(string homeOpId, string imsi)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					//if the code is a donor code then fetch the target opco id from the opco list
					if (Opcos.List.IsDonorOpco(homeOpId))
					{
						tracer.WriteTraceLine("Donor Opco Id detected");
						// int.Parse throws on a non-numeric ID. The catch below logs it and
						// rethrows it to the caller.
						return Opcos.List.ReadOpcoEntry(int.Parse(homeOpId)).CorrectOpcoId(imsi);
					}
					//if the Code is IN then fetch appropriate code as per IMSI.
					else if(homeOpId.StartsWith("40575"))
					{
						return CorrectIndianOpCos(homeOpId, imsi);
					}
					else
					{
						return homeOpId;
					}
				}
				catch (Exception ex)
				{
					LG.Log(TraceLevel.Error, ex, "CorrectLongerOpCos");
					throw;
				}
			}
		}

		/// <summary>
		/// Returns the six-digit prefix when the IMSI starts with 405751 through 405756, e.g. IMSI
		/// "405754..." gives "405754", otherwise homeOpId. A null IMSI throws, and the exception is
		/// logged and rethrown.
		/// </summary>
		internal string CorrectIndianOpCos(string homeOpId, string imsi)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					if (imsi.StartsWith("405751"))
					{
						tracer.WriteTraceLine("Galrotro India 405751");
						return "405751";
					}
					else if (imsi.StartsWith("405752"))
					{
						tracer.WriteTraceLine("Galrotro India 405752");
						return "405752";
					}
					else if (imsi.StartsWith("405753"))
					{
						tracer.WriteTraceLine("MELVOTIX India Orissa 405753");
						return "405753";
					}
					else if (imsi.StartsWith("405754"))
					{
						tracer.WriteTraceLine("Galrotro India 405754");
						return "405754";
					}
					else if (imsi.StartsWith("405755"))
					{
						tracer.WriteTraceLine("Galrotro India 405755");
						return "405755";
					}
					else if (imsi.StartsWith("405756"))
					{
						tracer.WriteTraceLine("Galrotro India 405756");
						return "405756";
					}
					else
						return homeOpId;
				}
				catch (Exception ex)
				{
					LG.Log(TraceLevel.Error, ex, "CorrectIndianOpCos");
					throw;
				}
			}
		}
		#endregion

		#region "Location update handling"
		/// <summary>
		/// The cell value is decoded from lArgs.CellId, while the LAC is taken directly from
		/// lArgs.Lac.
		/// </summary>
		internal void LocationUpdate(object sender, LocationUpdateEventArgs lArgs)
		{	// MWan notified about a change in LAC/Cell-Identity
			using (new Tracer())
			{
				try
				{
					uint LAC, CELL;
					((MWanImplementation)MWan).DecodeCellIdentity(lArgs.CellId, out LAC, out CELL);
					// Publishing must happen before sLastLAC and sLastCellId are updated, because
					// PublishLacCell compares the new values against these previous ones.
					PublishLacCell(lArgs.Lac.ToString(), CELL.ToString());
					sLastLAC = lArgs.Lac.ToString();
					sLastCellId = CELL.ToString();
					// Statistics record location changes only while the WAN connection is online
					// or in session statistics state.
					if (RM.WanConState == State.Wan2ConOnline || RM.WanConState == State.Wan2ConSessionStats)
					{
						LG.Log(TraceLevel.Info, "======== LocationUpdate: LAC={0}; CELL={1}", sLastLAC, sLastCellId);
						StatisticData.ReportChange(lArgs.TickCount, sLastLAC, sLastCellId);
					}
				}
				catch (Exception ex)
				{
					LG.Log(TraceLevel.Error, ex);
				}
			}
		}

		/// <summary>
		/// Publishes a notification only for the value that differs from the last stored one, with
		/// the new value as both arguments. Errors are logged and swallowed.
		/// </summary>
		private void PublishLacCell(string lac, string cell)
		{
			try
			{
				LG.Log(TraceLevel.Verbose, "PublishLacCell: LAC={0} -> {1}; CELL={2}- > {3}", sLastLAC, lac, sLastCellId, cell);
				if (sLastLAC != lac)
					Publisher.Publish(Hotspot.NotifyDeviceLacChanged, lac, lac);
				if (sLastCellId != cell)
					Publisher.Publish(Hotspot.NotifyDeviceCellChanged, cell, cell);
			}
			catch (Exception ex)
			{
				LG.Log(TraceLevel.Error, ex, "PublishLacCell");
			}
		}
		#endregion


		#region "Interface trace handling"
		/// <summary>
		/// AT+CMEE=1 asks the modem to report errors as numeric +CME ERROR results, which the
		/// filters below pick out.
		/// </summary>
		private void EnableExtendedErrorMessages()
		{	// enable extended error messages
			using (new Tracer())
			{
				((MWanImplementation)MWan).SendRawData("AT+CMEE=1\r");
			}
		}
		/// <summary>
		/// Lets only the CMEE command through the transmit trace.
		/// </summary>
		private bool TraceExtErrMsgEnable(object sender, TraceFilterDataTxEventArgs e)
		{
			return e.Command.StartsWith("AT+CMEE");
		}

		/// <summary>
		/// Marks +CME ERROR responses as error responses and traces only those.
		/// </summary>
		private bool TraceExtErrMsgs(object sender, TraceFilterDataRxEventArgs e)
		{
			bool isError = false;
			if (e.Response.StartsWith("+CME ERROR:"))
				isError = true; ;
			e.IsErrResponse = isError;
			return isError;
		}

		/// <summary>
		/// Subscribed at every trace level, so extended errors are logged even when the trace
		/// filters would hide them.
		/// </summary>
		private void LogExtErrMsgs(object sender, DeviceMonitorRxEventArgs e)
		{	// bypass interface tracer settings and log extended error response directly
			if (e.Received.StartsWith("+CME ERROR:"))
				LG.Log(TraceLevel.Verbose, "Extended Error Message: {0}", e.Received);
			return;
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
		
		/// <summary>
		/// Both switch branches fall through to the same return, so every device monitoring type is
		/// traced.
		/// </summary>
		private bool TraceDeviceMonitoringNormally(object sender, TraceFilterDevMonEventArgs e)
		{
			switch (e.Type)
			{
				case DevMonDataType.DataTransferred:
				case DevMonDataType.SessionTime:
					break;
				default:
					break;
			}
			return true;
		}

		private bool TraceUsefulSmsEvents(object sender, TraceFilterSmsEvtEventArgs e)
		{
			switch (e.Event)
			{
				// potentially useful events
				case WanSmsEvent.Received:
				case WanSmsEvent.Sent:
				case WanSmsEvent.SendingFailed:
				case WanSmsEvent.StatusReportReceived:
					return true;
				// other events
				case WanSmsEvent.SendingSucceeded:
				case WanSmsEvent.StatusReportFailed:
				case WanSmsEvent.Timeout:
				case WanSmsEvent.StorageFull:
				case WanSmsEvent.InvalidMessage:
				default:
					return false;
			}
		}

		private bool TraceAllSmsEvents (object sender, TraceFilterSmsEvtEventArgs e)
		{
			return true;
		}

		private bool TraceUsefulPbEvents(object sender, TraceFilterPbEvtEventArgs e)
		{
			switch (e.Event)
			{
				// potentially useful events
				case WanPbEvents.SettingsFailed:
				case WanPbEvents.InitFailed:
					return true;
				// other events
				case WanPbEvents.CleanupOk:
				case WanPbEvents.SettingsOk:
				case WanPbEvents.InitOk:
				default:
					return false;
			}
		}

		private bool TraceAllPbEvents(object sender, TraceFilterPbEvtEventArgs e)
		{
			return true;
		}
		
		/// <summary>
		/// Traces every update event except DataTransferred and SessionTime, which reach the final
		/// return false.
		/// </summary>
		private bool TraceRareUpdateEvents(object Sender, TraceFilterUpdEvtEventArgs e)
		{
			switch (e.Event)
			{
				// potentially rare events
				case UpdateEvents.OperatorInfoChanged:
				case UpdateEvents.PbStateChanged:
					return true;
				// frequent events
				case UpdateEvents.DataTransferred:
				case UpdateEvents.SessionTime:
						break;
				default:
					return true;
			}
			return false;
		}

		private bool TraceAllUpdateEvents(object sender, TraceFilterUpdEvtEventArgs e)
		{
			return true;
		}
		
		/// <summary>
		/// Tracing is on for any setting above zero, and the method reports that decision to the
		/// caller.
		/// </summary>
		internal bool EnableInterfaceTrace()
		{
			int trace = Settings.GetSettings.Intern.WanInterfaceTrace;
			bool isTracingEnabled = trace > 0;
			IntfcTraceConfig.Tracing(isTracingEnabled);
			return isTracingEnabled;
		}

		/// <summary>
		/// Levels: 1 uses the selective event filters plus CME error tracing, 2 traces all events
		/// plus CME errors, 3 adds all commands and responses, and 4 adds device monitoring and
		/// device data tracing. Calling it again without ResetInterfaceTrace adds the handlers a
		/// second time.
		/// </summary>
		internal void ConfigureInterfaceTrace()
		{	// configure tracing
			int iTrace = Settings.GetSettings.Intern.WanInterfaceTrace;
			if (1 == iTrace)
			{	// trace all communication errors plus a little bit more
				MWan.TraceFilterSmsEvt += TraceUsefulSmsEvents;
				MWan.TraceFilterPbEvt += TraceUsefulPbEvents;
				MWan.TraceFilterUpdEvt += TraceRareUpdateEvents;
			}
			else if (iTrace >= 2)
			{	// trace every event completely
				MWan.TraceFilterSmsEvt += TraceAllSmsEvents;
				MWan.TraceFilterPbEvt += TraceAllPbEvents;
				MWan.TraceFilterUpdEvt += TraceAllUpdateEvents;
			}

			// extended error response handling
			if (iTrace >= 1 && iTrace < 3)
			{	// configure for extended error responses
				MWan.TraceFilterDataTx += TraceExtErrMsgEnable;
				MWan.TraceFilterDataRx += TraceExtErrMsgs;
			}
			else if (3 == iTrace)
			{	// trace all interface communication (except device monitoring)
				MWan.TraceFilterDataTx += TraceAllCommands;
				MWan.TraceFilterDataRx += TraceAllResponses;
			}
			else if (4 == iTrace)
			{	// log regular device monitoring
				MWan.TraceFilterDevMon += TraceDeviceMonitoringNormally;
			}

			MWanDeviceData.Tracing = (4 == iTrace);	//should always be switched off!
			MWan.DeviceMonitorRx += LogExtErrMsgs;
		}

		/// <summary>
		/// Removes each handler any level of ConfigureInterfaceTrace can add, so it can be used
		/// whatever level was configured before.
		/// </summary>
		internal void ResetInterfaceTrace()
		{	// reset all possibly configured trace filter settings
			MWan.TraceFilterDataTx -= TraceExtErrMsgEnable; ;
			MWan.TraceFilterDataRx -= TraceExtErrMsgs;
			MWan.TraceFilterDataTx -= TraceAllCommands; ;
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
		#endregion

		#region "Mapping methods"
		/// <summary>
		/// Checks the flags in priority order and the first match wins, e.g. WCDMA|GPRS maps to
		/// WCDMA. The Unknown flag wins over Wlan and Lan, and a value with none of these flags
		/// maps to None with a hex warning.
		/// </summary>
		static ConnectionType ServiceType2ConnectionType(QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.ServiceType serviceType)
		{
			ConnectionType retVal;
			if ((serviceType & ServiceType.WCDMA) != 0)
				retVal = ConnectionType.WCDMA;
			else if ((serviceType & ServiceType.EDGE) != 0)
				retVal = ConnectionType.EDGE;
			else if ((serviceType & ServiceType.GPRS) != 0)
				retVal = ConnectionType.GPRS;
			else if ((serviceType & ServiceType.GSM) != 0)
				retVal = ConnectionType.GSM;
			else if ((serviceType & ServiceType.Dialup) != 0)
				retVal = ConnectionType.Dialup;
			else if ((serviceType & ServiceType.Unknown) != 0)
				retVal = ConnectionType.None;
			else if ((serviceType & ServiceType.Wlan) != 0)
				retVal = ConnectionType.Wlan;
			else if ((serviceType & ServiceType.Lan) != 0)
				retVal = ConnectionType.Lan;
			else
			{
				retVal = ConnectionType.None;
				LG.Log(TraceLevel.Warning, "unknown service type {0}", serviceType.ToString("X"));
			}
			return retVal;
		}
		#endregion

	}
}
