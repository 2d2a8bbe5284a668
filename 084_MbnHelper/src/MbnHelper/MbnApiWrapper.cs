/*
 * Caches a snapshot of the current mobile broadband device from MbbManager in seven slots:
 * connection, interface, PIN manager, radio, registration, signal and subscriber information. It
 * tells subscribers when a slot changes. After AttachListeners, each MbbManager event handler
 * logs, rebuilds the matching slot from CurrentDevice and passes it to an InternalUpdate overload.
 * That overload swaps the slot in under informationLock and reports whether it differed, and only
 * then is the DataChanged event handed to MbnDelegateHandler.AsyncInvoke. Completion events for
 * connect, disconnect, PIN entry and PIN unblock also dispatch an MbnApiCallback.
 * SelectAndUpdateImei picks the device and refreshes every slot without raising events.
 */
namespace MbnHelper
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using Galrotro.Jalnetia.Contracts;

    /// Wraps MbbManager with event handling.
    internal class MbnApiWrapper
    {
        #region Constants
        /// <summary>
        /// Status value in MbbEventExArgs that counts as success. The four completion handlers set
        /// MbnApiCallback.Successful only when Status equals it, so any other status, for example
        /// 1, leaves the flag unset.
        /// </summary>
        private const int NoError = 0;
        #endregion Constants

        #region Singleton
        /// <summary>
        /// Guards creation of the singleton only. It is a separate static object from
        /// informationLock, so GetObject never contends with readers or writers of the cached
        /// slots.
        /// </summary>
        private static readonly object singletonLock = new object();
        /// <summary>
        /// Created on the first GetObject call and never reset here, so the instance, its
        /// MbbManager reference and its cached slots stay for the rest of the process.
        /// </summary>
        private static MbnApiWrapper singleton = null;

        /// <summary>
        /// Returns the one shared wrapper. The null check runs inside the lock, so two threads
        /// calling for the first time at once still create exactly one instance; later calls take
        /// the lock and return the stored reference.
        /// </summary>
        internal static MbnApiWrapper GetObject()
        {
            // Enter critical region
            lock (MbnApiWrapper.singletonLock)
            {
                // Create singleton is need
                if (MbnApiWrapper.singleton == null)
                {
                    // The constructor runs inside the lock, so its MbbManager.GetObject call and
                    // its logging also happen while singletonLock is held.
                    MbnApiWrapper.singleton = new MbnApiWrapper();
                }

                return MbnApiWrapper.singleton;
            }
        }
        #endregion Singleton

        #region Constructor
        /// <summary>
        /// Private so that GetObject is the only way to obtain an instance. It does not subscribe
        /// to any MbbManager event; AttachListeners has to be called before any event-driven
        /// refresh or callback can happen.
        /// </summary>
        private MbnApiWrapper()
        {
            this.informationLock = new object();
            // The manager returned here is kept for the wrapper's lifetime; every command, every
            // device lookup and every refresh goes through this one reference.
            this.mbbManager = MbbManager.GetObject();
            this.functionCallStates = new System.Collections.Generic.Dictionary<ulong, object>();
            // All seven slots start null, so the first refresh that produces data for a slot
            // counts as a change and makes its InternalUpdate overload return true.
            this.apiConnectionData = null;
            this.apiInterfaceData = null;
            this.apiPinManagerData = null;
            this.apiRadioData = null;
            this.apiRegistrationData = null;
            this.apiSignalData = null;
            this.apiSubscriberInformationData = null;

            // Goes through the shared Log helper, so it carries the same class-name prefix as
            // every other message from this class.
            LogInfo("created");
        }
        #endregion Constructor

        #region Private Objects
        /// <summary>
        /// Guards all seven cached slots: every InternalUpdate compare-and-replace and every getter
        /// takes it, so a reader never sees a slot mid-replacement. Reading the device, calling
        /// MbbManager and dispatching events all happen outside it.
        /// </summary>
        private readonly object informationLock;
        private readonly MbbManager mbbManager;
        private readonly System.Collections.Generic.Dictionary<UInt64, object> functionCallStates;
        /// <summary>
        /// A null slot means either there is no current device or the device sub-object the slot is
        /// built from was null. The connection, radio, registration, signal and subscriber slots
        /// can be null for either reason; the interface and PIN slots only for the first.
        /// </summary>
        private MbnApiConnectionData apiConnectionData;
        private MbnApiInterfaceData apiInterfaceData;
        private MbnApiPinManagerData apiPinManagerData;
        private MbnApiRadioData apiRadioData;
        private MbnApiRegistrationData apiRegistrationData;
        private MbnApiSignalData apiSignalData;
        private MbnApiSubscriberInformationData apiSubscriberInformationData;
        #endregion Private Objects

        #region Listener Functions
        /// <summary>
        /// Subscribes one handler to each of sixteen MbbManager events. C# events are multicast, so
        /// calling this twice without DetachListeners in between registers every handler twice, and
        /// each event would then be processed and dispatched twice.
        /// </summary>
        internal void AttachListeners()
        {
            this.mbbManager.OnConnectionArrival += this.OnConnectionArrival;
            this.mbbManager.OnConnectionComplete += this.OnConnectionComplete;
            this.mbbManager.OnConnectionRemoval += this.OnConnectionRemoval;
            this.mbbManager.OnDeviceHomeProviderAvailable += this.OnDeviceHomeProviderAvailable;
            this.mbbManager.OnDeviceReadyStateChanged += this.OnDeviceReadyStateChanged;
            this.mbbManager.OnDeviceRemoval += this.OnDeviceRemoval;
            this.mbbManager.OnDisconnectComplete += this.OnDisconnectComplete;
            this.mbbManager.OnPinChangeComplete += this.OnPinChangeComplete;
            this.mbbManager.OnPinDisableComplete += this.OnPinDisableComplete;
            this.mbbManager.OnPinEnableComplete += this.OnPinEnableComplete;
            this.mbbManager.OnPinEnterComplete += this.OnPinEnterComplete;
            this.mbbManager.OnPinUnblockComplete += this.OnPinUnblockComplete;
            this.mbbManager.OnRadioStateChange += this.OnRadioStateChange;
            this.mbbManager.OnRegisterStateChange += this.OnRegisterStateChange;
            this.mbbManager.OnSignalStateChanged += this.OnSignalStateChanged;
            this.mbbManager.OnSubscriberInformationChange += this.OnSubscriberInformationChange;
        }

        /// <summary>
        /// Removes the same sixteen handlers, one registration each. The cached slots are kept, so
        /// getters keep returning the last snapshot until SelectAndUpdateImei or
        /// UpdateApiConnectionDataAndNotify refreshes them.
        /// </summary>
        internal void DetachListeners()
        {
            this.mbbManager.OnConnectionArrival -= this.OnConnectionArrival;
            this.mbbManager.OnConnectionComplete -= this.OnConnectionComplete;
            this.mbbManager.OnConnectionRemoval -= this.OnConnectionRemoval;
            this.mbbManager.OnDeviceHomeProviderAvailable -= this.OnDeviceHomeProviderAvailable;
            this.mbbManager.OnDeviceReadyStateChanged -= this.OnDeviceReadyStateChanged;
            this.mbbManager.OnDeviceRemoval -= this.OnDeviceRemoval;
            this.mbbManager.OnDisconnectComplete -= this.OnDisconnectComplete;
            this.mbbManager.OnPinChangeComplete -= this.OnPinChangeComplete;
            this.mbbManager.OnPinDisableComplete -= this.OnPinDisableComplete;
            this.mbbManager.OnPinEnableComplete -= this.OnPinEnableComplete;
            this.mbbManager.OnPinEnterComplete -= this.OnPinEnterComplete;
            this.mbbManager.OnPinUnblockComplete -= this.OnPinUnblockComplete;
            this.mbbManager.OnRadioStateChange -= this.OnRadioStateChange;
            this.mbbManager.OnRegisterStateChange -= this.OnRegisterStateChange;
            this.mbbManager.OnSignalStateChanged -= this.OnSignalStateChanged;
            this.mbbManager.OnSubscriberInformationChange -= this.OnSubscriberInformationChange;
        }

        /// <summary>
        /// Arrival and removal of a connection both just refresh the connection slot;
        /// ConnectionDataChanged is dispatched only if the rebuilt snapshot differs from the cached
        /// one.
        /// </summary>
        private void OnConnectionArrival(object sender, MbbConnection connection)
        {
            string connectionString = MbnConverter.ToString(connection);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnConnectionArrival: connection={0}", connectionString));

            // The connection argument is only logged. The refresh reads
            // mbbManager.CurrentDevice.Connection instead, so it reflects the current device's
            // connection rather than the object passed to this handler.
            this.UpdateApiConnectionDataAndNotify();
        }

        private void OnConnectionComplete(object sender, MbbConnection connection, MbbEventExArgs eventExArgs)
        {
            string connectionString = MbnConverter.ToString(connection);
            string eventExArgsString = MbnConverter.ToString(eventExArgs);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnConnectionComplete: connection={0}; eventExArgs={1}", connectionString, eventExArgsString));

            // Without event arguments there is no request id to report, so the handler stops here:
            // no refresh happens and no ConnectCallback is sent.
            if (eventExArgs == null)
            {
                return;
            }

            MbnApiCallback callback = new MbnApiCallback();
            callback.RequestId = eventExArgs.RequestId;
            // Successful is only ever set to true; on a non-zero status it keeps whatever value
            // MbnApiCallback starts with.
            if (eventExArgs.Status == NoError)
            {
                callback.Successful = true;
            }

            // The slot is refreshed before the callback is handed off. A ConnectCallback handler
            // that reads GetApiConnectionData therefore sees a snapshot taken after this
            // completion, and ConnectionDataChanged, when raised, is dispatched first.
            this.UpdateApiConnectionDataAndNotify();
            MbnDelegateHandler.AsyncInvoke(this.ConnectCallback, callback);
        }

        private void OnConnectionRemoval(object sender, MbbConnection connection)
        {
            string connectionString = MbnConverter.ToString(connection);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnConnectionRemoval: connection={0}", connectionString));

            // Same path as arrival: the refresh reads the current device's Connection, and a null
            // Connection turns into a null slot, which counts as a change whenever a snapshot was
            // cached.
            this.UpdateApiConnectionDataAndNotify();
        }

        private void OnDeviceHomeProviderAvailable(object sender, MbbDevice device)
        {
            string deviceString = MbnConverter.ToString(device);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnDeviceHomeProviderAvailable: device={0}", deviceString));

            // Home provider availability and ready-state changes both rebuild the whole interface
            // snapshot, because ProviderId and ReadyState live in the same object.
            // InterfaceDataChanged follows only if the new snapshot differs.
            this.UpdateApiInterfaceDataAndNotify();
        }

        private void OnDeviceReadyStateChanged(object sender, MbbDevice device)
        {
            string deviceString = MbnConverter.ToString(device);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnDeviceReadyStateChanged: device={0}", deviceString));

            this.UpdateApiInterfaceDataAndNotify();
        }

        /// <summary>
        /// Device removal is only logged: this handler refreshes no slot and raises no event.
        /// </summary>
        private void OnDeviceRemoval(object sender, MbbDevice device)
        {
            string deviceString = MbnConverter.ToString(device);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnDeviceRemoval: device={0}", deviceString));
        }

        private void OnDisconnectComplete(object sender, MbbConnection connection, MbbEventExArgs eventExArgs)
        {
            string connectionString = MbnConverter.ToString(connection);
            string eventExArgsString = MbnConverter.ToString(eventExArgs);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnDisconnectComplete: connection={0}; eventExArgs={1}", connectionString, eventExArgsString));

            // Mirrors OnConnectionComplete: missing arguments skip both the refresh and the
            // DisconnectCallback.
            if (eventExArgs == null)
            {
                return;
            }

            MbnApiCallback callback = new MbnApiCallback();
            callback.RequestId = eventExArgs.RequestId;
            if (eventExArgs.Status == NoError)
            {
                callback.Successful = true;
            }

            // Refresh first, then DisconnectCallback, so the cached connection state already
            // reflects this completion when the callback is handed to
            // MbnDelegateHandler.AsyncInvoke.
            this.UpdateApiConnectionDataAndNotify();
            MbnDelegateHandler.AsyncInvoke(this.DisconnectCallback, callback);
        }

        /// <summary>
        /// PIN change, disable and enable completions are only logged. They do not refresh the PIN
        /// manager slot, and this class declares no callback event for them.
        /// </summary>
        private void OnPinChangeComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            string pinInfoString = MbnConverter.ToString(pinInfo);
            string eventExArgsString = MbnConverter.ToString(eventExArgs);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnPinChangeComplete: pinInfo={0}; eventExArgs={1}", pinInfoString, eventExArgsString));
        }

        private void OnPinDisableComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            string pinInfoString = MbnConverter.ToString(pinInfo);
            string eventExArgsString = MbnConverter.ToString(eventExArgs);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnPinDisableComplete: pinInfo={0}; eventExArgs={1}", pinInfoString, eventExArgsString));
        }

        private void OnPinEnableComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            string pinInfoString = MbnConverter.ToString(pinInfo);
            string eventExArgsString = MbnConverter.ToString(eventExArgs);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnPinEnableComplete: pinInfo={0}; eventExArgs={1}", pinInfoString, eventExArgsString));
        }

        private void OnPinEnterComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            string pinInfoString = MbnConverter.ToString(pinInfo);
            string eventExArgsString = MbnConverter.ToString(eventExArgs);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnPinEnterComplete: pinInfo={0}; eventExArgs={1}", pinInfoString, eventExArgsString));

            // No arguments means no request id, so neither the PIN slot refresh nor
            // EnterPinCallback happens.
            if (eventExArgs == null)
            {
                return;
            }

            MbnApiCallback callback = new MbnApiCallback();
            callback.RequestId = eventExArgs.RequestId;
            if (eventExArgs.Status == NoError)
            {
                callback.Successful = true;
            }

            // The PIN slot (mode, state, attempts remaining) is rebuilt before EnterPinCallback is
            // dispatched, so a handler reading GetApiPinManagerData sees whatever
            // AttemptsRemaining and PinState the device reports after this attempt.
            this.UpdateApiPinManagerDataAndNotify();
            MbnDelegateHandler.AsyncInvoke(this.EnterPinCallback, callback);
        }

        private void OnPinUnblockComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            string pinInfoString = MbnConverter.ToString(pinInfo);
            string eventExArgsString = MbnConverter.ToString(eventExArgs);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnPinUnblockComplete: pinInfo={0}; eventExArgs={1}", pinInfoString, eventExArgsString));

            if (eventExArgs == null)
            {
                return;
            }

            // Unblock completion follows the same refresh-then-callback order as PIN entry, but
            // reports on EnterPukCallback, the event paired with EnterPuk.
            MbnApiCallback callback = new MbnApiCallback();
            callback.RequestId = eventExArgs.RequestId;
            if (eventExArgs.Status == NoError)
            {
                callback.Successful = true;
            }

            this.UpdateApiPinManagerDataAndNotify();
            MbnDelegateHandler.AsyncInvoke(this.EnterPukCallback, callback);
        }

        private void OnRadioStateChange(object sender, MbbDevice device)
        {
            string deviceString = MbnConverter.ToString(device);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnRadioStateChange: device={0}", deviceString));

            // Both hardware and software radio states are re-read together, so a change in either
            // one can raise RadioDataChanged, as judged by MbnApiRadioData.Equals.
            this.UpdateApiRadioDataAndNotify();
        }

        private void OnRegisterStateChange(object sender, MbbDevice device)
        {
            string deviceString = MbnConverter.ToString(device);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnRegisterStateChange: device={0}", deviceString));

            // Rebuilds the registration snapshot from all four fields: data class, provider id,
            // provider name and register state. A change in any of them can raise
            // RegistrationDataChanged.
            this.UpdateApiRegistrationDataAndNotify();
        }

        private void OnSignalStateChanged(object sender, MbbDevice device)
        {
            string deviceString = MbnConverter.ToString(device);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnSignalStateChanged: device={0}", deviceString));

            // Re-reads the signal strength of the current device; SignalDataChanged follows only
            // if the new snapshot is judged different.
            this.UpdateApiSignalDataAndNotify();
        }

        private void OnSubscriberInformationChange(object sender, MbbDevice device, bool iccIdChange, MbbEventExArgs eventExArgs)
        {
            string deviceString = MbnConverter.ToString(device);
            string eventExArgsString = MbnConverter.ToString(eventExArgs);
            LogInfo(string.Format(CultureInfo.CurrentCulture, "OnSubscriberInformationChange: device={0}; eventExArgs={1}", deviceString, eventExArgsString));

            // The iccIdChange flag and the event arguments are only logged. Unlike the completion
            // handlers, the slot is refreshed in every case, including when eventExArgs is null.
            this.UpdateApiSubscriberInformationDataAndNotify();
        }
        #endregion Listener Functions

        #region Command Functions
        /// <summary>
        /// Asks the current device's connection to disconnect. Returns false with requestId 0 when
        /// there is no current device or it has no Connection. Otherwise it returns true with the
        /// id from MbbConnection.Disconnect; OnDisconnectComplete later builds its
        /// DisconnectCallback from the RequestId in its event arguments.
        /// </summary>
        internal bool Disconnect(out UInt32 requestId)
        {
            MbbDevice device = this.mbbManager.CurrentDevice;
            if (device == null)
            {
                // An out parameter must be assigned on every return path, so 0 fills the failure
                // case; callers have to check the bool rather than the id.
                requestId = 0;
                return false;
            }

            MbbConnection connection = device.Connection;
            if (connection == null)
            {
                requestId = 0;
                return false;
            }

            // The value returned by Disconnect is cast to uint, and the cast value is what gets
            // logged and passed back.
            requestId = (uint)connection.Disconnect();
            LogVerbose(string.Format(CultureInfo.CurrentCulture, "Disconnect: requestId={0}", requestId));

            return true;
        }

        /// <summary>
        /// Sends a PIN for the current device through mbbManager.PinEnter, keyed by the device's
        /// DeviceId. It refuses with requestId 0 when there is no current device or ValidSimPresent
        /// returns false.
        /// </summary>
        internal bool EnterPin(string pin, out UInt32 requestId)
        {
            MbbDevice device = this.mbbManager.CurrentDevice;
            if ((device == null) || (device.ValidSimPresent() == false))
            {
                requestId = 0;
                return false;
            }

            string deviceId = device.DeviceId;
            requestId = (uint)this.mbbManager.PinEnter(pin, deviceId);
            // Only the device id and request id are logged; the pin argument is kept out of the
            // log line.
            LogVerbose(string.Format(CultureInfo.CurrentCulture, "PINEnter: deviceId={0};requestId={1}", deviceId, requestId));

            return true;
        }

        /// <summary>
        /// Sends a PUK together with a new PIN through mbbManager.PinUnblock. Unlike EnterPin it
        /// only requires a current device and does not call ValidSimPresent. OnPinUnblockComplete
        /// reports on EnterPukCallback.
        /// </summary>
        internal bool EnterPuk(string puk, string pin, out UInt32 requestId)
        {
            MbbDevice device = this.mbbManager.CurrentDevice;
            if (device == null)
            {
                requestId = 0;
                return false;
            }

            string deviceId = device.DeviceId;
            requestId = (uint)this.mbbManager.PinUnblock(puk, pin, deviceId);
            // As in EnterPin, neither the PUK nor the PIN appears in the log line.
            LogVerbose(string.Format(CultureInfo.CurrentCulture, "PINUnblock: deviceId={0};requestId={1}", deviceId, requestId));

            return true;
        }

        /// Update the device being managed by it's IMEI.
        internal void SelectAndUpdateImei(string imei)
        {
            // Update device
            System.Collections.ObjectModel.ReadOnlyCollection<MbbDevice> devices = this.mbbManager.Devices;
            // With no device list there is nothing to match, so the current device is set to null,
            // which also turns every cached slot into null.
            if (devices == null)
            {
                LogError("MbbManager.Devices=[NULL]");
                this.SelectAndUpdateDevice(null);
                return;
            }
            LogVerbose(string.Format(CultureInfo.CurrentCulture, "MbbManager.Devices=[Count={0}]", devices.Count));

            // Find device matching IMEI
            MbbDevice deviceFound = null;
            // Linear scan in list order: the first device whose Capabilities.DeviceId equals imei
            // wins, and any later device with the same id is ignored.
            foreach (MbbDevice device in devices)
            {
                // Null entries and entries without Capabilities are skipped instead of ending the
                // scan.
                if ((device == null) || (device.Capabilities == null))
                {
                    continue;
                }

                // Get DeviceId
                string deviceIdFromDevice = device.Capabilities.DeviceId;
                // Uses C# string ==, which is exact and case-sensitive. Empty ids never match, so
                // a null or empty imei finds nothing and selects null. Example: imei "A1" against
                // ids null, "a1" and "A1" picks the third device.
                if ((string.IsNullOrEmpty(deviceIdFromDevice) == false) && (deviceIdFromDevice == imei))
                {
                    // Device found
                    deviceFound = device;
                    break;
                }
            }

            // Make device the default
            this.SelectAndUpdateDevice(deviceFound);
        }

        /// <summary>
        /// Passes apiDevice to SetCurrentDevice, then rebuilds all seven slots from the argument
        /// itself rather than reading CurrentDevice back. The InternalUpdate results are discarded,
        /// so no DataChanged event is raised here even when slots change.
        /// </summary>
        private void SelectAndUpdateDevice(MbbDevice apiDevice)
        {
            // Make device the default
            this.mbbManager.SetCurrentDevice(apiDevice);

            // Refresh data
            this.UpdateApiConnectionData(apiDevice);
            // Each refresh is independent: a null sub-object on the device affects only its own
            // slot, and passing null clears all seven.
            this.UpdateApiInterfaceData(apiDevice);
            this.UpdateApiPinManagerData(apiDevice);
            this.UpdateApiRadioData(apiDevice);
            this.UpdateApiRegistrationData(apiDevice);
            this.UpdateApiSignalData(apiDevice);
            this.UpdateApiSubscriberInformationData(apiDevice);
        }
        #endregion Command Functions

        #region Update and Notify
        /// <summary>
        /// The only refresh-and-notify method that is internal, so other code can force a
        /// connection check. It reads CurrentDevice at call time and raises ConnectionDataChanged,
        /// with this wrapper as sender, only when the slot changed.
        /// </summary>
        internal void UpdateApiConnectionDataAndNotify()
        {
            MbbDevice apiDevice = this.mbbManager.CurrentDevice;

            // Refresh
            bool dataChanged = this.UpdateApiConnectionData(apiDevice);

            if (dataChanged == false)
            {
                return;
            }

            MbnDelegateHandler.AsyncInvoke(this.ConnectionDataChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Same shape as the other refresh-and-notify methods, except it logs the outcome at Info
        /// level in both branches.
        /// </summary>
        private void UpdateApiInterfaceDataAndNotify()
        {
            MbbDevice apiDevice = this.mbbManager.CurrentDevice;

            bool dataChanged = this.UpdateApiInterfaceData(apiDevice);
            if (dataChanged == false)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "No change, don't notify MISALIA");
                return;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "Device has changed, send InterfaceDataChanged");
            MbnDelegateHandler.AsyncInvoke(this.InterfaceDataChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the PIN entry and PIN unblock completion handlers, before each dispatches its
        /// callback.
        /// </summary>
        private void UpdateApiPinManagerDataAndNotify()
        {
            MbbDevice apiDevice = this.mbbManager.CurrentDevice;

            // Refresh
            bool dataChanged = this.UpdateApiPinManagerData(apiDevice);

            if (dataChanged == false)
            {
                return;
            }

            MbnDelegateHandler.AsyncInvoke(this.PinManagerDataChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Called only from OnRadioStateChange.
        /// </summary>
        private void UpdateApiRadioDataAndNotify()
        {
            MbbDevice apiDevice = this.mbbManager.CurrentDevice;

            // Refresh
            bool dataChanged = this.UpdateApiRadioData(apiDevice);

            if (dataChanged == false)
            {
                return;
            }

            MbnDelegateHandler.AsyncInvoke(this.RadioDataChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Called only from OnRegisterStateChange.
        /// </summary>
        private void UpdateApiRegistrationDataAndNotify()
        {
            MbbDevice apiDevice = this.mbbManager.CurrentDevice;

            // Refresh
            bool dataChanged = this.UpdateApiRegistrationData(apiDevice);

            if (dataChanged == false)
            {
                return;
            }

            MbnDelegateHandler.AsyncInvoke(this.RegistrationDataChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Called only from OnSignalStateChanged.
        /// </summary>
        private void UpdateApiSignalDataAndNotify()
        {
            MbbDevice apiDevice = this.mbbManager.CurrentDevice;

            // Refresh
            bool dataChanged = this.UpdateApiSignalData(apiDevice);

            if (dataChanged == false)
            {
                return;
            }

            MbnDelegateHandler.AsyncInvoke(this.SignalDataChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Called only from OnSubscriberInformationChange.
        /// </summary>
        private void UpdateApiSubscriberInformationDataAndNotify()
        {
            MbbDevice apiDevice = this.mbbManager.CurrentDevice;

            // Refresh
            bool dataChanged = this.UpdateApiSubscriberInformationData(apiDevice);

            if (dataChanged == false)
            {
                return;
            }

            MbnDelegateHandler.AsyncInvoke(this.SubscriberInformationDataChanged, this, EventArgs.Empty);
        }
        #endregion Update and Notify

        #region Update Determination
        /// <summary>
        /// The connection snapshot holds only the connection's State. A null device or a null
        /// Connection yields a null snapshot, which InternalUpdate treats as a change when a
        /// snapshot was cached.
        /// </summary>
        private bool UpdateApiConnectionData(MbbDevice apiDevice)
        {
            MbnApiConnectionData apiConnectionData = null;

            if (apiDevice != null)
            {
                MbbConnection connection = apiDevice.Connection;
                if (connection == null)
                {
                    LogWarning("IMbbConnection=[NULL]");
                }
                else
                {
                    apiConnectionData = new MbnApiConnectionData();

                    LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbConnection.State={0}", connection.State));
                    apiConnectionData.State = connection.State;
                }
            }

            return this.InternalUpdate(apiConnectionData);
        }

        /// <summary>
        /// Whenever a device exists, a non-null snapshot is produced. Each string field is copied
        /// only when non-empty, so an empty DeviceId, FirmwareInfo, Manufacturer or ProviderId
        /// leaves that field at the data class's default. A missing HomeProvider is logged as an
        /// error and leaves ProviderId unset.
        /// </summary>
        private bool UpdateApiInterfaceData(MbbDevice apiDevice)
        {
            MbnApiInterfaceData apiInterfaceData = null;

            if (apiDevice == null)
            {
                return this.InternalUpdate(apiInterfaceData);
            }

            apiInterfaceData = new MbnApiInterfaceData();

            LogApiString("IMbbDevice.DeviceId", apiDevice.DeviceId);
            if (!string.IsNullOrEmpty(apiDevice.DeviceId))
            {
                apiInterfaceData.InterfaceId = apiDevice.DeviceId;
            }

            LogApiString("IMbbDevice.State", apiDevice.State.ToString());
            // ReadyState is copied unconditionally, so a ready-state change always reaches the
            // snapshot even when every string field is empty.
            apiInterfaceData.ReadyState = apiDevice.State;

            LogApiString("IMbbDevice.Capabilities.FirmwareInfo", apiDevice.Capabilities.FirmwareInfo);
            if (!string.IsNullOrEmpty(apiDevice.Capabilities.FirmwareInfo))
            {
                apiInterfaceData.FirmwareInfo = apiDevice.Capabilities.FirmwareInfo;
            }

            LogApiString("IMbbDevice.Capabilities.Manufacturer", apiDevice.Capabilities.Manufacturer);
            if (!string.IsNullOrEmpty(apiDevice.Capabilities.Manufacturer))
            {
                apiInterfaceData.Manufacturer = apiDevice.Capabilities.Manufacturer;
            }

            if (apiDevice.HomeProvider == null)
            {
                LogError("IMbbDevice.HomeProvider=[NULL]");
            }
            else
            {
                LogApiString("IMbbDevice.HomeProvider.ProviderId", apiDevice.HomeProvider.ProviderId);
                if (!string.IsNullOrEmpty(apiDevice.HomeProvider.ProviderId))
                {
                    apiInterfaceData.ProviderId = apiDevice.HomeProvider.ProviderId;
                }
            }

            return this.InternalUpdate(apiInterfaceData);
        }

        /// <summary>
        /// Like the interface builder, any device yields a non-null PIN snapshot. A null Pin leaves
        /// PinMode unset, and a null PinInfo leaves AttemptsRemaining and PinState unset; each case
        /// is logged as a warning.
        /// </summary>
        private bool UpdateApiPinManagerData(MbbDevice apiDevice)
        {
            MbnApiPinManagerData apiPinManagerData = null;

            if (apiDevice == null)
            {
                return this.InternalUpdate(apiPinManagerData);
            }

            MbbPin pin = apiDevice.Pin;
            MbbPinInfo pinInfo = apiDevice.PinInfo;

            apiPinManagerData = new MbnApiPinManagerData();
            if (pin == null)
            {
                LogWarning("IMbbPin=[NULL]");
            }
            else
            {
                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbPin.PinMode={0}", pin.PinMode));
                apiPinManagerData.PinMode = pin.PinMode;
            }

            if (pinInfo == null)
            {
                LogWarning("IMbbPinInfo=[NULL]");
            }
            else
            {
                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbPinInfo.AttemptsRemaining={0}", pinInfo.AttemptsRemaining));
                apiPinManagerData.AttemptsRemaining = pinInfo.AttemptsRemaining;

                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbPinInfo.PinState={0}", pinInfo.PinState));
                apiPinManagerData.PinState = pinInfo.PinState;
            }

            return this.InternalUpdate(apiPinManagerData);
        }

        /// <summary>
        /// A null Radio gives a null snapshot, which clears the cached radio slot; otherwise both
        /// radio states are copied.
        /// </summary>
        private bool UpdateApiRadioData(MbbDevice apiDevice)
        {
            MbnApiRadioData apiRadioData = null;

            if (apiDevice == null)
            {
                return this.InternalUpdate(apiRadioData);
            }

            MbbRadio radio = apiDevice.Radio;
            if (radio == null)
            {
                LogWarning("IMbbRadio=[NULL]");
            }
            else
            {
                apiRadioData = new MbnApiRadioData();

                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbRadio.HardwareRadioState={0}", radio.HardwareRadioState));
                apiRadioData.HardwareRadioState = radio.HardwareRadioState;

                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbRadio.SoftwareRadioState={0}", radio.SoftwareRadioState));
                apiRadioData.SoftwareRadioState = radio.SoftwareRadioState;
            }

            return this.InternalUpdate(apiRadioData);
        }

        /// <summary>
        /// A null Registration gives a null snapshot; otherwise all four registration fields are
        /// copied as they are, including null or empty provider strings.
        /// </summary>
        private bool UpdateApiRegistrationData(MbbDevice apiDevice)
        {
            MbnApiRegistrationData apiRegistrationData = null;

            if (apiDevice == null)
            {
                return this.InternalUpdate(apiRegistrationData);
            }

            MbbRegistration registration = apiDevice.Registration;
            if (registration == null)
            {
                LogWarning("IMbbRegistration=[NULL]");
            }
            else
            {
                apiRegistrationData = new MbnApiRegistrationData();

                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbRegistration.CurrentDataClass={0}", registration.CurrentDataClass));
                apiRegistrationData.CurrentDataClass = registration.CurrentDataClass;

                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbRegistration.ProviderId={0}", registration.ProviderId));
                apiRegistrationData.ProviderId = registration.ProviderId;

                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbRegistration.ProviderName={0}", registration.ProviderName));
                apiRegistrationData.ProviderName = registration.ProviderName;

                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbRegistration.RegisterState={0}", registration.RegisterState));
                apiRegistrationData.RegisterState = registration.RegisterState;
            }

            return this.InternalUpdate(apiRegistrationData);
        }

        /// <summary>
        /// A null Signal gives a null snapshot. Otherwise GetSignalStrength is called once, and
        /// that stored value is both logged and compared.
        /// </summary>
        private bool UpdateApiSignalData(MbbDevice apiDevice)
        {
            MbnApiSignalData apiSignalData = null;

            if (apiDevice == null)
            {
                return this.InternalUpdate(apiSignalData);
            }

            MbbSignal signal = apiDevice.Signal;
            if (signal == null)
            {
                LogWarning("IMbbSignal=[NULL]");
            }
            else
            {
                apiSignalData = new MbnApiSignalData();

                apiSignalData.SignalStrength = signal.GetSignalStrength();
                LogVerbose(string.Format(CultureInfo.CurrentCulture, "IMbbSignal.GetSignalStrength()={0}", apiSignalData.SignalStrength));
            }

            return this.InternalUpdate(apiSignalData);
        }

        /// <summary>
        /// A null SubscriberInformation gives a null snapshot; otherwise SimIccId and SubscriberId
        /// are each copied only when non-empty.
        /// </summary>
        private bool UpdateApiSubscriberInformationData(MbbDevice apiDevice)
        {
            MbnApiSubscriberInformationData apiSubscriberInformationData = null;

            if (apiDevice == null)
            {
                return this.InternalUpdate(apiSubscriberInformationData);
            }

            if (apiDevice.SubscriberInformation == null)
            {
                LogError("IMbbDevice.SubscriberInformation=[NULL]");
            }
            else
            {
                apiSubscriberInformationData = new MbnApiSubscriberInformationData();

                LogApiString("IMbbDevice.SubscriberInformation.SimIccId", apiDevice.SubscriberInformation.SimIccId);
                if (!string.IsNullOrEmpty(apiDevice.SubscriberInformation.SimIccId))
                {
                    apiSubscriberInformationData.SimIccId = apiDevice.SubscriberInformation.SimIccId;
                }

                LogApiString("IMbbDevice.SubscriberInformation.SubscriberId", apiDevice.SubscriberInformation.SubscriberId);
                if (!string.IsNullOrEmpty(apiDevice.SubscriberInformation.SubscriberId))
                {
                    apiSubscriberInformationData.SubscriberId = apiDevice.SubscriberInformation.SubscriberId;
                }
            }

            return this.InternalUpdate(apiSubscriberInformationData);
        }
        #endregion Update Determination

        #region Internal Update Utilities
        /// Thread-safe update the API Information.
        /// the information to update to
        /// true if has changed, false otherwise
        private bool InternalUpdate(MbnApiConnectionData info)
        {
            // Enter critical region locking ApiData
            lock (this.informationLock)
            {
                // Four cases: cached null and info null gives false; cached null and info set
                // stores info and gives true; cached set and info null clears the slot and gives
                // true; both set are compared with Equals, and the slot is replaced only when they
                // differ.
                if (this.apiConnectionData == null)
                {
                    if (info != null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiConnectionDataUpdate: null -> {0}", info.ToString()));
                        this.apiConnectionData = info;
                        return true;
                    }
                }
                else
                {
                    if (info == null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiConnectionDataUpdate: {0} -> null", this.apiConnectionData.ToString()));
                        this.apiConnectionData = null;
                        return true;
                    }

                    // Change detection rests on MbnApiConnectionData.Equals. The incoming snapshot
                    // is always a newly built object, so plain reference equality would never
                    // match it.
                    bool isEqual = this.apiConnectionData.Equals(info);
                    if (isEqual == true)
                    {
                        return false;
                    }

                    LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiConnectionDataUpdate: {0} -> {1}", this.apiConnectionData.ToString(), info.ToString()));
                    // The cached reference is replaced rather than the old object modified, so an
                    // object returned earlier by GetApiConnectionData is not changed here.
                    this.apiConnectionData = info;
                    return true;
                }

                // Data set to null to match incoming null
                return false;
            }
        }

        /// Thread-safe update the API Information.
        /// the information to update to
        /// true if has changed, false otherwise
        private bool InternalUpdate(MbnApiInterfaceData info)
        {
            // Enter critical region locking ApiData
            lock (this.informationLock)
            {
                // Same four-case rule as the connection overload, applied to the interface slot.
                if (this.apiInterfaceData == null)
                {
                    if (info != null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiInterfaceDataUpdate: null -> {0}", info.ToString()));
                        this.apiInterfaceData = info;
                        return true;
                    }
                }
                else
                {
                    if (info == null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiInterfaceDataUpdate: {0} -> null", this.apiInterfaceData.ToString()));
                        this.apiInterfaceData = null;
                        return true;
                    }

                    bool isEqual = this.apiInterfaceData.Equals(info);
                    if (isEqual == true)
                    {
                        return false;
                    }

                    LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiInterfaceDataUpdate: {0} -> {1}", this.apiInterfaceData.ToString(), info.ToString()));
                    this.apiInterfaceData = info;
                    return true;
                }

                // Data set to null to match incoming null
                return false;
            }
        }

        /// Thread-safe update the API Information.
        /// the information to update to
        /// true if has changed, false otherwise
        private bool InternalUpdate(MbnApiPinManagerData info)
        {
            // Enter critical region locking ApiData
            lock (this.informationLock)
            {
                // Same four-case rule, applied to the PIN manager slot.
                if (this.apiPinManagerData == null)
                {
                    if (info != null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiPinManagerDataUpdate: null -> {0}", info.ToString()));
                        this.apiPinManagerData = info;
                        return true;
                    }
                }
                else
                {
                    if (info == null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiPinManagerDataUpdate: {0} -> null", this.apiPinManagerData.ToString()));
                        this.apiPinManagerData = null;
                        return true;
                    }

                    bool isEqual = this.apiPinManagerData.Equals(info);
                    if (isEqual == true)
                    {
                        return false;
                    }

                    // Unlike most overloads, a replacement here is logged at Info rather than
                    // Verbose, so PIN state transitions show up at the lower trace level.
                    LogInfo(string.Format(CultureInfo.CurrentCulture, "ApiPinManagerDataUpdate: {0} -> {1}", this.apiPinManagerData.ToString(), info.ToString()));
                    this.apiPinManagerData = info;
                    return true;
                }

                // Data set to null to match incoming null
                return false;
            }
        }

        /// Thread-safe update the API Information.
        /// the information to update to
        /// true if has changed, false otherwise
        private bool InternalUpdate(MbnApiRadioData info)
        {
            // Enter critical region locking ApiData
            lock (this.informationLock)
            {
                // Same four-case rule, applied to the radio slot.
                if (this.apiRadioData == null)
                {
                    if (info != null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiRadioDataUpdate: null -> {0}", info.ToString()));
                        this.apiRadioData = info;
                        return true;
                    }
                }
                else
                {
                    if (info == null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiRadioDataUpdate: {0} -> null", this.apiRadioData.ToString()));
                        this.apiRadioData = null;
                        return true;
                    }

                    bool isEqual = this.apiRadioData.Equals(info);
                    if (isEqual == true)
                    {
                        return false;
                    }

                    LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiRadioDataUpdate: {0} -> {1}", this.apiRadioData.ToString(), info.ToString()));
                    this.apiRadioData = info;
                    return true;
                }

                // Data set to null to match incoming null
                return false;
            }
        }

        /// Thread-safe update the API Information.
        /// the information to update to
        /// true if has changed, false otherwise
        private bool InternalUpdate(MbnApiRegistrationData info)
        {
            // Enter critical region locking ApiData
            lock (this.informationLock)
            {
                // Same four-case rule, applied to the registration slot.
                if (this.apiRegistrationData == null)
                {
                    if (info != null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiRegistrationDataUpdate: null -> {0}", info.ToString()));
                        this.apiRegistrationData = info;
                        return true;
                    }
                }
                else
                {
                    if (info == null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiRegistrationDataUpdate: {0} -> null", this.apiRegistrationData.ToString()));
                        this.apiRegistrationData = null;
                        return true;
                    }

                    bool isEqual = this.apiRegistrationData.Equals(info);
                    if (isEqual == true)
                    {
                        return false;
                    }

                    LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiRegistrationDataUpdate: {0} -> {1}", this.apiRegistrationData.ToString(), info.ToString()));
                    this.apiRegistrationData = info;
                    return true;
                }

                // Data set to null to match incoming null
                return false;
            }
        }

        /// Thread-safe update the API Information.
        /// the information to update to
        /// true if has changed, false otherwise
        private bool InternalUpdate(MbnApiSignalData info)
        {
            // Enter critical region locking ApiData
            lock (this.informationLock)
            {
                // Same four-case rule, applied to the signal slot.
                if (this.apiSignalData == null)
                {
                    if (info != null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiSignalDataUpdate: null -> {0}", info.ToString()));
                        this.apiSignalData = info;
                        return true;
                    }
                }
                else
                {
                    if (info == null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiSignalDataUpdate: {0} -> null", this.apiSignalData.ToString()));
                        this.apiSignalData = null;
                        return true;
                    }

                    bool isEqual = this.apiSignalData.Equals(info);
                    if (isEqual == true)
                    {
                        return false;
                    }

                    LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiSignalDataUpdate: {0} -> {1}", this.apiSignalData.ToString(), info.ToString()));
                    this.apiSignalData = info;
                    return true;
                }

                // Data set to null to match incoming null
                return false;
            }
        }

        /// Thread-safe update the API Information.
        /// the information to update to
        /// true if has changed, false otherwise
        private bool InternalUpdate(MbnApiSubscriberInformationData info)
        {
            // Enter critical region locking ApiData
            lock (this.informationLock)
            {
                // Same four-case rule, applied to the subscriber information slot.
                if (this.apiSubscriberInformationData == null)
                {
                    if (info != null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiSubscriberInformationDataUpdate: null -> {0}", info.ToString()));
                        this.apiSubscriberInformationData = info;
                        return true;
                    }
                }
                else
                {
                    if (info == null)
                    {
                        LogVerbose(string.Format(CultureInfo.CurrentCulture, "ApiSubscriberInformationDataUpdate: {0} -> null", this.apiSubscriberInformationData.ToString()));
                        this.apiSubscriberInformationData = null;
                        return true;
                    }

                    bool isEqual = this.apiSubscriberInformationData.Equals(info);
                    if (isEqual == true)
                    {
                        return false;
                    }

                    // As in the PIN overload, replacements of subscriber information are logged at
                    // Info.
                    LogInfo(string.Format(CultureInfo.CurrentCulture, "ApiSubscriberInformationDataUpdate: {0} -> {1}", this.apiSubscriberInformationData.ToString(), info.ToString()));
                    this.apiSubscriberInformationData = info;
                    return true;
                }

                // Data set to null to match incoming null
                return false;
            }
        }
        #endregion Internal Update Utilities

        #region Get Information
        /// <summary>
        /// Returns the cached reference, possibly null, under informationLock so the caller gets
        /// the most recently stored snapshot. Refreshes in this class swap in a new object rather
        /// than modify this one.
        /// </summary>
        internal MbnApiConnectionData GetApiConnectionData()
        {
            lock (this.informationLock)
            {
                return this.apiConnectionData;
            }
        }

        /// <summary>
        /// Null only when there is no current device; otherwise a snapshot whose string fields may
        /// still be at their defaults.
        /// </summary>
        internal MbnApiInterfaceData GetApiInterfaceData()
        {
            lock (this.informationLock)
            {
                return this.apiInterfaceData;
            }
        }

        /// <summary>
        /// Null only when there is no current device; a snapshot may still lack PinMode or PinState
        /// if the device exposed no Pin or PinInfo.
        /// </summary>
        internal MbnApiPinManagerData GetApiPinManagerData()
        {
            lock (this.informationLock)
            {
                return this.apiPinManagerData;
            }
        }

        /// <summary>
        /// Null when there is no current device or its Radio was null at the last refresh.
        /// </summary>
        internal MbnApiRadioData GetApiRadioData()
        {
            lock (this.informationLock)
            {
                return this.apiRadioData;
            }
        }

        /// <summary>
        /// Null when there is no current device or its Registration was null at the last refresh.
        /// </summary>
        internal MbnApiRegistrationData GetApiRegistrationData()
        {
            lock (this.informationLock)
            {
                return this.apiRegistrationData;
            }
        }

        /// <summary>
        /// Null when there is no current device or its Signal was null at the last refresh.
        /// </summary>
        internal MbnApiSignalData GetApiSignalData()
        {
            lock (this.informationLock)
            {
                return this.apiSignalData;
            }
        }

        /// <summary>
        /// Null when there is no current device or its SubscriberInformation was null at the last
        /// refresh.
        /// </summary>
        internal MbnApiSubscriberInformationData GetApiSubscriberInformationData()
        {
            lock (this.informationLock)
            {
                return this.apiSubscriberInformationData;
            }
        }
        #endregion Get Information

        #region Event Handlers
        /// <summary>
        /// Raised from OnPinEnterComplete with RequestId and the success flag, only when that
        /// handler received event arguments.
        /// </summary>
        internal event Action<MbnApiCallback> EnterPinCallback;
        /// <summary>
        /// Raised from OnPinUnblockComplete, the completion paired with EnterPuk.
        /// </summary>
        internal event Action<MbnApiCallback> EnterPukCallback;
        /// <summary>
        /// Raised from OnConnectionComplete; this class has no connect command of its own.
        /// </summary>
        internal event Action<MbnApiCallback> ConnectCallback;
        /// <summary>
        /// Raised from OnDisconnectComplete after the connection slot refresh.
        /// </summary>
        internal event Action<MbnApiCallback> DisconnectCallback;
        /// <summary>
        /// Raised with this wrapper as sender and EventArgs.Empty, only after the connection slot
        /// actually changed; SelectAndUpdateImei never raises it.
        /// </summary>
        internal event EventHandler ConnectionDataChanged;
        /// <summary>
        /// Raised only when the interface snapshot changes after a home-provider or ready-state
        /// event.
        /// </summary>
        internal event EventHandler InterfaceDataChanged;
        /// <summary>
        /// Raised only when the PIN snapshot changes after a PIN entry or unblock completion.
        /// </summary>
        internal event EventHandler PinManagerDataChanged;
        internal event EventHandler RadioDataChanged;
        internal event EventHandler RegistrationDataChanged;
        internal event EventHandler SignalDataChanged;
        internal event EventHandler SubscriberInformationDataChanged;
        #endregion Event Handlers

        #region Logging
        /// <summary>
        /// Logs at Info and writes a fixed placeholder when the value is null or empty, so a
        /// missing string and an empty string look the same in the log.
        /// </summary>
        private static void LogApiString(string name, string value)
        {
            string valueToLog = value;
            if (string.IsNullOrEmpty(value))
            {
                valueToLog = "<null or empty>";
            }

            LogInfo(string.Format(CultureInfo.CurrentCulture, "{0}={1}", name, valueToLog));
        }

        private static void LogError(string message)
        {
            Log(System.Diagnostics.TraceLevel.Error, message);
        }

        private static void LogWarning(string message)
        {
            Log(System.Diagnostics.TraceLevel.Warning, message);
        }

        private static void LogInfo(string message)
        {
            Log(System.Diagnostics.TraceLevel.Info, message);
        }

        private static void LogVerbose(string message)
        {
            Log(System.Diagnostics.TraceLevel.Verbose, message);
        }

        /// <summary>
        /// Every helper funnels here; the message is passed as the argument to a fixed
        /// "MbnApiWrapper: {0}" pattern before it reaches MbnHelperLogger.
        /// </summary>
        private static void Log(System.Diagnostics.TraceLevel level, string message)
        {
            MbnHelperLogger.Log(level, "MbnApiWrapper: {0}", message);
        }
        #endregion Logging
    }
}
