using System;
using System.IO;
using System.Security;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Galrotro.LogEngine;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.SmsProfileManager;
using Galrotro.NtServiceMessaging;
using Galrotro.Base.Win32;
using Galrotro.SmsContactManager;
using Galrotro.Base.Contracts;
using MWan = QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.MWan;
using MWanImplementation = QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.MWanImplementation;
using OpInfoAct = QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.OpInfoAct;
using WanDevPowerLevel = QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanDevPowerLevel;


namespace QUALALIA.ConnectionServices
{
	public sealed class ObraTo : IMobileConnectionServices, IAtCommands, IPhonebookHandler, ISmsHandler
	{
		internal static Logger	logger = Logger.GetLogger(CommonStrings.ConnectionServicesLoggerName, CommonStrings.ConnectionServicesLoggerId);
		#region Construction / Destruction
		#region Construction / Destruction - Components

		static internal ObraTo	CS;

		internal static Synchronizer		SY;

		internal static SessionManager		SM;

		internal static ResourceManager		RM;

		internal static DeviceManager		DM;

		internal static SmsManager			SMS;

		internal static PhonebookManager	PB;

		internal static DeviceInfoCache		DI;
		
		internal static ITrafficOptimiser	TO;

		internal static WanSdk				WANSDK;

		internal static HandleUssdCommands	UC;

		internal static AutoPlayCanceller	autoPlayCanceller = null;

		private AbcNotifier abcNotifier;
		#endregion

		#region Construction / Destruction - Methods

		private bool disposed;

		/// <summary>
		/// Runs once per instance through GetConnectionServices. Only fetches the managers and
		/// prepares tracing. The WWAN SDK itself is created later by Startup when the Startup
		/// opcode arrives.
		/// </summary>
		private ObraTo()
		{
			using (Tracer t = new Tracer())
			{
				try
				{
					disposed = false;
					SY = Synchronizer.GetSynchronizer();		// SY gets created

					SM = SessionManager.GetSessionManager();	// SM gets created
					RM = ResourceManager.GetResourceManager();	// RM gets created
					DM = DeviceManager.GetDeviceManager();
					SMS = SmsManager.GetSmsManager();
					PB = PhonebookManager.GetPhonebookManager();
					UC = HandleUssdCommands.GetHandleUssdCommands();
					csThreadId = Thread.CurrentThread.ManagedThreadId;

					// The notifier object is fetched here but is only initialized in
					// AfterSdkCreation, once WANSDK exists.
					abcNotifier = AbcNotifier.GetObject();

					// TO stays null when the optimisation client is not allowed, so every later
					// use of TO checks for null first.
					if (OpcoSettings.Profile.OptimisationClient.Allowed)
					{
						TO = TrafficOptimiser.GetTrafficOptimiser();
					}
					else
					{
						TO = null;
					}

					M3ServiceCommunication.Initialize();

					// Must run before WanSdk.GetWanSdk in Startup, so that interface tracing and
					// device detection are configured before the SDK is created.
					BeforeSdkCreation();

				}
				catch (Exception ex)
				{
					logger.Log(TraceLevel.Error, ex);
				}
			}

		}
		
		/// <summary>
		/// Lazily creates the single instance under a lock. The constructor logs and swallows its
		/// own exceptions, so the instance returned may be only partly initialized.
		/// </summary>
		internal static ObraTo GetConnectionServices()
		{
			lock (typeof(ObraTo))
				if (CS == null)
					CS = new ObraTo();
			return CS;
		}

		~ObraTo()
		{
			Dispose(false);
		}

		/// <summary>
		/// Only the explicit Dispose path does any work; the finalizer call with disposing false
		/// returns at once. disposed is set last, so if a step throws, a later Dispose runs the
		/// whole sequence again.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (disposed)
				return;
			else if (!disposing)
				return;

