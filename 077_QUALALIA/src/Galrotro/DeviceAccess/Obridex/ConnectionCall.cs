using System;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;


namespace Galrotro.DeviceAccess.Obridex
{
	/// <summary>
	/// Login is tied to, or contains one or more Connection calls, which are tied to one or more devices.
	/// One login per hotspot per Windows login.
	/// Gathers the data during the packet data connection for the ConnectionReply event
	/// </summary>
	class ConnectionCall
	{
		private static ObraTo CS { get { return ObraTo.CS; } }
		private static DeviceManager DM { get { return ObraTo.DM; } }
		private static ResourceManager RM { get { return ObraTo.RM; } }
		private static Logger LG { get { return ObraTo.logger; } }
		private static Synchronizer SY { get { return ObraTo.SY; } }
		private static DeviceInfoCache DI { get { return ObraTo.DI; } }
		private static SessionManager SM { get { return ObraTo.SM; } }

		/// <summary>
		/// This can hold both the disconnect phase and the disconnect reason. This is because we have to put this field into one DWORD field in RS.
		/// Also, since we don't have PPP phases now, the DWORD is wide enough.
		/// </summary>
		private DisconnectReason disconPhaseAndReason;
		private uint pppError;

		/// <summary>
		/// Reset the reporting data to the default values
		/// </summary>
		private void ResetReportingData()
		{
			PppError = 0;
			disconPhaseAndReason = 0;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		internal ConnectionCall()
		{
			ResetReportingData();
		}

		/// <summary>
		/// Getter/Setter for FirstTxRx - used NOT from OnConnecting
		/// </summary>
		internal bool FirstTxRx
		{
            get;
            set;
		}

		/// <summary>
		/// Getter/Setter for BaseTX - used for current workaround.
		/// </summary>
		internal ulong TxBase
		{
			get;
            set;
		}

		/// <summary>
		/// Getter/Setter for BaseRX - used for current workaround.
		/// </summary>
		internal ulong RxBase
		{
            get;
            set;
		}

		/// <summary>
		/// Accessor to the disconnect phase.
		/// </summary>
		/// <returns></returns>
		internal DisconnectReason GetDisconPhase()
		{
			// The phase lives in the high byte (bits 8 to 15) of the packed field. For example, a
			// stored value of 0x0205 gives a phase of 0x0200.
			return disconPhaseAndReason & (DisconnectReason)0xFF00;
		}

		/// <summary>
		/// Accessor to the disconnect reason.
		/// </summary>
		/// <returns></returns>
		internal DisconnectReason GetDisconReason()
		{
			// The reason lives in the low byte. For example, a stored value of 0x0205 gives a
			// reason of 0x05.
			return disconPhaseAndReason & (DisconnectReason)0xFF;
		}

		/// <summary>
		/// Modifier for the disconnect phase.
		/// </summary>
		/// <param name="newPhase"></param>
		internal void UpdateDisconPhase(DisconnectReason newPhase)
		{
			// This rejects any value with a bit outside 0xFF00, so a phase can never overwrite the
			// reason byte. For example, 0x0105 is rejected, while 0x0100 is accepted and also 0 is
			// accepted.
			if (((int)newPhase | 0xFF00) != 0xFF00)
			{
				LG.Log (TraceLevel.Error, "UpdateDisconPhase: Invalid Parameter.");
				return;
			}

			// The reason byte is kept and the old phase is cleared before the new one is ORed in.
			// Without clearing, the two phases would merge bitwise.
			disconPhaseAndReason &= (DisconnectReason) 0xFF;
			disconPhaseAndReason |= newPhase;
		}

		/// <summary>
		/// Modifier for the disconnect reason.
		/// </summary>
		/// <param name="newReason"></param>
		internal void UpdateDisconReason(DisconnectReason newReason)
		{
			// Only values from 0 to 0xFF pass, so a reason can never disturb the phase byte.
			if (((int)newReason | 0xFF) != 0xFF)
			{
				LG.Log (TraceLevel.Error, "UpdateDisconReason: Invalid Parameter.");
				return;
			}

			LG.Log(TraceLevel.Info, "UpdateDisconReason to " + newReason.ToString() + " " + disconPhaseAndReason);

			// The phase is kept and only the old reason is cleared before the new one is written.
			disconPhaseAndReason &= (DisconnectReason)0xFF00;
			disconPhaseAndReason |= newReason;
		}

		/// <summary>
		/// Getter/Setter for pppError
		/// </summary>
		internal uint PppError
		{
			get { return pppError; }
			set { pppError = value; }
		}

		public override string ToString()
		{
			return
				"DisconnReason=" + disconPhaseAndReason + System.Environment.NewLine + 
				"   PppError=" + pppError;
		}

		/// <summary>
		/// Connect to speedy.
		/// </summary>
		internal void ConnectToWan(bool reconnect)
		{
			using(Tracer LT = new Tracer(reconnect))
			{
				try
				{
					DM.MWanConnect();
				}
				catch (Exception ex)
				{
					LG.Log (TraceLevel.Error, ex);
				}
			}
		}

		/// <summary>
		/// Disconnect from speedy.
		/// </summary>
		internal void Disconnect(DisconnectReason reason)
		{
			// The reason is stored before the device is asked to disconnect, so it is already
			// recorded when the end of the connection is reported.
			UpdateDisconReason(reason);
			DM.DisconnectFromWan(reason);
		}

		/// <summary>
		/// Fill the Default structure - part 2.
		/// Inserts two Sync events
		/// </summary>
		internal void ReportConnectionEnd()
		{
			using(Tracer LT = new Tracer())
			{
				try
				{
					// A phase of zero means nothing was recorded. Only the connection state is
					// refreshed and no report is sent.
					if (GetDisconPhase() == DisconnectReason.Unknown)
					{
						LG.Log (TraceLevel.Error, "Invalid Disconnect phase!");
						//the event never made it into WanEvent event queue, but we do not need  report it, we need refresh CurrWanState though
						RM.UpdateWanConStateAtDisconnect();
						return;
					}
 
					// Without a current device there is nothing to report against, so the report
					// stops quietly instead of logging an error.
					if (DM.CurDev == null)
					{
						//this can be a valid case
						LT.WriteTraceLine("Stop report;CurDev==null");
						return;
					}

					if (DI.HomeOprId == 0)
					{
						LT.WriteTraceLine("HomeOprId==0;continue with report");
					}
                    LG.Log(TraceLevel.Info, "Disconn Reason=" + GetDisconReason().ToString());
					switch (GetDisconReason())
					{	
						//In these cases the report will go out without additional probing of the card(s):
						case DisconnectReason.Intentional:
						case DisconnectReason.NetworkDisconnect:
						case DisconnectReason.LicenseRevoked:
						case DisconnectReason.SIMRejected:
						case DisconnectReason.SIMTriggered:
						case DisconnectReason.IllegalSIM:
						case DisconnectReason.SIMPowerDown:
							DoReport("");
							break;

						//In these cases connection types can be changed:
						case DisconnectReason.LowSignal:
						case DisconnectReason.CardRemoved:
                            RM.AddException(new QualaliaException(MessageID.ERR_DEVICE_REMOVED));
							DoReport("");
							break;

						//Further decisions to take in order of type:
						case DisconnectReason.CouldNotCampOnOperator:
							LG.Log (TraceLevel.Error, "Got deprecated DisconnectReason CouldNotCampOnSelectedOperator");
							break;

						// These reasons need the device's last error before a report can be made.
						// The work is deferred through the synchronizer by 500 ms, and the method
						// returns so permitted operations are not re-enabled here.
						// GetDisconnectionErrorSyncEventArgs re-enables them after it runs.
						case DisconnectReason.Timeout:
                        case DisconnectReason.MSTimeout:
						case DisconnectReason.PPP:
						case DisconnectReason.Unknown:
							LG.Log (TraceLevel.Info, "Put GetDisconnectionError on RS queue.");
							SY.RequestSync(this, new GetDisconnectionErrorSyncEventArgs(), 500/*msec*/, SyncDelayKind.GetDisconnectionError);
							//breaks from here, to make sure Obridex will issue a report
							return;
						default:
							LG.Log (TraceLevel.Error, "DisconnectReason " + GetDisconReason().ToString() + " doesn't exist!");
							break;
					}

					//turn off disabled mode
					CS.OnPermittedWwanOperationsChanged(false);
				}
				catch (Exception ex)
				{
					LG.Log (TraceLevel.Error, ex);
					return;
				}
			}
		}

		/// <summary>
		/// This is issued only when PPP error handling determines the changes to be made.
		/// Some casual error must be revised here to solve errors due to seamless handover or hardware removal.
		/// </summary>
		internal void GetDisconnectionError()
		{
			using (Tracer LT = new Tracer())
			{
				try
				{
					DisconnectReason DR = GetDisconReason();

					// in the new WWAN SDK, we get error code only
					if (GetDisconPhase() == DisconnectReason.Unknown)
					{
						// When only an error code arrived, the phase is assumed to be Connecting.
						// DoReport then takes the ConnectFailed path instead of logging an invalid
						// phase.
						UpdateDisconPhase(DisconnectReason.Connecting);
						LT.WriteErrorLine("DisconnectPhase was 0000, set to Connecting.");
					}
					LT.WriteTraceLine("disconnectPhaseAndReason=" + disconPhaseAndReason + ", pppError=" + pppError);

					// A PPP error takes priority. The reason is overwritten with PPP and the WAN
					// error is never queried.
					if (pppError != 0)
					{
						
						// The user only sees an exception for a bad reason while the link is
						// mid-transition, meaning neither Connected nor Disconnected.
						if (!IsGoodDisconnectReason(DR) && RM.WanConState != State.Disconnected && RM.WanConState != State.Connected)
						{
                            RM.AddException(new OneParamException("PPP error on Connect", MessageID.ERR_ASPPP, pppError.ToString()));
						}
						UpdateDisconReason(DisconnectReason.PPP);
						DoReport(pppError.ToString());
						return;
					}

					string wanError = string.Empty;
                    ErrorCode ec = ErrorCode.None;
                    // The WAN error is only queried when a card has been detected. Otherwise ec
                    // stays None and the code falls through to the signal check.
                    if ((DM.Callbacks & CallbackState.CardDetected) != 0)
                        ec = DM.GetLastWanError(out wanError);
					if (ec != ErrorCode.None)
					{
						LT.WriteTraceLine("WanError="+ec);
						if (!IsGoodDisconnectReason(DR) && RM.WanConState != State.Disconnected && RM.WanConState != State.Connected)
						{
							RM.AddException(new OneParamException("WAN SDK error on Connect", MessageID.MID_SDK_ERROR, wanError));
						}
						DoReport(Enum.GetName(typeof(ErrorCode), ec));
						return;
					}


					if (DM.CurDev == null)
					{
						LG.Log (TraceLevel.Error, "At GetDisconnectionError, there was no CurrentDevice.\tReport terminated");
						return;
					}

					// S-OTA-106: GetSignal internally sets CurrWanState.SignalStrength to zero
					if (RM.WanServData.SignalStrength == 0)
					{
                        DM.DetectAndProbeDevices(ProbeMethod.ExcludeAllNewDevices, DeviceType.Hardware);
						if (DM.CurDev != null)
							UpdateDisconReason(DisconnectReason.LowSignal);
					}

					// DR was read before any reason updates in this method, so the exception is
					// decided on the original reason.
					if (!IsGoodDisconnectReason(DR) && RM.WanConState != State.Connected && RM.WanConState != State.Disconnected)
					{
                        RM.AddException(new QualaliaException(MessageID.ERR_DEVICE_REMOVED));
					}
					DoReport("");
				}
				catch (Exception ex)
				{
					LG.Log (TraceLevel.Error, ex.ToString());
					return;
				}
				finally
				{
					// This runs on every exit path, including early returns. Any state other than
					// Disconnected, Connecting or Connected closes the session; otherwise only the
					// reporting data is cleared for the next call.
					if (RM.WanConState != State.Disconnected && RM.WanConState != State.Connecting && RM.WanConState != State.Connected)
					{
						SM.GetSession().Close();
					}
					else
					{
						ResetReportingData();
					}
				}

			}
		}

		/// <summary>
		/// This helper function prepares certain data for ConnectionReply and calls it.
		/// </summary>
		/// <param name="errCode"></param>
		private void DoReport(string errCode)
		{
			using (Tracer LT = new Tracer())
			{
				try
				{
					LG.Log (TraceLevel.Info, "disconPhaseAndReason=" + disconPhaseAndReason + ", error code=" + errCode + " .");

					if (GetDisconReason() == DisconnectReason.Unknown)
					{
						LG.Log (TraceLevel.Error, "DoReport: DR==Unknown");
					}

					// The phase chooses the report. Connecting sends a failed-connect report with
					// network details, Connected sends a broken-connection notice, and any other
					// phase sends nothing.
					switch (GetDisconPhase())
					{
						case DisconnectReason.Connecting:
                            ReportingNotifications.ConnectFailed(disconPhaseAndReason, errCode, RM.WanServData.Bearer, RM.WanServData.Roaming, DI.CarrierId.ToString(), DM.SLastLAC, DM.SLastCellId);
							break;
						case DisconnectReason.Connected:
                            DeviceAccess.Contracts.ConnectionBrokenEventArgs eBroken = new DeviceAccess.Contracts.ConnectionBrokenEventArgs(disconPhaseAndReason, String.Empty, 0);
                            ReportingNotifications.NotifyAboutConnectionBroken(eBroken);
							break;
						default:
							LG.Log (TraceLevel.Error, "Invalid DisconnectPhase in DoReport()");
							break;
					}

					// The data is cleared once a report attempt has been made, so a later
					// disconnect starts from a zero phase and reason.
					ResetReportingData();

					// Device removed while disconnected
					if (RM.WanConState != State.Disconnected && RM.WanConState != State.Connecting && RM.WanConState != State.Connected)
					{
						SM.GetSession().Close();
					}
				}
				catch (Exception ex)
				{
					LG.Log (TraceLevel.Error, ex.ToString());
					return;
				}
			}
		}

		/// <summary>
		/// This bool value changes the behavior of Obridex during error handling.
		/// IMPORTANT: If a disconnection reason is added here, some additional work has to be done as well.
		/// Bad disconnect reasons are those which will not ever be reported from a method other than here.
		/// </summary>
		/// <param name="r">Disconnect reason</param>
		/// <returns>Whether or not the specified reason is good or bad</returns>
		private bool IsGoodDisconnectReason(DisconnectReason r)
		{
			switch (r)
			{
				case DisconnectReason.Intentional:
				case DisconnectReason.NetworkDisconnect:
				case DisconnectReason.LicenseRevoked:
					return true;

				case DisconnectReason.CardRemoved:
				case DisconnectReason.LowSignal:
				case DisconnectReason.SIMTriggered:
				case DisconnectReason.IllegalSIM:
				case DisconnectReason.Unknown:
				case DisconnectReason.Connecting:
				case DisconnectReason.Timeout:
                case DisconnectReason.MSTimeout:
				case DisconnectReason.CouldNotCampOnOperator:
				case DisconnectReason.SIMRejected:
				case DisconnectReason.PPP:
				case DisconnectReason.SIMPowerDown:
					return false;

				//connected will not appear as a disconnect reason:
				case DisconnectReason.Connected:
				default:
					return false;
			}
		}

		/// <summary>
		/// Contains the actions we need to take synchronously after we get a disconnect message.
		/// </summary>
		private class GetDisconnectionErrorSyncEventArgs : SyncEventArgs
		{
			/// <summary>
			/// Construction already switches permitted WWAN operations on. They are switched off
			/// again only after Execute finishes.
			/// </summary>
			public GetDisconnectionErrorSyncEventArgs()
			{
				ExecutionStrategy = SyncExecStrategy.Cleanup;
                ConnectionCall.CS.OnPermittedWwanOperationsChanged(true);
			}

			public override void Execute(object sender)
			{
				// The sender must be the ConnectionCall that queued this event, because the cast
				// throws otherwise.
				ConnectionCall cc = (ConnectionCall)sender;
				cc.GetDisconnectionError();
                ConnectionCall.CS.OnPermittedWwanOperationsChanged(false);
			}
		}

	} // ConnectionCall
}
