/*
 * Coordinates a legacy WAN device layer as one lazily created instance whose constructor gathers
 * the shared session, resource, device, SMS, phonebook, USSD and network-query managers into
 * static fields, then prepares tracing and device detection. An OpcStartupMWan signal runs
 * Startup, which creates the WanSdk, attaches its Starting, Started, Stopping and Stopped
 * handlers, binds the synchronizer and starts the SDK; those handlers register and later remove
 * the managers' listeners. Signal maps each queued operation code onto the managers, and the
 * connect, PIN, SMS and phonebook methods forward to them. Shutdown runs through the synchronizer:
 * OnAtExit queues SyncAtExit, which raises AtExit and counts the handlers that will call back.
 * When that count reaches zero, QuitM3 shuts the SDK down and RequestDisposal raises SyncRequest
 * once it has stopped.
 */
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.DeviceAccess.LegacyWrapper;
using Galrotro.LogEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Galrotro.DeviceAccess.Legacy
{
    #region class ObraTo
    /// <summary>
    /// Holds its single instance in CS, but every manager reference is a static field, so static
    /// members such as Disconnect and MWan work without the instance once the constructor and
    /// Startup have filled those fields.
    /// </summary>
    internal sealed class ObraTo
    {
        #region Singleton
        /// <summary>
        /// Set lazily by GetConnectionServices and cleared by Dispose(true), so the next
        /// GetConnectionServices call builds a fresh instance; AfterSdkStartup and AfterSdkShutdown
        /// use it to add and remove AtExit handlers.
        /// </summary>
        internal static ObraTo CS;

        /// <summary>
        /// Each manager is fetched before BeforeSdkCreation runs, because that method needs DM. Any
        /// exception is logged and swallowed, so the instance is still returned and fields after
        /// the failing step stay null.
        /// </summary>
        private ObraTo()
        {
            using (Tracer tracer = new Tracer())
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
                    UC = UssdCommandsOnLegacy.GetObject();
                    QAN = QueryAvailableNetworksManager.GetQueryAvailableNetworks();

                    // Records the managed id of the thread that constructs the singleton.
                    csThreadId = Thread.CurrentThread.ManagedThreadId;
                    BeforeSdkCreation();
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Locks on the ObraTo type object, so two callers of this method cannot both see CS as
        /// null and each build an instance.
        /// </summary>
        internal static ObraTo GetConnectionServices()
        {
            lock (typeof(ObraTo))
            {
                if (CS == null)
                {
                    CS = new ObraTo();
                }
                ObraTo retVal;
                retVal = CS;
                return retVal;
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// The bulk of the clean-up code is implemented in Dispose(bool)
        /// </summary>
        /// <param name="disposing">must be true if the object is disposing
        /// and false if it is being finalized</param>
        private void Dispose(bool disposing)
        {
            // Once disposed is true, repeat calls return here; disposed is only set as the last
            // step of the try block, so a cleanup that throws leaves it false and can run again.
            if (disposed)
            {
                return;
            }

            // On the finalizer path nothing is released, following the standard dispose pattern in
            // which other managed objects are not touched during finalization.
            if (!disposing)
            {
                return;
            }

            using (Tracer tracer = new Tracer(disposing))
            {
                try
                {
                    // Clearing WANSDK also makes MWan return null and StartOrStopSdk return false
                    // from now on.
                    if (WANSDK != null)
                    {
                        WANSDK.Dispose();
                        WANSDK = null;
                    }
                    SY.StopTimer();
                    CS = null;

                    // Keeps this instance reachable until this point, so its finalizer cannot run
                    // while the cleanup above is still in progress.
                    GC.KeepAlive(this);

                    disposed = true;
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            }
        }
        /// <summary>
        /// The object user should call this method
        /// when the object is no longer needed.
        /// </summary>
        public void Dispose()
        {
            //Do not change this code. Put clean-up code in Dispose(bool) method.
            Dispose(true);
            //tell the finalizer not to call destructor
            GC.SuppressFinalize(this);
        }
        //Override the Finalize only if needed
        //Do not provide destructors in types derived from this class.
        ~ObraTo()
        {
            //Do not change this code. Put clean-up code in Dispose(bool) method
            Dispose(false);
        }
        #endregion

        #region Startup & tear-down of M3/Galrotro.Wan.dll
        /// <summary>
        /// Runs only while startupDone is false. The order matters: the lifecycle handlers are
        /// attached before StartUp so the Starting and Started events reach them. AfterSdkCreation
        /// runs before StartUp because it gives the synchronizer WANSDK.Wan and assigns DI, which
        /// BeforeSdkStartup then uses.
        /// </summary>
        private void Startup()
        {
            if (!startupDone)
            {
                /*
                 *  Just before calling Startup is kept in mind that Wan object is not instantiated and Application developer 
                 *  will get call back for BeforeSdkCreation & AfterSdkCreation to perform any operation.
                 */
                WANSDK = WanSdk.GetWanSdk();

                WANSDK.Starting += new EventHandler<TickCountEventArgs>(BeforeSdkStartup);
                WANSDK.Started += new EventHandler<TickCountEventArgs>(AfterSdkStartup);
                WANSDK.Stopping += new EventHandler<TickCountEventArgs>(BeforeSdkShutdown);
                WANSDK.Stopped += new EventHandler<TickCountEventArgs>(AfterSdkShutdown);

                // This callback will be called after Wan object has been created.
                AfterSdkCreation();

                WANSDK.StartUp();
                // Set only after StartUp returns, so if StartUp throws the flag stays false.
                startupDone = true;
            }
        }

        /// <summary>
        /// Called from the constructor, before any WanSdk exists. When DM reports that interface
        /// tracing is enabled, it sets the trace log files, makes sure the Diagnostics file exists
        /// and initializes MDiagnostic with the log directory and both base names; device detection
        /// is set up in every case.
        /// </summary>
        private void BeforeSdkCreation()
        {
            using (Tracer tracer = new Tracer())
            {
                if (DM.EnableInterfaceTrace())
                {
                    IntfcTraceConfig.LogFiles(LoggerProvider.GetUniqueLogFilePath("iftrace"), LoggerProvider.GetUniqueLogFilePath("iftraceBackup"));
                    string directoryPath = LoggerProvider.GetDefaultLoggingDirectory();
                    string fileBasename = LoggerProvider.GetUniqueLogFileName("DiagnosticsBackup");
                    string imsifileBasename = LoggerProvider.GetUniqueLogFileName("Diagnostics");
                    // Plain string concatenation, so this names a file inside the directory only
                    // when the directory string returned by GetDefaultLoggingDirectory ends with a
                    // separator.
                    string imsifilename = directoryPath + imsifileBasename;
                    if (!File.Exists(imsifilename))
                    {
                        try
                        {
                            // File.Create returns an open stream, and Close releases it at once,
                            // leaving an empty file that is not held open. A failure is only
                            // traced, and MDiagnostic is initialized anyway.
                            File.Create(imsifilename).Close();
                        }
                        catch (Exception exception)
                        {
                            tracer.WriteErrorLine(exception);
                        }
                    }
                    MDiagnostic.Initialize(directoryPath, imsifileBasename, fileBasename);
                }

                // Runs whether tracing is on or off, passing the current user's registry hive and
                // two names to the device detection setup.
                MDeviceInfoList.InitDeviceDetection(Microsoft.Win32.Registry.CurrentUser, "Galrotro", "WwanSdk");
            }
        }

        /// <summary>
        /// Called by Startup between GetWanSdk and StartUp. The synchronizer is bound to the new
        /// Wan object before its timer starts. DI is first assigned here, so it is null until
        /// Startup has run.
        /// </summary>
        private void AfterSdkCreation()
        {
            using (new Tracer())
            {
                SY.InitializeWanEventSynchronization(WANSDK.Wan);
                SY.StartTimer();
                DI = DeviceInfoCache.GetDeviceInfoCache();
                RM.Initialize();
                DM.Initialize();

                DM.DeselectComPort();
            }
        }

        /// <summary>
        /// Handler for WANSDK.Starting. It registers the device info cache, USSD, SMS and phonebook
        /// listeners, resetting the SMS ready listeners before the SMS listeners register, then
        /// turns on raw error monitoring and establishes the current device; AfterSdkShutdown
        /// undoes the listener registrations.
        /// </summary>
        private void BeforeSdkStartup(object sender, TickCountEventArgs e)
        {
            using (new Tracer())
            {
                DM.ConfigureInterfaceTrace();
                DI.RegisterEventListeners();
                UC.AddListeners();
                SMS.ResetSmsReadyListeners();
                SMS.RegisterListeners();
                PB.RegisterListeners();

                // MWan here is the static property that reads WANSDK.Wan; WANSDK is already set
                // because this handler is raised from within StartUp.
                MWan.RawErrorMonitoring = true;

                DM.EstablishCurrentDevice();
            }
        }

        /// <summary>
        /// Handler for WANSDK.Started. The two DeviceManager methods are added to AtExit in this
        /// order, so SyncAtExit invokes WaitForPowerDownOnDeselect before PowerDownOnDeselect;
        /// AfterSdkShutdown removes the same pair.
        /// </summary>
        private void AfterSdkStartup(object sender, TickCountEventArgs e)
        {
            using (new Tracer())
            {
                DM.SetNoServiceDisconnect();
                CS.AtExit += DM.WaitForPowerDownOnDeselect;
                CS.AtExit += DM.PowerDownOnDeselect;
            }
        }

        /// <summary>
        /// Handler for WANSDK.Stopping; its only action is to detach DM.Disabled from the Wan
        /// object.
        /// </summary>
        private void BeforeSdkShutdown(object sender, TickCountEventArgs e)
        {
            using (new Tracer())
            {
                /*
                 * A sync event (eg StationaryWaitTimeout) can sneak in to M3 whilst OpcShutDownMWan runs,
                 *   making M3 perform pointless work after shutdown has started.
                 * Unsubscribing from Disabled prevents such a sync event from getting through
                 *   after the OpcShutDownMWan request has been issued.
                 */
                //UN-Subscribing from Disabled
                WANSDK.Wan.Disabled -= DM.Disabled;
            }
        }

        /// <summary>
        /// Handler for WANSDK.Stopped. It deselects the device first, then removes the listeners
        /// that BeforeSdkStartup registered and the AtExit pair that AfterSdkStartup added.
        /// </summary>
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
                DM.ResetInterfaceTrace();
                CS.AtExit -= DM.WaitForPowerDownOnDeselect;
                CS.AtExit -= DM.PowerDownOnDeselect;
            }
        }

        /// <summary>
        /// Starts or stops SDK over communication port selected by wireless modem
        /// </summary>
        /// <param name="startIt">set to true to start SDK; false to stop SDK</param>
        /// <returns>
        /// returns true for success and false for failure; false on failure could
        /// mean unavailability of the wireless modem device over communiation port
        /// </returns>
        internal bool StartOrStopSdk(bool startIt)
        {
            // WANSDK is null before the first OpcStartupMWan and after Dispose, so both cases
            // report failure; otherwise the result of Resume or Pause is passed through.
            if (WANSDK == null)
            {
                return false;
            }
            if (startIt)
            {
                return WANSDK.Resume();
            }
            else
            {
                return WANSDK.Pause();
            }
        }
        #endregion

        #region Debugging (SMI-adaptation layer), received from ObridexServices
        /// <summary>
        /// Writes a verbose dump of this instance and of each manager to the log, adding
        /// SmsSettings only when it is non-null. An exception while dumping is logged under the
        /// method name and not rethrown.
        /// </summary>
        public void DebugMIII()
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "********** ConnectionServices" + Environment.NewLine + DumpClassObject.DisplayObject(this) + Environment.NewLine);
                logger.Log(TraceLevel.Verbose, "********** SessionManager" + Environment.NewLine + DumpClassObject.DisplayObject(SM) + Environment.NewLine);
                logger.Log(TraceLevel.Verbose, "********** ResourceManager" + Environment.NewLine + DumpClassObject.DisplayObject(RM) + Environment.NewLine);
                logger.Log(TraceLevel.Verbose, "********** DeviceManager" + Environment.NewLine + DumpClassObject.DisplayObject(DM) + Environment.NewLine);
                logger.Log(TraceLevel.Verbose, "********** SmsManager" + Environment.NewLine + DumpClassObject.DisplayObject(SMS) + Environment.NewLine);
                if (SMS.SmsSettings != null)
                {
                    logger.Log(TraceLevel.Verbose, "+++ SMS.SmsSettings" + Environment.NewLine + DumpClassObject.DisplayObject(SMS.SmsSettings) + Environment.NewLine);
                }
                logger.Log(TraceLevel.Verbose, "********** PhonebookManager" + Environment.NewLine + DumpClassObject.DisplayObject(PB) + Environment.NewLine);
                logger.Log(TraceLevel.Verbose, "********** DeviceInfoCache" + Environment.NewLine + DumpClassObject.DisplayObject(DI) + Environment.NewLine);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "DebugMIII");
            }
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Static shortcut to the SDK's Wan object; it is null until Startup has created the SDK
        /// and again after Dispose.
        /// </summary>
        internal static MWan MWan
        {
            get
            {
                if (WANSDK == null)
                {
                    return null;
                }
                return WANSDK.Wan;
            }
        }
        #endregion

        #region Shutdown
        [Conditional("DEBUG")]
        public void CheckMainThread()
        {
        }

        /// <summary>
        /// Attached to Stopped by QuitM3 and detached on its first call, so it acts once per
        /// shutdown. It is added after AfterSdkShutdown, so on the same Stopped event it runs after
        /// that handler. It raises SyncRequest with a null request.
        /// </summary>
        private void RequestDisposal(object sender, TickCountEventArgs e)
        {
            WANSDK.Stopped -= RequestDisposal;
            OnSyncRequest(this, null);
        }

        /// <summary>
        /// Last step of the exit sequence, reached from SyncAtExit when no AtExit handler asked to
        /// be waited for, or through QuitM3SyncEventArgs after the last waiter calls back.
        /// RequestDisposal is attached before ShutDown so that the Stopped event raised by the
        /// shutdown reaches it.
        /// </summary>
        private void QuitM3()
        {
            if (WANSDK == null)
            {
                return;
            }

            WANSDK.Stopped += RequestDisposal;
            WANSDK.ShutDown();
        }

        /// <summary>
        /// Signature of SyncRequest; the request argument can be null, as RequestDisposal passes
        /// it.
        /// </summary>
        internal delegate void SyncRequestEventHandler(object sender, ISyncRequestEventArgs request);
        internal interface ISyncRequestEventArgs
        {
            void Execute(object sender);
        }

        internal void OnSyncRequest(object sender, ISyncRequestEventArgs request)
        {
            SyncRequest(sender, request);
        }

        /// <summary>
        /// Callback handed to each AtExit handler inside AtExitEventArgs. Each call decrements
        /// callbackWaiters, and only a call that leaves it at zero queues a QuitM3SyncEventArgs.
        /// For example, with WaitersCount 2 the first callback leaves 1 and returns, and the second
        /// reaches 0 and queues the quit.
        /// </summary>
        private void QuitM3(object sender, EventArgs e)
        {
            if (--callbackWaiters > 0)
            {
                return;
            }

            SY.RequestSync(this, new QuitM3SyncEventArgs());
        }

        /// <summary>
        /// Private event whose handlers are the DeviceManager methods added by AfterSdkStartup;
        /// they receive the QuitM3 callback in AtExitEventArgs, and WaitersCount is read back after
        /// they all return.
        /// </summary>
        private event EventHandler<AtExitEventArgs> AtExit;

        /// <summary>
        /// Runs on the synchronizer through AtExitSyncEventArgs. When WaitersCount is zero the quit
        /// happens immediately; otherwise it waits for the callbacks counted down in QuitM3(object,
        /// EventArgs).
        /// </summary>
        private void SyncAtExit()
        {
            logger.Log(TraceLevel.Info, "Executing AtExit actions ...");

            if (AtExit != null)
            {
                AtExitEventArgs args = new AtExitEventArgs(QuitM3);
                AtExit(this, args);
                // WaitersCount is read only after every handler has returned, so a handler must
                // register its wait during the AtExit call itself.
                callbackWaiters = args.WaitersCount;
            }

            if (callbackWaiters == 0)
            {
                QuitM3();
            }
        }

        /// <summary>
        /// Marks the synchronizer as exiting unless it is already in Close or Kill, which are left
        /// as they are, then queues an AtExitSyncEventArgs so that SyncAtExit runs when the
        /// synchronizer executes it.
        /// </summary>
        private void OnAtExit()
        {
            if (SY.RunState != SyncRunState.Close && SY.RunState != SyncRunState.Kill)
            {
                SY.RunState = SyncRunState.Exit;
            }

            SY.RequestSync(this, new AtExitSyncEventArgs());
        }

        /// <summary>
        /// The sender passed on execution must be the ObraTo instance, because
        /// Execute casts it.
        /// </summary>
        private class QuitM3SyncEventArgs : SyncEventArgs
        {
            public QuitM3SyncEventArgs()
            {
                ExecutionStrategy = SyncExecStrategy.Exit;
            }
            public override void Execute(object sender)
            {
                ObraTo sCS = (ObraTo)sender;
                sCS.QuitM3();
            }
        }

        /// <summary>
        /// Queued by OnAtExit with this instance as sender; its Execute casts the sender back and
        /// calls SyncAtExit, and like QuitM3SyncEventArgs it uses the Exit execution strategy.
        /// </summary>
        private class AtExitSyncEventArgs : SyncEventArgs
        {
            public AtExitSyncEventArgs()
            {
                ExecutionStrategy = SyncExecStrategy.Exit;
            }
            public override void Execute(object sender)
            {
                ObraTo sCS = (ObraTo)sender;
                sCS.SyncAtExit();
            }
        }
        #endregion

        #region DeviceOrSimGone
        /// <summary>
        /// Initialized with an empty lambda, so NotifyAboutDeviceOrSimGone can invoke it without a
        /// null check while nobody is subscribed.
        /// </summary>
        internal static event Galrotro.Base.Contracts.Action DeviceOrSimGone = () => { };

        /// <summary>
        /// Raises DeviceOrSimGone only for the six listed states and ignores every other state
        /// without logging. For example, State.SimNotFound is logged and raises the event, while
        /// State.Okay does nothing.
        /// </summary>
        internal void NotifyAboutDeviceOrSimGone(State wanConState)
        {
            switch (wanConState)
            {
                case State.DevIsGone:
                case State.NoDevice:
                case State.HardDisabled:
                case State.SoftDisabled:
                case State.SimIsGone:
                case State.SimNotFound:
                    {
                        logger.Log(TraceLevel.Info, "NotifyAboutDeviceOrSimGone: {0}", wanConState);

                        DeviceOrSimGone();
                        break;
                    }
            }
        }
        #endregion

        #region ---- Signal -------
        /// <summary>
        /// Dispatches one operation code to the matching manager call; tickQueued is logged and
        /// passed on only to DM.SearchForDevices. Unknown codes are logged as errors, and
        /// OpcOpSelRATPrefChanged is accepted without action.
        /// </summary>
        public void Signal(OpCode operation, long tickQueued)
        {
            logger.Log(TraceLevel.Info, "Signal: OpCode=" + operation + ";tickQueued=" + tickQueued);

            switch (operation)
            {
                case OpCode.OpcSearchForDevices:
                    {
                        // The add-device dialog is created lazily here, in OpcAddWwanDev and in
                        // AddWanDeviceSelected, and the single field is cleared on completion, on
                        // OpcCancelAddDevice and on deselect or shutdown.
                        if (addDeviceDialog == null)
                        {
                            addDeviceDialog = new AddDeviceDialog();
                        }

                        addDeviceDialog.Watch();
                    }
                    break;
                case OpCode.OpcAddWwanDev:
                    {
                        if (addDeviceDialog == null)
                        {
                            addDeviceDialog = new AddDeviceDialog();
                        }
                    }
                    break;
                case OpCode.OpcSelectDeviceByPhone:
                    {
                        // must be done first, otherwise OpcAddWwanDev (also in the queue)
                        // will be fail due to OpcSelectDeviceByPhone being cancelled (by the 2nd editAdd)
                        if (DM.AddingWanDevice != 0)
                        {
                            AddWanDeviceCompleted();
                        }
                    }
                    break;
                case OpCode.OpcPresentDeviceList:
                    {
                        DM.SearchForDevices(tickQueued);
                    }
                    break;
                case OpCode.OpcStartPersistentScanForWorkingSettings:
                    {
                        DM.DetectAndProbeDevices(ProbeMethod.ExcludeAllNewDevices, DeviceType.PreferStreamingInDS);
                    }
                    break;
                case OpCode.OpcDeviceEstablished:
                    {
                        // qualify as setting Built-in serivce settings
                        DM.ServiceSelectionPreferenceChanged();
                    }
                    break;
                case OpCode.OpcOpSelRATPrefChanged:
                    break;
                case OpCode.OpcInitiateDeviceSetup:
                    {
                        RM.WanConState = State.SimIsLocked;
                    }
                    break;
                case OpCode.OpcDisableCurWanDev:
                    {
                        DM.DisableCurrentWanDev(WanDevPowerLevel.DevPowerUndefined, false);
                    }
                    break;
                case OpCode.OpcEnableCurWanDev:
                    {
                        DM.EnableCurrentWanDev(WanDevPowerLevel.DevPowerUndefined);
                    }
                    break;
                case OpCode.OpcResumeFromStandby:
                    {
                        RM.WanConState = State.Okay;
                        RM.AddWanEventType(EventType.EventDeviceResumed);
                        DM.FreshenDevices();
                        // The block runs only while ResumeFromStandby is false and then sets it,
                        // so repeated OpcResumeFromStandby signals only reset the state, add the
                        // resume event and refresh devices until the flag is cleared elsewhere.
                        if (DM.ResumeFromStandby == false)
                        {
                            DM.ResumeFromStandby = true;
                            DM.CallTimeoutFunction(ProgressBarAction.ResumeFromStandby);
                            DM.SearchForDevices(tickQueued);
                            DM.PowerChangeSeen = false;
                        }
                    }
                    break;
                case OpCode.OpcStartupMWan:
                    {
                        // Startup checks startupDone, so repeated OpcStartupMWan signals after a
                        // completed start have no effect.
                        Startup();
                        break;
                    }
                case OpCode.OpcDeselectDevice:
                case OpCode.OpcShutdownMWan:
                    // OpcDeselectDevice and OpcShutdownMWan share this path: an open add-device
                    // dialog is cancelled and dropped first, then the AtExit sequence begins,
                    // which ends in shutting down the SDK.
                    if (addDeviceDialog != null)
                    {
                        addDeviceDialog.Cancelled();
                        addDeviceDialog = null;
                    }

                    OnAtExit();
                    break;
                case OpCode.OpcQueryAvailableNetworks:
                    {
                        // Signals always request a Full query; other query types can only be
                        // requested by calling QueryAvailableNetworks directly.
                        QueryAvailableNetworks(L1NetworkQueryType.Full);
                    }
                    break;
                case OpCode.OpcStopQueryAvailableNetworks:
                    {
                        StopQueryAvailableNetworks();
                    }
                    break;
                case OpCode.OpcSmsPropertiesChanged:
                    {
                        SmsPropertiesChanged();
                    }
                    break;
                case OpCode.OpcCancelAddDevice:
                    {
                        // mimicks AddWanDeviceCompleted, but w/o the call to M3
                        if (addDeviceDialog != null)
                        {
                            addDeviceDialog = null;
                        }
                    }
                    break;
                case OpCode.OpcConnectWan:
                    Connect();
                    break;
                case OpCode.OpcDisconnectWan:
                case OpCode.OpcDisconBeforeOpSel:
                    {
                        Disconnect(DisconnectReason.Normal);
                    }
                    break;
                case OpCode.OpcDisconSecFail:
                    {
                        Disconnect(DisconnectReason.SecurityFail);
                    }
                    break;
                case OpCode.OpcDisconSimReset:
                    {
                        Disconnect(DisconnectReason.Sim_Reset);
                    }
                    break;
                case OpCode.OpcDisconSimFail:
                    {
                        Disconnect(DisconnectReason.Sim_Fail);
                    }
                    break;
                case OpCode.OpcDisconGwDisconnected:
                    {
                        Disconnect(DisconnectReason.GatewayDisconnected);
                    }
                    break;
                case OpCode.OpcCancelDisconnect:
                    {
                        CancelDisconnect();
                    }
                    break;
                case OpCode.OpcCancelSelectWan:
                    {
                        logger.Log(TraceLevel.Info, "CancelSelectWan was called when WanConState is " + RM.WanConState);
                        // While a connection is up or being set up, cancelling operator selection
                        // disconnects it; in any other state the pending manual-selection sync
                        // request is cancelled and the manual-selection progress bar timeout is
                        // run.
                        switch (RM.WanConState)
                        {
                            case State.WanUp:
                            case State.Connecting:
                            case State.Initializing:
                                Disconnect(DisconnectReason.Normal);
                                break;
                            default:
                                SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
                                DM.Sync_ProgressBarTimeout(ProgressBarAction.ManuallySelectOperator);
                                break;
                        }
                    }
                    break;
                default:
                    logger.Log(TraceLevel.Error, "Signal Default: operation=" + operation);
                    break;
            }
        }
        #endregion

        internal void QueryAvailableNetworks(L1NetworkQueryType type)
        {
            QAN.StartQueryAvailableNetworks(type);
        }

        private void StopQueryAvailableNetworks()
        {
            QAN.StopQueryAvailableNetworks();
        }

        #region Connect/Disconnect
        /// <summary>
        /// Proceeds only from LinkDown, LinkUp or WanDown and returns silently otherwise. It throws
        /// InvalidOperationException when the SDK is not running, sets Connecting, adds a session
        /// under a new Guid and opens the WAN on it.
        /// </summary>
        private void Connect()
        {
            logger.Log(TraceLevel.Info, "ConState at Connect=" + RM.WanConState);
            switch (RM.WanConState)
            {
                case State.LinkDown:
                case State.LinkUp:
                case State.WanDown:
                    break;
                default:
                    return;
            }

            Session s = null;
            // A SessionManagerState value of 0 is treated the same as Idle.
            if (SM.State == SessionManagerState.Idle || SM.State == 0)
            {
                SM.State = SessionManagerState.SingleSession;
            }
            if (WANSDK.State != SdkState.Running)
            {
                logger.Log(TraceLevel.Verbose, "WANSDK.State is " + WANSDK.State);
                throw new InvalidOperationException();
            }
            // Connecting is set before the session is added, so another OpcConnectWan arriving in
            // the meantime is rejected by the state switch above.
            RM.WanConState = State.Connecting;

            s = SM.Add(Guid.NewGuid());

            // The GUI settings are used to optimise the connection time; make sure they are
            // applied before the connection is opened.
            DM.DevSettings.OpServSel.UseGuiRATPreference();

            if (s != null)
            {
                SM.DisconPhase = DisconnectReason.DisconOpen;
                logger.Log(TraceLevel.Info, "DisconPhase is " + SM.DisconPhase);
                s.OpenWan();
            }
        }

        /// <summary>
        /// Selects an operator manually. Both the requested and the current connection types are
        /// reduced to Gsm, Utran or Undefined. When the operator already matches the Wan carrier id
        /// and both access technologies are equal and defined, it only records a reselect event;
        /// otherwise it sets SelectWan, asks the device to select the operator and, on failure,
        /// falls back to automatic selection.
        /// </summary>
        public void SelectWan(Int32 operatorID, ConnectionType connectionType)
        {
            RM.SelectedNetwork = operatorID;
            RM.UpdateCurrentCarrierName(operatorID);
            bool bResult;

            string currentCarrierId = WANSDK.Wan.CarrierId;
            State regStatus = State.Undefined;

            // Example: NetG_3_HSPA and NetG_3_G both become Utran, and NetG_2_75_G becomes Gsm;
            // any type not listed becomes Undefined.
            OpInfoAct toSelect = connectionType == ConnectionType.NetG_2 ? OpInfoAct.Gsm :
                                 connectionType == ConnectionType.NetG_3_G_UMTS ? OpInfoAct.Utran :
                                 connectionType == ConnectionType.NetG_3_G ? OpInfoAct.Utran :
                                 connectionType == ConnectionType.NetG_2_5_G ? OpInfoAct.Gsm :
                                 connectionType == ConnectionType.NetG_3_HSDPA ? OpInfoAct.Utran :
                                 connectionType == ConnectionType.NetG_3_HSUPA ? OpInfoAct.Utran :
                                 connectionType == ConnectionType.NetG_3_HSPA ? OpInfoAct.Utran :
                                 connectionType == ConnectionType.NetG_2_75_G ? OpInfoAct.Gsm :
                                 connectionType == ConnectionType.NetG_2_GSM ? OpInfoAct.Gsm :
                                 OpInfoAct.Undefined;

            // The cast requires CurrentInformation.Network to implement
            // IL1MobileNetworkInfoAboutCarrier, otherwise it throws InvalidCastException. The
            // current type is read before UpdateNetworkInfo stores the requested one, so it
            // reflects the technology in use before this call.
            ConnectionType currentType = ((IL1MobileNetworkInfoAboutCarrier)CurrentInformation.Network).RadioAccessTechnology;
            OpInfoAct currentAccessTech = currentType == ConnectionType.NetG_2 ? OpInfoAct.Gsm :
                                        currentType == ConnectionType.NetG_3_G_UMTS ? OpInfoAct.Utran :
                                        currentType == ConnectionType.NetG_3_G ? OpInfoAct.Utran :
                                        currentType == ConnectionType.NetG_2_5_G ? OpInfoAct.Gsm :
                                        currentType == ConnectionType.NetG_3_HSDPA ? OpInfoAct.Utran :
                                        currentType == ConnectionType.NetG_3_HSUPA ? OpInfoAct.Utran :
                                        currentType == ConnectionType.NetG_3_HSPA ? OpInfoAct.Utran :
                                        currentType == ConnectionType.NetG_2_75_G ? OpInfoAct.Gsm :
                                        currentType == ConnectionType.NetG_2_GSM ? OpInfoAct.Gsm :
                                        OpInfoAct.Undefined;

            CurrentInformation.UpdateNetworkInfo(connectionType, TickProvider.GetTickCount());

            logger.Log(TraceLevel.Info, "SelectWan:Current Operator={0}, currentAccessTech={1},To={2}, accessTech={3}", RM.CurrentNetwork.ToString(), currentAccessTech, operatorID.ToString(), toSelect);

            DM.ServiceSelectionPreferenceChanged();
            // The id is compared as text, ignoring case. Example: operatorID 1234 with carrier id
            // "1234", a current type of NetG_3_HSDPA and a requested NetG_3_G both give Utran, so
            // nothing is reselected. An Undefined current technology never matches, so it always
            // forces a real selection.
            if ((operatorID.ToString().Equals(currentCarrierId, StringComparison.OrdinalIgnoreCase)) && (currentAccessTech != OpInfoAct.Undefined) && (toSelect == currentAccessTech))
            {
                //If manually selecting the network that is already connected, then return
                logger.Log(TraceLevel.Info, "Already on correct n/w and access tech");
                RM.SelectedNetwork = 0;
                RM.AddWanEventType(EventType.EventCarReselected);
                logger.Log(TraceLevel.Info, "WanConState={0}", RM.WanConState);
                return;
            }

            regStatus = RM.WanConState;
            RM.WanConState = State.SelectWan;

            // The entry added here is removed again by the failure branch below.
            DM.NetworkAvailableOpSelAdd();

            /*
             * Prepare Progresss Bar dialog box for Selecting operator
             */
            DM.CallTimeoutFunction(ProgressBarAction.ManuallySelectOperator);

            bResult = DM.DevSettings.OpServSel.SelectOperatorManually(operatorID, toSelect, false);
            logger.Log(TraceLevel.Verbose, "ConnectToWan: WAN SelectOperator-RC({0})={1}", operatorID.ToString(), bResult.ToString());

            // A failed selection is undone in this order: the list entry is removed, the pending
            // manual-selection sync is cancelled, an error is queued on RM, automatic selection is
            // restored and the carrier name is taken back from DI's carrier id.
            if (bResult == false)
            {
                DM.NetworkAvailableOpSelRemove(); // manually add list item failed so remove it
                SY.CancelSyncRequest(SyncDelayKind.ManualSelectOperator);
                RM.AddException(new QualaliaException(MessageID.SelectNetworkFailed));
                DM.DevSettings.OpServSel.SelectOperatorAutomatically();
                RM.UpdateCurrentCarrierName((int)DI.CarrierId);

                //After the connect failed reset the Op selection preferences back to that of the GUI as the SelectOperator(false,false) will reset
                //the accesstechnology to undef
                DM.DevSettings.OpServSel.UseGuiRATPreference();
            }
            // Restores the state saved before SelectWan was set, on success and on failure alike.
            RM.WanConState = regStatus;
        }

        /// <summary>
        /// Static, and throws unless the SDK is running. With a session, its call is disconnected
        /// using the given reason. Without one, a temporary Session with a new ConnectionCall is
        /// disconnected using Normal, so the reason passed in is not used on that path.
        /// </summary>
        internal static void Disconnect(DisconnectReason reason)
        {
            if (WANSDK.State != SdkState.Running)
            {
                throw new InvalidOperationException();
            }
            Session s = SM.GetSession();
            if (s != null)
            {
                s.Call.Disconnect(reason);
            }

            if (s == null)
            {
                // M3 still wants a request...
                s = new Session();
                s.Call = new ConnectionCall();
                s.Call.Disconnect(DisconnectReason.Normal);
            }
        }

        /// <summary>
        /// Acts only when a data session exists and the state is Disconnecting. A null session
        /// returned by GetSession is treated like no data session.
        /// </summary>
        private void CancelDisconnect()
        {
            Session s = SM.GetSession();

            // A session whose id is Guid.Empty also counts as no data session.
            if (s == null || s.SessionID == Guid.Empty)
            {
                logger.Log(TraceLevel.Verbose, "CancelDisconnect ignored: no Data session");
                return;
            }

            if (RM.WanConState != State.Disconnecting)
            {
                logger.Log(TraceLevel.Verbose, "CancelDisconnect ignored: not Disconnecting");
                return;
            }

            logger.Log(TraceLevel.Verbose, "CancelDisconnect: previous=" + s.SState);
            s.SState = SessionState.CancelDisconnect;
        }
        #endregion

        #region Read connection data [M3 --> ObridexData]
        /// <summary>
        /// Reads straight from DataProvider without going through the managers.
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            return DataProvider.ReadConnectionData();
        }
        #endregion

        #region Read event data [M3 --> ObridexData]
        public EventData ReadEventData()
        {
            // Returns null instead of throwing when the constructor did not obtain a
            // ResourceManager.
            if (RM == null)
            {
                return null;
            }
            return RM.ReadEventData();
        }
        #endregion

        #region TogglingPinRequest
        /// <summary>
        /// Runs ChangeSimSecurity synchronously, then reports its result by raising
        /// TogglingPinRequestFinished through DelegateHandlerProvider.AsyncInvoke rather than by
        /// returning it.
        /// </summary>
        internal void RequestPin(string pinValue, bool enterPin)
        {
            bool bResult = DM.ChangeSimSecurity(pinValue, enterPin);
            DelegateHandlerProvider.AsyncInvoke(TogglingPinRequestFinished, bResult);
        }

        /// <summary>
        /// The empty delegate initializer keeps the event non-null even when nobody is subscribed.
        /// </summary>
        internal static event Action<bool> TogglingPinRequestFinished = delegate { };
        #endregion

        #region Enter Pin/Puk
        /// <summary>
        /// Requires a running SDK. A PIN longer than 32 characters is rejected with
        /// InvalidDataException before it reaches the device, while null or empty values pass
        /// through; for example, a 33-character string throws and a 32-character one is forwarded.
        /// </summary>
        internal void EnterPin(string pin, bool isPin2)
        {
            if (WANSDK.State != SdkState.Running)
            {
                throw new InvalidOperationException();
            }

            if (!string.IsNullOrEmpty(pin) && pin.Length > 32)
            {
                throw new InvalidDataException("PIN exceeds the maximum length");
            }
            DM.EnterPin(pin, isPin2);
        }

        /// <summary>
        /// Only the running check applies here; no length check is made on puk or pin.
        /// </summary>
        internal void EnterPuk(string puk, string pin, bool isPuk2)
        {
            if (WANSDK.State != SdkState.Running)
            {
                throw new InvalidOperationException();
            }
            DM.EnterPuk(puk, pin, isPuk2);
        }
        #endregion

        #region Changing Pin
        /// <summary>
        /// DM.ChangePin takes the new value first and the old value second, the reverse of this
        /// method's parameter order; its result is reported through ChangingPinFinished.
        /// </summary>
        internal void ChangePin(string oldValue, string newValue, bool isPin2)
        {
            bool bResult = DM.ChangePin(newValue, oldValue, isPin2);
            DelegateHandlerProvider.AsyncInvoke(ChangingPinFinished, bResult);
        }

        internal static event Action<bool> ChangingPinFinished = delegate { };
        #endregion

        #region Add/Remove WAN device
        /// <summary>
        /// Creates the add-device dialog if none exists and passes it the chosen connectivity and
        /// device types.
        /// </summary>
        public void AddWanDeviceSelected(ConnectivityType ct, DeviceType dt)
        {
            if (addDeviceDialog == null)
            {
                addDeviceDialog = new AddDeviceDialog();
            }

            addDeviceDialog.Selected(ct, dt);
        }

        /// <summary>
        /// Completes and drops the dialog, and does nothing when none exists; Signal calls it for
        /// OpcSelectDeviceByPhone while DM is adding a WAN device.
        /// </summary>
        private void AddWanDeviceCompleted()
        {
            if (addDeviceDialog != null)
            {
                addDeviceDialog.Completed();

                addDeviceDialog = null;
            }
        }
        #endregion

        #region Phonebook
        /// <summary>
        /// Deleting is an overwrite with a null entry list; WriteEntries makes the same call with
        /// the given entries.
        /// </summary>
        internal IL1PhonebookResult DeleteEntries(L1PhonebookStorage storage)
        {
            return PB.OverwritePhonebook(storage, null);
        }

        /// <summary>
        /// Fills the list supplied by the caller instead of returning a new one.
        /// </summary>
        internal void ReadEntries(L1PhonebookStorage storage, IList<IL1PhonebookEntry> entries)
        {
            PB.GetPhonebookEntries(storage, entries);
        }

        internal IL1PhonebookResult WriteEntries(L1PhonebookStorage storage, IEnumerable<IL1PhonebookEntry> entries)
        {
            return PB.OverwritePhonebook(storage, entries);
        }
        #endregion

        #region Receive SMS
        /// <summary>
        /// Both flags passed to ClearSmsMemory are true only for RemoveSmsOption.Combo; every other
        /// option passes false twice.
        /// </summary>
        public void RemoveSmsMessages(RemoveSmsOption remove)
        {
            SMS.ClearSmsMemory(remove == RemoveSmsOption.Combo, remove == RemoveSmsOption.Combo);
        }
        #endregion

        #region Receive SMS Data
        /// <summary>
        /// Checked in order: a missing or stopped SDK gives NotConnected, missing SmsSettings gives
        /// Failed, and otherwise the manager's SmsInfo is returned as it is.
        /// </summary>
        public IL1SmsData ReadSmsData()
        {
            SmsData retVal = new SmsData();
            if (WANSDK == null || WANSDK.State != SdkState.Running)
            {
                retVal.Status = L1SmsStatus.NotConnected;
                return retVal;
            }
            if (SMS.SmsSettings == null)
            {
                retVal.Status = L1SmsStatus.Failed;
                return retVal;
            }
            return SMS.SmsInfo;
        }

        /// <summary>
        /// Returns a new PhonebookData marked NotConnected when the SDK is not running, otherwise
        /// the phonebook manager's PbInfo.
        /// </summary>
        internal IL1PhonebookData ReadPhonebookData()
        {
            if (WANSDK.State != SdkState.Running)
            {
                return new PhonebookData() { Status = L1PhonebookStatus.NotConnected };
            }
            return PB.PbInfo;
        }
        #endregion

        #region Read provider
        /// <summary>
        /// Handles OpcSmsPropertiesChanged by resetting the SMS manager's parameters.
        /// </summary>
        private void SmsPropertiesChanged()
        {
            SMS.ResetSmsParams();
        }
        #endregion

        #region Send SMS [M3 <--> ObridexData]
        /// <summary>
        /// Sends through the bool overload, then reports the outcome with the given id and any
        /// error text through SendingSmsCompleted, so the caller gets no return value.
        /// </summary>
        internal void SendSms(Guid id, string to, string message, string smsc)
        {
            string errorMessage;
            var retVal = SendSms(to, message, out errorMessage);

            var result = new SentSmsInfo(id, retVal, errorMessage);
            SendingSmsCompleted(result);
        }

        /// <summary>
        /// An exception from SmsManager is logged and turned into false with the exception message
        /// as errorMessage, so callers only need to check the return value.
        /// </summary>
        internal bool SendSms(string to, string message, out string errorMessage)
        {
            try
            {
                return SMS.SendSms(to, message, out errorMessage);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "SendSms");
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the SmsInfo produced by SmsManager.EvaluateSms on success and null on failure;
        /// the error description is discarded.
        /// </summary>
        public SmsInfo EvaluateSms(string message)
        {
            SmsInfo smsInfo;
            string errorDescription;
            if (SMS.EvaluateSms("123456", message, out smsInfo, out errorDescription))
            {
                return smsInfo;
            }
            return null;
        }

        /// <summary>
        /// The empty delegate initializer lets SendSms raise the event without a null check.
        /// </summary>
        internal static event Action<IL1SentSmsInfo> SendingSmsCompleted = delegate { };
        #endregion

        #region Internal methods
        /// <summary>
        /// Switches operator selection back to automatic, the same call that SelectWan makes when a
        /// manual selection fails.
        /// </summary>
        public void SetAutomatic()
        {
            DM.DevSettings.OpServSel.SelectOperatorAutomatically();
        }

        public void ProhibitConnect(bool prohibit)
        {
        }
        #endregion

        #region Provider
        public void SetProviderStatus(L1ProviderStatusData statusData)
        {
            LPS.StatusData = statusData;
        }

        public L1ProviderStatusData GetProviderStatus()
        {
            return LPS.StatusData;
        }
        #endregion

        /// <summary>
        /// Passes the USSD string unchanged to the USSD command object.
        /// </summary>
        public void SendUssdCommand(string param)
        {
            UC.SendUssdCommand(param);
        }

        #region Properties
        internal static IOpcoIdCorrector OpcoIdCorrector { get; set; }
        #endregion

        #region Fields
        /// <summary>
        /// Static and created at type initialization, so it already exists when the constructor's
        /// catch block uses it.
        /// </summary>
        internal static LogEngine.Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeviceAccess, "SCS");
        /// <summary>
        /// These references are static and outlive the instance: the constructor sets most of them,
        /// AfterSdkCreation sets DI and Startup sets WANSDK, while Dispose clears only WANSDK and
        /// CS.
        /// </summary>
        internal static Synchronizer SY;
        internal static SessionManager SM;
        internal static ResourceManager RM;
        internal static DeviceManager DM;
        internal static SmsManager SMS;
        internal static PhonebookManager PB;
        internal static DeviceInfoCache DI;
        internal static WanSdk WANSDK;
        internal static UssdCommandsOnLegacy UC;
        internal static LegacyProviderStatus LPS;
        internal static QueryAvailableNetworksManager QAN;

        /// <summary>
        /// Static, so it belongs to the type rather than to any single instance.
        /// </summary>
        internal static bool startupDone = false;

        private bool disposed;
        private int csThreadId;
        private AddDeviceDialog addDeviceDialog;

        /// <summary>
        /// Number of AtExit callbacks still outstanding; SyncAtExit sets it and QuitM3(object,
        /// EventArgs) counts it down.
        /// </summary>
        private uint callbackWaiters;
        /// <summary>
        /// Raised by OnSyncRequest, including the null request that RequestDisposal sends after the
        /// SDK has stopped.
        /// </summary>
        internal event SyncRequestEventHandler SyncRequest;
        #endregion
    }
    #endregion
}