			// Release disposable objects that this class uses directly.
			using (Tracer t = new Tracer(disposing))
			{
				try
				{
					M3ServiceCommunication.DeInitialize();
					abcNotifier.Deinitialize();
					if (WANSDK != null)
						WANSDK.Dispose();
					WANSDK = null;
					if(autoPlayCanceller != null)
					{
						autoPlayCanceller.Dispose();
						autoPlayCanceller = null;
					}
					if (TO != null)
						TO.Finalize(false);
					TO = null;
					SY.StopTimer();
					// Clearing CS lets a later GetConnectionServices build a fresh instance.
					CS = null;
					GC.KeepAlive(this);
					disposed = true;
				}
				catch (Exception ex)
				{
					logger.Log(TraceLevel.Error, ex);
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs only until startupDone is set. The flag is set after WANSDK.StartUp returns, so if
		/// an earlier step throws, the next Startup repeats the whole sequence.
		/// </summary>
		private void Startup()
		{
			if (!startupDone)
			{
				autoPlayCanceller = new AutoPlayCanceller();
				// Cancel AutoPlayactions each time we access a Galrotro product.
				autoPlayCanceller.DoCancel();
            
				WANSDK = WanSdk.GetWanSdk();	// WANSDK gets created - see WanSdk constructor ...
				// The handlers are attached before StartUp so that the Starting and Started events
				// raised during it are received.
				WANSDK.Starting	+= BeforeSdkStartup;
				WANSDK.Started	+= AfterSdkStartup;
				WANSDK.Stopping	+= BeforeSdkShutdown;
				WANSDK.Stopped	+= AfterSdkShutdown;

				// Must come before StartUp: the Synchronizer binds to WANSDK.Wan and its timer
				// starts here.
				AfterSdkCreation();

				WANSDK.StartUp();

				startupDone = true;
			}
		}

		private void BeforeSdkCreation()
		{
			using (Tracer t = new Tracer())
			{
				if (DM.EnableInterfaceTrace())
				{
					InterfaceWrapper.WwanWrapper.IntfcTraceConfig.LogFiles(Logger.FileName("iftrace"), Logger.FileName("iftraceBackup"));
						
					// The file name is appended without a separator, so ProcessLogDirectory is
					// expected to end with one.
					string ProcessLogPath = DirectoryHandler.ProcessLogDirectory;	// Path, did not work as DLL parameter.
					string BackupFile = Logger.LogFileBaseName("DiagnosticsBackup");
					string LogFile = Logger.LogFileBaseName("Diagnostics");
					string DiagnosticsLog = ProcessLogPath + LogFile;
					// An empty diagnostics file is created if it is missing. A failure here is
					// only traced, and MDiagnostic.Initialize still runs.
					if (!File.Exists(DiagnosticsLog))
					{
						try { File.Create(DiagnosticsLog).Close(); }
						catch (Exception e) { t.WriteErrorLine(e); }
					}
					InterfaceWrapper.WwanWrapper.MDiagnostic.Initialize(ProcessLogPath, LogFile, BackupFile);
				}
			
				InterfaceWrapper.WwanWrapper.MDeviceInfoList.InitDeviceDetection(Registry.CurrentUser, "Galrotro", "WwanSdk");
			}
		}

		private void AfterSdkCreation()
		{
			using (Tracer t = new Tracer())
			{
				// Start the Synchronizer's timer
				SY.InitializeWanEventSynchronization(WANSDK.Wan);
				SY.StartTimer();
				abcNotifier.Initialize(WANSDK, this);
				DI = DeviceInfoCache.GetDeviceInfoCache();
				RM.Initialize();
				DM.Initialize();
				DM.DeselectComPort();
			}
		}

		/// <summary>
		/// Raised by WANSDK.Starting. Every listener registered here is removed again in
		/// AfterSdkShutdown, so a restart does not register it twice.
		/// </summary>
		private void BeforeSdkStartup(object sender, CsEventArgs e)
		{
			using (Tracer t = new Tracer())
			{
				DM.ConfigureInterfaceTrace();
				// Register Event listeners
				DI.RegisterEventListeners();  
				UC.WaitForUssdMessageAdd();	// Set UC
				SMS.ResetSmsReadyListeners(); 
				SMS.RegisterListeners(); // SMS Unit gets created
				PB.RegisterListeners();	// PB Unit gets created
				MWan.RawErrorMonitoring = true;
				DM.EstablishCurrentDevice(null);
			}
		}

		private void AfterSdkStartup(object sender, CsEventArgs e)
		{
			using (Tracer t = new Tracer())
			{
				// activate this disconnection handling
				DM.SetNoServiceDisconnect();	// Sets Actual Modem and when No Service must declare disconnect INT
				
				// Event Listeners (AtExit)
				CS.AtExit += DM.WaitForDisconnectOnExit;
				// The handlers run in the order they were added. Each may register as a waiter,
				// and QuitM3 proceeds only after every waiter has called back.
				CS.AtExit += DM.WaitForPowerDownOnDeselect;
				CS.AtExit += DM.DisconnectOnExit;
				CS.AtExit += DM.PowerDownOnDeselect;
			}
		}

		private void BeforeSdkShutdown(object sender, CsEventArgs e)
		{
			using (Tracer t = new Tracer())
			{
				// SDK Events - here because referencet to device doing this - but imho could be after startup.
				WANSDK.Wan.Disabled -= DM.Disabled;
			}
		}

		private void AfterSdkShutdown(object sender, CsEventArgs e)
		{
			using (Tracer t = new Tracer())
			{
				// Stop receive WWAN events again because MWan.State != Started
				DM.OnDeviceDeselected();

				// element of .. Deinitialize, in case needed in BeforeShutDown move also the following 5 commands
				SMS.ClearSmsReadyListeners();
				SMS.DeregisterListeners();
				PB.DeregisterListeners();					
				DI.DeregisterEventListeners();
				UC.WaitForUssdMessageRemove();
				DM.ResetInterfaceTrace();

				// unsubscribe the event handlers from SY to avoid unnecessary execution at next Startup()
				CS.AtExit -= DM.WaitForDisconnectOnExit;
				CS.AtExit -= DM.WaitForPowerDownOnDeselect;
				CS.AtExit -= DM.DisconnectOnExit;
				CS.AtExit -= DM.PowerDownOnDeselect;
			}
		}
		#endregion
		#endregion

		#region Diagnostics

		/// <summary>
		/// Dumps every manager at Verbose level. All exceptions are caught and logged, so this
		/// never throws to the caller.
		/// </summary>
		public void DebugMIII()
		{
			try
			{
				logger.Log(TraceLevel.Verbose, "********** ConnectionServices" + Environment.NewLine
					+ DumpClassObject.DisplayObject(this) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** SessionManager" + Environment.NewLine
					+ DumpClassObject.DisplayObject(SM) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** ResourceManager" + Environment.NewLine
					+ DumpClassObject.DisplayObject(RM) + Environment.NewLine);
				if (RM.CurrentNetwork != null)	// This can be empty, run into null reference exception
					logger.Log(TraceLevel.Verbose, "+++ RM.CurrentNetwork" + Environment.NewLine
						+ DumpClassObject.DisplayObject(RM.CurrentNetwork) + Environment.NewLine);
				if (RM.WanServData != null)		// This can be empty, run into null reference exception
					logger.Log(TraceLevel.Verbose, "+++ RM.WanServData" + Environment.NewLine
					    + DumpClassObject.DisplayObject(RM.WanServData) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** DeviceManager" + Environment.NewLine
					+ DumpClassObject.DisplayObject(DM) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** SmsManager" + Environment.NewLine
					+ DumpClassObject.DisplayObject(SMS) + Environment.NewLine);
				if (SMS.SmsSettings != null)	// This can be empty, run into null reference exception
					logger.Log(TraceLevel.Verbose, "+++ SMS.SmsSettings" + Environment.NewLine
						+ DumpClassObject.DisplayObject(SMS.SmsSettings) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** PhonebookManager" + Environment.NewLine
					+ DumpClassObject.DisplayObject(PB) + Environment.NewLine);
				if (TO == null)
					logger.Log(TraceLevel.Verbose, "********** ITrafficOptimiser is null" + Environment.NewLine);
				else
					logger.Log(TraceLevel.Verbose, "********** ITrafficOptimiser" + Environment.NewLine
						+ DumpClassObject.DisplayObject(TO) + Environment.NewLine);
				logger.Log(TraceLevel.Verbose, "********** DeviceInfoCache" + Environment.NewLine
					+ DumpClassObject.DisplayObject(DI) + Environment.NewLine);
			}
			catch(Exception e)
			{
				logger.Log(TraceLevel.Error, e, "DebugMIII");
			}
		}


		#endregion


		//---------------------------------------	

		#region Session: Only single connection supported

		internal static MWan MWan
		{
			get
			{
				// Returns null before Startup has created the SDK and after Dispose.
				if (WANSDK == null)
					return null;	// instead of Assert to avoid crash in DI.Get (OnSelectWan) INT
				return WANSDK.Wan;
			}
		}

		#endregion

		#region helper methods

		[Conditional("DEBUG")]
		public void CheckMainThread()
		{
		}

		#endregion

		#region Events triggered by OpCodes

		private uint callbackWaiters;

		/// <summary>
		/// Detaches itself first, so it runs for one Stopped event only. It then raises SyncRequest
		/// with a null request.
		/// </summary>
		private void RequestDisposal(object sender, CsEventArgs e)
		{
			WANSDK.Stopped -= RequestDisposal;
			SyncRequest(this, null);
		}

		/// <summary>
		/// Second half of the exit sequence: OnAtExit, then SyncAtExit, then QuitM3, then
		/// WANSDK.ShutDown, then Stopped, then RequestDisposal.
		/// </summary>
		private void QuitM3()
		{
			// terminate bearer cleanly before disposing of WANSDK (must be in main thread) INT
			WANSDK.Stopped += RequestDisposal;	// Event then used in Startup - also checks kill in there !!
			WANSDK.ShutDown();
		}

		// called from main thread after all AtExit handlers have completed 
		private void QuitM3(object sender, EventArgs e)
		{
			// Only the last waiter to call back requests the quit. The counter is unsigned: a call
			// that arrives when it is already 0 wraps it to 4294967295 and returns without
			// requesting anything.
			if (--callbackWaiters > 0) return;	// avoid that 2 threads call Dispose twice

			SY.RequestSync(this, new QuitM3SyncEventArgs());
		}

		private class QuitM3SyncEventArgs : SyncEventArgs
		{
			public QuitM3SyncEventArgs()
			{
				this.ExecutionStrategy = SyncExecStrategy.Exit;
			}

			public override void Execute(object sender)
			{
				ObraTo csObj = (ObraTo)sender;
				csObj.QuitM3();
			}
		}

		// Events that can be used to warn consumers at exit, e.g. file(s) can be read/written
		private event EventHandler<AtExitEventArgs> AtExit;

		/// <summary>
		/// AtExit handlers report through e.WaitersCount how many callbacks they will make later.
		/// With no handlers, or a count of 0, the shutdown continues immediately.
		/// </summary>
		private void SyncAtExit()
		{
			logger.Log(TraceLevel.Info, "Executing AtExit actions ...");
			if (AtExit != null)
			{
				AtExitEventArgs e = new AtExitEventArgs(this.QuitM3);
				AtExit(this, e);
				callbackWaiters = e.WaitersCount;
			}
			if (callbackWaiters == 0)
				QuitM3();
		}
        		
		// Handle OpCode Exit.  Defer this so that we won't be in the thread pool.
		private class AtExitSyncEventArgs : SyncEventArgs
		{
			public AtExitSyncEventArgs()
			{
				ExecutionStrategy = SyncExecStrategy.Exit;
			}

			public override void Execute(object sender)
			{
				ObraTo csObj = (ObraTo)sender;
				csObj.SyncAtExit();
			}
		}

		// Tell the Synchronization object that we want to Exit from the application
		private void OnAtExit()
		{
			// Close and Kill are left as they are. Any other run state is lowered to Exit before
			// the exit work is queued.
			if (SY.RunState != SyncRunState.Close && SY.RunState != SyncRunState.Kill)
				SY.RunState = SyncRunState.Exit;
			SY.RequestSync(this, new AtExitSyncEventArgs());
		}
		#endregion

		#region Events

		internal event EventHandler<PermittedWwanOperationsChangedEventArgs> PermittedWwanOperationsChanged;

		internal void OnPermittedWwanOperationsChanged(bool connectProhibited)
		{
			if (PermittedWwanOperationsChanged != null)
			{
				PermittedWwanOperationsChangedEventArgs e = new PermittedWwanOperationsChangedEventArgs(connectProhibited);
				PermittedWwanOperationsChanged(this, e);
			}
		}

		/// <summary>
		/// Initialized with an empty delegate so it can be raised without a null check. The same
		/// holds for M3WanConStateEvent.
		/// </summary>
		public static event EventHandler<M3OpCodeEventArgs> M3OpCodeEvent = delegate {};

		public static event EventHandler<M3WanConStateEventArgs> M3WanConStateEvent = delegate { };

		internal void NotifyAboutSuspending()
		{
			M3OpCodeEventArgs e = new M3OpCodeEventArgs(OpCode.Suspending);
			M3OpCodeEvent(this, e);
		}

		internal void UpdateWisprLogout(Galrotro.Data.State wanConState)
		{
			M3WanConStateEventArgs e = new M3WanConStateEventArgs(wanConState);
			M3WanConStateEvent(this, e);
		}

		private AddDeviceDialog addDeviceDialog;
		#endregion

		#region IMobileConnectionServices interface

		/// <summary>
		/// Engine calls this
		/// </summary>
		/// <param name="operation"></param>
		/// <param name="tickQueued"></param>
		public void Signal(OpCode operation, long tickQueued)
		{
			// Every opcode is forwarded to M3OpCodeEvent before it is handled, including opcodes
			// that reach the default case.
			logger.Log(TraceLevel.Info, "Signal: OpCode=" + operation + ";tickQueued=" + tickQueued);
			M3OpCodeEvent(this, new M3OpCodeEventArgs(operation));

			switch (operation)
			{
				// While an add-device dialog exists, WWAN operations are reported as prohibited.
				// They are re-permitted when the dialog completes, is killed, or its search fails.
				case OpCode.WatchForAddWanDevice:
					// Data available on thread "CSQuery" even by disabled radio modules
					if (addDeviceDialog == null)
					{
						OnPermittedWwanOperationsChanged(true);
						addDeviceDialog = new AddDeviceDialog();
					}
					addDeviceDialog.Watch();
					break;
				case OpCode.SearchForAddWanDevice:
					if (addDeviceDialog == null)
					{
						OnPermittedWwanOperationsChanged(true);
						addDeviceDialog = new AddDeviceDialog();
					}
					if (!addDeviceDialog.Search())
						OnPermittedWwanOperationsChanged(false);
					break;
				case OpCode.AddWanDevice:
					// Data not available (no event)
					if (DM.AddingWanDevice != WanDeviceType.None)
						AddWanDeviceCompleted();
					break;
				case OpCode.SearchForDevices:
					DM.SearchForDevices(true, tickQueued);
					break;
				case OpCode.RemoveWanDevice:
					DM.SearchForDevices(false, tickQueued);
					break;
				case OpCode.ConvertMassStorageDevices:
					// Data not available (no event)
					DM.ConvertMassStorageDevices();
					DM.DetectAndProbeDevices(ProbeMethod.ExcludeAllNewDevices, Galrotro.Data.DeviceType.SubDeviceSD2);
					break;
				case OpCode.ConnectivityManagerLoaded:
					// Data independent
					RM.WanConState = State.MissingSW;
					RM.AddWanEventType(EventType.ConnectivityManagerLoaded);
					OnPermittedWwanOperationsChanged(false);
					DM.FreshenDevices();
					// Blocks the calling thread for 12 seconds between refreshing the devices and
					// searching for them.
					System.Threading.Thread.Sleep(12000);
					DM.SearchForDevices(true, tickQueued);
					DM.PowerChangeSeen = false;
					break;
				case OpCode.SelectWan:
					break;
				case OpCode.DeselectWan:
					// Data not available (no event)
					RM.WanConState = State.NoDevice;
					break;

				case OpCode.ActualCarrierChange:
					OnPermittedWwanOperationsChanged(false);
					DM.DisableCurrentWanDev(WanDevPowerLevel.PowerOff, false);
					break;
				case OpCode.ActualCarrierReselect:
					DM.EnableCurrentWanDev(WanDevPowerLevel.PowerOff);
					break;
				case OpCode.SmartcardRemoved:
				case OpCode.SmartcardInserted:
					// Data not available (no event)
					break;
				case OpCode.IccidAvailable:
					// Data from ResourceManager.Network.USIMIccid
					OnPermittedWwanOperationsChanged(true);
					DM.ServiceSelectionPreferenceChanged();
					OnPermittedWwanOperationsChanged(false);
					break;

				case OpCode.Startup:
					// Handle Startup in MainForm Thread (on UI) to stop Synchronization processing of WAN events, the Timer needs whilst in Startup time for other initializations.
					Startup();
					break;
				case OpCode.Suspending:
				case OpCode.Exiting:
					// With an open dialog, it is only cancelled; otherwise operations are reported
					// as prohibited. In both cases the exit sequence starts.
					if (addDeviceDialog != null)
					{
						addDeviceDialog.Cancelled();
						addDeviceDialog = null;
					}
					else OnPermittedWwanOperationsChanged(true);

					this.OnAtExit();
					break;
				case OpCode.SearchForNetworksMessage:
					// Networks message was presented to user, start searching now
					QueryAvailableNetworks();
					break;
				case OpCode.StopSearchForAddWanDevice:
					// NetworksMessage was dismissed, stop searching for networks
					StopQueryAvailableNetworks();
					break;
				case OpCode.SmsPropertiesChanged:
					SmsPropertiesChanged();
					break;
				case OpCode.KillAddWanDeviceDialog:
					if (addDeviceDialog == null) break;
					// Operations are re-permitted only when Cancelled returns false.
					if (!addDeviceDialog.Cancelled()) OnPermittedWwanOperationsChanged(false);
					addDeviceDialog = null;
					break;
				case OpCode.Connect:
					RegistryData.MaiKpi("$*$C03");
					Connect();
					break;
				case OpCode.Disconnect:
					RegistryData.MaiKpi("$*$D03");
					Disconnect(DisconnectReason.NormalClientRequest);
					break;
				case OpCode.DisconnectDueToNoTraffic:
					Disconnect(DisconnectReason.DisconnectActivityPolicy);
					break;
				case OpCode.DisconnectDueToDailyThresholdPassed:
					Disconnect(DisconnectReason.PassedDailyThreshold);
					break;
				case OpCode.DisconnectDueToWeeklyThresholdPassed:
					Disconnect(DisconnectReason.PassedWeeklyThreshold);
					break;
				case OpCode.DisconnectDueToDisablingPlug:
					OnPermittedWwanOperationsChanged(true);
					Disconnect(DisconnectReason.DisablingPlug);
					break;
				case OpCode.CancelDisconnect:
					CancelDisconnect();
					break;
				case OpCode.InteractiveAucInfoReady:
					Session sesia = SM.GetSession();
					// An empty session stops here with a warning. Otherwise AucState is reset, and the
					// connect goes ahead only when the state is Connecting.
					if (sesia.SessionID == Guid.Empty)
					{
						logger.Log(TraceLevel.Warning, "InteractiveAucInfoReady: No Data Session");
						break;
					}
					sesia.AucState = AuthenticationType.None;
                    logger.Log(TraceLevel.Verbose, "Valid Data Session and current Call.");
                    if (RM.WanConState == State.Connecting)
                    {
                        sesia.Call.ConnectToWan(false);
                    }
                    else
						logger.Log(TraceLevel.Warning, "InteractiveAucInfoReady: WanConState not Connecting");
					break;
				case OpCode.CancelSelectWan:
					logger.Log(TraceLevel.Info, "CancelSelectWan was called when WanConState is " + RM.WanConState);
					Session aSession = SM.GetSession();
					// During Registering or Connecting the request becomes a disconnect. In any
					// other state only the pending manual operator selection is dropped and its
					// progress bar is timed out.
					switch (RM.WanConState)
					{
						case State.Registering:
						case State.Connecting:
							Disconnect(DisconnectReason.NormalClientRequest);
							break;
						default:
							// Required for bugfix on Operator selection (DeviceManager)
							SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
							DM.Sync_ProgressBarTimeout(ProgressBarAction.ManuallySelectOperator);
							break;
					}
					break;
				default :
					logger.Log(TraceLevel.Error, "Signal Default: operation=" + operation);
					break;
			}
		}

		  #region for app OpCodes

		private void QueryAvailableNetworks()
		{
			RM.ViewingAvailableMobile = true;
			RM.CurrentNetwork.OperatorID = 0;	// Fast do not search for operator
			RM.WanConState = State.Searching;
			OnPermittedWwanOperationsChanged(true);
			DM.QueryAvailableNetworks(false);
		}

		private void StopQueryAvailableNetworks()
		{
			RM.ViewingAvailableMobile = false;
			// NetworkAvailable takes precedence over CardDetected. If neither callback flag is
			// set, WanConState stays Searching.
			if ((DM.Callbacks & CallbackState.NetworkAvailable) != 0)
				RM.WanConState = State.NetworkAvailable;
			else if ((DM.Callbacks & CallbackState.CardDetected) != 0)
				RM.WanConState = State.CardDetected;
			OnPermittedWwanOperationsChanged(false);
		}

		/// <summary>
		/// Ignored silently unless the state is CardDetected, Searching or NetworkAvailable. SM is
		/// moved to single-session before the SDK check, so the exception below leaves it in
		/// SMSingleSession.
		/// </summary>
		private void Connect()
		{
			logger.Log(TraceLevel.Info, "ConState at Connect=" + RM.WanConState);
			if (RM.WanConState != State.CardDetected && RM.WanConState != State.Searching && RM.WanConState != State.NetworkAvailable)
				return;

			Session pSession = null;

			if (SM.State == SMState.SMIdle || SM.State == SMState.None)
				SM.State = SMState.SMSingleSession;

			//ALT: allow to run without an active device?
			if (WANSDK.State != SdkState.Running)
			{
				logger.Log(TraceLevel.Verbose, "WANSDK.State is " + WANSDK.State);
				throw new InvalidOperationException();
			}
			
			// Set before the session is added. If SM.Add returns null, the state stays Connecting
			// and no WAN is opened.
			RM.WanConState = State.Connecting;
			
			pSession = SM.Add(Guid.NewGuid());
			DM.DevSettings.OpServSel.UseChosenServSelPref();

			if (pSession != null)
			{
				SM.DisconPhase = DisconnectReason.RequestedByBearer;
				logger.Log(TraceLevel.Info, "DisconPhase is " + SM.DisconPhase);
				pSession.OpenWan();
			}
		}

		/// <summary>
		/// Selects the operator manually. On success or failure, WanConState is restored to its
		/// value on entry, and the dialog operations are re-permitted.
		/// </summary>
		public void SelectWan(int operatorID, ConnectionType connectionType)		// Actual Real Operator as given by UI.
		{
			RM.SelectedNetwork = operatorID;

			// If operating in Global Mar then force re-selection of carrier and spsInfo to refresh parameters regardless of current carrier.
			RM.UpdateCurrentCarrierName(operatorID);

			logger.Log(TraceLevel.Info, "Set WanServData.Network to " + RM.WanServData.Network);

			string currentCarrier = MWan.CarrierId;
			OpInfoAct accessTechnology;
			OpInfoAct currentAccessTechnology;

			// Connection types are grouped into GSM or WCDMA access technology. Any other type is
			// InfoUnknown and never counts as a match.
			switch (connectionType)
			{
				case ConnectionType.Gsm:
				case ConnectionType.Gprs:
				case ConnectionType.Egprs:
				case ConnectionType.GsmV:
					accessTechnology = OpInfoAct.AccessTechGSMYES;
					break;
				case ConnectionType.WcdmaV:
				case ConnectionType.Hsdpa:
				case ConnectionType.Hsupa:
				case ConnectionType.Wcdma:
				case ConnectionType.HspaPlus:
					accessTechnology = OpInfoAct.AccessTechWCDMAYES;
					break;
				default:
					accessTechnology = OpInfoAct.InfoUnknown;
					break;
			}

			// The current technology is taken from the bearer before it is overwritten below with
			// the requested type.
			switch(RM.WanServData.Bearer)
			{
				case ConnectionType.Gsm:
				case ConnectionType.Gprs:
				case ConnectionType.Egprs:
				case ConnectionType.GsmV:
					currentAccessTechnology = OpInfoAct.AccessTechGSMYES;
					break;
				case ConnectionType.WcdmaV:
				case ConnectionType.Hsdpa:
				case ConnectionType.Hsupa:
				case ConnectionType.Wcdma:
				case ConnectionType.HspaPlus:
					currentAccessTechnology = OpInfoAct.AccessTechWCDMAYES;
					break;
				default:
					currentAccessTechnology = OpInfoAct.InfoUnknown;
					break;
			}

			RM.WanServData.Bearer = connectionType;

			logger.Log(TraceLevel.Info, "SelectWan: Current Operator={0}, currentAccessTech={1}, To={2}, accessTech={3}",
				RM.CurrentNetwork.OperatorID, currentAccessTechnology, operatorID, accessTechnology);

			DM.ServiceSelectionPreferenceChanged();

			// Skips reselection only when the carrier and a known technology both match. Example:
			// operatorID 26202 with CarrierId "26202", current bearer Hsdpa and requested Wcdma
			// both map to WCDMA, so nothing is sent.
			if (operatorID.ToString() == currentCarrier && currentAccessTechnology != OpInfoAct.InfoUnknown && accessTechnology == currentAccessTechnology)
			{
				logger.Log(TraceLevel.Info, "Already on correct n/w and access tech");
				// Clearing SelectedNetwork marks the request as completed without a selection.
				RM.SelectedNetwork = 0;
				RM.AddWanEventType(EventType.OperatorSelectRequestCompleted);
				logger.Log(TraceLevel.Info, "WanConState={0}", RM.WanConState);
				OnPermittedWwanOperationsChanged(false);
				return;
			}

			bool selectOperatorMM;
			State oldState = RM.WanConState;

			RM.WanConState = State.SelectingOperator;
			DM.NetworkAvailableOpSelAdd();	// Obsolete method but this provides protection against timeout interrupt.

			// Trigger operator selection failure timeout only during manual selection
			DM.CallTimeoutFunction(ProgressBarAction.ManuallySelectOperator);

			selectOperatorMM = DM.DevSettings.OpServSel.SelectOperatorManually(operatorID, accessTechnology, false);

			logger.Log(TraceLevel.Verbose, "ConnectToWan: WAN SelectOperator-RC({0})={1}", operatorID, selectOperatorMM);

			// On failure, the device falls back to automatic selection, the carrier name is
			// refreshed from the device, and the user's service-selection preference is restored.
			if (!selectOperatorMM)
			{
				//ALT: The operator selection was impossible because:
				// a. the card is locked;
				// b. M3 is not connected to the card;
				// c. M3 had sent an unsupported command;
				// d. any other internal problems.

				DM.NetworkAvailableOpSelRemove();	// Obsolete method but this aligns with DeviceManager SelectOperatorManually.
				SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);

				RM.AddException(new QualaliaException(MessageID.ManualOperatorSelection));
				//ALT: Go and check the reason of failure. It could be wrong to do so:
				// because the response contains too high access technology
				// because the response contains too low access technology
				// because the response has wrong operator id
				// because the response always provides mystic OpInfo - not yet

				//ALT: fall back to automatic operator selection
				DM.DevSettings.OpServSel.SelectOperatorAutomatically();

				// Check for changes of the operator (e.g. L&F/Turkey with designated OpInfo ordering)
				RM.UpdateCurrentCarrierName((int)DI.CarrierId);	// Will also get the current operator again - read from WWAN device.

				// Must restore to users prefered operator selection when operator selection fails - the prefered Network is USIM:IMSI.
				DM.DevSettings.OpServSel.UseChosenServSelPref();
			}

			OnPermittedWwanOperationsChanged(false);
			RM.WanConState = oldState;
		}

		/// <summary>
		/// Throws unless the SDK is running. Traffic optimisation is stopped before the call is
		/// torn down.
		/// </summary>
		internal static void Disconnect(DisconnectReason reason)
		{
			//ALT: allow to run without an active device?
			if (WANSDK.State != SdkState.Running)
				throw new InvalidOperationException();
			if (TO != null)		// OptimiseTrafficClient may not be activated
				TO.Stop();
			Session pSession = SM.GetSession();
			if (pSession != null)
			{
				pSession.Call.Disconnect(reason);
			}
			// With no session, a throwaway Session and ConnectionCall still send a disconnect.
			// That disconnect always uses NormalClientRequest, whatever reason was passed.
			if (pSession == null)
			{
				// The pSession has been removed for some reason e.g. Bearer went away via
				// a smart card removal, device disconnection, or hung operation
				pSession = new Session();
				pSession.Call = new ConnectionCall();
				pSession.Call.Disconnect(DisconnectReason.NormalClientRequest);
			}
		}

		/// <summary>
		/// Only marks the session. It acts only while Disconnecting and only for a session with a
		/// non-empty id.
		/// </summary>
		private void CancelDisconnect()
		{
			Session pSession = SM.GetSession();
			if (pSession.SessionID == Guid.Empty)
			{
				logger.Log(TraceLevel.Verbose, "CancelDisconnect ignored: no Data session");
				return;
			}
			if (RM.WanConState != State.Disconnecting)
			{
				logger.Log(TraceLevel.Verbose, "CancelDisconnect ignored: not Disconnecting");
				return;
			}
			logger.Log(TraceLevel.Verbose, "CancelDisconnect: previous=" + pSession.SState);
			pSession.SState = SessionState.CancelDisconnect;
		}
		  #endregion

		public ConnectionData ReadMobileConnectionData()
		{
			return RM.ReadConnectionData();
		}

		public EventData ReadEventData()
		{
			// RM can be null here, so callers get null instead of an exception.
			if (RM == null)
				return null;
			return RM.ReadEventData();
		}
		#endregion

		#region SMS Card handling

		public bool RequestPIN(string pinValue, bool enterPIN)
		{
			return DM.ChangeSimSecurity(pinValue, enterPIN);
		}

		public void SetPIN(string value, PinPuk option, string newPin)
		{
			if (WANSDK.State != SdkState.Running)
				throw new InvalidOperationException();
			DM.SetPIN(value, option, newPin);
		}

		public bool ChangePIN(string oldValue, string newValue, PinPuk option)
		{
			if (option == PinPuk.Pin || option == PinPuk.Puk)
			{
				bool bPIN2 = (option == PinPuk.Puk);
				return DM.ChangePin(newValue, oldValue, bPIN2);
			}
			else
				throw new ArgumentException("Cannot change " + option);
		}

		/// <summary>
		/// Switches the SIM card in the modem.
		/// </summary>
		/// <param name="imsiType">An instance of a ImsiType (basically vfuk and rest-of-world)</param>
		/// <returns></returns>
		public SwitchStatus SwitchImsi(ImsiType imsiType)
		{
			// Fails with SwCriticalError unless a current device with manufacturer and model is
			// known and a real IMSI type is requested.
			if (DM.CurDev == null || string.IsNullOrEmpty(DM.CurDev.Manufacturer) || string.IsNullOrEmpty(DM.CurDev.Model) || imsiType == ImsiType.None)
			{
				logger.Log(TraceLevel.Error, "SwitchImsi: Sanity check failed");
				return SwitchStatus.SwCriticalError;
			}
			// change the disconnect reason to Device Removed, then we would not lose our provider details
			if (SM.DisconPhase == DisconnectReason.RequestedByBearer
				|| SM.DisconPhase == DisconnectReason.CompletedByBearer )
			{
				SM.DisconReason = DisconnectReason.DeviceRemoved;
			}
			this.imsiType = imsiType;
			// The switch itself runs in SwitchImsiOnSdkReset during the SDK reset. The value
			// returned below is whatever that callback last stored, and it is SwCriticalError
			// before any switch has run.
			WANSDK.Reset(SwitchImsiOnSdkReset, true);	// made SDKReset to force SDK SdkState.Stopping;
			return imsiSwitchStatus;
		}

		SwitchStatus imsiSwitchStatus = SwitchStatus.SwCriticalError;

		private ImsiType imsiType;

		// This is used as the callback delegate to WanSdk.Reset method
		private bool SwitchImsiOnSdkReset(MWan mwan)
		{
			RM.WanServData.InternationalRoaming = ImsiType.None;
			RM.WanConState = State.MissingSW;
			DM.FreshenDevices();

			imsiSwitchStatus = ImsiSwitcher.Switch(DM.CurDev.Model, DM.CurDev.ComPort, imsiType);

			TraceLevel level;
			if (imsiSwitchStatus == SwitchStatus.SwSucceed || imsiSwitchStatus == SwitchStatus.SimImsiTheSame)
				level = TraceLevel.Info;
			else
				level = TraceLevel.Error;
			logger.Log(level, "SwitchImsi returns " + imsiSwitchStatus);

			return imsiSwitchStatus == SwitchStatus.SwCriticalError;
		}
		#endregion

		#region Wan device handling

		public void AddWanDeviceSelected(ConnectivityType ct, DeviceType dt)
		{
			if (addDeviceDialog == null)
			{
				OnPermittedWwanOperationsChanged(true);
				addDeviceDialog = new AddDeviceDialog();
			}
			addDeviceDialog.Selected(ct, dt);
		}

		private void AddWanDeviceCompleted()
		{
			// Re-permits operations only when a dialog was actually open.
			if (addDeviceDialog != null)	// Null is allowed when called from BuildUI
			{
				addDeviceDialog.Completed();
				addDeviceDialog = null;
				OnPermittedWwanOperationsChanged(false);
			}
		}
		#endregion
		
		#region IPhonebookHandler Members

		public void RemoveContacts(ContactsOption option)
		{
			// Passing a count of 0 with null arrays overwrites the phonebook with nothing.
			PB.OverwritePhonebook(option, 0, null, null);
		}

		public List<PhonebookEntry> ReadContacts(ContactsOption option)
		{
			List<PhonebookEntry> entriesList = new List<PhonebookEntry>();
			PB.GetPhonebookEntries(option, entriesList);
			return entriesList;
		}

		public void SaveContacts(ContactsOption option, List<PhonebookEntry> phonebookEntries)
		{
			// Names and numbers stay index-aligned with the list. An empty list writes a count of
			// 0 with empty arrays.
			int entryCount = 0;
			string[] names = new string[phonebookEntries.Count];
			string[] numbers = new string[phonebookEntries.Count];
			foreach(PhonebookEntry entry in phonebookEntries)
			{
				names[entryCount] = entry.Name;
				numbers[entryCount] = entry.Phone;
				entryCount++;
			}
			PB.OverwritePhonebook(option, names.Length, names, numbers);
		}

		public PhonebookData ReadPhonebookData()
		{
			PhonebookData phonebookData = new PhonebookData();
			// ServiceNotRunning is returned with every other field left at its default.
			if (WANSDK.State != SdkState.Running)
			{
				phonebookData.IsReady = InfoMode.ServiceNotRunning;
				return phonebookData;
			}
			PhonebookManager.PhonebookInfo info = PB.PbInfo;
			phonebookData.SupportsContactsOnSim = info.PhonebookOnSim;
			phonebookData.SupportsContactsOnDevice = info.PhonebookOnDevice;
			phonebookData.FreeSimContactsCapacity = info.FreePbSimEntries;
			phonebookData.FreeDeviceContactsCapacity = info.FreePbDevEntries;
			phonebookData.NumberSimContactsUsed = (int)info.CurrentPbSimEntries;
			phonebookData.NumberDeviceContactsUsed = (int)info.CurrentPbDevEntries;
			phonebookData.PhonebookSupportsUnicode = info.PhonebookSupportsUnicode;
			phonebookData.MaxDeviceContactNameLength = (int)info.MaxDevPbNameLength;
			phonebookData.MaxSimContactNameLength = (int)info.MaxSimPbNameLength;
			phonebookData.MaxDeviceContactNumberLength = (int)info.MaxDevPbNumberLength;
			phonebookData.MaxSimContactNumberLength = (int)info.MaxSimPbNumberLength;
			phonebookData.IsReady = info.IsReady;

			return phonebookData;
		}

		#endregion

		#region ISmsHandler Members

		public void RemoveSmsMessages(RemoveSmsOption remove)
		{
			SMS.ClearSmsMemory(remove == RemoveSmsOption.SmsOnSim, remove == RemoveSmsOption.SmsOnSim);
		}

		public SmsData ReadSmsData()
		{
			SmsData smsData = new SmsData();
			// The SDK state is checked before the SMS settings, so a stopped service reports
			// ServiceNotRunning even when the settings are missing.
			if (WANSDK.State != SdkState.Running)
			{
				smsData.IsReady = InfoMode.ServiceNotRunning;
				return smsData;
			}
			if (SMS.SmsSettings == null)
			{
				smsData.IsReady = InfoMode.SmsMessageCenterNotRead;
				return smsData;
			}
			SmsManager.SMSInfo info = SMS.SmsInfo;
			smsData.SupportsSms = info.SupportsReceivingSms;
			smsData.FreeSmsCapacity = (int)info.FreeSmsSlots;
			smsData.SendSmsAllowed = info.SupportsSendingSms;
			smsData.SendSmsSupportsUnicode = info.SendSmsSupportsUnicode;
			smsData.FreeSlotsInvalid = info.FreeSlotsInvalid;
			smsData.IsReady = info.IsReady;

			return smsData;
		}

		private void SmsPropertiesChanged()
		{
			SMS.ResetSmsParams();
		}

		public void SendSms(Guid id, string to, string message, DateTime time, SendSmsMode outbox)
		{
			string errorText = string.Empty;
			bool sent = false;
			// UseOutbox updates an existing outbox entry. SaveInOutbox first inserts a new entry
			// marked Sending. BypassOutbox stores nothing.
			switch (outbox)
			{
				case SendSmsMode.UseOutbox:
					SmsContactServer.SetSendingState(id);
					break;
				case SendSmsMode.SaveInOutbox:
					SmsContactServer.InsertSms(new Sms(id, to, message, DateTime.Now) {Folder = SmsFolder.Outbox.ToString(), State = SmsState.Sending});
					break;
				case SendSmsMode.BypassOutbox:
					break;
			}

			// An exception from the send is turned into an ordinary failure carrying its message,
			// so the outbox entry is still marked below.
			try
			{
				sent = SMS.SendSms(to, message, out errorText);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, "SendSms", ex);
				sent = false;
				errorText = ex.Message;
			}

			// Failure throws for SaveInOutbox and BypassOutbox, after the outbox entry, if any, is
			// marked. UseOutbox only records the error.
			switch (outbox)
			{
				case SendSmsMode.UseOutbox:
					if (sent)
						SmsContactServer.SentOk(id);
					else
						SmsContactServer.SentError(id, errorText);
					break;
				case SendSmsMode.SaveInOutbox:
					if (sent)
						SmsContactServer.SentOk(id);
					else
					{
						SmsContactServer.SentError(id, errorText);
						throw new QUALALIASendSMSException(SendSmsMode.SaveInOutbox.ToString(), null, "SendSms", errorText);
					}
					break;
				case SendSmsMode.BypassOutbox:
					if (!sent)
						// maintain exception handling for bypass sms send failues, as we are removing the blank contact row, this will
						// reduce the load on the pending sms thread.
						throw new QUALALIASendSMSException(SendSmsMode.BypassOutbox.ToString(), null, "SendSms", errorText);
					break;
			}
		}

