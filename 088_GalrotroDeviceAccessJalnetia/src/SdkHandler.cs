/*
 * Keeps one process-wide view of the Jalnetia SDK: whether it is running, which devices it reports
 * and which GSM device is selected. Public methods record a unique call state and forward requests
 * to the static JalnetiaManagerWrapper. The SDK answers through the wrapper's static events, and
 * the private callbacks here handle them by updating the shared state under informationLock. After
 * each update the handler raises Changed with SdkHandlerChange flags. A stop that the SDK reports
 * without being asked raises UnsolicitedOnStop instead. SelectDevice is the one blocking call: it
 * waits for the matching callback to signal selectDeviceHandle.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    using Galrotro.Jalnetia.Contracts;
    using Galrotro.LogEngine;

    /// <summary>
    /// handles the data from the sdk.
    /// each manager class has only one instance of this handler
    /// </summary>
    internal class SdkHandler
    {
        #region Fields

        /// <summary>
        /// Created lazily by GetObject under singletonLock, so concurrent first calls still share
        /// one instance.
        /// </summary>
        private static SdkHandler singleton;
        private static readonly Object singletonLock;

        private readonly Logger logger;
        /// <summary>
        /// Shared registry of outstanding SDK requests; each request inserts an entry and the
        /// matching callback removes it.
        /// </summary>
        private readonly CallStates callStates;
        /// <summary>
        /// Guards sdkStatus, currentDevice, supportedDevices and the reset/set of
        /// selectDeviceHandle, which the SDK callbacks change and the public getters read.
        /// </summary>
        private readonly Object informationLock;
        private SdkHandlerStatus sdkStatus;

        /// <summary>
        /// Reset by SelectDevice before the request goes out and set by Manager_OnDeviceSelected,
        /// so the caller blocks until the answer has been applied.
        /// </summary>
        private ManualResetEvent selectDeviceHandle;
        private IJalnetiaGsmDevice currentDevice;
        /// <summary>
        /// Holds the latest device list from OnStart or OnGetDeviceDescriptions; it is cleared on
        /// stop and trimmed when a selected device drops out with an error.
        /// </summary>
        private readonly List<IJalnetiaDeviceDescription> supportedDevices;

        #endregion


        #region c'tor

        static SdkHandler()
        {
            singleton = null;
            singletonLock = new Object();
        }

        private SdkHandler()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeviceAccess, "JalnetiaClient");
            this.callStates = CallStates.GetObject();

            this.informationLock = new Object();
            this.sdkStatus = SdkHandlerStatus.NotStarted;

            this.selectDeviceHandle = new ManualResetEvent(false);
            this.currentDevice = null;
            this.supportedDevices = new List<IJalnetiaDeviceDescription>();

            // The handlers are subscribed to static events once, when the singleton is built, and
            // are never removed; detaching only clears the wrapper's manager.
            JalnetiaManagerWrapper.OnDeviceSelected += this.Manager_OnDeviceSelected;
            JalnetiaManagerWrapper.OnGetDeviceDescriptions += this.Manager_OnGetDeviceDescriptions;
            JalnetiaManagerWrapper.OnStart += this.Manager_OnStart;
            JalnetiaManagerWrapper.OnStop += this.Manager_OnStop;
        }

        #endregion


        #region npublic methods

        /// <summary>
        /// gets and attaches the singleton object of the jalnetia handler
        /// </summary>
        /// <returns>the jalnetia handler</returns>
        internal static SdkHandler GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new SdkHandler();
                }
                return singleton;
            }
        }

        /// <summary>
        /// attaches this instance to the sdk object. Is called by the corresponding device manager
        /// </summary>
        /// <param name="jalnetiaManager">the sdk object</param>
        internal void AttachToObjects(IJalnetiaManager jalnetiaManager)
        {
            if (jalnetiaManager == null)
            {
                throw new ArgumentNullException("jalnetiaManager");
            }
            // The manager is stored on the static wrapper, not on this instance, so all requests
            // made afterwards go through it.
            JalnetiaManagerWrapper.AttachedManager = jalnetiaManager;
        }

        /// <summary>
        /// detaches this instance from the sdk object. Is called by the corresponding device manager
        /// </summary>
        internal void DetachFromObjects()
        {
            JalnetiaManagerWrapper.AttachedManager = null;
        }

        internal event Action<SdkHandlerChange> Changed;
        internal event Action<JalnetiaError> UnsolicitedOnStop;

        internal SdkHandlerStatus Status
        {
            get
            {
                lock (this.informationLock)
                {
                    return this.sdkStatus;
                }
            }
        }

        internal IJalnetiaGsmDevice CurrentDevice
        {
            get
            {
                lock (this.informationLock)
                {
                    return this.currentDevice;
                }
            }
        }

        internal IEnumerable<IJalnetiaDeviceDescription> SupportedDevices
        {
            get
            {
                lock (this.informationLock)
                {
                    // A copy is returned so callers can enumerate it while a callback clears or
                    // refills the list.
                    var list = new List<IJalnetiaDeviceDescription>(this.supportedDevices);
                    return list;
                }
            }
        }

        internal void Start()
        {
            lock (this.informationLock)
            {
                // Only NotStarted may start; a second Start while the first is still Starting only
                // logs a warning.
                if (this.sdkStatus != SdkHandlerStatus.NotStarted)
                {
                    this.logger.Log(TraceLevel.Warning, "SdkHandler.Start(): wrong status {0}", this.sdkStatus);
                    return;
                }
                this.sdkStatus = SdkHandlerStatus.Starting;
            }

            // The SDK call is made after the lock is released, so an OnStart callback that arrives
            // on another thread does not wait on this method.
            var callstate = this.callStates.InsertUniqueCallState("IJalnetiaManager.Start");

            JalnetiaManagerWrapper.Start(callstate);
        }

        internal void Stop()
        {
            lock (this.informationLock)
            {
                // Stop is accepted only from Started; Manager_OnStop later moves the status to
                // NotStarted or back to Started.
                if (this.sdkStatus != SdkHandlerStatus.Started)
                {
                    this.logger.Log(TraceLevel.Warning, "SdkHandler.Stop(): wrong status {0}", this.sdkStatus);
                    return;
                }
                this.sdkStatus = SdkHandlerStatus.Stopping;
            }

            var callstate = this.callStates.InsertUniqueCallState("IJalnetiaManager.Stop");

            JalnetiaManagerWrapper.Stop(callstate);
        }

        internal void GetDeviceDescriptions()
        {
            // Unlike Start and Stop, this does not check the status; the answer arrives in
            // Manager_OnGetDeviceDescriptions.
            var callstate = this.callStates.InsertUniqueCallState("IJalnetiaManager.GetDeviceDescriptions");
            JalnetiaManagerWrapper.GetDeviceDescriptions(callstate);
        }

        internal void SelectDevice(string deviceInstanceId)
        {
            lock (this.informationLock)
            {
                this.selectDeviceHandle.Reset();
            }


            var callstate = this.callStates.InsertUniqueCallState("IJalnetiaManager.SelectDevice");
            JalnetiaManagerWrapper.SelectDevice(deviceInstanceId, callstate);

            // Waits at most 15000 ms. On timeout it only logs and returns, so the caller cannot
            // tell a timeout from a finished selection and must read CurrentDevice itself.
            if (this.selectDeviceHandle.WaitOne(15000, false) == false)
            {
                this.logger.Log(TraceLevel.Error, "SelectDevice: selectDeviceHandle.WaitOne timeout");
            }
        }

        #endregion


        #region Invoke
        private void SyncInvoke(SdkHandlerChange change)
        {
            this.logger.Log(TraceLevel.Verbose, "SdkHandler.SyncInvoke: change={0}", change);
            // Handlers run on the calling thread before this returns; AsyncInvoke below hands them
            // off through DelegateHandlerProvider instead.
            DelegateHandlerProvider.SyncInvoke(this.Changed, change);
        }

        private void AsyncInvoke(SdkHandlerChange change)
        {
            this.logger.Log(TraceLevel.Verbose, "SdkHandler.AsyncInvoke: change={0}", change);
            DelegateHandlerProvider.AsyncInvoke(this.Changed, change);
        }
        #endregion


        #region Helper Functions
        private void UpdateCurrentAndOtherDevices(IList<IJalnetiaDeviceDescription> currentDevices)
        {
            UpdateCurrentAndOtherDevices(currentDevices, SdkHandlerChange.None);
        }

        /// <summary>
        /// Callers must already hold informationLock. SupportedDevicesChanged is always flagged,
        /// even if the new list equals the old one. Example: OnStart passes SdkStatusChanged, and
        /// the selected device's ID is not in the new list. The handler then clears currentDevice
        /// and raises SdkStatusChanged | SupportedDevicesChanged | CurrentDeviceChanged once.
        /// </summary>
        private void UpdateCurrentAndOtherDevices(IList<IJalnetiaDeviceDescription> currentDevices, SdkHandlerChange change)
        {
            var localChange = change;

            // supported devices
            var oldDeviceCount = this.supportedDevices.Count;
            var newDeviceCount = currentDevices.Count;
            this.supportedDevices.Clear();
            this.supportedDevices.AddRange(currentDevices);
            this.logger.Log(TraceLevel.Verbose, "Change in supported devices: {0} -> {1}", oldDeviceCount, newDeviceCount);
            localChange |= SdkHandlerChange.SupportedDevicesChanged;

            // revalidate the current device against the supported devices
            if (this.currentDevice == null)
            {
                this.AsyncInvoke(localChange);
                return;
            }

            var deviceId = this.currentDevice.Description.DeviceInstanceId;
            var currentDeviceIsInSupportedDeviceList = false;

            foreach (var description in this.supportedDevices)
            {
                // Instance IDs are compared case-insensitively here.
                if (deviceId.Equals(description.DeviceInstanceId, StringComparison.OrdinalIgnoreCase) == true)
                {
                    currentDeviceIsInSupportedDeviceList = true;
                    break;
                }
            }

            if (currentDeviceIsInSupportedDeviceList == true)
            {
                this.logger.Log(TraceLevel.Verbose, "Current device is still inserted (ID = {0})", deviceId);
                this.AsyncInvoke(localChange);
                return;
            }

            this.currentDevice = null;
            this.logger.Log(TraceLevel.Verbose, "Current device is not inserted anymore (ID = {0})", deviceId);
            localChange |= SdkHandlerChange.CurrentDeviceChanged;
            this.AsyncInvoke(localChange);
        }

        #endregion


        #region Callbacks
        private void Manager_OnDeviceSelected(IJalnetiaDevice device, IJalnetiaRequestResult result)
        {
            this.logger.Log(TraceLevel.Verbose, "Manager_OnDeviceSelected");

            // A false return from RemoveExistingCallState counts as unexpected, but it is logged
            // only when a device came with it.
            var unexpected = this.callStates.RemoveExistingCallState("IJalnetiaManager.OnDeviceSelected", result.State) == false;
            if (device != null && unexpected == true)
            {
                this.logger.Log(TraceLevel.Error, "Unexpected IJalnetiaManager.OnDeviceSelected");
            }

            if (result.Error != JalnetiaError.None)
            {
                // An error with no device while a device is selected is treated as the device
                // having been removed, so it is logged as info rather than as an SDK error.
                if (device == null && this.currentDevice != null)
                {
                    this.logger.Log(TraceLevel.Info, "Current device unplugged?");
                }
                else
                {
                    this.logger.Log(TraceLevel.Error, "JALNETIA SDK error: {0}", result.Error);
                }
            }

            // A device that does not implement IJalnetiaGsmDevice is handled exactly like a null
            // device.
            var newDevice = device as IJalnetiaGsmDevice;

            lock (this.informationLock)
            {
                var deviceChanged = SdkHandlerChange.CurrentDeviceChanged;

                if (newDevice == null && this.currentDevice == null)
                {
                    this.logger.Log(TraceLevel.Verbose, "Still no current device");
                    deviceChanged = SdkHandlerChange.None;
                }
                else if (newDevice == null)
                {
                    // Only on an error is the old device's description removed from
                    // supportedDevices, matched by IMEI. A plain deselection leaves the list as it
                    // is.
                    if (result.Error != JalnetiaError.None)
                    {
                        foreach (var description in this.supportedDevices)
                        {
                            if (description.Imei.Equals(this.currentDevice.Description.Imei))
                            {
                                this.logger.Log(TraceLevel.Verbose, "Remove from supported devices {0}" , this.currentDevice.Description.Model);
                                this.supportedDevices.Remove (description);
                                deviceChanged |= SdkHandlerChange.SupportedDevicesChanged;
                                // The break is needed: removing from the list while the foreach
                                // goes on would throw on the next step.
                                break;
                            }
                        }
                    }

                    this.currentDevice = null;
                    this.logger.Log(TraceLevel.Verbose, "Old device is deselected");
                }
                else if (this.currentDevice == null)
                {
                    this.currentDevice = newDevice;
                    this.logger.Log(TraceLevel.Verbose, "New device is selected (ID = {0})", this.currentDevice.Description.DeviceInstanceId);
                }
                else
                {
                    var oldDeviceInstanceId = this.currentDevice.Description.DeviceInstanceId;
                    var newDeviceInstanceId = newDevice.Description.DeviceInstanceId;

                    // This uses string.Equals, which is ordinal and case-sensitive. The new device
                    // object replaces the old one even when the IDs match, but no change is raised
                    // in that case.
                    var isSameDevice = oldDeviceInstanceId.Equals(newDeviceInstanceId);
                    this.currentDevice = newDevice;

                    if (isSameDevice == true)
                    {
                        this.logger.Log(TraceLevel.Verbose, "Same current device (ID = {0})", oldDeviceInstanceId);
                        deviceChanged = SdkHandlerChange.None;
                    }
                }

                if (deviceChanged != SdkHandlerChange.None)
                {
                    // Changed handlers run synchronously while informationLock is held, so they
                    // finish before the waiting SelectDevice caller is released below.
                    this.SyncInvoke(deviceChanged);
                }
                // The event is set on every outcome, including no change and errors, so
                // SelectDevice does not wait out the full timeout.
                this.selectDeviceHandle.Set();
            }
        }

        private void Manager_OnGetDeviceDescriptions(IList<IJalnetiaDeviceDescription> deviceList, IJalnetiaRequestResult result)
        {
            this.logger.Log(TraceLevel.Verbose, "Manager_OnGetDeviceDescriptions");

            var unexpected = this.callStates.RemoveExistingCallState("IJalnetiaManager.OnGetDeviceDescriptions", result.State) == false;
            if (unexpected == true)
            {
                this.logger.Log(TraceLevel.Error, "Unexpected IJalnetiaManager.OnGetDeviceDescriptions");
            }

            // On an error the stored list and the current device are left unchanged, and no change
            // is raised.
            if (result.Error != JalnetiaError.None)
            {
                this.logger.Log(TraceLevel.Error, "JALNETIA SDK error: {0}", result.Error);
                return;
            }

            lock (this.informationLock)
            {
                this.UpdateCurrentAndOtherDevices(deviceList);
            }
        }

        private void Manager_OnStart(IList<IJalnetiaDeviceDescription> deviceList, IJalnetiaRequestResult result)
        {
            this.logger.Log(TraceLevel.Verbose, "Manager_OnStart");

            var unexpected = this.callStates.RemoveExistingCallState("IJalnetiaManager.OnStart", result.State) == false;
            if (unexpected == true)
            {
                this.logger.Log(TraceLevel.Error, "Unexpected IJalnetiaManager.OnStart");
            }

            lock (this.informationLock)
            {
                // A failed start goes back to NotStarted, so Start can be called again.
                if (result.Error != JalnetiaError.None)
                {
                    this.logger.Log(TraceLevel.Error, "JALNETIA SDK error: {0}", result.Error);
                    this.sdkStatus = SdkHandlerStatus.NotStarted;
                    return;
                }

                this.sdkStatus = SdkHandlerStatus.Started;
                this.logger.Log(TraceLevel.Info, "JALNETIA SDK started");
                // Passing SdkStatusChanged folds the status change and the first device list into
                // one Changed notification.
                this.UpdateCurrentAndOtherDevices(deviceList, SdkHandlerChange.SdkStatusChanged);
            }
        }

        private void Manager_OnStop(IJalnetiaRequestResult result)
        {
            this.logger.Log(TraceLevel.Verbose, "Manager_OnStop");

            // Here a false return marks a stop the SDK did it on its own; it goes on to the
            // teardown below whatever the error.
            var callbackExpected = this.callStates.RemoveExistingCallState("IJalnetiaManager.OnStop", result.State);

            lock (this.informationLock)
            {
                // On a requested stop, any error other than WrongStatus keeps the old state: the
                // status goes back to Started so Stop can be called again. WrongStatus (the SDK was
                // not running) goes on to the teardown below.
                if (result.Error != JalnetiaError.None && callbackExpected == true)
                {
                    this.logger.Log(TraceLevel.Error, "JALNETIA SDK error: {0}", result.Error);

                    if (result.Error != JalnetiaError.WrongStatus)
                    {
                        this.sdkStatus = SdkHandlerStatus.Started;
                        return;
                    }
                }

                // Now Jalnetia manager's Stop procedure is complete though error or else
                this.sdkStatus = SdkHandlerStatus.NotStarted;
                this.currentDevice = null;
                this.supportedDevices.Clear();
                this.logger.Log(TraceLevel.Info, "JALNETIA SDK stopped");

                // For an unsolicited stop, the SDK error is reported through UnsolicitedOnStop,
                // and Changed is not raised.
                if (callbackExpected == false)
                {
                    this.logger.Log(TraceLevel.Warning, "Unexpected IJalnetiaManager.OnStop");
                    DelegateHandlerProvider.AsyncInvoke(this.UnsolicitedOnStop, result.Error);
                    return;
                }

                this.AsyncInvoke(SdkHandlerChange.SdkStatusChanged);
            }
        }

        #endregion
    }
}
