/*
 * Connects host requests to devices that are reached as a network adapter with a gateway IP
 * address. Each host request arrives as an event on the ISdkHandling object. Its handler either
 * answers at once with OperationNotSupportedByDevice, or it checks the shared state under
 * informationLock, calls the current IApiHandler outside the lock, and reports back through a
 * matching Trigger method. Starting, selecting a device and stopping move sdkStatus between
 * Stopped, Starting, Started and Stopping. Selecting a device creates an API handler and starts a
 * background thread that polls about once a second. That thread merges each poll into the current*
 * objects, completes or times out pending connect, disconnect and USSD requests, and fires change
 * events after the lock is released.
 */
using System;
using System.Collections.Generic;

using Galrotro.Jalnetia.Contracts;

using CommonObjects.Level0;
using Quickstartsdk.Level0;

namespace Quickstartsdk.Level2
{
    /// <summary>
    /// Owns one ISdkHandling object for its whole lifetime and keeps at most one selected device at
    /// a time, described by the current* fields. Every read or write of those fields, of sdkStatus
    /// and of the two in-progress flags happens under informationLock. Slow work such as device
    /// enumeration, IP lookup and API calls runs outside the lock on local copies. The result is
    /// then committed under the lock, after the status has been checked again.
    /// </summary>
    internal class SdkSpecific
    {
        #region Private constants

        /// <summary>
        /// Up to 10 gateway IP lookups are tried when a device is selected. There is a 1000 ms
        /// sleep before every try except the first, so a lookup that keeps failing gives up after
        /// about 9 s of sleeping plus the time the lookups take.
        /// </summary>
        private const int MaxIpAddressSearchingCount = 10;
        private const int IpAddressSearchingTimeout = 1000; // in ms
        /// <summary>
        /// The pause between two polls of the polling thread. The three Max*WaitingCount limits are
        /// counted in polls and not in milliseconds, so each real timeout is roughly 30 times this
        /// value plus 30 times the duration of Update.
        /// </summary>
        private const int DeviceUpdatingTimeout = 1000;     // in ms
        /// <summary>
        /// A pending connect fails with ConnectFailed once this many polls have passed without the
        /// connection reaching Connected. The counter is currentConnectWaiting, and it is reset to
        /// 0 when the request is accepted and when it ends.
        /// </summary>
        private const int MaxConnectWaitingCount = 30;
        /// <summary>
        /// The same kind of limit as for connect, applied to disconnect. When it is reached the
        /// request reports DisconnectFailed and the stored connection state is forced back to
        /// Connected.
        /// </summary>
        private const int MaxDisconnectWaitingCount = 30;
        /// <summary>
        /// A pending USSD request fails with Timeout after this many polls that return an empty or
        /// null response string.
        /// </summary>
        private const int MaxSendUssdWaitingCount = 30;
        private const int OnNetworkAfterOnStateChangeTimeout = 200; // in ms a Connection.StateChange is followed in
                                                                    // Galvorio cases by a NetworkChange but that is too
                                                                    // fast

        #endregion

        #region Private fields

        // Constant:
        private readonly ISdkHandling jalnetiaHandling;
        /// <summary>
        /// Filled once from DevicesDatabase in the constructor and never changed afterwards. The
        /// constructor throws when the database list is null or empty, so this list always holds at
        /// least one entry. It is passed to DeviceManager both for listing device descriptions and
        /// for matching a selected instance ID.
        /// </summary>
        private readonly List<Device> supportedDevices;
        /// <summary>
        /// A shared object obtained through GetObject. It is subscribed once in the constructor,
        /// started only after a device has been selected, and stopped on manager stop and on device
        /// removal. Its DeviceChange events reach OnDeviceChange.
        /// </summary>
        private readonly QuickstartsdkWin32Helper.OperatingSystemMessagePump operatingSystemMessagePump;

        // Objects mostly used by threads:
        private readonly object informationLock;
        /// <summary>
        /// Manager state. OnManagerStartCalled accepts only Stopped and OnManagerStopCalled accepts
        /// only Started or Paused. Get descriptions and select device need Started both before and
        /// after their slow phase.
        /// </summary>
        private SdkHandlingStatus sdkStatus;
        /// <summary>
        /// True while a device-description collection runs outside the lock. A second
        /// get-descriptions request during that time gets WrongStatus and an empty list.
        /// </summary>
        private bool deviceInfoIsBeingCollected;
        /// <summary>
        /// True while a device selection runs outside the lock. A concurrent select request is
        /// rejected, and that rejection also clears the device that is currently selected.
        /// </summary>
        private bool deviceIsBeingSelected;
        /// <summary>
        /// Null means that no device is selected. Every handler that talks to the device checks
        /// this field under the lock, and the polling thread ends when it finds the field null.
        /// </summary>
        private IApiHandler currentApiHandler;
        private GsmDevice currentGsmDevice;
        /// <summary>
        /// The instance ID of the adapter child of the selected device. The polling thread checks
        /// whether it is still present, and RemoveNetworkAdapter compares it case-insensitively
        /// with removal notices. Null or empty means that nothing is selected.
        /// </summary>
        private string currentChildDeviceInstanceId;
        private Sim currentSim;
        private Network currentNetwork;
        private Connection currentConnection;
        private SmsHandler currentSmsHandler;
        private bool currentUssdCommandsExist;
        /// <summary>
        /// The host's state object for the one pending connect. Non-null means a connect is in
        /// flight, so a second connect request gets WrongStatus until the polling thread or a
        /// failure path clears the field.
        /// </summary>
        private object currentConnectState;
        /// <summary>
        /// The number of polls since the pending connect was accepted, compared against
        /// MaxConnectWaitingCount.
        /// </summary>
        private int currentConnectWaiting;
        /// <summary>
        /// The single-slot state of a pending disconnect, with the same rules as
        /// currentConnectState. Its poll counter is currentDisconnectWaiting.
        /// </summary>
        private object currentDisconnectState;
        private int currentDisconnectWaiting;
        /// <summary>
        /// The single-slot state of a pending USSD request. While it is non-null, the polling
        /// thread passes true as the first argument of Update.
        /// </summary>
        private object currentSendUssdState;
        private int currentSendUssdWaiting;
        /// <summary>
        /// Null when no polling thread is running. StopUpdatingThread sets it to null right away
        /// and does not wait for the thread to end. The old thread leaves at its next IsRunning
        /// check.
        /// </summary>
        private System.Threading.Thread updatingThread;
        /// <summary>
        /// A new instance is created for each thread started. A stopped thread therefore keeps
        /// seeing its own IsRunning as false, even after a newer thread with a fresh parameter is
        /// running.
        /// </summary>
        private ThreadParameter updatingThreadParameter;

        #endregion

        #region Constructor