		public SmsInfo EvaluateSms(string message)
		{
			SmsInfo smsInfo;
			string errorText;

			// Returns null when evaluation fails; the error text is not passed on.
			if (SMS.EvaluateSms("123456", message, out smsInfo, out errorText))
				return smsInfo;
			else
				return null;
		}

        public bool SendUssdCommand(USSD ussdType, string param)
        {
            return UC.SendUssdCommand(ussdType, param);
        }

		#endregion

		#region IAtCommands Members

		public string ReadATResponses()
		{
			string response;

			VoiceHandler.ReadVoiceData(out response);
			if (!string.IsNullOrEmpty(response))
				logger.Log (TraceLevel.Verbose, "ReadATResponses:" + response);
			return response;
		}

		/// <summary>
		/// Requires the SDK to exist and MWan to be an MWanImplementation.
		/// </summary>
		public void SendATCommand(string atCommand)
		{
			((MWanImplementation)MWan).SendRawData(atCommand);
		}

		#endregion

		#region Event passing, to decouple the layers

		public sealed class QualaliaM3EventArgs : EventArgs
		{
			QualaliaM3Event m3Event;

			public QualaliaM3Event M3Event
			{
				get
				{
					return m3Event;
				}
				set
				{
					m3Event = value;
				}
			}

			public QualaliaM3EventArgs()
			{
				this.m3Event = QualaliaM3Event.None;
			}

			public override string ToString()
			{
				return this.m3Event.ToString();
			}
		}

		// internal definition for the sake of compile simplicity
		internal interface ISyncRequestEventArgs 
		{
			void Execute(object sender);
		}

		internal delegate void SyncRequestEventHandler(object sender, ISyncRequestEventArgs request);

		internal event SyncRequestEventHandler SyncRequest;

		internal void OnSyncRequest(object sender, ISyncRequestEventArgs request)
		{
			SyncRequest(sender, request);
		}

		public static event EventHandler<QualaliaM3EventArgs> OnM3Event;

		/// <summary>
		/// Raised only when there is a subscriber; otherwise the event is dropped.
		/// </summary>
		public void SendM3Event(QualaliaM3Event action)	// from Engine
		{
			if(OnM3Event != null)
			{
				QualaliaM3EventArgs arg = new QualaliaM3EventArgs();
				arg.M3Event = action;
				OnM3Event(this, arg);
			}
		}
		#endregion

		internal static bool startupDone;

		int csThreadId;
	}
}
