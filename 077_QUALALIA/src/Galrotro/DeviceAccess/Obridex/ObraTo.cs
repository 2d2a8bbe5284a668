using System;
using System.Collections.Generic;
using System.Timers;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Platform;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.SmsProfileManager;
using Galrotro.SmsContactManager;
using Galrotro.DataAccessor;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Obridex
{
	///<summary>
	///Provides the entry points into the Connection Services
	///</summary>
	sealed class ObraTo
	{
		internal static ObraTo CS = null;
		internal static Synchronizer SY = null;
		internal static SessionManager SM = null;
		internal static ResourceManager RM = null;
		internal static DeviceManager DM = null;
		internal static SmsManager SMS = null;
		internal static PhonebookManager PB = null;
		internal static DeviceInfoCache DI = null;
		internal static WanSdk WANSDK = null;
		internal static UssdCommandsOnPelsaTor UC = null;

		internal static bool startupDone = false;

		private bool disposed;
		private int csThreadId;

		private AddDeviceDialog addDeviceDialog;

		private AbcNotifier abcNotifier;

		private uint callbackWaiters = 0;

		private Galrotro.Data.SwitchStatus imsiSwitchStatus = SwitchStatus.Failed;

		private ObraTo()
		{
			using(Tracer tracer = new Tracer())
			{
				try
				{
					disposed = false;
					SY = Synchronizer.GetSynchronizer();
					SM = SessionManager.GetSessionManager();
					RM = ResourceManager.GetResourceManager();
					DM = DeviceManager.GetDeviceManager();
					SMS = SmsManager.GetSmsManager();
					PB = PhonebookManager.GetPhonebookManager();
					UC = UssdCommandsOnPelsaTor.GetObject();
					csThreadId = Thread.CurrentThread.ManagedThreadId;
					abcNotifier = AbcNotifier.GetObject();


					// at the time of the BeforeSdkCreation call, the instances of the sessionmanager and resource manager classes need to be in
					// place, along with the conncectionservices called timer since mobile uses them. so its been moved above the constructor call.
					// one of the eventargs for one of the timer thingies messages comes through mobile which would have a null instance and since
					// it was just raised on the constructor thread, thats pretty much impossible to assess afterwards, so its all getting moved out
					// to the constructor and stays where it was in the singleton.

					BeforeSdkCreation();

				}
				catch(Exception ex) { logger.Log(TraceLevel.Error, ex); }
			}
		}

		internal static ObraTo GetConnectionServices()
		{
			lock(typeof(ObraTo))
			{
				if(CS == null) { CS = new ObraTo(); }
				return CS;
			}
		}

		// Implementation of dispose pattern:
		// http://msdn.microsoft.com/en-gb/library/b1yfkh5e(VS.80).aspx

		private void Dispose(bool disposing)
		{
			if(disposed)
				return;

			if(!disposing) // We really don't want the finalizer running!
				return;

			using(Tracer tracer=new Tracer(disposing))
			{
				try
				{
					//requires sdk to be running, make sure before shutting down timer
					abcNotifier.Deinitialize();

					if(WANSDK != null) { WANSDK.Dispose(); }
					WANSDK = null;

					SY.StopTimer ();
					CS = null;
					GC.KeepAlive (this);

					disposed = true;
				}
				catch(Exception ex) { logger.Log(TraceLevel.Error, ex); }
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		~ObraTo()
		{
			Dispose(false);
		}

		// This method is called by Signal when it gets a StartUpQuit event
		private void Startup()
		{
			if(ObraTo.startupDone) { return; }

			WANSDK = WanSdk.GetWanSdk();

			WANSDK.Starting += BeforeSdkStartup;
			WANSDK.Started += AfterSdkStartup;
			WANSDK.Stopping += BeforeSdkShutdown;
			WANSDK.Stopped += AfterSdkShutdown;

			/* 
			 * the following call to AfterSdkCreation must not be moved to the consttructor
			 * it would create timer triggered events that dont get processed
			 */

			AfterSdkCreation();
			WANSDK.StartUp();

			ObraTo.startupDone = true;
		}

		private void BeforeSdkCreation()
		{
			using(Tracer tracer = new Tracer())
			{
				if(DM.EnableInterfaceTrace())
				{
					IntfcTraceConfig.LogFiles(LoggerProvider.GetUniqueLogFilePath("iftrace"),
						LoggerProvider.GetUniqueLogFilePath("iftraceBackup"));

					string logpath = DirectoryHandler.ProcessLogDirectory;
					string diagbackup = LoggerProvider.GetUniqueLogFileName("DiagnosticsBackup");
					string diaglog = LoggerProvider.GetUniqueLogFileName("Diagnostics");
					string path = logpath + diaglog;

					if(!File.Exists(path))
					{
						try
						{
							File.Create(path).Close();
						}
						catch(Exception ex)
						{
							tracer.WriteErrorLine(ex);
						}
					}

					MDiagnostic.Initialize(logpath, diaglog, diagbackup);
				}

				MDeviceInfoList.InitDeviceDetection(Registry.CurrentUser, "Galrotro", "WwanSdk");
			}
		}

		private void AfterSdkCreation()
		{
			using(new Tracer())
			{
				SY.InitializeWanEventSynchronization(WANSDK.Wan);
				SY.StartTimer();
				abcNotifier.Initialize(WANSDK, this);
				DI = DeviceInfoCache.GetDeviceInfoCache();
				RM.Initialize();
				DM.Initialize();
				DM.DeselectComPort ();
			}
		}

		private void BeforeSdkStartup (object sender, TickCountEventArgs e)
		{
			using (new Tracer ())
			{
				DM.ConfigureInterfaceTrace(); //doesnt work in M3.2.4 as doing it when wan sdk isnt running
				DI.RegisterEventListeners ();
				UC.AddListeners ();
				SMS.ResetSmsReadyListeners ();
				SMS.RegisterListeners (); //implicit need to registerlisteners in phonebookmanager to get at the defaultphonebookmanager ref
				PB.RegisterListeners ();
				MWan.RawErrorMonitoring = true;
				DM.EstablishCurrentDevice (null);
			}
		}

		private void AfterSdkStartup(object sender, TickCountEventArgs e)
		{
			using(new Tracer())
			{
				DM.SetNoServiceDisconnect();

				CS.AtExit += DM.WaitForDisconnectOnExit;
				CS.AtExit += DM.WaitForPowerDownOnDeselect;
				CS.AtExit += DM.DisconnectOnExit;
				CS.AtExit += DM.PowerDownOnDeselect;
			}
		}

		private void BeforeSdkShutdown(object sender, TickCountEventArgs e)
		{
			using (new Tracer())
			{
				WANSDK.Wan.Disabled -= DM.Disabled;
			}
		}

		private void AfterSdkShutdown(object sender, TickCountEventArgs e)
		{
			using (new Tracer())
			{
				DM.OnDeviceDeselected();
				SMS.ClearSmsReadyListeners();
				SMS.DeregisterListeners();
				PB.DeregisterListeners();
				DI.DeregisterEventListeners();
				UC.RemoveListeners();
				DM.ResetInterfaceTrace(); //doesnt work in M3.2.4 as its WAN running only function so returns null
				CS.AtExit -= DM.WaitForDisconnectOnExit;
				CS.AtExit -= DM.WaitForPowerDownOnDeselect;
				CS.AtExit -= DM.DisconnectOnExit;
				CS.AtExit -= DM.PowerDownOnDeselect;
			}
		}

		public void DebugMIII()
		{
			try
			{
				// Dump CS, SM, RM, DM and SMS objects
				// Dump nested ResourceManager.CurrentNetwork and ResourceManager.WanServData if present 
				// Dump nested SMS.SmsSettings if present
				// Dump DeviceInfoCache

				logger.Log(TraceLevel.Verbose, "********** ConnectionServices" + Environment.NewLine + DumpClassObject.DisplayObject(this) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** SessionManager" + Environment.NewLine + DumpClassObject.DisplayObject(SM) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** ResourceManager" + Environment.NewLine + DumpClassObject.DisplayObject(RM) + Environment.NewLine);
				if(RM.CurrentNetwork != null)
					logger.Log(TraceLevel.Verbose, "+++ RM.CurrentNetwork" + Environment.NewLine + DumpClassObject.DisplayObject(RM.CurrentNetwork) + Environment.NewLine);
				if(RM.WanServData != null)
					logger.Log(TraceLevel.Verbose, "+++ RM.WanServData" + Environment.NewLine + DumpClassObject.DisplayObject(RM.WanServData) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** DeviceManager" + Environment.NewLine + DumpClassObject.DisplayObject(DM) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** SmsManager" + Environment.NewLine + DumpClassObject.DisplayObject(SMS) + Environment.NewLine);
				if(SMS.SmsSettings != null)
					logger.Log(TraceLevel.Verbose, "+++ SMS.SmsSettings" + Environment.NewLine + DumpClassObject.DisplayObject(SMS.SmsSettings) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** PhonebookManager" + Environment.NewLine + DumpClassObject.DisplayObject(PB) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** DeviceInfoCache" + Environment.NewLine + DumpClassObject.DisplayObject(DI) + Environment.NewLine);

			}
			catch(Exception ex)
			{
				logger.Log(TraceLevel.Error, ex, "DebugMIII");
			}
		}

		internal static MWan MWan
		{
			get
			{
				if(WANSDK == null)
					return null;
				else
					return WANSDK.Wan;
			}
		}

		[Conditional("DEBUG")]
		public void CheckMainThread()
		{
#if DEBUG
			if(SY == null)
			{
				Debug.WriteLine("Synchronizer == NULL");
			}
			else if(Thread.CurrentThread.ManagedThreadId == SY.ObridexThread)
			{
				Debug.WriteLine("References to us are on Obridex thread");
			}
			else if(Thread.CurrentThread.ManagedThreadId == csThreadId)
			{
				Debug.WriteLine("References to us are on WanSdk thread");
			}
			else
			{
				Debug.WriteLine("References to us are on stray thread ["+Thread.CurrentThread.ManagedThreadId+"]");
				throw new InvalidOperationException("Connection Services expects to be called from the main thread");
			}
#endif
		}

		private void RequestDisposal(object sender, TickCountEventArgs e)
		{
			WANSDK.Stopped -= RequestDisposal;
			SyncRequest (this, null);
		}

		private void QuitM3()
		{
			WANSDK.Stopped += RequestDisposal;
			WANSDK.ShutDown();
		}

		private void QuitM3 (object sender, EventArgs e)
		{
			if (--callbackWaiters <= 0)
				SY.RequestSync(this, new QuitM3SyncEventArgs ());
		}

		private class QuitM3SyncEventArgs : SyncEventArgs
		{
			public QuitM3SyncEventArgs()
			{
				ExecutionStrategy = SyncExecStrategy.Exit; //SyncEventArgs base
			}

			public override void Execute(object sender)
			{
				ObraTo mCS = (ObraTo)sender;
				mCS.QuitM3();
			}
		}

		private event EventHandler<AtExitEventArgs> AtExit;
		private void SyncAtExit()
		{
			logger.Log(TraceLevel.Info, "Executing AtExit actions ...");

			if (AtExit != null)
			{
				AtExitEventArgs p = new AtExitEventArgs (QuitM3);
				AtExit (this, p);
				callbackWaiters = p.WaitersCount;
			}

			if (callbackWaiters <= 0)
				QuitM3();

		}

		private class AtExitSyncEventArgs : SyncEventArgs
		{
			public AtExitSyncEventArgs()
			{
				ExecutionStrategy = SyncExecStrategy.Exit; //SyncEventArgs base
			}

			public override void Execute(object sender)
			{
				ObraTo mCS = (ObraTo)sender;
				mCS.SyncAtExit();
			}
		}

		private void OnAtExit()
		{
			if (SY.RunState != SyncRunState.Close && SY.RunState != SyncRunState.Kill)
				SY.RunState = SyncRunState.Exit;

			SY.RequestSync(this, new AtExitSyncEventArgs());
		}

		internal event EventHandler<PermittedWwanOperationsChangedEventArgs> PermittedWwanOperationsChanged;
		internal void OnPermittedWwanOperationsChanged(bool connectProhibited)
		{
			if(PermittedWwanOperationsChanged!=null)
			{
				PermittedWwanOperationsChangedEventArgs e=new PermittedWwanOperationsChangedEventArgs(connectProhibited);
				PermittedWwanOperationsChanged(this, e);
			}
		}

		internal static event Action<EventArgs> DeviceOrSimGone = delegate (EventArgs e) {};
		internal void NotifyAboutDeviceOrSimGone(State wanConState)
		{
			switch (wanConState)
			{
				case State.SimAbsent:
				case State.CardAbsent:
				case State.SelectCard:
				case State.InsertCard:
				case State.SimLocked:
				case State.SimError:
					logger.Log(TraceLevel.Info, "NotifyAboutDeviceOrSimGone: {0}", wanConState);
					DeviceOrSimGone(EventArgs.Empty);
					break;
			}
		}

		public void Signal(OpCode operation, Int64 tickQueued)
		{
			logger.Log(TraceLevel.Info, "Signal: OpCode=" + operation + ";tickQueued=" + tickQueued);

			switch(operation)
			{
				case OpCode.CheckForDeviceAdd:
				{
					if (addDeviceDialog == null)
					{
						CS.OnPermittedWwanOperationsChanged(true);
						addDeviceDialog = new AddDeviceDialog ();
					}

					addDeviceDialog.Watch();
				}
				break;
				case OpCode.ManualForceDeviceDetect:
				{
					if (addDeviceDialog == null)
					{
						CS.OnPermittedWwanOperationsChanged(true);
						addDeviceDialog = new AddDeviceDialog ();
					}

					if (!addDeviceDialog.Search())
						CS.OnPermittedWwanOperationsChanged(false);
				}
				break;
				case OpCode.DeviceAdd:
				{
					if(DM.AddingWanDevice != AddWanDeviceEnum.AddWanDeviceProbingInProgress_Initial)
						AddWanDeviceCompleted ();
				}
				break;
				case OpCode.Probe:
				{
					DM.SearchForDevices(tickQueued);
				}
				break;
				case OpCode.HotPlug:
				{
					DM.DetectAndProbeDevices(ProbeMethod.ExcludeAllNewDevices, DeviceType.Wan);
				}
				break;
				case OpCode.NoCard: // only from sleep 
				break;
				case OpCode.CreateSession:
				{
					#region Device found but not initialised yet [Bug 1175][QA:V1451-3780]
					// In a situation where Probing of device takes some time, and in-between 
					// user tries to connect to the network, UI shows network connecting, though 
					// in actual it isn't, as we do not attempt for connection at this point of time. 
					// Fix: If Probing is set, that means, DeviceManager and SMS and PhonebookManager
					// have not initialised there members, then if at this point, if Custom UI tries
					// to Connect, WanConState change logic will overwrite the WanConState state.
					// So, to avoid this, put a check here.
					#endregion
					RM.WanConState = State.CardAbsent;
				}
				break;
				case OpCode.ConnectDown:
				{
					OnPermittedWwanOperationsChanged(false);
					DM.DisableCurrentWanDev(WanDevPowerLevel.Low, false);
				}
				break;
				case OpCode.ConnectUp:
				{
					DM.EnableCurrentWanDev(WanDevPowerLevel.Low);
				}
				break;
				case OpCode.Sleep:
				break;
				case OpCode.Resume:
				{
					RM.WanConState = State.Cleared;
					RM.AddWanEventType(EventType.Resume);
					CS.OnPermittedWwanOperationsChanged(false);
					DM.FreshenDevices();
					DM.ResumeFromStandby = true;
					DM.CallTimeoutFunction(ProgressBarAction.ResumeFromStandby); // resume is capable of itself initiating a probe (to restart sdk) so we cant just fall
					DM.SearchForDevices(tickQueued); // through to operation probe which would incorrectly behave like a hotplug
					DM.PowerChangeSeen = false;
				}
				break;
				case OpCode.StartUpQuit:
				{
					Startup();
				}
				break;
				case OpCode.AtExit:
				case OpCode.StartUpAbandon:
				{
					if (addDeviceDialog != null)
					{
						addDeviceDialog.Cancelled();
						addDeviceDialog = null;
					}
					else
						CS.OnPermittedWwanOperationsChanged(true);

					OnAtExit();
				}
				break;
				case OpCode.QueryAvailableNetworks:
				{
				     QueryAvailableNetworks();
				}
				break;
				case OpCode.StopQueryAvailableNetworks:
				{
				     StopQueryAvailableNetworks();
				}
				break;
				case OpCode.ContactsIprov:
				{
					SmsPropertiesChanged();
				}
				break;
				case OpCode.CancelConnect:
				{
					if (addDeviceDialog != null)
					{
						if(!addDeviceDialog.Cancelled())
							CS.OnPermittedWwanOperationsChanged(false);

						addDeviceDialog = null;
					}
				}
				break;

				#region MoveManager
				case OpCode.ConnectManager:
				{
					Connect();
				}
				break;
				case OpCode.DisconnectUser:
				{
					Disconnect(DisconnectReason.UserRequested);
				}
				break;
				case OpCode.DisconnectError:
				{
					Disconnect(DisconnectReason.GernericError);
				}
				break;
				case OpCode.DisconnectProtocol:
				{
					Disconnect(DisconnectReason.ProtocolFailed);
				}
				break;
				case OpCode.DisconnectPsFail:
				{
					Disconnect(DisconnectReason.PsFailed);
				}
				break;
				case OpCode.DisconnectAdmin:
				{
					OnPermittedWwanOperationsChanged(true);
					Disconnect(DisconnectReason.BlockedByAdmin);
				}
				break;
				case OpCode.CancelConnectManager:
				{
					CancelDisconnect();
				}
				break;
				#endregion
				case OpCode.NoTimerCallback:
				{
					// this op code posted by the timer thread callback method OnTimedEvent in Synchronizer so that
					// the Wan Sdk background thread stops and the main thread does not have to deal with issues of cross
					// thread invoking

					// 'nothing to do here' by design  - at this point the main thread has had a shot at processing any
					// waiting events and callbacks so that the timer task can run
				}
				break;

				case OpCode.InteractiveAucInfoReady:
				{
					Session session = SM.GetSession();
					if (session.SessionID == Guid.Empty)
					{
						logger.Log(TraceLevel.Warning, "InteractiveAucInfoReady: No Data Session");
						break;
					}

					session.AucState = AuthenticationType.NotRequired;

						logger.Log(TraceLevel.Verbose, "Valid Data Session and current Call.");

					if (RM.WanConState == State.Connecting)
					{
						// 'tis a gamble ...
						session.Call.ConnectToWan(false);
					}
					else
					{
						logger.Log(TraceLevel.Warning, "InteractiveAucInfoReady: WanConState not Connecting");
					}
				}
				break;

				case OpCode.AbortConnection:
				{
					logger.Log(TraceLevel.Info, "CancelSelectWan was called when WanConState is " + RM.WanConState);
					SM.GetSession();

					switch(RM.WanConState)
					{
						case State.Connecting:
						case State.CredentialsRequested:
						Disconnect(DisconnectReason.UserRequested);
						break;

						default: //for case State.ManualSelectOperator:
						SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
						DM.Sync_ProgressBarTimeout(ProgressBarAction.ManuallySelectOperator);
						break;
					}
				}
				break;

				case OpCode.ServiceSelectionPreferenceChanged:
				{
					CS.OnPermittedWwanOperationsChanged(true);
					DM.ServiceSelectionPreferenceChanged();
					CS.OnPermittedWwanOperationsChanged(false);
				}
				break;

				default:
					logger.Log(TraceLevel.Error, "Signal Default: operation="+operation);
				break;
			}
		}

		private void QueryAvailableNetworks()
		{
			RM.ViewingAvailableMobile = true;
			RM.CurrentNetwork.OperatorID = 0;
			RM.WanConState = State.SearchingAvailableNetworks;
			CS.OnPermittedWwanOperationsChanged(true);
			DM.QueryAvailableNetworks(false);
		}

		private void StopQueryAvailableNetworks()
		{
			RM.ViewingAvailableMobile = false;

			if((DM.Callbacks&CallbackState.NetworkAvailable)!=0)
				RM.WanConState=State.ManualSelectOperator;
			else if((DM.Callbacks&CallbackState.CardDetected)!=0)
				RM.WanConState=State.CredentialsCleared;

			CS.OnPermittedWwanOperationsChanged(false);
		}

		private void Connect()
		{
			logger.Log(TraceLevel.Info, "ConState at Connect="+ RM.WanConState);

			// to avoid possible/impossibly complex code sections. connection is only possible for these
			// states.  if we are in some other state it means that connection wasnt possible for the
			// state being in place.

			switch(RM.WanConState)
			{
				case State.ManualSelectOperator:
				case State.SearchingAvailableNetworks:
				case State.CredentialsCleared:
				{
					break;
				}
				default:
				{
					return;
				}
			}

			Session locSess = null;

			if(SM.State == SMState.SMIdle || SM.State == default(SMState))
				SM.State = SMState.SMSingleSession;

			if(WANSDK.State != SdkState.Running)
			{
				logger.Log(TraceLevel.Verbose, "WANSDK.State is " + WANSDK.State);
				throw new InvalidOperationException();
			}

			RM.WanConState = State.Connecting;
			locSess = SM.Add(Guid.NewGuid());

			DM.DevSettings.OpServSel.UseChosenServSelPref();

			if(locSess != null)
			{
				// Session deleted when disconnection is init
				SM.DisconPhase=DisconnectReason.DataSessionConnecting;
				logger.Log(TraceLevel.Info, "DisconPhase is "+ SM.DisconPhase);
				locSess.OpenWan();
			}
		}

		public void SelectWan(Int32 operatorID, ConnectionType connectionType)
		{
			RM.SelectedNetwork = operatorID;

			// wrong to fix this here, but we need to do an early check based on preferred carriers
			// and isprov string values, because this restriction isnt implemented in the sdk core

			RM.UpdateCurrentCarrierName(operatorID);

			logger.Log(TraceLevel.Info, "Set WanServData.Network to "+RM.WanServData.Network);

			Boolean connectInProgress;
			OpInfoAct selectedAccTech, devAccTech;

			String currentCarrierID = WANSDK.Wan.CarrierId;

			switch (connectionType)
			{
				case ConnectionType.GPRS:
				case ConnectionType.EDGE:
				case ConnectionType.GSM:
				case ConnectionType.CSD:
				selectedAccTech = OpInfoAct.gsm;
				break;

				case ConnectionType.UMTS:
				case ConnectionType.HSDPA:
				case ConnectionType.HSUPA:
				case ConnectionType.HSUPAHSDPA:
				case ConnectionType.HSPAPlus:
				selectedAccTech = OpInfoAct.wcdma;
				break;

				default:
				selectedAccTech = OpInfoAct.none;
				break;
			}

			switch (RM.WanServData.Bearer)
			{
				case ConnectionType.GPRS:
				case ConnectionType.EDGE:
				case ConnectionType.GSM:
				case ConnectionType.CSD:
				devAccTech = OpInfoAct.gsm;
				break;

				case ConnectionType.UMTS:
				case ConnectionType.HSDPA:
				case ConnectionType.HSUPA:
				case ConnectionType.HSUPAHSDPA:
				case ConnectionType.HSPAPlus:
				devAccTech = OpInfoAct.wcdma;
				break;

				default:
				devAccTech = OpInfoAct.none;
				break;
			}

			RM.WanServData.Bearer = connectionType;

			logger.Log(TraceLevel.Info, "SelectWan: Current Operator={0}, currentAccessTech={1}, To={2}, accessTech={3}",
				RM.CurrentNetwork.OperatorID, devAccTech, operatorID, selectedAccTech); // for changed behaviour 11/05/06 - notice that currently the call[opid] may invoke a real nw scan and so on each individually selectwan call

			DM.ServiceSelectionPreferenceChanged();

			if (operatorID.ToString() == currentCarrierID && devAccTech != OpInfoAct.none && selectedAccTech == devAccTech)
			{
				logger.Log(TraceLevel.Info, "Already on correct n/w and access tech");
				RM.SelectedNetwork = 0;
				RM.AddWanEventType(EventType.OpSelComplete);
				logger.Log(TraceLevel.Info, "WanConState={0}", RM.WanConState);
				OnPermittedWwanOperationsChanged(false);
				return;
			}

			State savedWanConStateFromBeforeCall = RM.WanConState; // bit of a hack, but this is the most obvious way to only notify the custom code about cancellations when theyre relevant, i.e.( only when the connectionservices was busy opselecting the time the cusotm code called selectwan


			RM.WanConState = State.AutoSelectOperator; // notice - has no effect if opselection happens with auto mode (not on, off or is unsupported or is unknown etc)
			DM.NetworkAvailableOpSelAdd();

			DM.CallTimeoutFunction(ProgressBarAction.ManuallySelectOperator); //overloaded sync timer at the moment - should be a different timer really - previously WAN.SDKTimeout

			connectInProgress = DM.DevSettings.OpServSel.SelectOperatorManually(operatorID, selectedAccTech, false); //no force command

			logger.Log(TraceLevel.Verbose, "ConnectToWan: WAN SelectOperator-RC({0})={1}", operatorID,connectInProgress);

			if(!connectInProgress)
			{
				DM.NetworkAvailableOpSelRemove();
				SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);

				RM.AddException(new QualaliaException(Galrotro.Base.Contracts.MessageID.MsgOpSelFail));

				DM.DevSettings.OpServSel.SelectOperatorAutomatically();

				RM.UpdateCurrentCarrierName((int)DI.CarrierId);
				DM.DevSettings.OpServSel.UseChosenServSelPref();
			}

			OnPermittedWwanOperationsChanged(false); // no matter what, unblock the ui
			RM.WanConState = savedWanConStateFromBeforeCall;
		}

		static internal void Disconnect(DisconnectReason reason)
		{
			if(WANSDK.State != SdkState.Running)
				throw new InvalidOperationException();

			Session session = SM.GetSession();

			if(session != null)
			{
				session.Call.Disconnect(reason);
			}

			if(session == null)
			{
				session = new Session();
				session.Call = new ConnectionCall();
				session.Call.Disconnect(DisconnectReason.UserRequested);
			}
		}

		// CancelConnect manages cancelling a disconnect
		private void CancelDisconnect()
		{
			Session session = SM.GetSession();

			if(session.SessionID == Guid.Empty)
			{
			   	logger.Log(TraceLevel.Verbose, "CancelDisconnect ignored: no Data session");
				return;
			}

			if(RM.WanConState != State.Disconnecting)
			{
				logger.Log(TraceLevel.Verbose, "CancelDisconnect ignored: not Disconnecting");
				return;
			}

			logger.Log(TraceLevel.Verbose, "CancelDisconnect: previous="+session.SState);
			session.SState = SessionState.CancelDisconnect;
		}

		public ConnectionData ReadMobileConnectionData()
		{
			return RM.ReadConnectionData();
		}

		public EventData ReadEventData()
		{
			if(RM == null)
				return null;
			return RM.ReadEventData();
		}

		public bool RequestPIN(string pinValue, bool enterPIN)
		{
			return DM.ChangeSimSecurity(pinValue, enterPIN);
		}

		public void SetPIN(string value, PinPuk option, string newPin)
		{
			if(WANSDK.State != SdkState.Running)
				throw new InvalidOperationException();
			DM.SetPIN(value, option, newPin);
		}

		public bool ChangePIN(string oldValue, string newValue, PinPuk option)
		{
			if(option == PinPuk.Pin1 || option == PinPuk.Pin2)
			{
				bool bPin2 = option == PinPuk.Pin2;
				return DM.ChangePin(newValue, oldValue, bPin2);
			}
			else
			{
				throw new ArgumentException("Cannot change "+option);
			}
		}

		internal static IOpcoIdCorrector OpcoIdCorrector { get; set; }

		Galrotro.Data.ImsiType imsiType;
		public Galrotro.Data.SwitchStatus SwitchImsi(Galrotro.Data.ImsiType imsiType)
		{
			if (DM.CurDev == null
				|| string.IsNullOrEmpty(DM.CurDev.Manufacturer)
				|| string.IsNullOrEmpty(DM.CurDev.Model)
				|| imsiType == ImsiType.None)
			{
				logger.Log(TraceLevel.Error, "SwitchImsi: Sanity check failed");
				return Galrotro.Data.SwitchStatus.Failed;
			}

			if (SM.DisconPhase == DisconnectReason.DataSessionConnecting
				|| SM.DisconPhase == DisconnectReason.DataSessionConnected)
				SM.DisconReason = DisconnectReason.ImsiSwitched;

			this.imsiType = imsiType;
			WANSDK.Reset (SwitchImsiOnSdkReset, true);

			return imsiSwitchStatus;
		}

		private bool SwitchImsiOnSdkReset (MWan mwan)
		{
			RM.WanServData.InternationalRoaming = Galrotro.Data.ImsiType.None;

			RM.WanConState = State.Cleared;
			DM.FreshenDevices();

			imsiSwitchStatus = ImsiSwitcher.Switch(DM.CurDev.Model, DM.CurDev.ComPort,
				imsiType);

			TraceLevel traceLevel;
			if(imsiSwitchStatus == SwitchStatus.Success
				|| imsiSwitchStatus == SwitchStatus.AlreadyEnabled)
				traceLevel = TraceLevel.Info;
			else
				traceLevel = TraceLevel.Error;

			logger.Log(traceLevel, "SwitchImsi returns " + imsiSwitchStatus);

			return imsiSwitchStatus == Galrotro.Data.SwitchStatus.Failed;
		}

		public void AddWanDeviceSelected(Galrotro.Data.ConnectivityType ct, DeviceType dt)
		{
			if (addDeviceDialog == null)
			{
				CS.OnPermittedWwanOperationsChanged(true);
				addDeviceDialog = new AddDeviceDialog ();
			}

			addDeviceDialog.Selected(ct, dt);
		}

		private void AddWanDeviceCompleted()
		{
			if (addDeviceDialog != null)
			{
				addDeviceDialog.Completed();
				addDeviceDialog = null;
				CS.OnPermittedWwanOperationsChanged(false);
			}
		}

		public void RemoveContacts(Galrotro.Data.ContactsOption option)
		{
			PB.OverwritePhonebook (option, 0, null, null);
		}

		public List<PhonebookEntry> ReadContacts(ContactsOption option)
		{
			List<PhonebookEntry> phonebookEntries = new List<PhonebookEntry>();
			PB.GetPhonebookEntries(option, phonebookEntries);
			return phonebookEntries;
		}

		public void SaveContacts(ContactsOption option, List<PhonebookEntry> phonebookEntries)
		{
			int index = 0;
			string[] nameCollection = new string[phonebookEntries.Count];
			string[] phoneCollection = new string[phonebookEntries.Count];

			foreach(PhonebookEntry entry in phonebookEntries)
			{
				nameCollection[index] = entry.Name;
				phoneCollection[index] = entry.Phone;
				index++;
			}

			PB.OverwritePhonebook(option, nameCollection.Length, nameCollection, phoneCollection);
		}



		public void RemoveSmsMessages(RemoveSmsOption remove)
		{
			SMS.ClearSmsMemory(remove == RemoveSmsOption._sims, remove == RemoveSmsOption._sims);
		}

		public SmsData ReadSmsData()
		{
			SmsData smsData = new SmsData();
			if(WANSDK.State != SdkState.Running)
			{
				smsData.IsReady = InfoMode.ConnectionServiceIsStopped;
				return smsData;
			}

			if(SMS.SmsSettings == null)
			{
				smsData.IsReady = InfoMode.NotReady;
				return smsData;
			}

			SmsManager.SMSInfo i = SMS.SmsInfo;
			smsData.SupportsSms = i.SupportsReceivingSms;
			smsData.FreeSmsCapacity = (int)i.FreeSmsSlots;
			smsData.SendSmsAllowed = i.SupportsSendingSms;
			smsData.SendSmsSupportsUnicode = i.SendSmsSupportsUnicode;
			smsData.FreeSlotsInvalid = i.FreeSlotsInvalid;
			smsData.IsReady = i.IsReady;
			return smsData;
		}

		public PhonebookData ReadPhonebookData()
		{
			PhonebookData phonebookData = new PhonebookData();

			if(WANSDK.State != SdkState.Running)
			{
				phonebookData.IsReady = InfoMode.ConnectionServiceIsStopped;
				return phonebookData;
			}

			PhonebookManager.PhonebookInfo i = PB.PbInfo;
			phonebookData.SupportsContactsOnSim = i.PhonebookOnSim;
			phonebookData.SupportsContactsOnDevice = i.PhonebookOnDevice;
			phonebookData.FreeSimContactsCapacity = i.FreePbSimEntries;
			phonebookData.FreeDeviceContactsCapacity = i.FreePbDevEntries;
			phonebookData.NumberSimContactsUsed = (Int32)i.CurrentPbSimEntries;
			phonebookData.NumberDeviceContactsUsed = (Int32)i.CurrentPbDevEntries;
			phonebookData.PhonebookSupportsUnicode = i.PhonebookSupportsUnicode;
			phonebookData.MaxDeviceContactNameLength = (Int32)i.MaxDevPbNameLength;
			phonebookData.MaxSimContactNameLength = (Int32)i.MaxSimPbNameLength;
			phonebookData.MaxDeviceContactNumberLength = (Int32)i.MaxDevPbNumberLength;
			phonebookData.MaxSimContactNumberLength = (Int32)i.MaxSimPbNumberLength;
			phonebookData.IsReady = i.IsReady;
			return phonebookData;
		}

		private void SmsPropertiesChanged()
		{
			SMS.ResetSmsParams();
		}

        public void SendSms(Guid id, string to, string message, DateTime time, SendSmsMode outbox)
        {
            string error = string.Empty;
            bool bError = false;

            switch (outbox)
            {
                case SendSmsMode._saveOnly:
                    SmsContactServer.SetSendingState(id);
                    break;
                case SendSmsMode._saveAndSend:
                    SmsContactServer.InsertSms(new Sms(id, to, message, DateTime.Now)
                    {
                        Folder = SmsFolder.Outbox.ToString(),
                        State = SmsState.Sending
                    });
                    break;
                case SendSmsMode._sendOnlyAndNotSave:
                    break;
            }

            try
            {
                bError = SMS.SendSms(to, message, out error);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "SendSms", ex);
                bError = false;
                error = ex.Message;
            }

            switch (outbox)
            {
                case SendSmsMode._saveOnly:
                    if (bError)
                    {
                        SmsContactServer.SentOk(id);
                    }
                    else
                    {
                        SmsContactServer.SentError(id, error);
                    }
                    break;
                case SendSmsMode._saveAndSend:
                    if (bError)
                    {
                        SmsContactServer.SentOk(id);
                    }
                    else
                    {
                        SmsContactServer.SentError(id, error);
                        throw new QUALALIASendSMSException("SaveInOutbox", null, "SendSms", error);
                    }
                    break;
                case SendSmsMode._sendOnlyAndNotSave:
                    if (!bError)
                    {
                        throw new QUALALIASendSMSException("BypassOutbox", null, "SendSms", error);
                    }
                    break;
            }
        }

		public SmsInfo EvaluateSms(string message)
		{
			SmsInfo i;
			string m;
			if(SMS.EvaluateSms("123456", message, out i,  out m))
				return i;
			return null;
		}

		public void SendUssdCommand(string param)
		{
			UC.SendUssdCommand(param);
		}

		internal interface ISyncRequestEventArgs
		{
			void Execute (object sender);
		}

		internal delegate void SyncRequestEventHandler(object sender, ISyncRequestEventArgs request);
		internal event SyncRequestEventHandler SyncRequest;
		internal void OnSyncRequest(object sender, ISyncRequestEventArgs request)
		{
			SyncRequest(sender, request);
		}

		internal static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default, "SCS");
	}
}