        /// <summary>
        /// Wires every host request event to its handler, loads the supported devices, subscribes
        /// to device-change notices and leaves the object in Stopped with no device selected. It
        /// throws ApplicationException when the device database yields no devices.
        /// </summary>
        internal SdkSpecific(ISdkHandling jalnetiaHandling)
        {
            // Constant:
            this.jalnetiaHandling = jalnetiaHandling;
            // Each handler answers through the matching Trigger method on the same object. Connect
            // with profile, disconnect and USSD send can answer later from the polling thread
            // instead of at once.
            this.jalnetiaHandling.DeviceConnectCalled
                += new Action<object>(OnDeviceConnectCalled);
            this.jalnetiaHandling.DeviceConnectWithApnCalled
                += new SdkAction<string, object>(OnDeviceConnectWithApnCalled);
            this.jalnetiaHandling.DeviceConnectWithProfileCalled
                += new SdkAction<IJalnetiaProfile, object>(OnDeviceConnectWithProfileCalled);
            this.jalnetiaHandling.DeviceDisconnectCalled
                += new Action<object>(OnDeviceDisconnectCalled);
            this.jalnetiaHandling.DeviceQueryAvailableNetworksCalled
                += new Action<object>(OnDeviceQueryAvailableNetworksCalled);
            this.jalnetiaHandling.DeviceSelectOperatorCalled
                += new SdkAction<JalnetiaOperatorSelectionMode, string, object>(OnDeviceSelectOperatorCalled);
            this.jalnetiaHandling.DeviceSetSelectedRadioAccessPreferenceCalled
                += new SdkAction<JalnetiaRadioAccessPreference, object>(OnDeviceSetSelectedRadioAccessPreferenceCalled);
            this.jalnetiaHandling.DeviceSetSoftwareEnabledCalled
                += new SdkAction<bool, object>(OnDeviceSetSoftwareEnabledCalled);
            this.jalnetiaHandling.ManagerGetDeviceDescriptionsCalled
                += new Action<object>(OnManagerGetDeviceDescriptionsCalled);
            this.jalnetiaHandling.ManagerPauseCalled
                += new Action<object>(OnManagerPauseCalled);
            this.jalnetiaHandling.ManagerResumeCalled
                += new Action<object>(OnManagerResumeCalled);
            this.jalnetiaHandling.ManagerSelectDeviceCalled
                += new SdkAction<string, object>(OnManagerSelectDeviceCalled);
            this.jalnetiaHandling.ManagerStartCalled
                += new Action<object>(OnManagerStartCalled);
            this.jalnetiaHandling.ManagerStartWithIdCalled
                += new SdkAction<string, object>(OnManagerStartWithIdCalled);
            this.jalnetiaHandling.ManagerStopCalled
                += new Action<object>(OnManagerStopCalled);
            this.jalnetiaHandling.SimChangePinCalled
                += new SdkAction<string, string, object>(OnSimChangePinCalled);
            this.jalnetiaHandling.SimEnterPinCalled
                += new SdkAction<string, object>(OnSimEnterPinCalled);
            this.jalnetiaHandling.SimEnterPukCalled
                += new SdkAction<string, string, object>(OnSimEnterPukCalled);
            this.jalnetiaHandling.SimSetIsPinRequestedCalled
                += new SdkAction<string, bool, object>(OnSimSetIsPinRequestedCalled);
            this.jalnetiaHandling.SmsHandlerDeleteSmsWithAttributeCalled
                += new SdkAction<JalnetiaSmsAttribute, object>(OnSmsHandlerDeleteSmsWithAttributeCalled);
            this.jalnetiaHandling.SmsHandlerDeleteSmsWithIndexCalled
                += new SdkAction<int, object>(OnSmsHandlerDeleteSmsWithIndexCalled);
            this.jalnetiaHandling.SmsHandlerGetSmsListCalled
                += new SdkAction<JalnetiaSmsAttribute, object>(OnSmsHandlerGetSmsListCalled);
            this.jalnetiaHandling.SmsHandlerSendSmsCalled
                += new SdkAction<IJalnetiaOutgoingSms, object>(OnSmsHandlerSendSmsCalled);
            this.jalnetiaHandling.SmsHandlerSetServiceCenterAddressCalled
                += new SdkAction<string, object>(OnSmsHandlerSetServiceCenterAddressCalled);
            this.jalnetiaHandling.SmsHandlerSetSmsStorageCalled
                += new SdkAction<JalnetiaSmsStorage, object>(OnSmsHandlerSetSmsStorageCalled);
            this.jalnetiaHandling.UssdCommandsSendUssdCommandCalled
                += new SdkAction<string, object>(OnUssdCommandsSendUssdCommandCalled);
            // A null or empty SupportedDevices list stops construction with an exception.
            // Otherwise the entries are copied into a new list owned by this class.
            DevicesDatabase devicesDatabase = new DevicesDatabase();
            if (devicesDatabase.SupportedDevices == null
                || devicesDatabase.SupportedDevices.Count < 1)
                throw new ApplicationException("List of supported devices is empty!");
            supportedDevices = new List<Device>(devicesDatabase.SupportedDevices);
            Logger.LogInfo(string.Format("There are {0} supported devices:",
                supportedDevices.Count));
            // The log numbers the devices from 1, so with two devices the lines read "1.
            // manufacturer model" and "2. manufacturer model".
            int i = 0;
            foreach (Device device in supportedDevices)
            {
                i++;
                Logger.LogInfo(string.Format("{0}. {1} {2}",
                    i.ToString(), device.Manufacturer, device.Model));
            }
            operatingSystemMessagePump = QuickstartsdkWin32Helper.OperatingSystemMessagePump.GetObject();
            // Subscribing here does not start the pump. StartOperatingSystemMessagePump is called
            // only after a successful device selection.
            operatingSystemMessagePump.DeviceChange += new Action<QuickstartsdkWin32Helper.DeviceChangeEvent>(OnDeviceChange);

            // Objects mostly used by threads:
            informationLock = new object();
            sdkStatus = SdkHandlingStatus.Stopped;
            deviceInfoIsBeingCollected = false;
            deviceIsBeingSelected = false;
            // Used here as an initializer. It sets all current* device objects to null, the
            // request slots to null and their counters to 0, the same reset that deselection uses.
            RemoveCurrentDevice();
            updatingThread = null;
            updatingThreadParameter = null;
        }

        #endregion

        #region Private event handlers - Device

