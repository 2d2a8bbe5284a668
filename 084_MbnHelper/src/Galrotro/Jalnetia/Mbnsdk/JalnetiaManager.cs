/*
 * Exposes one process-wide manager that drives a mobile broadband wrapper through start, stop,
 * pause, resume, device selection and device listing requests. Each public request checks its
 * arguments on the caller's thread, then runs on its own background thread. That thread takes
 * informationLock, so requests are handled one at a time, and it answers through an event that
 * carries the caller's state object. A status field decides which requests proceed: start needs
 * Stopped, pause needs Started, resume needs Paused, stop needs Started or Paused, and selecting a
 * new device needs Started. Stopping parks the wrapper for the next start to reattach, and a
 * device selection can be held back until PIN or subscriber information arrives, then replayed
 * from the wrapper's events.
 */
namespace Galrotro.Jalnetia.Mbnsdk
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Reflection;

    using Galrotro.Jalnetia.Contracts;

    /// <summary>
    /// Manager class for usage of Jalnetia component.
    /// </summary>
    public class JalnetiaManager : IJalnetiaManager
    {
        /// <summary>
        /// The one instance GetInstance creates; it stays null until the first call that passes the
        /// key check and supplies non-null providers.
        /// </summary>
        private static JalnetiaManager singleton = null;

        /// <summary>
        /// Guards creation of singleton, so concurrent first calls create a single instance and
        /// install the logger and tick provider once.
        /// </summary>
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Id of the device last selected with success, or empty when there is none. Resume
        /// reselects this id, and StartMbnWrapperWithDevice reads its length to tell whether its
        /// selection worked.
        /// </summary>
        private string m_SelectedDeviceIdHelper = string.Empty;
        
        /// <summary>
        /// The active wrapper; null while stopped and set by StartMbnWrapper. The worker methods
        /// use it while holding informationLock.
        /// </summary>
        private MbnWrapper m_mbnWrapper;

        /// <summary>
        /// Created together with a new MbnWrapper and handed to it; it is built over the same
        /// deviceSelection.
        /// </summary>
        private WinRtApisWrapper winRtApisWrapper;

        /// <summary>
        /// Created only when a new MbnWrapper is built, so a reattached wrapper keeps using the
        /// instance made with it. FireOnDeviceSelected tells it about each newly reported device,
        /// or clears it when none is reported.
        /// </summary>
        private ConnectRetry connectRetry;

        /// <summary>
        /// Holds the wrapper moved aside by DetachWrapper, so the next StartMbnWrapper reattaches
        /// and reinitialises it instead of building a new one.
        /// </summary>
        private MbnWrapper detachedWrapper;

        /// <summary>
        /// Counts StartMbnWrapper calls; the count appears only in its log line.
        /// </summary>
        private int mbnWrapperStarts = 0;

        /// <summary>
        /// Decides which requests may proceed; in this class it is read and written only while
        /// informationLock is held.
        /// </summary>
        private ManagerStatus m_managerStatus = ManagerStatus.Stopped;

        /// <summary>
        /// Serialises the worker threads and the already-selected check in SelectDevice, so the
        /// wrapper, the status and the selection data are changed by one request at a time.
        /// </summary>
        private readonly object informationLock;

        /// <summary>
        /// Shared with the wrappers built in StartMbnWrapper; it holds the selected device and any
        /// held-back OnDeviceSelected result that SendStoredDevice replays.
        /// </summary>
        private DeviceSelectionData deviceSelection;

        #region Events

        /// <summary>
        /// Called, when Jalnetia component shall start managing modems.
        /// </summary>
        public event JalnetiaActionWithResult<IList<IJalnetiaDeviceDescription>> OnStart = null;
        /// <summary>
        /// ThreadSelectDevice sets this to false when it begins. FireOnDeviceSelected sets it to
        /// true after it has already slept 100 ms before raising the network and connect events,
        /// and ThreadSelectDevice then skips its own pause before InitAttempts.
        /// </summary>
        private bool waited = false;

        /// <summary>
        /// Called, when Jalnetia component shall stop managing modems.
        /// </summary>
        public event Action<IJalnetiaRequestResult> OnStop = null;

        /// <summary>
        /// Called, when Jalnetia component shall pause managing modems.
        /// </summary>
        public event Action<IJalnetiaRequestResult> OnPause = null;

        /// <summary>
        /// Called, when Jalnetia component shall resume managing modems.
        /// </summary>
        public event JalnetiaActionWithResult<IJalnetiaDevice> OnResume = null;

        /// <summary>
        /// Called, when Jalnetia component shall connect to modem with the specified device.
        /// </summary>
        public event JalnetiaActionWithResult<IJalnetiaDevice> OnDeviceSelected = null;

        /// <summary>
        /// Called, when the descriptions of the accessible devices have been enumerated.
        /// </summary>
        public event JalnetiaActionWithResult<IList<IJalnetiaDeviceDescription>> OnGetDeviceDescriptions = null;

        #endregion Events

        /// <summary>
        /// Gets the version of the contracts this component was built against.
        /// </summary>
        public Version ContractsVersion { get; private set; }

        #region API Functions

        /// <summary>
        /// Get singleton instance of this jalnetia component.
        /// Before single functions can be called (Start...), a logger and a tickCounter must be provided.
        /// 
        /// Please note that you MUST NOT pass null for any of the parameters as a logger/tick count provider
        /// as this will throw an ArgumentNullException. YOU HAVE BEEN WARNED!
        /// </summary>
        /// <param name="key">The key given to you by management.</param>
        /// <param name="log">A log callback that will be called whenever logging has to be done.</param>
        /// <param name="tickProvider">A provider for getting ticks.</param>
        /// <returns>A IJalnetiaManager instance.</returns>
        public static IJalnetiaManager GetInstance(string key, IJalnetiaLogger log, IJalnetiaTickProvider tickProvider)
        {
            // The whole check-and-create runs under singletonLock. Calls after the first return
            // the same instance at once, without checking the key or providers again and without
            // replacing the logger or tick provider.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    //// We throw the key check as first instruction. This way the use of the API fails immediately.
                    KeyChecker.CheckKey(key);

                    // A null provider throws before the instance is created, so a later call with
                    // valid values can still create it.
                    if (tickProvider == null || log == null)
                    {
                        throw new ArgumentNullException("tickProvider || log");
                    }

                    singleton = new JalnetiaManager();

                    // The logger and tick provider are static and global; they are set after the
                    // instance exists but before the first Log call.
                    JalnetiaLogger.SetProvider(log);
                    JalnetiaTickCount.JalnetiaTickCountProvider = tickProvider;
                    Log(TraceLevel.Verbose, "MbnProvider instance created.");
                }

                return singleton;
            }
        }

        /// <summary>
        /// Resolves the helper assemblies from the Jalnetia\Mbnsdk subfolder of this assembly's
        /// folder. Any other assembly name returns null, which lets the next resolver or the
        /// normal failure apply.
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Any exception, such as a missing file in the subfolder, is swallowed and yields
            // null, so resolution fails as if this handler had not matched.
            try
            {
                if (args == null || string.IsNullOrEmpty(args.Name))
                {
                    return null;
                }

                // The subfolder path is built from the directory of the executing assembly. For an
                // assembly in C:\App, the helper is looked up as
                // C:\App\Jalnetia\Mbnsdk\MbnsdkWin32Helper.dll.
                string myDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string myAssemblyLocation = myDir + "\\Jalnetia\\Mbnsdk\\";

                // args.Name is a full display name: the simple name, then a comma, then version
                // and culture parts. Matching the simple name plus the comma with ordinal
                // comparison picks exactly this assembly and not one whose name merely starts the
                // same way.
                if (args.Name.StartsWith("MbnsdkWin32Helper,", StringComparison.Ordinal))
                {
                    myAssemblyLocation += "MbnsdkWin32Helper.dll";
                    return Assembly.LoadFrom(myAssemblyLocation);
                }

                if (args.Name.StartsWith("MbnsdkWinRtWrapper,", StringComparison.Ordinal))
                {
                    myAssemblyLocation += "MbnsdkWinRtWrapper.dll";
                    return Assembly.LoadFrom(myAssemblyLocation);
                }

                return null;
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Runs once before the type is first used, so the resolver is in place before GetInstance
        /// or any wrapper code needs the helper assemblies.
        /// </summary>
        static JalnetiaManager()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The handler stays registered for the life of the application domain; nothing in this
            // class removes it.
            currentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
        }

        /// <summary>
        /// Starts finding all devices in the (remote) system.
        /// </summary>
        /// <param name="state">The state of the calling application, which will be returned, when the request has been completed.</param>
        public void Start(object state)
        {
            // The state object is the only token that comes back with OnStart, so null is rejected
            // at once, on the caller's thread.
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            Log(TraceLevel.Info, "JalnetiaManager call: Start");
            // The work runs on a new background thread, which does not keep the process alive. The
            // call returns before the start is done and reports only through OnStart.
            new Thread(this.ThreadStart)
                {
                    IsBackground = true,
                    Name = "JalnetiaManager Start"
                }.Start(state);
        }

        /// <summary>
        /// Starts in the (remote) system the device, that is identified by the passed device id.
        /// </summary>
        /// <param name="deviceInstanceId">The device instance id.</param>
        /// <param name="state">The state of the calling application, which will be returned, when the request has been completed.</param>
        public void Start(string deviceInstanceId, object state)
        {
            // Null is rejected first, so the IsNullOrEmpty test below catches only the empty
            // string.
            if (state == null || deviceInstanceId == null)
            {
                throw new ArgumentNullException("state or deviceInstanceId is null");
            }

            if (string.IsNullOrEmpty(deviceInstanceId))
            {
                throw new ArgumentException("deviceInstanceId is empty");
            }

            Log(TraceLevel.Info, "JalnetiaManager call: StartWithId;id={0}", deviceInstanceId);
            // The id and the state travel to the thread as one ThreadParameter, because a
            // parameterised thread start accepts a single object.
            Thread ParameterizedThreadStart = new Thread(this.ThreadStartWithId)
                {
                    IsBackground = true,
                    Name = "JalnetiaManager StartWithId"
                };
            //// NOTE: ("source of ThreadParameter") We could also use a union-like class by ourselves here
            //// or change the return type of DeviceDescription.DeviceInstanceID to IntPtr
            ThreadParameter parameter = new ThreadParameter(deviceInstanceId, state);
            ParameterizedThreadStart.Start(parameter);
        }

        /// <summary>
        /// Stops Dalis management of Modem(s), i.e. make sure, that modem doesn't be used (e.g. modem.dll) any more.
        /// </summary>
        /// <param name="state">The state of the calling application, which will be returned, when the request has been completed.</param>
        public void Stop(object state)
        {
            // Stop reports only through OnStop. A status other than Started or Paused gives
            // WrongStatus there rather than an exception here.
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            Log(TraceLevel.Info, "JalnetiaManager call: Stop");
            new Thread(this.ThreadStop)
                {
                    IsBackground = true,
                    Name = "JalnetiaManager Stop"
                }.Start(state);
        }

        /// <summary>
        /// Pauses Dalis management of Modem(s), i.e. disallows using modem (e.g. modem.dll).
        /// </summary>
        /// <param name="state">The state of the calling application, which will be returned, when the request has been completed.</param>
        public void Pause(object state)
        {
            // Pause reports only through OnPause, with WrongStatus unless the manager is Started.
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            Log(TraceLevel.Info, "JalnetiaManager call: Pause");
            new Thread(this.ThreadPause)
                {
                    IsBackground = true,
                    Name = "JalnetiaManager Pause"
                }.Start(state);
        }

        /// <summary>
        /// Resumes Dalis management of Modem(s).
        /// </summary>
        /// <param name="state">The state of the calling application, which will be returned, when the request has been completed.</param>
        public void Resume(object state)
        {
            // Resume reports only through OnResume, with WrongStatus and a null device unless the
            // manager is Paused.
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            Log(TraceLevel.Info, "JalnetiaManager call: Resume");
            new Thread(this.ThreadResume)
                {
                    IsBackground = true,
                    Name = "JalnetiaManager Resume"
                }.Start(state);
        }

        /// <summary>
        /// Selects the mobile device with which the modem communicates 
        /// </summary>
        /// <param name="deviceInstanceId">The device instance Id of the device that shall be selected.</param>
        /// <param name="state">The state of the calling application, which will be returned, when the request has been completed.</param>
        public void SelectDevice(string deviceInstanceId, object state)
        {
            // Both checks throw before anything is logged. The id may carry extra parts separated
            // by semicolons, which are handled below.
            if (state == null || deviceInstanceId == null)
            {
                throw new ArgumentNullException("state || deviceInstanceId");
            }

            if (string.IsNullOrEmpty(deviceInstanceId))
            {
                throw new ArgumentException("deviceInstanceId");
            }

            Log(TraceLevel.Info, "JalnetiaManager call: SelectDevice - {0}", deviceInstanceId);

            // The lock is held only for the parsing and the already-selected check; the worker
            // thread started below takes it again.
            lock (this.informationLock)
            {
                // This runs on the caller's thread, under informationLock, so no worker thread is
                // using the recognised modems meanwhile.
                DeviceRecognition.ClearPortsAndModems();

                // The id is split on semicolons and empty parts are dropped. For example,
                // DEV1;COM3;COM4 gives the device id DEV1 and passes COM3 and COM4 to AddModem,
                // while ;DEV1 gives just DEV1. An id made only of semicolons yields no parts and
                // stays as given.
                string[] idParts = deviceInstanceId.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                int i;
                if (idParts.Length > 0)
                {
                    deviceInstanceId = idParts[0];
                    for (i = 1; i < idParts.Length; i++)
                    {
                        DeviceRecognition.AddModem(idParts[i]);
                    }
                }

                // This check also runs under informationLock, on the caller's thread. Reselecting
                // the current device answers without starting a thread or touching the modem.
                if (deviceSelection.Selected == null)
                {
                    Log(TraceLevel.Info, "SelectDevice:current device is null");
                }
                else
                {
                    Log(TraceLevel.Info, "SelectDevice:current devId={0}", deviceSelection.Selected.Description.DeviceInstanceId);
                    // The comparison uses the id with its extra parts removed, so DEV1;COM5
                    // matches a selected DEV1 even though the modem list was rebuilt above.
                    if (deviceSelection.Selected.Description.DeviceInstanceId == deviceInstanceId)
                    {
                        Log(TraceLevel.Info, "JalnetiaManager.SelectDevice:FODS:device already selected");
                        // The caller's state comes back with JalnetiaError.None.
                        // FireOnDeviceSelected may still hold the device back if PIN or subscriber
                        // information is missing.
                        JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.None);
                        this.FireOnDeviceSelected(this.deviceSelection.Selected, result);
                        return;
                    }
                }
            }

            // The selection itself runs on a background thread after the lock is released; that
            // thread takes informationLock again and checks the status there.
            Thread ParameterizedThreadStart = new Thread(this.ThreadSelectDevice)
                {
                    IsBackground = true,
                    Name = "JalnetiaManager SelectDevice"                    
                };
            // Carries the id with its extra parts removed, not the string the caller passed.
            ThreadParameter parameter = new ThreadParameter(deviceInstanceId, state);
            ParameterizedThreadStart.Start(parameter);
        }

        /// <summary>
        /// This enumerates all devices, that are accessible through this running instance of JALNETIA.
        /// </summary>
        /// <param name="state">State object.</param>
        public void GetDeviceDescriptions(object state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            Log(TraceLevel.Info, "JalnetiaManager call: GetDeviceDescriptions");
            // The descriptions arrive only through OnGetDeviceDescriptions; when no wrapper is
            // active, the worker only logs and raises no event.
            new Thread(this.ThreadGetDeviceDescriptions)
                {
                    IsBackground = true,
                    Name = "JalnetiaManager GetDeviceDescriptions"
                }.Start(state);
            Log(TraceLevel.Info, "End JalnetiaManager.GetDeviceDescriptions");
        }
        #endregion API functions

        #region Thread Proc

        private void ThreadStart(object parameter)
        {
            try
            {
                Log(TraceLevel.Info, "ThreadStart, informationLock");
                // Starting the wrapper and registering the MbbManager events both happen under
                // informationLock, so no stop, pause or selection can run between them.
                lock (this.informationLock)
                {
                    Log(TraceLevel.Info, "Start MbnWrapper");
                    this.StartMbnWrapper(parameter);
                    MbnHelper.MbbManager mbbManager = MbnHelper.MbbManager.GetObject();
                    mbbManager.RegisterEvents();
                }

                Log(TraceLevel.Info, "ThreadStart, released informationLock");
            }
            catch (Exception e)
            {
                Log(TraceLevel.Error, e.ToString());
            }
        }

        private void ThreadStartWithId(object parameter)
        {
            try
            {
                Log(TraceLevel.Info, "ThreadStartWithId, informationLock");
                lock (this.informationLock)
                {
                    // ThreadStartWithId is started only from Start(deviceInstanceId, state), which
                    // always passes a ThreadParameter, so this cast does not yield null.
                    ThreadParameter threadParameter = parameter as ThreadParameter;
                    Log(TraceLevel.Info, "Start MbnWrapper with device");
                    // The whole start and selection run inside this lock, including a nested,
                    // re-entrant lock of informationLock in ThreadSelectDevice.
                    this.StartMbnWrapperWithDevice(threadParameter.DeviceInstanceId, threadParameter.State);
                }

                Log(TraceLevel.Info, "ThreadStart, release informationLock");
            }
            catch (Exception e)
            {
                Log(TraceLevel.Error, e.ToString());
            }
        }

        private void ThreadStop(object parameter)
        {
            try
            {
                Log(TraceLevel.Info, "ThreadStop, informationLock");
                lock (this.informationLock)
                {
                    // From Stopped or any other status, Stop answers WrongStatus and changes
                    // nothing.
                    if (this.m_managerStatus != ManagerStatus.Started && this.m_managerStatus != ManagerStatus.Paused)
                    {
                        Log(TraceLevel.Error, "Stop Mbn JalnetiaManager, not started or not paused");
                        JalnetiaRequestResult result = new JalnetiaRequestResult(parameter, JalnetiaError.WrongStatus);
                        this.FireOnStop(result);
                    }
                    else
                    {
                        Log(TraceLevel.Info, "Stop MbnWrapper");
                        // Detaching first unhooks the PIN and subscriber handlers, so
                        // SendStoredDevice is not called while the modem is being stopped. It also
                        // parks the wrapper for reuse by the next start.
                        this.DetachWrapper();
                        this.m_managerStatus = ManagerStatus.Stopped;
                        // Stops the port wrapper with synchron set to false, where Pause passes
                        // true, and drops the AT pass-through of the selected device if there is
                        // one.
                        this.StopPortWrapper(false, this.deviceSelection.Selected);
                        Log(TraceLevel.Info, "Call DeregisterEvents");
                        MbnHelper.MbbManager mbbManager = MbnHelper.MbbManager.GetObject();
                        // Undoes the RegisterEvents call made in ThreadStart.
                        mbbManager.DeregisterEvents();
                        JalnetiaRequestResult result = new JalnetiaRequestResult(parameter, JalnetiaError.None);
                        this.FireOnStop(result);
                    }
                }

                Log(TraceLevel.Info, "ThreadStop, release informationLock");
            }
            catch (Exception e)
            {
                Log(TraceLevel.Error, e.ToString());
            }
        }

        private void ThreadPause(object parameter)
        {
            try
            {
                Log(TraceLevel.Info, "ThreadPause, informationLock");
                lock (this.informationLock)
                {
                    // Only Started can pause; Paused, Stopped and every other status answer
                    // WrongStatus.
                    if (this.m_managerStatus != ManagerStatus.Started)
                    {
                        Log(TraceLevel.Error, "Pause Mbn JalnetiaManager, not started");
                        JalnetiaRequestResult result = new JalnetiaRequestResult(parameter, JalnetiaError.WrongStatus);

                        this.FireOnPause(result);
                        return;
                    }
                    else
                    {
                        // The status changes before the port wrapper is stopped. Because the lock
                        // is held, no other request sees the in-between state.
                        this.m_managerStatus = ManagerStatus.Paused;

                        Log(TraceLevel.Error, "Pause Mbn JalnetiaManager");
                        // The wrapper stays attached, unlike in Stop, so Resume can reselect the
                        // same device through it.
                        this.StopPortWrapper(true, this.deviceSelection.Selected);
                        Log(TraceLevel.Info, "Call DeregisterEvents");
                        MbnHelper.MbbManager mbbManager = MbnHelper.MbbManager.GetObject();
                        mbbManager.DeregisterEvents();

                        JalnetiaRequestResult result = new JalnetiaRequestResult(parameter, JalnetiaError.None);

                        this.FireOnPause(result);
                    }
                }

                Log(TraceLevel.Info, "ThreadPause, release informationLock");
            }
            catch (Exception e)
            {
                Log(TraceLevel.Error, e.ToString());
            }
        }

        private void ThreadResume(object parameter)
        {
            try
            {
                JalnetiaDevice jalnetiaDevice = null;
                // The result is built before the lock, so both outcomes share it and differ only
                // in Error.
                JalnetiaRequestResult result = new JalnetiaRequestResult();
                result.State = parameter;

                Log(TraceLevel.Info, "ThreadResume, informationLock");
                lock (this.informationLock)
                {
                    // Only Paused can resume; any other status answers WrongStatus with a null
                    // device.
                    if (this.m_managerStatus != ManagerStatus.Paused)
                    {
                        Log(TraceLevel.Error, "Resume Mbn JalnetiaManager, not paused");
                        result.Error = JalnetiaError.WrongStatus;

                        this.FireOnResume(null, result);
                        return;
                    }
                    else
                    {
                        // Resuming lasts only while this block runs under the lock, and it ends as
                        // Started whether or not the device is found.
                        this.m_managerStatus = ManagerStatus.Resuming;

                        Log(TraceLevel.Error, "Resume Mbn JalnetiaManager");
                        // These are the same PIN and subscriber handlers AttachInternalEvents
                        // added at Start; Pause does not remove them, and AttachInternalEvents
                        // replaces rather than adds them, so each stays subscribed once.
                        this.AttachInternalEvents();
                        // Reselects using the id remembered from the last successful selection.
                        jalnetiaDevice = this.m_mbnWrapper.SelectDevice(this.m_SelectedDeviceIdHelper);
                        // A device that has vanished during the pause clears the remembered id,
                        // yet the resume is still reported as None with a null device.
                        if (jalnetiaDevice == null)
                        {
                            this.m_SelectedDeviceIdHelper = string.Empty;
                        }
                        else
                        {
                            // Restarts the port wrapper that Pause stopped, but only for a device
                            // that was found again.
                            DeviceRecognition.StartPortWrapper(jalnetiaDevice);
                        }

                        result.Error = JalnetiaError.None;
                        this.m_managerStatus = ManagerStatus.Started;
                        
                        this.FireOnResume(jalnetiaDevice, result);
                    }
                }

                Log(TraceLevel.Info, "ThreadResume, release informationLock");
            }
            catch (Exception e)
            {
                Log(TraceLevel.Error, e.ToString());
            }
        }

        private void ThreadGetDeviceDescriptions(object parameter)
        {
            try
            {
                Log(TraceLevel.Info, "ThreadGetDeviceDescriptions; informationLock");
                lock (this.informationLock)
                {
                    // With no active wrapper, as after Stop or before any start, nothing is raised
                    // and the caller's state does not come back.
                    if (this.m_mbnWrapper != null)
                    {
                        JalnetiaRequestResult result = new JalnetiaRequestResult(parameter, JalnetiaError.None);
                        List<IJalnetiaDeviceDescription> jalnetiaDevices = this.m_mbnWrapper.GetDeviceDescriptions();
                        // The wrapper's list is passed to subscribers through
                        // DelegateHandler.AsyncInvoke together with the caller's state.
                        DelegateHandler.AsyncInvoke(this.OnGetDeviceDescriptions, jalnetiaDevices, result);
                    }
                    else
                    {
                        Log(TraceLevel.Info, "m_mbnWrapper is null! Going no further.");
                    }
                }

                Log(TraceLevel.Info, "ThreadGetDeviceDescriptions, release informationLock");
            }
            catch (Exception e)
            {
                Log(TraceLevel.Error, e.ToString());
            }
        }

        private void ThreadSelectDevice(object parameter)
        {
            try
            {
                Log(TraceLevel.Info, "ThreadSelectDevice, informationLock");
                lock (this.informationLock)
                {
                    // Reset so that only a pause taken by FireOnDeviceSelected during this run
                    // counts.
                    this.waited = false;
                    ThreadParameter threadParameter = parameter as ThreadParameter;
                    Log(TraceLevel.Info, "Select Device: this.m_managerStatus=" + this.m_managerStatus.ToString());
                    // Clears any held-back selection from an earlier request, so a later PIN or
                    // subscriber event cannot replay a stale result.
                    this.deviceSelection.UpdateStoredSelectedData(null, string.Empty, false);
                    // Pending requests in MbnCallsManager are cleared before the device changes.
                    MbnCallsManager.GetObject().ClearRequests();
                    JalnetiaRequestResult result = new JalnetiaRequestResult(threadParameter.State, JalnetiaError.None);
                    JalnetiaDevice jalnetiaDevice = null;

                    // Only Started selects. Any other status gives WrongStatus and a null device,
                    // and leaves m_SelectedDeviceIdHelper unchanged.
                    if (this.m_managerStatus == ManagerStatus.Started)
                    {
                        // A null return means the wrapper could not select that id. The remembered
                        // id is then cleared, so StartMbnWrapperWithDevice sees a failure and a
                        // later Resume has no id to reselect.
                        jalnetiaDevice = this.m_mbnWrapper.SelectDevice(threadParameter.DeviceInstanceId);
                        if (jalnetiaDevice == null)
                        {
                            Log(TraceLevel.Info, "Selected device is null");
                            result.Error = JalnetiaError.Other;
                            this.m_SelectedDeviceIdHelper = string.Empty;
                            this.deviceSelection.Selected = null;
                        }
                        else
                        {
                            this.m_SelectedDeviceIdHelper = threadParameter.DeviceInstanceId;
                            this.deviceSelection.Selected = jalnetiaDevice;
                        }
                    }
                    else
                    {
                        result.Error = JalnetiaError.WrongStatus;
                    }
                    
                    // Both failure cases end here with a null device, which FireOnDeviceSelected
                    // raises at once without holding it back.
                    if (jalnetiaDevice == null)
                    {
                        Log(TraceLevel.Info, "FODS: ThreadSelectDevice(fail)");
                        this.FireOnDeviceSelected(jalnetiaDevice, result);
                        return;
                    }
                    else
                    {
                        // The device's objects are created before the device is reported to
                        // subscribers.
                        jalnetiaDevice.CreateJalnetiaObjects();
                        Log(TraceLevel.Info, "FODS: ThreadSelectDevice(success)");
                        FireOnDeviceSelected(jalnetiaDevice, result);
                        // If FireOnDeviceSelected already slept, waited is true and this second
                        // pause is skipped. If it held the device back, or the SIM was not
                        // accessible, this thread sleeps 100 ms before InitAttempts.
                        if (jalnetiaDevice.InternalSim != null)
                        {
                            if (!this.waited)
                            {
                                System.Threading.Thread.Sleep(100);
                            }

                            jalnetiaDevice.InternalSim.InitAttempts();
                        }
                    }
                }

                Log(TraceLevel.Info, "ThreadSelectDevice, release informationLock");
            }
            catch (Exception e)
            {
                Log(TraceLevel.Error, e.ToString());
            }
        }
        #endregion

        #region Helper functions

        /// <summary>
        /// Lets other classes stop the port wrapper for the current selection with synchron set to
        /// false, as Stop does.
        /// </summary>
        internal void StopPortWrapper()
        {
            this.StopPortWrapper(false, this.deviceSelection.Selected);
        }

        private void StopPortWrapper(bool synchron, JalnetiaDevice jalnetiaDevice)
        {
            Log(TraceLevel.Info, "Stop AtCmdWrapper synchron={0}, jalnetiaDevice={1}", synchron, jalnetiaDevice != null);
            // AtCmdWrapper is stopped even when no device is given; only clearing the pass-through
            // needs a device.
            AtCmdWrapper.Stop(synchron);
            if (jalnetiaDevice != null)
            {
                jalnetiaDevice.AtPassThrough = null;
            }
        }

        private void AttachInternalEvents()
        {
            // Both events call SendStoredDevice to release a selection held back for missing PIN
            // or subscriber data. Any earlier subscription is removed first, so a resume after a
            // pause, which keeps them, does not double them.
            this.m_mbnWrapper.OnPinInfoReady -= this.SendStoredDevice;
            this.m_mbnWrapper.OnSubscriberInfoChange -= this.SendStoredDevice;
            this.m_mbnWrapper.OnPinInfoReady += this.SendStoredDevice;
            this.m_mbnWrapper.OnSubscriberInfoChange += this.SendStoredDevice;
        }

        private void DetachWrapper()
        {
            // Requires an active wrapper: with m_mbnWrapper null this line throws
            // NullReferenceException, and StartMbnWrapperWithDevice checks for null before
            // calling.
            this.m_mbnWrapper.OnPinInfoReady -= this.SendStoredDevice;
            this.m_mbnWrapper.OnSubscriberInfoChange -= this.SendStoredDevice;
            // The wrapper is parked, not disposed, and the selection data drops its devices.
            // StartMbnWrapper later hands the parked wrapper back with AttachDevices and calls
            // InitEveryTime.
            this.detachedWrapper = this.m_mbnWrapper;
            this.deviceSelection.DetachDevices();
            this.m_mbnWrapper = null;

            Log(TraceLevel.Info,
                "detachedWrapper=" + (this.detachedWrapper == null ? "NULL" : "NOT NULL"));
            Log(TraceLevel.Info,
                "m_mbnWrapper= " + (this.m_mbnWrapper == null ? "NULL" : "NOT NULL"));
        }

        /// <summary>
        /// Handler for both wrapper events. It acts only when a selection was held back, and passes
        /// the stored result so the caller's original state comes back. If PIN or subscriber data
        /// is still missing, FireOnDeviceSelected stores the result again and waits for the next
        /// event.
        /// </summary>
        private void SendStoredDevice(object sender, EventArgs e)
        {
            Log(TraceLevel.Info, "JalnetiaManager.SendStoredDevice");
            if (this.deviceSelection.NotYetSent2Misalia)
            {
                Log(TraceLevel.Info, "FODS: ThreadSelectDevice(success, delayed)");
                this.FireOnDeviceSelected(this.deviceSelection.Selected, this.deviceSelection.StoredRequestResult);
            }
        }

        #endregion Helper functions

        #region Low level functions

        internal void FireOnStart(List<IJalnetiaDeviceDescription> jalnetiaDevices, JalnetiaRequestResult result)
        {
            // A null list reaches subscribers as null, as on a failed start; otherwise each entry
            // is logged and copied into a new list.
            IList<IJalnetiaDeviceDescription> deviceDescriptions = null;
            if (jalnetiaDevices != null)
            {
                deviceDescriptions = new List<IJalnetiaDeviceDescription>();
                foreach (IJalnetiaDeviceDescription jalnetiaDevice in jalnetiaDevices)
                {
                    // Each entry is assumed to be a JalnetiaDeviceDescription. Any other
                    // IJalnetiaDeviceDescription gives null here and ToString throws.
                    JalnetiaDeviceDescription tmp = jalnetiaDevice as JalnetiaDeviceDescription;
                    Log(TraceLevel.Info, "JALNETIA OUT:OnStart:{0}", tmp.ToString());
                    deviceDescriptions.Add(jalnetiaDevice);
                }
            }

            Log(TraceLevel.Info, "JALNETIA OUT: OnStart: Error {0}", result.Error);
            DelegateHandler.AsyncInvoke(this.OnStart, deviceDescriptions, result);
        }

        /// <summary>
        /// Either raises OnDeviceSelected or holds it back. A held-back result is stored with
        /// NotYetSent2Misalia set, and nothing reaches subscribers until SendStoredDevice calls
        /// again.
        /// </summary>
        internal void FireOnDeviceSelected(JalnetiaDevice device, JalnetiaRequestResult result)
        {
            Log(TraceLevel.Info, "FireOnDeviceSelected");
            if (device == null)
            {
                Log(TraceLevel.Info, "FireOnDeviceSelected1");
                // A null device clears the selection and is raised at once, without any PIN or
                // subscriber check.
                this.deviceSelection.Selected = null;
            }
            else
            {
                Log(TraceLevel.Info, "FireOnDeviceSelected2");
                // The subscriber check is skipped when no SIM is inserted, so such a device waits
                // only for PIN information.
                if (!device.IsSimNotInserted())
                {
                    // Example: a device with an inserted SIM and an empty IccId goes to
                    // SetSubscriberInformation. If that returns false, the result is stored and
                    // this call returns without raising anything.
                    if (device.InternalSim == null || string.IsNullOrEmpty(device.InternalSim.IccId))
                    {
                        Log(TraceLevel.Info, "FireOnDeviceSelected3");
                        MbnHelper.MbbManager manager = MbnHelper.MbbManager.GetObject();
                        bool triggered;
                        // When the subscriber information can't be set yet, the result is stored
                        // and NotYetSent2Misalia set. SendStoredDevice later replays it on a PIN or
                        // subscriber event.
                        if (!manager.SetSubscriberInformation(device.GetDeviceId(), out triggered))
                        {
                            JalnetiaLogger.Log(TraceLevel.Info, "Hold back device, no subscriber info");
                            this.deviceSelection.UpdateStoredSelectedData(result, string.Empty, true);
                            return;                            
                        }
                    }
                }

                Log(TraceLevel.Info, "FireOnDeviceSelected4");
                // Asks the active wrapper whether its selected device has PIN information; without
                // it, the result is stored in the same way as above.
                if (!this.m_mbnWrapper.HasSelectedDeviceGotPinInfo())
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Hold back device, no Pin info");
                    this.deviceSelection.UpdateStoredSelectedData(result, string.Empty, true);
                    return;
                }
            }

            // ConnectRetry is told about the new device by its id, or cleared when no device is
            // reported.
            if (device != null)
            {
                this.connectRetry.NewDeviceActions(device.GetDeviceId());
            }
            else
            {
                this.connectRetry.ClearConnectRetry();
            }

            Log(TraceLevel.Info, 
                "JALNETIA OUT:OnDeviceSelected:Error {0};device={1}; SIM={2}",
                result == null ? "NULL" : result.Error.ToString(), 
                device == null ? "NULL" : device.ToString(),
                device == null || device.InternalSim == null ? "NULL" : device.InternalSim.ToString());
            // Subscribers are called through DelegateHandler.AsyncInvoke with the device, which
            // may be null, and the caller's result.
            DelegateHandler.AsyncInvoke(this.OnDeviceSelected, device, result);
            Log(TraceLevel.Info, "FireOnDeviceSelected5");
            // Marks the result as sent and stores the device id, so a later PIN or subscriber
            // event does not raise it a second time.
            this.deviceSelection.UpdateStoredSelectedData(null, device == null ? string.Empty : device.GetDeviceId(), false);
            // Network and connect events follow only for an active device whose SIM is accessible.
            // The 100 ms pause gives the asynchronously raised selection event a head start, and
            // waited tells ThreadSelectDevice that this pause has already happened.
            if (device != null
                && device.Status == JalnetiaDeviceStatus.Active
                && device.InternalSim != null 
                && device.InternalSim.Status == JalnetiaSimStatus.Accessible)
            {
                System.Threading.Thread.Sleep(100);
                this.waited = true;
                Log(TraceLevel.Info, "Sent OnDeviceSelected, now FireOnNetwork and FireOnConnect");

                device.FireOnNetwork();
                // The connect event gets a new, empty result that does not carry the caller's
                // state.
                JalnetiaRequestResult result2 = new JalnetiaRequestResult();
                device.FireOnConnect(result2);
            }
        }

        private void FireOnStop(JalnetiaRequestResult result)
        {
            // Reports Stop outcomes; ThreadStop builds each result with the caller's state.
            Log(TraceLevel.Info, "JALNETIA OUT:OnStop {0}", result.Error);
            DelegateHandler.AsyncInvoke(this.OnStop, result);
        }

        private void FireOnPause(JalnetiaRequestResult result)
        {
            Log(TraceLevel.Info, "JALNETIA OUT:OnPause {0}", result.Error);
            DelegateHandler.AsyncInvoke(this.OnPause, result);
        }

        private void FireOnResume(JalnetiaDevice device, JalnetiaRequestResult result)
        {
            // The device is null when the status was wrong or the remembered device was not found
            // again.
            Log(TraceLevel.Info, "JALNETIA OUT:OnResume {0}", result.Error);
            DelegateHandler.AsyncInvoke(this.OnResume, device, result);
        }

        private bool StartMbnWrapper(object state)
        {
            // Returns true only when the wrapper is executable and the status becomes Started.
            // Each path that returns raises OnStart once, with WrongStatus,
            // DeviceCouldNotBeInitialized or None.
            this.mbnWrapperStarts++;
            Log(TraceLevel.Info, "StartMbnWrapper:Call no " + this.mbnWrapperStarts.ToString() );
            Log(TraceLevel.Info, "SMWr:this.m_managerStatus={0}", this.m_managerStatus);
            // The static DM link to this manager is set on the first start and kept after that.
            if (MbnWrapper.DM == null)
            {
                Log(TraceLevel.Info, "Assigning MbnWrapper.DM");
                MbnWrapper.DM = this;
            }

            // A second start while the manager is Started or Paused answers WrongStatus with an
            // empty list, not a null one.
            if (this.m_managerStatus != ManagerStatus.Stopped)
            {
                Log(TraceLevel.Error,  "StartMbnWrapper:managerStatus=not stopped");
                JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.WrongStatus);
                List<IJalnetiaDeviceDescription> jalnetiaDevices = new List<IJalnetiaDeviceDescription>();
                this.FireOnStart(jalnetiaDevices, result);
                return false;
            }

            // There are three cases: reattach a parked wrapper and reinitialise it; build a new
            // wrapper with a new ConnectRetry and WinRtApisWrapper over the shared
            // deviceSelection; or keep a wrapper that is already set, which only logs.
            if (this.m_mbnWrapper == null)
            {
                Log(TraceLevel.Info, "m_mbnWrapper is null");
                if (this.detachedWrapper != null)
                {
                    Log(TraceLevel.Info, "detachedWrapper is not null, attaching it");
                    this.m_mbnWrapper = this.detachedWrapper;
                    this.deviceSelection.AttachDevices(this.m_mbnWrapper);
                    this.detachedWrapper = null;
                    this.m_mbnWrapper.InitEveryTime();
                }
                else
                {
                    Log(TraceLevel.Info, "detached wrapper is null, create new m_mbnWrapper");
                    this.connectRetry = new ConnectRetry();
                    this.winRtApisWrapper = new WinRtApisWrapper(this.deviceSelection);
                    this.m_mbnWrapper = new MbnWrapper(this.deviceSelection, this.connectRetry, this.winRtApisWrapper);
                }

                // Handlers are attached in both the reattach case and the new case, since
                // DetachWrapper removed them from a parked wrapper.
                this.AttachInternalEvents();
            }
            else
            {
                Log(TraceLevel.Info,  "Error, MbnWrapper should be null here"); 
            }

            Log(TraceLevel.Info,
                "detachedWrapper=" + (this.detachedWrapper == null ? "NULL" : "NOT NULL"));
            Log(TraceLevel.Info,
                "m_mbnWrapper= " + (this.m_mbnWrapper == null ? "NULL" : "NOT NULL"));

            // IsExecuteable decides the outcome; on success, the wrapper's device list goes out
            // with OnStart.
            if (this.m_mbnWrapper.IsExecuteable)
            {
                this.m_managerStatus = ManagerStatus.Started;
                Log(TraceLevel.Verbose, "Start MbnWrapper OK");

                JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.None);
                this.FireOnStart(this.m_mbnWrapper.GetDeviceDescriptions(), result);
                return true;
            }
            else
            {
                Log(TraceLevel.Verbose, "Start MbnWrapper not executable");
                // On failure, OnStart carries a null list and the wrapper is parked again, so the
                // next start reuses it rather than building another.
                this.FireOnStart(null, new JalnetiaRequestResult(state, JalnetiaError.DeviceCouldNotBeInitialized));
                this.DetachWrapper();
                this.m_mbnWrapper = null;
            }

            return false;
        }

        private bool StartMbnWrapperWithDevice(string deviceInstanceId, object state)
        {
            // Starts and selects in one step on the calling worker thread, returning true only
            // when both work. Each outcome raises an OnStart and an OnDeviceSelected, and the
            // latter may be held back. A failure after the status check leaves the status Stopped.
            Log(TraceLevel.Info, "function StartMbnWrapperWithDevice;id={0};managerStatus={1}", 
                deviceInstanceId, this.m_managerStatus.ToString());
            // The status is checked here as well as in StartMbnWrapper, so a refused request also
            // gets a null OnDeviceSelected alongside its OnStart.
            if (this.m_managerStatus != ManagerStatus.Stopped)
            {
                Log(TraceLevel.Error, "Start Mbn JalnetiaManager, not stopped");
                JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.WrongStatus);
                this.FireOnStart(null, result);
                Log(TraceLevel.Info, "FODS: ThreadSelectDevice(fail,wrong DM status)");
                this.FireOnDeviceSelected(null, result);
                return false;
            }

            Log(TraceLevel.Info, "Start Mbn JalnetiaManager, stopped");
            if (this.StartMbnWrapper(state))
            {
                Log(TraceLevel.Info, "StartMbnWrapper returned true.");
                ThreadParameter threadParameter = new ThreadParameter(deviceInstanceId, state);
                // Called directly rather than on a new thread, so the selection runs inside the
                // informationLock this thread already holds. C# locks are re-entrant, so the
                // nested lock does not block.
                this.ThreadSelectDevice(threadParameter);
                // ThreadSelectDevice sets m_SelectedDeviceIdHelper on a successful selection and
                // clears it on a null device, so its length tells the outcome.
                if (this.m_SelectedDeviceIdHelper.Length > 0)
                {
                    Log(TraceLevel.Info, "selectedDeviceIdHelper.Length > 0");
                    return true;
                }

                // Rolls back to Stopped and parks the wrapper, although OnStart has already
                // reported success.
                this.m_managerStatus = ManagerStatus.Stopped;
                this.DetachWrapper();
                this.m_mbnWrapper = null;
                Log(TraceLevel.Info, "selectedDeviceIdHelper.Length=0, return false");
            }
            else
            {
                Log(TraceLevel.Info, "StartMbnWrapper returned false");
                // StartMbnWrapper has already raised OnStart with its own error; this adds a null
                // OnDeviceSelected with WrongStatus, whatever the cause.
                this.m_managerStatus = ManagerStatus.Stopped;
                // A wrapper that is not executable has been detached already.
                if (this.m_mbnWrapper != null)
                {
                    this.DetachWrapper();
                }
                this.m_mbnWrapper = null;
                JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.WrongStatus);
                Log(TraceLevel.Info, "FODS: ThreadSelectDevice(MbnWrapper fail)");
                this.FireOnDeviceSelected(null, result);
            }

            return false;
        }

        /// <summary>
        /// Only Started, Paused, Resuming and Stopped are assigned in this class, and every test
        /// against the status happens while informationLock is held.
        /// </summary>
        private enum ManagerStatus
        {
            Starting,
            Started,
            Pausing,
            Paused,
            Resuming,
            Stopping,
            Stopped
        }

        #endregion Low level functions

        /// <summary>
        /// Private, so GetInstance is the only way to get an instance; the contracts version is
        /// fixed here.
        /// </summary>
        private JalnetiaManager()
        {
            this.ContractsVersion = new Version("3.2.0.0");
            this.informationLock = new object();
            this.deviceSelection = new DeviceSelectionData();
        }

        private static void Log(TraceLevel level, string message)
        {
            // Prefixes each message with the class name before passing it to the shared logger.
            JalnetiaLogger.Log(level, "JalnetiaManager: " + message);
        }

        private static void Log(TraceLevel level, string message, params object[] args)
        {
            // Format arguments pass through unchanged. For example, Log(level, "id={0}", "DEV1")
            // hands the logger the message JalnetiaManager: id={0} with the argument DEV1.
            JalnetiaLogger.Log(level, "JalnetiaManager: " + message, args);
        }

        /// <summary>
        /// This is used as parameter for calling ThreadStart, <br />
        /// sometimes we need to pass both a deviceIntanceId and a state object to the thread procedure (ThreadStart) <br />
        /// For that purpose this class is written. In earlier versions of C# we would have needed to use a structure. <br />
        /// If later we run in issues due to objectification, we could switch to using C++ like unions. <br />
        /// See also ("NOTE: source of ThreadParameter")
        /// </summary>
        private class ThreadParameter
        {
            /// <summary>
            /// Set once in the constructor, so the pair cannot change after it is built.
            /// </summary>
            internal string DeviceInstanceId { get; private set; }

            internal object State { get; private set; }

            internal ThreadParameter(string deviceInstanceId, object state)
            {
                this.DeviceInstanceId = deviceInstanceId;
                this.State = state;
            }
        }
    }
}