        /// <summary>
        /// Plain connect is not offered for these devices. The host gets
        /// OperationNotSupportedByDevice at once, and only the profile variant talks to the device.
        /// </summary>
        private void OnDeviceConnectCalled(object state)
        {
            try
            {
                jalnetiaHandling.DeviceTriggerOnConnect(state,
                    JalnetiaError.OperationNotSupportedByDevice, JalnetiaErrorDescription.None);
            }
            catch (Exception e)
            {
                // Every handler catches its own exceptions and only logs them, so nothing is
                // thrown back to the code that raised the host event.
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Connecting with an APN string is not offered either. The apn argument is ignored and the
        /// same not-supported answer is sent.
        /// </summary>
        private void OnDeviceConnectWithApnCalled(string apn, object state)
        {
            try
            {
                jalnetiaHandling.DeviceTriggerOnConnect(state,
                    JalnetiaError.OperationNotSupportedByDevice, JalnetiaErrorDescription.None);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Accepts one connect at a time. It stores the state, calls Connect on the current API
        /// handler outside the lock, and returns without answering if the call succeeds. The
        /// polling thread later answers None when the connection reaches Connected, or
        /// ConnectFailed after MaxConnectWaitingCount polls.
        /// </summary>
        private void OnDeviceConnectWithProfileCalled(IJalnetiaProfile profile, object state)
        {
            try
            {
                // Collect information:
                IApiHandler apiHandler = null;
                lock (informationLock)
                {
                    // Two reasons give WrongStatus: a connect is already pending, or no device is
                    // selected. In both cases nothing is stored, so an existing pending connect is
                    // left untouched.
                    if (currentConnectState != null || currentApiHandler == null)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for connect",
                            "OnDeviceConnectWithProfileCalled"));
                        jalnetiaHandling.DeviceTriggerOnConnect(state,
                            JalnetiaError.WrongStatus, JalnetiaErrorDescription.None);
                        return;
                    }
                    // The state is stored before Connect is called. This way the polling thread
                    // can already count polls for it while Connect runs outside the lock.
                    currentConnectState = state;
                    currentConnectWaiting = 0;
                    // A local copy of the handler lets the slow call run without holding the lock.
                    // A deselect during the call then nulls only the field, not this reference.
                    apiHandler = currentApiHandler;
                    Logger.LogInfo(string.Format("{0}: connecting",
                        "OnDeviceConnectWithProfileCalled"));
                }

                // Do it:
                bool success = false;
                try
                {
                    // Success needs both the return value and the out flag. Either one false, or
                    // an exception, is reported right away as ConnectFailed.
                    success = apiHandler.Connect(profile, out bool operationSuccess);
                    success &= operationSuccess;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                // On success no answer is sent here. The polling thread owns the completion from
                // this point on.
                if (success)
                    return;

                // We got false or exception so set event:
                lock (informationLock)
                {
                    // The slot is freed under the lock because the polling thread reads it, and a
                    // new connect can then be accepted. The failure is reported with the state the
                    // host passed in, not with the field.
                    currentConnectState = null;
                    jalnetiaHandling.DeviceTriggerOnConnect(state,
                        JalnetiaError.ConnectFailed, JalnetiaErrorDescription.None);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Works like the profile connect. One disconnect at a time is accepted, Disconnect is
        /// called outside the lock, and the polling thread answers on success. A false result or an
        /// exception frees the slot and reports DisconnectFailed.
        /// </summary>
        private void OnDeviceDisconnectCalled(object state)
        {
            try
            {
                // Collect information:
                IApiHandler apiHandler = null;
                lock (informationLock)
                {
                    // Same single-slot rule as connect. An immediate failure is reported as
                    // DisconnectFailed.
                    if (currentDisconnectState != null || currentApiHandler == null)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for disconnect",
                            "OnDeviceDisconnectCalled"));
                        jalnetiaHandling.DeviceTriggerOnDisconnect(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    // Stored before the call so that the polling thread's count of
                    // MaxDisconnectWaitingCount polls covers the whole wait.
                    currentDisconnectState = state;
                    currentDisconnectWaiting = 0;
                    apiHandler = currentApiHandler;
                    Logger.LogInfo(string.Format("{0}: disconnecting",
                        "OnDeviceDisconnectCalled"));
                }

                // Do it:
                bool success = false;
                try
                {
                    success = apiHandler.Disconnect(out bool operationSuccess);
                    success &= operationSuccess;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                // A successful call leaves currentDisconnectState set. The polling thread answers
                // None once the connection is gone or Disconnected, or DisconnectFailed after the
                // poll limit.
                if (success)
                    return;

                // We got false or exception so set event:
                lock (informationLock)
                {
                    currentDisconnectState = null;
                    jalnetiaHandling.DeviceTriggerOnDisconnect(state,
                        JalnetiaError.DisconnectFailed);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Network search is not offered. The device is never asked, and the answer is always
        /// OperationNotSupportedByDevice.
        /// </summary>
        private void OnDeviceQueryAvailableNetworksCalled(object state)
        {
            try
            {
                List<NetworkDescription> networks = new List<NetworkDescription>();
                // An empty network list is published before the OperationNotSupportedByDevice answer, so the host
                // does not keep a stale list.
                jalnetiaHandling.NetworkSetDescriptions(networks);
                jalnetiaHandling.DeviceTriggerOnQueryAvailableNetworks(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Operator selection is not offered. The mode and plmn arguments are ignored, and a stored
        /// gsmDevice keeps the Automatic mode set at selection time.
        /// </summary>
        private void OnDeviceSelectOperatorCalled(JalnetiaOperatorSelectionMode mode, string plmn, object state)
        {
            try
            {
                jalnetiaHandling.DeviceTriggerOnSelectOperator(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// The radio access preference cannot be set. This matches the NotSupported value written
        /// into SupportedRadioAccessPreferences when a device is selected.
        /// </summary>
        private void OnDeviceSetSelectedRadioAccessPreferenceCalled(JalnetiaRadioAccessPreference preference, object state)
        {
            try
            {
                jalnetiaHandling.DeviceTriggerOnSelectedRadioAccessPreference(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Enabling or disabling device software is not offered, and the flag argument is ignored.
        /// </summary>
        private void OnDeviceSetSoftwareEnabledCalled(bool enable, object state)
        {
            try
            {
                jalnetiaHandling.DeviceTriggerOnSetSoftwareEnabled(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        #endregion

        #region Private event handlers - Manager

        /// <summary>
        /// Lists the connected supported devices for a running manager. It marks a collection as
        /// running, enumerates outside the lock, then checks the status again and publishes the
        /// descriptions with None. Every failure path publishes an empty list before the error
        /// answer, so the host never keeps an old list.
        /// </summary>
        private void OnManagerGetDeviceDescriptionsCalled(object state)
        {
            try
            {
                List<DeviceDescription> deviceDescriptions = new List<DeviceDescription>();

                // Change status:
                lock (informationLock)
                {
                    // Needs Started and no collection already running. For example, a call while
                    // the status is Starting or Stopped gets WrongStatus and an empty description
                    // list.
                    if (sdkStatus != SdkHandlingStatus.Started || deviceInfoIsBeingCollected)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for getting device info ({1}, {2})",
                            "OnManagerGetDeviceDescriptionsCalled", sdkStatus, deviceInfoIsBeingCollected));
                        jalnetiaHandling.DeviceSetDescriptions(deviceDescriptions);
                        jalnetiaHandling.ManagerTriggerOnGetDeviceDescriptions(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    // While this flag is true, overlapping calls are refused. It is cleared in the
                    // second locked section on every path, including failures.
                    deviceInfoIsBeingCollected = true;
                    Logger.LogInfo(string.Format("{0}: collecting device info",
                        "OnManagerGetDeviceDescriptionsCalled"));
                }

                // Get device information (this is potentially quite slow!):
                bool success = false;
                try
                {
                    // DeviceManager fills deviceDescriptions from the supported list. A false
                    // result or an exception leaves success false.
                    success = DeviceManager.GetDeviceDescriptions
                        (supportedDevices, deviceDescriptions);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }

                // Change status back and update information:
                lock (informationLock)
                {
                    // Cleared before any result check, so that both failed and successful
                    // collections allow the next request.
                    deviceInfoIsBeingCollected = false;

                    if (!success)
                    {
                        Logger.LogError(string.Format("{0}: internal error",
                            "OnManagerGetDeviceDescriptionsCalled"));
                        // A failed collection may have added some entries already. Clearing the
                        // list keeps partial results away from the host.
                        deviceDescriptions.Clear();
                        jalnetiaHandling.DeviceSetDescriptions(deviceDescriptions);
                        jalnetiaHandling.ManagerTriggerOnGetDeviceDescriptions(state,
                            JalnetiaError.Internal);
                        return;
                    }

                    // Checked again because a stop can run while the slow collection is outside
                    // the lock. If that happened, the collected list is thrown away and
                    // WrongStatus is reported.
                    if (sdkStatus != SdkHandlingStatus.Started)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for getting device info ({1})",
                            "OnManagerGetDeviceDescriptionsCalled", sdkStatus));
                        deviceDescriptions.Clear();
                        jalnetiaHandling.DeviceSetDescriptions(deviceDescriptions);
                        jalnetiaHandling.ManagerTriggerOnGetDeviceDescriptions(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }

                    Logger.LogInfo(string.Format("{0}: device info collected",
                        "OnManagerGetDeviceDescriptionsCalled"));
                    jalnetiaHandling.DeviceSetDescriptions(deviceDescriptions);
                    jalnetiaHandling.ManagerTriggerOnGetDeviceDescriptions(state,
                        JalnetiaError.None);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Pause is not offered, so sdkStatus never reaches Paused through this class. Resume below
        /// answers the same way.
        /// </summary>
        private void OnManagerPauseCalled(object state)
        {
            try
            {
                jalnetiaHandling.ManagerTriggerOnPause(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        private void OnManagerResumeCalled(object state)
        {
            try
            {
                jalnetiaHandling.ManagerTriggerOnResume(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Selects the device behind a parent instance ID. It finds the supported entry and adapter
        /// child, picks the API handler type by name, waits for a gateway IP address, runs one
        /// Update and builds the device objects. Everything is built in local variables and
        /// committed under the lock only if the manager is still Started and a device object was
        /// obtained. After the commit the polling thread and the message pump start.
        /// </summary>
        private void OnManagerSelectDeviceCalled(string deviceInstanceId, object state)
        {
            try
            {
                // Change status:
                lock (informationLock)
                {
                    // Needs Started and no selection in progress. A rejection also stops polling,
                    // clears the selected device and publishes nulls, so the host sees no device
                    // after WrongStatus.
                    if (sdkStatus != SdkHandlingStatus.Started || deviceIsBeingSelected)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for select device ({1}, {2})",
                            "OnManagerSelectDeviceCalled", sdkStatus, deviceIsBeingSelected));
                        StopUpdatingThread();
                        RemoveCurrentDevice();
                        UpdateObjectsInJalnetiaHandling();
                        jalnetiaHandling.ManagerTriggerOnDeviceSelected(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    // Set under the lock and cleared in the final locked section whatever happened
                    // in between.
                    deviceIsBeingSelected = true;
                    Logger.LogInfo(string.Format("{0}: selecting device",
                        "OnManagerSelectDeviceCalled"));
                }

                // Try to select device (this is potentially quite slow!):
                IApiHandler apiHandler = null;
                GsmDevice gsmDevice = null;
                string adapterDeviceInstanceId = null;
                Sim sim = null;
                Network network = null;
                Connection connection = null;
                SmsHandler smsHandler = null;
                bool ussdCommandsExist = false;
                try
                {
                    // Get child device ID:
                    Device device;
                    // The instance ID passed in is the parent device. The lookup finds the
                    // supported device entry and the adapter child under it. Every failure path
                    // below leaves gsmDevice null, which counts as "no device selected" with
                    // None.
                    bool success = DeviceManager.GetSupportedDevice
                        (supportedDevices, deviceInstanceId,
                        out device, out adapterDeviceInstanceId);
                    // No matching supported entry or no adapter child. The error is logged, and
                    // the rest of the chain is skipped.
                    if (!success)
                    {
                        Logger.LogError(string.Format(
                            "{0}: parent {1} has no supported children",
                            "OnManagerSelectDeviceCalled", deviceInstanceId));
                    }
                    else
                    {
                        Logger.LogInfo(string.Format(
                            "{0}: ID matches to {1}/{2}/{3}",
                            "OnManagerSelectDeviceCalled", device.Manufacturer, device.Model, device.Api));

                        // Get API:
                        string apiName = device.Api;
                        // Two API names are recognized, compared without regard to case, and each
                        // picks one of the two handler classes created below. An empty name or any
                        // other name leaves apiSupported false, so no handler is created.
                        bool apiSupported = true;
                        bool galvorioApi = false;
                        if (string.IsNullOrEmpty(apiName))
                        {
                            Logger.LogError(string.Format("{0}: API is null or empty",
                                "OnManagerSelectDeviceCalled"));
                            apiSupported = false;
                        }
                        else if (apiName.Equals("Galvorio", StringComparison.OrdinalIgnoreCase))
                        {
                            galvorioApi = true;
                        }
                        else if (apiName.Equals("Galrotro", StringComparison.OrdinalIgnoreCase))
                        {
                            galvorioApi = false;
                        }
                        else
                        {
                            Logger.LogError(string.Format("{0}: API {1} is not supported",
                                "OnManagerSelectDeviceCalled", apiName));
                            apiSupported = false;
                        }

                        if (apiSupported)
                        {
                            // Get network adapter GUID:
                            string networkAdapterGuid;
                            // The adapter child's instance ID is turned into the network adapter
                            // GUID that the IP lookup needs. A failure ends the chain with
                            // gsmDevice still null.
                            success = DeviceManager.GetNetworkAdapterGuid
                                (adapterDeviceInstanceId, out networkAdapterGuid);
                            if (!success)
                            {
                                Logger.LogError(string.Format("{0}: no adapter GUID for {1}",
                                    "OnManagerSelectDeviceCalled", adapterDeviceInstanceId));
                            }
                            else
                            {
                                Logger.LogInfo(string.Format("{0}: adapter GUID is {1}",
                                    "OnManagerSelectDeviceCalled", networkAdapterGuid));

                                // Wait for IP address to be found:
                                string ipAddress = null;
                                for (int i = 0; i < MaxIpAddressSearchingCount; i++)
                                {
                                    if (i > 0)
                                        System.Threading.Thread.Sleep(IpAddressSearchingTimeout);
                                    success = DeviceManager.GetGatewayIpAddress
                                        (networkAdapterGuid, out ipAddress);
                                    if (!success)
                                    {
                                        Logger.LogWarning(string.Format("{0}: no IP address for {1} (try {2})",
                                            "OnManagerSelectDeviceCalled", networkAdapterGuid, i));
                                        continue;
                                    }
                                    if (!string.IsNullOrEmpty(ipAddress) && ipAddress != "0.0.0.0")
                                        break;
                                    // A lookup that succeeded but gave an unusable address must
                                    // not count as success if it was the last try, so success is
                                    // reset here.
                                    success = false;
                                    Logger.LogWarning(string.Format("{0}: wrong IP address ({1}) for {2} (try {3})",
                                        "OnManagerSelectDeviceCalled", ipAddress, networkAdapterGuid, i));
                                }
                                // Reached with success true only after the break above, so
                                // ipAddress is a usable address here.
                                if (success)
                                {
                                    Logger.LogInfo(string.Format("{0}: IP address is {1}",
                                        "OnManagerSelectDeviceCalled", ipAddress));

                                    // Create API handler:
                                    if (galvorioApi)
                                        apiHandler = new Level1.Galvorio.GalvorioApiHandler(ipAddress);
                                    else
                                        apiHandler = new Level1.Galrotro.GalrotroApiHandler(ipAddress);

                                    // Do one update:
                                    bool sdkApiTriggerJustUsed = false;
                                    // The first poll passes false as its first argument, the same
                                    // value the polling thread passes when no USSD request is
                                    // pending. It yields the initial device, SIM, network,
                                    // connection and SMS objects. The error description,
                                    // SMS-modified flag and USSD response are not used here.
                                    apiHandler.Update(sdkApiTriggerJustUsed, out GsmDevice newGsmDevice,
                                        out Sim newSim, out Network newNetwork, out Connection newConnection,
                                        out JalnetiaErrorDescription newErrorDescription, out SmsHandler newSmsHandler,
                                        out bool newSmsModified, out bool newUssdCommandsExist,
                                        out string newUssdResponse);
                                    // Only a returned device object makes the selection succeed. A
                                    // SIM, network, connection or SMS handler may still be missing
                                    // and stay null.
                                    if (newGsmDevice != null)
                                    {
                                        // Clone object:
                                        gsmDevice = CommonFunctions.Copy(newGsmDevice);

                                        // Get driver and friendly name:
                                        DriverInfo driver;
                                        string friendlyName;
                                        // The driver and friendly name come from the adapter
                                        // child. The method's result is not checked, so whatever
                                        // the out values hold is stored.
                                        DeviceManager.GetDriverAndFriendlyName
                                            (adapterDeviceInstanceId, out driver, out friendlyName);

                                        // Set properties:
                                        gsmDevice.ConnectivityType = JalnetiaDeviceConnectivity.RNdis;
                                        // The device reports the parent instance ID passed by the
                                        // host. The child ID is kept separately in
                                        // currentChildDeviceInstanceId.
                                        gsmDevice.DeviceInstanceId = deviceInstanceId;
                                        gsmDevice.Drivers.Clear();
                                        gsmDevice.Drivers.Add(driver);
                                        gsmDevice.ElevatedRightsForConnecting = false;
                                        gsmDevice.ElevatedRightsForEnteringPuk = false;
                                        gsmDevice.FriendlyName = friendlyName;
                                        gsmDevice.Manufacturer = device.Manufacturer;
                                        gsmDevice.OperatorSelectionMode = JalnetiaOperatorSelectionMode.Automatic;
                                        gsmDevice.SelectedRadioAccessPreference = JalnetiaRadioAccessPreference.Unknown;
                                        gsmDevice.Status = JalnetiaDeviceStatus.Active;
                                        // Fixed values for these devices: RNdis connectivity, no
                                        // elevated rights for connecting or PUK entry, automatic
                                        // operator selection, and no radio access preferences.
                                        // Status starts as Active.
                                        gsmDevice.SupportedRadioAccessPreferences = JalnetiaRadioAccessPreference.NotSupported;
                                    }
                                    if (newSim != null)
                                    {
                                        // Clone object:
                                        sim = CommonFunctions.Copy(newSim);
                                    }
                                    if (newNetwork != null)
                                    {
                                        // Clone object:
                                        network = CommonFunctions.Copy(newNetwork);
                                    }
                                    if (newConnection != null)
                                    {
                                        // Clone object:
                                        connection = CommonFunctions.Copy(newConnection);
                                    }
                                    // A copy of the SMS handler is stored with an empty service
                                    // center address and PlainText as both storage and supported
                                    // storage. The polling thread applies the same values when a
                                    // handler first appears later.
                                    if (newSmsHandler != null)
                                    {
                                        // Clone object:
                                        smsHandler = CommonFunctions.Copy(newSmsHandler);

                                        // Set properties:
                                        smsHandler.ServiceCenterAddress = string.Empty;
                                        smsHandler.Storage = JalnetiaSmsStorage.PlainText;
                                        smsHandler.SupportedStorage = JalnetiaSmsStorage.PlainText;
                                    }
                                    ussdCommandsExist = newUssdCommandsExist;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }

                // Change status back and update information:
                try
                {
                    // The final commit runs under the lock so that the polling thread and request
                    // handlers see either the old device set or the complete new one, never a mix.
                    lock (informationLock)
                    {
                        deviceIsBeingSelected = false;

                        // A stop that ran during the slow phase wins. The freshly built objects
                        // are discarded, the device is cleared and WrongStatus is answered.
                        if (sdkStatus != SdkHandlingStatus.Started)
                        {
                            // Wrong status:
                            Logger.LogWarning(string.Format("{0}: wrong status for selecting device ({1})",
                                "OnManagerSelectDeviceCalled", sdkStatus));
                            RemoveCurrentDevice();
                            UpdateObjectsInJalnetiaHandling();
                            jalnetiaHandling.ManagerTriggerOnDeviceSelected(state,
                                JalnetiaError.WrongStatus);
                            return;
                        }

                        // No device object means that selection found nothing usable. This is
                        // answered as None, after any previous device and its polling thread have
                        // been removed.
                        if (gsmDevice == null)
                        {
                            Logger.LogInfo(string.Format("{0}: device not selected",
                                "OnManagerSelectDeviceCalled"));
                            StopUpdatingThread();
                            RemoveCurrentDevice();
                            UpdateObjectsInJalnetiaHandling();
                            jalnetiaHandling.ManagerTriggerOnDeviceSelected(state,
                                JalnetiaError.None);
                            return;
                        }

                        Logger.LogInfo(string.Format("{0}: device selected",
                            "OnManagerSelectDeviceCalled"));
                        // All current* fields are replaced together. The request slots are not
                        // touched here, so a pending request from an earlier device keeps its
                        // state.
                        currentApiHandler = apiHandler;
                        currentGsmDevice = gsmDevice;
                        currentChildDeviceInstanceId = adapterDeviceInstanceId;
                        currentSim = sim;
                        currentNetwork = network;
                        currentConnection = connection;
                        currentSmsHandler = smsHandler;
                        currentUssdCommandsExist = ussdCommandsExist;
                        UpdateObjectsInJalnetiaHandling();
                        // If a polling thread is already running it is kept, because
                        // StartUpdatingThread returns early. That thread reads the new handler and
                        // device on its next poll.
                        StartUpdatingThread();
                        // The pump starts only now, so removal notices are handled only while a
                        // device is selected.
                        StartOperatingSystemMessagePump();
                        jalnetiaHandling.ManagerTriggerOnDeviceSelected(state,
                            JalnetiaError.None);
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Starts the manager without selecting a device. The status moves from Stopped to
        /// Starting, the supported devices are enumerated outside the lock, and the status ends as
        /// Started with the descriptions published. If enumeration fails, it goes back to Stopped
        /// with an empty list and Internal.
        /// </summary>
        private void OnManagerStartCalled(object state)
        {
            try
            {
                List<DeviceDescription> deviceDescriptions = new List<DeviceDescription>();

                // Change status:
                lock (informationLock)
                {
                    // Only Stopped is accepted. Starting, Started or Stopping all get WrongStatus
                    // together with an empty description list.
                    if (sdkStatus != SdkHandlingStatus.Stopped)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status ({1})",
                            "OnManagerStartCalled", sdkStatus));
                        jalnetiaHandling.DeviceSetDescriptions(deviceDescriptions);
                        jalnetiaHandling.ManagerTriggerOnStart(state, JalnetiaError.WrongStatus);
                        return;
                    }
                    // Starting blocks a second start and also a stop, which needs Started or
                    // Paused, until enumeration has finished.
                    sdkStatus = SdkHandlingStatus.Starting;
                    Logger.LogInfo(string.Format("{0}: starting without selection",
                        "OnManagerStartCalled"));
                }

                // Get device information (this is potentially quite slow!):
                bool success = false;
                try
                {
                    // The same enumeration as in get descriptions. A false result or an exception
                    // leaves success false.
                    success = DeviceManager.GetDeviceDescriptions
                        (supportedDevices, deviceDescriptions);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }

                // Change status back and update information:
                lock (informationLock)
                {
                    if (!success)
                    {
                        Logger.LogError(string.Format("{0}: not started - internal error",
                            "OnManagerStartCalled"));
                        // A failed start returns to Stopped, so the host can call start again.
                        sdkStatus = SdkHandlingStatus.Stopped;
                        deviceDescriptions.Clear();
                        jalnetiaHandling.DeviceSetDescriptions(deviceDescriptions);
                        jalnetiaHandling.ManagerTriggerOnStart(state, JalnetiaError.Internal);
                        return;
                    }

                    // Only now are get-descriptions and select-device requests accepted.
                    sdkStatus = SdkHandlingStatus.Started;
                    Logger.LogInfo(string.Format("{0}: started (not selected)",
                        "OnManagerStartCalled"));
                    jalnetiaHandling.DeviceSetDescriptions(deviceDescriptions);
                    jalnetiaHandling.ManagerTriggerOnStart(state, JalnetiaError.None);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Starting with a device ID is not offered. The answer goes out through the
        /// device-selected trigger with OperationNotSupportedByDevice.
        /// </summary>
        private void OnManagerStartWithIdCalled(string deviceInstanceId, object state)
        {
            try
            {
                jalnetiaHandling.ManagerTriggerOnDeviceSelected(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Stops a running manager in three locked steps. It marks Stopping, tears down the pump,
        /// polling thread and device, then sets Stopped and answers None. Separate lock sections
        /// let other handlers waiting on the lock run between the steps, and those handlers see
        /// Stopping.
        /// </summary>
        private void OnManagerStopCalled(object state)
        {
            try
            {
                // Change status:
                lock (informationLock)
                {
                    // Accepts Started or Paused. Stopped, Starting and Stopping get WrongStatus.
                    if (sdkStatus != SdkHandlingStatus.Started &&
                        sdkStatus != SdkHandlingStatus.Paused)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status ({1})",
                            "OnManagerStopCalled", sdkStatus));
                        jalnetiaHandling.ManagerTriggerOnStop(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    // While Stopping, a get-descriptions or select-device request finishing its
                    // slow phase sees a status other than Started and discards its result.
                    sdkStatus = SdkHandlingStatus.Stopping;
                    Logger.LogInfo(string.Format("{0}: stopping",
                        "OnManagerStopCalled"));
                }

                // Stop updating thread and the other stuff:
                lock (informationLock)
                {
                    try
                    {
                        // The pump stops first, then polling, then the device objects are cleared
                        // and nulls are published. A removal notice that still runs later finds
                        // currentChildDeviceInstanceId empty and returns.
                        StopOperatingSystemMessagePump();
                        StopUpdatingThread();
                        RemoveCurrentDevice();
                        UpdateObjectsInJalnetiaHandling();
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }

                // Change status:
                lock (informationLock)
                {
                    // Reached even when the teardown threw, because its exception is caught and
                    // logged, so stop always ends in Stopped with None.
                    sdkStatus = SdkHandlingStatus.Stopped;
                    Logger.LogInfo(string.Format("{0}: stopped",
                        "OnManagerStopCalled"));
                    jalnetiaHandling.ManagerTriggerOnStop(state,
                        JalnetiaError.None);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        #endregion

        #region Private event handlers - SIM

        /// <summary>
        /// PIN change is not offered. The old and new PIN arguments are ignored, as are the PIN and
        /// PUK values in the three handlers that follow.
        /// </summary>
        private void OnSimChangePinCalled(string oldPin, string newPin, object state)
        {
            try
            {
                jalnetiaHandling.SimTriggerOnChangePin(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// PIN entry is not offered, and the answer is always OperationNotSupportedByDevice.
        /// </summary>
        private void OnSimEnterPinCalled(string pin, object state)
        {
            try
            {
                jalnetiaHandling.SimTriggerOnEnterPin(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// PUK entry is not offered. This matches ElevatedRightsForEnteringPuk being false on every
        /// selected device.
        /// </summary>
        private void OnSimEnterPukCalled(string puk, string pin, object state)
        {
            try
            {
                jalnetiaHandling.SimTriggerOnEnterPuk(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Switching the PIN request on or off is not offered, whatever the request flag holds.
        /// </summary>
        private void OnSimSetIsPinRequestedCalled(string pin, bool request, object state)
        {
            try
            {
                jalnetiaHandling.SimTriggerOnIsPinRequestedChange(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        #endregion

        #region Private event handlers - SMS

        /// <summary>
        /// Deletes messages by attribute on the current device. It needs a selected device, calls
        /// DeleteSms outside the lock and answers None or Other at once, since nothing here waits
        /// for the polling thread.
        /// </summary>
        private void OnSmsHandlerDeleteSmsWithAttributeCalled(JalnetiaSmsAttribute attribute, object state)
        {
            try
            {
                // Collect information:
                IApiHandler apiHandler = null;
                lock (informationLock)
                {
                    // Without a selected device the request is refused with WrongStatus and the
                    // device is not called.
                    if (currentApiHandler == null)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for deleting SMS",
                            "OnSmsHandlerDeleteSmsWithAttributeCalled"));
                        jalnetiaHandling.SmsHandlerTriggerOnDeleteSms(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    apiHandler = currentApiHandler;
                    Logger.LogInfo(string.Format("{0}: deleting SMS",
                        "OnSmsHandlerDeleteSmsWithAttributeCalled"));
                }

                // Do it:
                try
                {
                    bool gatewayReached = apiHandler.DeleteSms(attribute, out bool operationSuccess);
                    // Either the return value or the out flag being false reports
                    // Other. An exception sends no callback at all.
                    JalnetiaError error = (gatewayReached && operationSuccess)
                        ? JalnetiaError.None : JalnetiaError.Other;
                    jalnetiaHandling.SmsHandlerTriggerOnDeleteSms(state, error);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Same flow as the attribute variant, but it deletes the single message at the given
        /// index.
        /// </summary>
        private void OnSmsHandlerDeleteSmsWithIndexCalled(int index, object state)
        {
            try
            {
                // Collect information:
                IApiHandler apiHandler = null;
                lock (informationLock)
                {
                    if (currentApiHandler == null)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for deleting SMS",
                            "OnSmsHandlerDeleteSmsWithIndexCalled"));
                        jalnetiaHandling.SmsHandlerTriggerOnDeleteSms(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    apiHandler = currentApiHandler;
                    Logger.LogInfo(string.Format("{0}: deleting SMS",
                        "OnSmsHandlerDeleteSmsWithIndexCalled"));
                }

                // Do it:
                try
                {
                    // The same rule as above: both the return value and the out flag must be true
                    // for None, otherwise the answer is Other.
                    bool gatewayReached = apiHandler.DeleteSms(index, out bool operationSuccess);
                    JalnetiaError error = (gatewayReached && operationSuccess)
                        ? JalnetiaError.None : JalnetiaError.Other;
                    jalnetiaHandling.SmsHandlerTriggerOnDeleteSms(state, error);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Reads all incoming messages from the device, keeps those that match the requested
        /// attribute, converts each to a host IncomingSms with a PDU string, publishes the list and
        /// answers None.
        /// </summary>
        private void OnSmsHandlerGetSmsListCalled(JalnetiaSmsAttribute attribute, object state)
        {
            try
            {
                List<IncomingSms> incomingSmses = new List<IncomingSms>();

                // Collect information:
                IApiHandler apiHandler = null;
                lock (informationLock)
                {
                    if (currentApiHandler == null)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for getting SMS list",
                            "OnSmsHandlerGetSmsListCalled"));
                        // An empty list is published before WrongStatus, so a refused request also
                        // replaces any list the host held.
                        jalnetiaHandling.SmsHandlerSetIncomingSmses(incomingSmses);
                        jalnetiaHandling.SmsHandlerTriggerOnGetSmsList(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    apiHandler = currentApiHandler;
                    Logger.LogInfo(string.Format("{0}: getting SMS list",
                        "OnSmsHandlerGetSmsListCalled"));
                }

                // Do it:
                try
                {
                    // The handler fills this list. Each entry carries an attribute, an index and a
                    // FakePdu that is turned into a string below.
                    List<IncomingSmsWithFakePdu> apiIncomingSmses = new List<IncomingSmsWithFakePdu>();
                    apiHandler.UpdateIncomingShortMessages(apiIncomingSmses);
                    foreach (IncomingSmsWithFakePdu apiIncomingSms in apiIncomingSmses)
                    {
                        // All keeps every message. Any other attribute keeps only messages whose
                        // own attribute is equal. For example, with three messages of which one
                        // has the requested attribute, the host gets a one-entry list.
                        if (attribute == JalnetiaSmsAttribute.All ||
                            attribute == apiIncomingSms.Attribute)
                        {
                            IncomingSms incomingSms = new IncomingSms();
                            incomingSms.Attribute = apiIncomingSms.Attribute;
                            incomingSms.Index = apiIncomingSms.Index;
                            incomingSms.PduString = FakePdu.ConvertToString(apiIncomingSms.FakePdu);
                            incomingSmses.Add(incomingSms);
                        }
                    }
                    // If anything in this try throws, neither the list nor the answer is sent. The
                    // exception is only logged.
                    jalnetiaHandling.SmsHandlerSetIncomingSmses(incomingSmses);
                    jalnetiaHandling.SmsHandlerTriggerOnGetSmsList(state,
                        JalnetiaError.None);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }
        
        /// <summary>
        /// Sends one message on the current device. The host's PDU string is converted to a
        /// FakePdu, SendSms is called outside the lock, and the host is answered at once.
        /// </summary>
        private void OnSmsHandlerSendSmsCalled(IJalnetiaOutgoingSms sms, object state)
        {
            try
            {
                // Collect information:
                IApiHandler apiHandler = null;
                lock (informationLock)
                {
                    if (currentApiHandler == null)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for sending SMS",
                            "OnSmsHandlerSendSmsCalled"));
                        jalnetiaHandling.SmsHandlerTriggerOnSendSms(state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    apiHandler = currentApiHandler;
                    Logger.LogInfo(string.Format("{0}: sending SMS",
                        "OnSmsHandlerSendSmsCalled"));
                }

                // Do it:
                JalnetiaError error = JalnetiaError.Other;
                // error starts as Other, so a conversion or send exception still produces an
                // answer. This differs from the delete handlers, which send none in that case.
                try
                {
                    FakePdu fakePdu = FakePdu.ConvertFromString(sms.PduString);
                    bool gatewayReached = apiHandler.SendSms(fakePdu, out bool operationSuccess);
                    error = (gatewayReached && operationSuccess)
                        ? JalnetiaError.None : JalnetiaError.Other;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                // Called on every path that passed the device check, with None only when both the
                // return value and the out flag were true.
                jalnetiaHandling.SmsHandlerTriggerOnSendSms(state, error);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// The service center address cannot be set. The empty address written at selection time
        /// stays as it is.
        /// </summary>
        private void OnSmsHandlerSetServiceCenterAddressCalled(string address, object state)
        {
            try
            {
                jalnetiaHandling.SmsHandlerTriggerOnServiceCenterAddress(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// The storage cannot be changed. PlainText, set as both storage and supported storage at
        /// selection, stays in place.
        /// </summary>
        private void OnSmsHandlerSetSmsStorageCalled(JalnetiaSmsStorage storage, object state)
        {
            try
            {
                jalnetiaHandling.SmsHandlerTriggerOnStorage(state,
                    JalnetiaError.OperationNotSupportedByDevice);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        #endregion

        #region Private event handlers - USSD commands

        /// <summary>
        /// Accepts one USSD command at a time. It stores the state, calls SendUssd outside the lock
        /// and leaves the answer to the polling thread, which passes the state to Update and
        /// finishes on the first non-empty response.
        /// </summary>
        private void OnUssdCommandsSendUssdCommandCalled(string ussdCommand, object state)
        {
            try
            {
                // Collect information:
                IApiHandler apiHandler = null;
                lock (informationLock)
                {
                    // Refused when a USSD request is already pending or no device is selected. The
                    // answer carries a null response string.
                    if (currentSendUssdState != null || currentApiHandler == null)
                    {
                        // Wrong status:
                        Logger.LogWarning(string.Format("{0}: wrong status for USSD send",
                            "OnUssdCommandsSendUssdCommandCalled"));
                        jalnetiaHandling.UssdCommandsTriggerOnSendUssdCommand(null, state,
                            JalnetiaError.WrongStatus);
                        return;
                    }
                    // Stored before the call so the very next poll already passes true to Update
                    // and counts toward MaxSendUssdWaitingCount.
                    currentSendUssdState = state;
                    currentSendUssdWaiting = 0;
                    apiHandler = currentApiHandler;
                    Logger.LogInfo(string.Format("{0}: sending USSD",
                        "OnUssdCommandsSendUssdCommandCalled"));
                }

                // Do it:
                bool success = false;
                try
                {
                    success = apiHandler.SendUssd(ussdCommand, out bool operationSuccess);
                    success &= operationSuccess;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                // A true result means the command went out. The response or a Timeout now comes
                // from the polling thread.
                if (success)
                    return;

                // We got false or exception so set event:
                lock (informationLock)
                {
                    // The slot is freed under the lock so the polling thread stops treating a USSD
                    // request as pending, and the failure is answered with Other.
                    currentSendUssdState = null;
                    jalnetiaHandling.UssdCommandsTriggerOnSendUssdCommand(null, state,
                        JalnetiaError.Other);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        #endregion

        #region Private methods - Updating thread stuff

        /// <summary>
        /// Starts the polling thread unless one is running. It is called from the select-device
        /// commit while informationLock is held, and it gives the new thread a parameter of its
        /// own.
        /// </summary>
        private void StartUpdatingThread()
        {
            if (updatingThread != null)
            {
                Logger.LogInfo(string.Format("{0}: thread is already started",
                    "StartUpdatingThread"));
                return;
            }
            updatingThread = new System.Threading.Thread(UpdatingThread);
            // As a background thread it does not keep the process alive on exit.
            updatingThread.IsBackground = true;
            updatingThread.Name = "UPDATE";
            updatingThreadParameter = new ThreadParameter();
            updatingThreadParameter.IsRunning = true;
            updatingThread.Start(updatingThreadParameter);
            Logger.LogInfo(string.Format("{0}: thread is started",
                "StartUpdatingThread"));
        }

        /// <summary>
        /// Signals the polling thread to end and forgets it. The thread finishes by itself at its
        /// next IsRunning check, so this method returns at once and can be called under the lock.
        /// </summary>
        private void StopUpdatingThread()
        {
            if (updatingThread == null)
            {
                Logger.LogInfo(string.Format("{0}: thread is already stopped",
                    "StopUpdatingThread"));
                return;
            }
            // Only the flag of the current thread's own parameter is cleared. A thread started
            // later uses a new parameter and is not affected.
            updatingThreadParameter.IsRunning = false;
            updatingThread = null;
            updatingThreadParameter = null;
            Logger.LogInfo(string.Format("{0}: thread is stopped",
                "StopUpdatingThread"));
        }

        /// <summary>
        /// The polling loop. It sleeps, reads the handler under the lock, calls Update outside the
        /// lock, merges the result into the current* objects under the lock, settles pending
        /// requests, publishes the objects, and then fires events outside the lock. It ends when
        /// IsRunning turns false, the device or handler is gone, the adapter disappears, or an
        /// exception occurs.
        /// </summary>
        private void UpdatingThread(object parameter)
        {
            try
            {
                Logger.LogInfo(string.Format("{0}: start",
                    "UpdatingThread"));
                ThreadParameter threadParameter = parameter as ThreadParameter;

                // IsRunning is checked before and after each slow step, five times per round, so a
                // stopped thread exits before merging or firing anything further.
                while (true)
                {
                    // Check if we want to continue:
                    if (!threadParameter.IsRunning)
                    {
                        Logger.LogInfo(string.Format("{0}: end (not running 1)",
                            "UpdatingThread"));
                        break;
                    }

                    // Wait some time:
                    System.Threading.Thread.Sleep(DeviceUpdatingTimeout);

                    // Check if we want to continue:
                    if (!threadParameter.IsRunning)
                    {
                        Logger.LogInfo(string.Format("{0}: end (not running 2)",
                            "UpdatingThread"));
                        break;
                    }

                    // Get API handler:
                    IApiHandler apiHandler = null;
                    bool sendingUssdCommand = false;
                    lock (informationLock)
                    {
                        // RemoveCurrentDevice nulls both fields. Finding either one null means the
                        // device was deselected, so the thread ends.
                        if (currentApiHandler == null)
                        {
                            Logger.LogWarning(string.Format("{0}: end (API handler is null)",
                                "UpdatingThread"));
                            break;
                        }
                        if (currentGsmDevice == null)
                        {
                            Logger.LogWarning(string.Format("{0}: end (device is null)",
                                "UpdatingThread"));
                            break;
                        }
                        apiHandler = currentApiHandler;
                        // A pending USSD request is turned into the boolean that Update receives
                        // as its first argument.
                        if (currentSendUssdState != null)
                            sendingUssdCommand = true;
                    }

                    // Check if we want to continue:
                    if (!threadParameter.IsRunning)
                    {
                        Logger.LogInfo(string.Format("{0}: end (not running 3)",
                            "UpdatingThread"));
                        break;
                    }

                    // Get information:
                    apiHandler.Update(sendingUssdCommand, out GsmDevice gsmDevice, out Sim sim,
                        out Network network, out Connection connection, out JalnetiaErrorDescription
                        jalnetiaErrorDescription, out SmsHandler smsHandler, out bool smsModified,
                        out bool ussdCommandsExist, out string ussdResponse);

                    // Check if we want to continue:
                    if (!threadParameter.IsRunning)
                    {
                        Logger.LogInfo(string.Format("{0}: end (not running 4)",
                            "UpdatingThread"));
                        break;
                    }

                    // Handle information and collect changes:
                    bool deviceModified = false;
                    // Each flag records one kind of change found while merging. The matching
                    // events fire only after the lock is released, in the fixed order further
                    // below.
                    bool availableProfilesChanged = false;
                    bool currentProfileChanged = false;
                    bool networkRegStatusChanged = false;
                    bool adapterModified = false;
                    bool pinAttRestrictionChanged = false;
                    bool pukAttRestrictionChanged = false;
                    bool simStatusChanged = false;
                    bool networkModified = false;
                    bool roamingChanged = false;
                    bool signalStrengthModified = false;
                    bool netRegDataChanged = false;
                    bool radioAccessTechnologyChanged = false;
                    bool connectionStateChanged = false;
                    bool dataTransferred = false;
                    bool smsStatusChanged = false;
                    // Settled requests are copied here so their answers also go out after the lock
                    // is released. The slot fields themselves are cleared inside the lock.
                    object connectState = null;
                    JalnetiaError connectError = JalnetiaError.None;
                    JalnetiaErrorDescription connectErrorDescription = JalnetiaErrorDescription.None;
                    object disconnectState = null;
                    JalnetiaError disconnectError = JalnetiaError.None;
                    object sendUssdState = null;
                    JalnetiaError sendUssdError = JalnetiaError.None;
                    // Set when a connection state change was already published inside the lock. It
                    // lets connect and disconnect complete on this poll, and it delays the network
                    // event.
                    bool actionTaken = false;
                    lock (informationLock)
                    {
                        // A null device from Update means the modem did not answer. It is treated
                        // as lost only when the child adapter has also disappeared from the
                        // system. Otherwise the status switches to NotReady and the other
                        // objects keep their last values.
                        if (gsmDevice == null)
                        {
                            // We have lost device:
                            bool childDevicePresent = DeviceManager.IsDevicePresent
                                (currentChildDeviceInstanceId);
                            // The child device may disappear even if we did not get a notification
                            // so now we check if it is still there...
                            if (!childDevicePresent)
                            {
                                // The cleanup runs on a pool thread. It cannot enter
                                // informationLock until this thread has broken out of the loop and
                                // released the lock, so it never runs while this poll is still
                                // merging.
                                System.Threading.ThreadPool.QueueUserWorkItem
                                    (ThreadPoolOnDeviceGone);
                                Logger.LogInfo(string.Format("{0}: end (network adapter is gone)",
                                    "UpdatingThread"));
                                break;
                            }
                            // The device object is kept and only its status changes. For example,
                            // one unanswered poll turns Active into NotReady and fires one status
                            // event, and further unanswered polls fire nothing.
                            if (currentGsmDevice.Status != JalnetiaDeviceStatus.NotReady)
                            {
                                currentGsmDevice.Status = JalnetiaDeviceStatus.NotReady;
                                deviceModified = true;
                            }
                        }
                        else
                        {
                            // A device that answers again after NotReady is set back to
                            // Active, and the host gets a status change.
                            if (currentGsmDevice.Status != JalnetiaDeviceStatus.Active)
                            {
                                currentGsmDevice.Status = JalnetiaDeviceStatus.Active;
                                deviceModified = true;
                            }
                            // Each Update* helper gets the stored object and the new one. Its
                            // boolean result is used as the change flag for the matching event.
                            availableProfilesChanged = CommonFunctions.UpdateAvailableProfiles
                                (currentGsmDevice, gsmDevice);
                            currentProfileChanged = CommonFunctions.UpdateCurrentProfile
                                (currentGsmDevice, gsmDevice);
                            networkRegStatusChanged = CommonFunctions.UpdateNetworkRegistrationStatus
                                (currentGsmDevice, gsmDevice);
                            // A SIM that appears or disappears counts as an adapter change and
                            // fires DeviceTriggerOnSim. When a SIM stays present, only its
                            // attempts counters and status are compared.
                            if (sim == null)
                            {
                                if (currentSim != null)
                                {
                                    currentSim = null;
                                    adapterModified = true;
                                }
                            }
                            else
                            {
                                if (currentSim == null)
                                {
                                    currentSim = CommonFunctions.Copy(sim);
                                    adapterModified = true;
                                }
                                else
                                {
                                    pinAttRestrictionChanged = CommonFunctions.UpdatePinAttemptsRemaining
                                        (currentSim, sim);
                                    pukAttRestrictionChanged = CommonFunctions.UpdatePukAttemptsRemaining
                                        (currentSim, sim);
                                    simStatusChanged = CommonFunctions.UpdateStatus
                                        (currentSim, sim);
                                }
                            }
                            // Three cases follow from what Update returned: no connection, a
                            // connection together with a network, or a connection without a
                            // network. Each case decides what currentConnection and currentNetwork
                            // hold after this poll.
                            if (connection == null)
                            {
                                if (currentConnection != null)
                                {
                                    // When the device stops reporting a connection while any other
                                    // state than Disconnected is held (also Disconnecting during a
                                    // pending disconnect), Disconnected is published at once, with its own
                                    // state-change event. actionTaken makes the later network
                                    // event wait OnNetworkAfterOnStateChangeTimeout.
                                    if (currentConnection.State != JalnetiaConnectionState.Disconnected)
                                    {
                                        currentConnection.State = JalnetiaConnectionState.Disconnected;
                                        jalnetiaHandling.ConnectionSetObject(currentConnection);
                                        jalnetiaHandling.ConnectionTriggerOnStateChange();
                                        actionTaken = true;
                                    }
                                    // Once the device stops reporting a connection, both stored
                                    // objects are dropped. A network that was present counts as a
                                    // network change.
                                    currentConnection = null;
                                    if (currentNetwork != null)
                                    {
                                        currentNetwork = null;
                                        networkModified = true;
                                    }
                                }
                            }
                            else if (network != null)
                            {
                                // The first connection seen together with a network. Both are
                                // copied, and only the network event fires for this change.
                                if (currentConnection == null)
                                {
                                    // Have network, no old network but new connection:
                                    currentNetwork = CommonFunctions.Copy(network);
                                    currentConnection = CommonFunctions.Copy(connection);
                                    networkModified = true;
                                }
                                else if (currentNetwork != null)
                                {
                                    // Have network and new network:
                                    roamingChanged = CommonFunctions.UpdateRoaming
                                        (currentNetwork, network);
                                    signalStrengthModified = CommonFunctions.UpdateSignalStrength
                                        (currentNetwork, network);
                                    netRegDataChanged = CommonFunctions.UpdateNetRegistrationData
                                        (currentNetwork, network);
                                    radioAccessTechnologyChanged = CommonFunctions.UpdateRadioAccessTechnology
                                        (currentNetwork, network);
                                    connectionStateChanged = CommonFunctions.UpdateState
                                        (currentConnection, connection);
                                    dataTransferred = CommonFunctions.UpdateDataTransfer
                                        (currentConnection, connection);
                                }
                                else
                                {
                                    // Have connection and new network but no old network:
                                    currentNetwork = CommonFunctions.Copy(network);
                                    // should be updated but we set the event later
                                    CommonFunctions.UpdateState
                                        (currentConnection, connection);
                                    // should not be updated but we set the event later
                                    CommonFunctions.UpdateDataTransfer
                                        (currentConnection, connection);
                                    networkModified = true;
                                }
                            }
                            else
                            {
                                // A connection without a network. The stored state is forced to
                                // Connected and published at once, data counters are still
                                // compared, and a stored network is dropped with a network event.
                                // For example, a Disconnecting connection that keeps being
                                // reported this way becomes Connected on this poll.
                                if (currentConnection != null)
                                {
                                    if (currentConnection.State != JalnetiaConnectionState.Connected)
                                    {
                                        currentConnection.State = JalnetiaConnectionState.Connected;
                                        jalnetiaHandling.ConnectionSetObject(currentConnection);
                                        jalnetiaHandling.ConnectionTriggerOnStateChange();
                                        actionTaken = true;
                                    }
                                    dataTransferred = CommonFunctions.UpdateDataTransfer
                                        (currentConnection, connection);
                                    if (currentNetwork != null)
                                    {
                                        currentNetwork = null;
                                        networkModified = true;
                                    }
                                }
                            }
                            // The SMS handler appearing or disappearing counts as a device change
                            // and fires a device status event, not an SMS event.
                            if (smsHandler == null)
                            {
                                if (currentSmsHandler != null)
                                {
                                    currentSmsHandler = null;
                                    deviceModified = true;
                                }
                            }
                            else if (currentSmsHandler == null)
                            {
                                currentSmsHandler = CommonFunctions.Copy(smsHandler);
                                currentSmsHandler.ServiceCenterAddress = string.Empty;
                                currentSmsHandler.Storage = JalnetiaSmsStorage.PlainText;
                                currentSmsHandler.SupportedStorage = JalnetiaSmsStorage.PlainText;
                                deviceModified = true;
                            }
                            else
                            {
                                // Either Update's own SMS-modified flag or a changed status fires
                                // the SMS status event.
                                smsStatusChanged = smsModified ||
                                    CommonFunctions.UpdateStatus(currentSmsHandler, smsHandler);
                            }
                            // A change in whether USSD commands exist is reported as a device
                            // change.
                            if (currentUssdCommandsExist != ussdCommandsExist)
                            {
                                currentUssdCommandsExist = ussdCommandsExist;
                                deviceModified = true;
                            }
                        }
                        // A pending connect completes only when this poll moved the state to
                        // Connected, also when that change was published at once (actionTaken).
                        // Otherwise one attempt is counted per poll, so 30 polls of
                        // about 1000 ms give the device roughly 30 s. After that the request fails
                        // with the device's last error description and the state is forced to
                        // Disconnected.
                        if (currentConnectState != null)
                        {
                            if ((connectionStateChanged || actionTaken) && currentConnection != null &&
                                currentConnection.State == JalnetiaConnectionState.Connected)
                            {
                                connectState = currentConnectState;
                                connectError = JalnetiaError.None;
                                connectErrorDescription = JalnetiaErrorDescription.None;
                                currentConnectState = null;
                                currentConnectWaiting = 0;
                            }
                            else
                            {
                                currentConnectWaiting++;
                                if (currentConnectWaiting >= MaxConnectWaitingCount)
                                {
                                    // We have to give up:
                                    connectState = currentConnectState;
                                    connectError = JalnetiaError.ConnectFailed;
                                    connectErrorDescription = jalnetiaErrorDescription;
                                    currentConnectState = null;
                                    currentConnectWaiting = 0;
                                    string additionalInfo = string.Empty;
                                    if (currentConnection != null && currentConnection.State !=
                                        JalnetiaConnectionState.Disconnected)
                                    {
                                        currentConnection.State = JalnetiaConnectionState.Disconnected;
                                        // Setting this flag makes the state change event fire
                                        // after the lock is released, so the host sees the forced
                                        // Disconnected state. The disconnect check below also
                                        // reads the flag.
                                        connectionStateChanged = true;
                                        additionalInfo = " (and also set state to Disconnected)";
                                    }
                                    Logger.LogInfo(string.Format("{0}: we give up connecting{1}",
                                        "UpdatingThread", additionalInfo));
                                }
                            }
                        }
                        // Same timeout scheme for disconnect; a connection that is gone counts as
                        // Disconnected. On give-up the request reports
                        // DisconnectFailed and the stored state is forced back to Connected.
                        if (currentDisconnectState != null)
                        {
                            if ((connectionStateChanged || actionTaken) && (currentConnection == null ||
                                currentConnection.State == JalnetiaConnectionState.Disconnected))
                            {
                                disconnectState = currentDisconnectState;
                                disconnectError = JalnetiaError.None;
                                currentDisconnectState = null;
                                currentDisconnectWaiting = 0;
                            }
                            else
                            {
                                currentDisconnectWaiting++;
                                if (currentDisconnectWaiting >= MaxDisconnectWaitingCount)
                                {
                                    // We have to give up:
                                    disconnectState = currentDisconnectState;
                                    disconnectError = JalnetiaError.DisconnectFailed;
                                    currentDisconnectState = null;
                                    currentDisconnectWaiting = 0;
                                    string additionalInfo = string.Empty;
                                    if (currentConnection != null && currentConnection.State !=
                                        JalnetiaConnectionState.Connected)
                                    {
                                        currentConnection.State = JalnetiaConnectionState.Connected;
                                        // The forced Connected state is announced through the same
                                        // state change event after the lock is released.
                                        connectionStateChanged = true;
                                        additionalInfo = " (and also set state to Connected)";
                                    }
                                    Logger.LogInfo(string.Format("{0}: we give up disconnecting{1}",
                                        "UpdatingThread", additionalInfo));
                                }
                            }
                        }
                        // A USSD request completes on the first non-empty response string, or
                        // fails with Timeout after 30 empty polls.
                        if (currentSendUssdState != null)
                        {
                            if (!string.IsNullOrEmpty(ussdResponse))
                            {
                                sendUssdState = currentSendUssdState;
                                sendUssdError = JalnetiaError.None;
                                currentSendUssdState = null;
                                currentSendUssdWaiting = 0;
                            }
                            else
                            {
                                currentSendUssdWaiting++;
                                if (currentSendUssdWaiting >= MaxSendUssdWaitingCount)
                                {
                                    // We have to give up:
                                    sendUssdState = currentSendUssdState;
                                    sendUssdError = JalnetiaError.Timeout;
                                    currentSendUssdState = null;
                                    currentSendUssdWaiting = 0;
                                    Logger.LogInfo(string.Format("{0}: we give up sending USSD",
                                        "UpdatingThread"));
                                }
                            }
                        }
                        // The objects are published on every poll before any event fires. An event
                        // handler that reads them therefore sees this poll's values.
                        UpdateObjectsInJalnetiaHandling();
                    }

                    // Check if we want to continue:
                    if (!threadParameter.IsRunning)
                    {
                        Logger.LogInfo(string.Format("{0}: end (not running 5)",
                            "UpdatingThread"));
                        break;
                    }

                    // Set events:
                    if (deviceModified)
                        jalnetiaHandling.DeviceTriggerOnStatusChange();
                    // Events fire in a fixed order: device status, profiles, registration, SIM,
                    // network and its details, connection, SMS, and finally the request answers.
                    if (availableProfilesChanged)
                        jalnetiaHandling.ProfilesTriggerOnAvailable();
                    if (currentProfileChanged)
                        jalnetiaHandling.ProfilesTriggerOnCurrent();
                    if (networkRegStatusChanged)
                        jalnetiaHandling.DeviceTriggerOnNetworkRegistrationStatus();
                    if (adapterModified)
                        jalnetiaHandling.DeviceTriggerOnSim();
                    if (pinAttRestrictionChanged)
                        jalnetiaHandling.SimTriggerOnPinAttemptsRemaining();
                    if (pukAttRestrictionChanged)
                        jalnetiaHandling.SimTriggerOnPukAttemptsRemaining();
                    if (simStatusChanged)
                        jalnetiaHandling.SimTriggerOnStatus();
                    if (networkModified)
                    {
                        // Connection event and network event should be fired in the same order
                        // as in SDK 1.0 but Galvorio Source - at least the Wi-Fi part of it - is
                        // too slow to do this...
                        if (actionTaken)
                            System.Threading.Thread.Sleep(OnNetworkAfterOnStateChangeTimeout);
                        jalnetiaHandling.DeviceTriggerOnNetwork();
                    }
                    if (roamingChanged)
                        jalnetiaHandling.NetworkTriggerOnRoamingChanged();
                    if (signalStrengthModified)
                        jalnetiaHandling.NetworkTriggerOnSignalStrength();
                    if (netRegDataChanged)
                        jalnetiaHandling.NetworkTriggerOnNetRegistrationDataChanged();
                    if (radioAccessTechnologyChanged)
                        jalnetiaHandling.NetworkTriggerOnRadioAccessTechnologyChanged();
                    if (connectionStateChanged)
                        jalnetiaHandling.ConnectionTriggerOnStateChange();
                    if (dataTransferred)
                        jalnetiaHandling.ConnectionTriggerOnDataTransferred();
                    if (smsStatusChanged)
                        jalnetiaHandling.SmsHandlerTriggerOnStatus();
                    // Request answers come after all change events of this poll, so the host
                    // already holds the updated objects and state events when a connect or
                    // disconnect completes.
                    if (connectState != null)
                        jalnetiaHandling.DeviceTriggerOnConnect(connectState,
                            connectError, connectErrorDescription);
                    else if (disconnectState != null)
                        jalnetiaHandling.DeviceTriggerOnDisconnect(disconnectState,
                            disconnectError);
                    // On success this carries the non-empty response that ended the wait. On
                    // Timeout it carries whatever empty or null value the last Update returned.
                    if (sendUssdState != null)
                        jalnetiaHandling.UssdCommandsTriggerOnSendUssdCommand(ussdResponse,
                            sendUssdState, sendUssdError);
                }
            }
            catch (Exception e)
            {
                // An exception ends the polling loop, and the exception is only logged.
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Runs on the thread pool after the polling thread finds the adapter gone. It does nothing
        /// if the device was already deselected in the meantime, for example by
        /// RemoveNetworkAdapter. Otherwise the host is told Other with a null state, since no
        /// request caused it.
        /// </summary>
        private void ThreadPoolOnDeviceGone(object notUsed)
        {
            try
            {
                Logger.LogInfo(string.Format("{0}: start",
                    "ThreadPoolOnDeviceGone"));

                lock (informationLock)
                {
                    if (string.IsNullOrEmpty(currentChildDeviceInstanceId))
                    {
                        Logger.LogInfo(string.Format("{0}: end (no device is chosen anyway)",
                            "ThreadPoolOnDeviceGone"));
                        return;
                    }

                    // The same teardown order as RemoveNetworkAdapter: pump, polling flag, device
                    // reset, then null objects published before the host is told.
                    StopOperatingSystemMessagePump();
                    StopUpdatingThread();
                    RemoveCurrentDevice();
                    UpdateObjectsInJalnetiaHandling();
                    jalnetiaHandling.ManagerTriggerOnDeviceSelected(null,
                        JalnetiaError.Other);
                }

                Logger.LogInfo(string.Format("{0}: end (current device is removed)",
                    "ThreadPoolOnDeviceGone"));
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        #endregion

        #region Private methods - Other stuff

        /// <summary>
        /// Returns all device-related fields to the "nothing selected" values. Pending connect,
        /// disconnect and USSD states are cleared here without any answer being sent for them.
        /// Apart from the constructor, every caller holds informationLock.
        /// </summary>
        private void RemoveCurrentDevice()
        {
            currentApiHandler = null;
            currentGsmDevice = null;
            currentChildDeviceInstanceId = null;
            currentSim = null;
            currentNetwork = null;
            currentConnection = null;
            currentSmsHandler = null;
            currentUssdCommandsExist = false;
            currentConnectState = null;
            currentConnectWaiting = 0;
            currentDisconnectState = null;
            currentDisconnectWaiting = 0;
            currentSendUssdState = null;
            currentSendUssdWaiting = 0;
        }

        /// <summary>
        /// Pushes the current objects to the host, nulls included. After RemoveCurrentDevice this
        /// publishes null device, SIM, network, connection and SMS objects and false for USSD.
        /// </summary>
        private void UpdateObjectsInJalnetiaHandling()
        {
            jalnetiaHandling.DeviceSetObject(currentGsmDevice);
            jalnetiaHandling.SimSetObject(currentSim);
            jalnetiaHandling.NetworkSetObject(currentNetwork);
            jalnetiaHandling.ConnectionSetObject(currentConnection);
            jalnetiaHandling.SmsHandlerSetObject(currentSmsHandler);
            jalnetiaHandling.UssdCommandsSetObject(currentUssdCommandsExist);
        }

        /// <summary>
        /// Started only from the select-device commit, after the new device has been stored.
        /// </summary>
        private void StartOperatingSystemMessagePump()
        {
            operatingSystemMessagePump.Start();
        }

        /// <summary>
        /// Called on stop and on both removal paths, while informationLock is held.
        /// </summary>
        private void StopOperatingSystemMessagePump()
        {
            operatingSystemMessagePump.Stop();
        }

        #endregion

        #region Event from OperatingSystemMessagePump

        /// <summary>
        /// Runs on the thread that raises pump events. The work is handed to the thread pool, so
        /// that thread does not wait on informationLock.
        /// </summary>
        private void OnDeviceChange(QuickstartsdkWin32Helper.DeviceChangeEvent change)
        {
            try
            {
                System.Threading.ThreadPool.QueueUserWorkItem(ThreadPoolOnDeviceChange, change);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Filters device-change notices down to completed removals of network-adapter device
        /// interfaces. Each match is passed to RemoveNetworkAdapter with its instance ID.
        /// </summary>
        private void ThreadPoolOnDeviceChange(object state)
        {
            try
            {
                // Only interested in device removal:
                QuickstartsdkWin32Helper.DeviceChangeEvent change = state as
                    QuickstartsdkWin32Helper.DeviceChangeEvent;
                if (change == null)
                    return;
                // Arrivals and every other notice type are ignored. Only a completed removal can
                // deselect a device.
                if (change.Type != QuickstartsdkWin32Helper.DbtType.DeviceRemoveComplete)
                    return;
                QuickstartsdkWin32Helper.DevBroadcastDeviceInterface data = change.Data as
                    QuickstartsdkWin32Helper.DevBroadcastDeviceInterface;
                if (data == null)
                    return;

                // Only interested in network adapters:
                if (data.ClassGuid != GuidNetworkAdapter)
                    return;

                // Remove network adapter:
                RemoveNetworkAdapter(data.InstanceId);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Deselects the current device when the removed adapter is its child. Instance IDs are
        /// compared without regard to case, so a notice for a different adapter, or a notice when
        /// nothing is selected, changes nothing. A match tears everything down and tells the host
        /// Other with a null state.
        /// </summary>
        private void RemoveNetworkAdapter(string deviceInstanceId)
        {
            Logger.LogInfo(string.Format("{0}: start ({1})",
                "RemoveNetworkAdapter", deviceInstanceId));

            lock (informationLock)
            {
                if (string.IsNullOrEmpty(currentChildDeviceInstanceId))
                {
                    Logger.LogInfo(string.Format("{0}: end (no device is chosen anyway)",
                        "RemoveNetworkAdapter"));
                    return;
                }

                if (!currentChildDeviceInstanceId.Equals(deviceInstanceId,
                    StringComparison.OrdinalIgnoreCase))
                {
                    Logger.LogInfo(string.Format("{0}: end (different device is chosen - {1})",
                        "RemoveNetworkAdapter", currentChildDeviceInstanceId));
                    return;
                }

                StopOperatingSystemMessagePump();
                StopUpdatingThread();
                RemoveCurrentDevice();
                UpdateObjectsInJalnetiaHandling();
                jalnetiaHandling.ManagerTriggerOnDeviceSelected(null,
                    JalnetiaError.Other);
            }

            Logger.LogInfo(string.Format("{0}: end (current device is removed)",
                "RemoveNetworkAdapter"));
        }

        #endregion

        #region Private static fields

        /// <summary>
        /// The device-interface class GUID that removal notices are compared against. A notice with
        /// any other class GUID is ignored.
        /// </summary>
        private static Guid GuidNetworkAdapter = new Guid
            ("{AD498944-762F-11D0-8DCB-00C04FC3358C}");

        #endregion

        #region Private nested classes

        /// <summary>
        /// The stop signal for one polling thread. StopUpdatingThread writes IsRunning, and the
        /// thread reads it between its steps.
        /// </summary>
        internal class ThreadParameter
        {
            // used by threads:
            internal bool IsRunning;
        }

        #endregion
    }
}
