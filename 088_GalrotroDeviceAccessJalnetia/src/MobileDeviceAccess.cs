/*
 * Adapts the JALNETIA SDK to IL1MobileDeviceAccess as pairs of requests and callbacks. SDK-level
 * work goes through Request. Device and SIM work goes through DeviceRequest, which registers a
 * CallState that comes back in the SDK result. Both return only whether the request was sent.
 * Answers arrive on the static wrapper events subscribed in the constructor: ResultCallback drops
 * the CallState and judges success, UpdateAll reads every handler again under updateLock and
 * raises one InfoChanged for the combined change, and a Finished or Failed event reports the
 * outcome asynchronously. ReadAll rewires every dependent wrapper whenever the device is attached
 * or replaced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// The layer-one mobile device access on a JALNETIA SDK. It drives the SDK through the static
    /// wrappers, keeps the state in the SDK, device, SIM, network, connection and profile handlers,
    /// attaches the objects of the selected device to the wrappers and reports every change as
    /// InfoChanged. Events are raised through the delegate handler.
    /// </summary>
    internal class MobileDeviceAccess : IL1MobileDeviceAccess
    {
        #region Fields

        private readonly Logger logger;
        private readonly IL0DelegateHandler delegateHandler;
        /// <summary>
        /// Holds the outstanding device requests: DeviceRequest inserts one per call, and
        /// ResultCallback or a rejected request removes it.
        /// </summary>
        private readonly CallStates callStates;

        private readonly SdkHandler sdkHandler;
        private readonly DeviceHandler deviceHandler;
        private readonly SimHandler simHandler;
        private readonly NetworkHandler networkHandler;
        private readonly ConnectionHandler connectionHandler;
        private readonly ProfileHandler profileHandler;

        /// <summary>
        /// Loads the manager of a JALNETIA library for GetJalnetiaManager.
        /// </summary>
        private readonly IJalnetiaSdkAbstractionLevel sdkAbstractionLevel;

        /// <summary>
        /// Serializes attaching the selected device and reading its state into the handlers.
        /// </summary>
        private readonly object updateLock;

        #endregion

        #region Constructors

        internal MobileDeviceAccess(IL0DelegateHandler delegateHandler, IJalnetiaSdkAbstractionLevel sdkAbstractionLevel)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            this.sdkAbstractionLevel = sdkAbstractionLevel;

            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mda, "MdaJalnetia");
            this.delegateHandler = delegateHandler;
            // The wrappers raise their events through this handler.
            DelegateHandlerProvider.Handler = delegateHandler;
            this.callStates = CallStates.GetObject();

            this.sdkHandler = SdkHandler.GetObject();
            this.deviceHandler = DeviceHandler.GetObject();
            this.simHandler = SimHandler.GetObject();
            this.networkHandler = NetworkHandler.GetObject();
            this.connectionHandler = ConnectionHandler.GetObject();
            this.profileHandler = ProfileHandler.GetObject();

            this.updateLock = new object();

            // The wrapper events are static, so these subscriptions stay in place across devices;
            // ReadAll only swaps the objects attached behind them.
            this.sdkHandler.Changed += this.SdkHandler_Changed;
            this.sdkHandler.UnsolicitedOnStop += this.SdkHandler_UnsolicitedOnStop;

            JalnetiaGsmDeviceWrapper.OnConnect += this.Device_OnConnect;
            JalnetiaGsmDeviceWrapper.OnDisconnect += this.Device_OnDisconnect;
            JalnetiaGsmDeviceWrapper.OnNetwork += this.Device_OnNetwork;
            JalnetiaGsmDeviceWrapper.OnNetworkRegistrationStatus += this.Device_OnNetworkRegistrationStatus;
            JalnetiaGsmDeviceWrapper.OnPhonebook += this.Device_OnPhonebook;
            JalnetiaGsmDeviceWrapper.OnQueryAvailableNetworks += this.Device_OnQueryAvailableNetworks;
            JalnetiaGsmDeviceWrapper.OnSelectedRadioAccessPreference += this.Device_OnSelectedRadioAccessPreference;
            JalnetiaGsmDeviceWrapper.OnOperatorSelection += this.Device_OnOperatorSelection;
            JalnetiaGsmDeviceWrapper.OnSetSoftwareEnabled += this.Device_OnSetSoftwareEnabled;
            JalnetiaGsmDeviceWrapper.OnSim += this.Device_OnSim;
            JalnetiaGsmDeviceWrapper.OnStatusChange += this.Device_OnStatusChange;

            JalnetiaSimWrapper.OnChangePin += this.Sim_OnChangePin;
            JalnetiaSimWrapper.OnEnterPin += this.Sim_OnEnterPin;
            JalnetiaSimWrapper.OnEnterPuk += this.Sim_OnEnterPuk;
            JalnetiaSimWrapper.OnIsPinRequestedChange += this.Sim_OnIsPinRequestedChange;
            JalnetiaSimWrapper.OnPinAttemptsRemaining += this.Sim_OnAttemptsRemaining;
            // The PIN and PUK counts share one handler: the count itself is ignored and the SIM is
            // read again either way.
            JalnetiaSimWrapper.OnPukAttemptsRemaining += this.Sim_OnAttemptsRemaining;
            JalnetiaSimWrapper.OnStatus += this.Sim_OnStatus;

            JalnetiaNetworkWrapper.OnNetRegistrationDataChanged += this.Network_OnNetRegistrationDataChanged;
            JalnetiaNetworkWrapper.OnRadioAccessTechnologyChanged += this.Network_OnRadioAccessTechnologyChanged;
            JalnetiaNetworkWrapper.OnRoamingChanged += this.Network_OnRoamingChanged;
            JalnetiaNetworkWrapper.OnSignalStrength += this.Network_OnSignalStrength;

            JalnetiaConnectionWrapper.OnDataTransferred += this.Connection_OnDataTransferred;
            JalnetiaConnectionWrapper.OnStateChange += this.Connection_OnStateChange;

            JalnetiaProfilesWrapper.OnAvailable += this.Profiles_OnAvailable;
            JalnetiaProfilesWrapper.OnCurrent += this.Profiles_OnCurrent;
        }

        #endregion

        #region Attaching the SDK

        /// <summary>
        /// Attaches the manager of a loaded JALNETIA library; StartSdk starts it.
        /// </summary>
        internal void AttachToObjects(IJalnetiaManager jalnetiaManager)
        {
            this.sdkHandler.AttachToObjects(jalnetiaManager);
        }

        /// <summary>
        /// Detaches the manager and the objects of its device.
        /// </summary>
        public void DetachFromObjects()
        {
            // The manager is detached first. UpdateCurrentDevice(null) then detaches every device
            // object and reports what disappeared through InfoChanged.
            this.sdkHandler.DetachFromObjects();
            this.UpdateCurrentDevice(null);
        }

        public void AttachToObjects(object jalnetiaManager)
        {
            // Anything that is not an IJalnetiaManager, null included, is rejected as a null
            // argument.
            IJalnetiaManager manager = jalnetiaManager as IJalnetiaManager;
            if (manager == null)
            {
                throw new ArgumentNullException("jalnetiaManager");
            }

            this.AttachToObjects(manager);
        }

        /// <summary>
        /// Loads the library on a pool thread (loading blocks until the SDK has made its manager)
        /// and answers with JalnetiaManagerRetrieved; the manager is null when it cannot be had.
        /// </summary>
        public void GetJalnetiaManager(string libraryName, string libraryNamespace, string libraryPath)
        {
            // Runs on a pool thread so the caller returns at once. The lambda catches every
            // exception from loading, so JalnetiaManagerRetrieved is always raised.
            ThreadPool.QueueUserWorkItem(state =>
            {
                object manager = null;
                try
                {
                    manager = this.sdkAbstractionLevel.GetJalnetiaManager(libraryName, libraryNamespace, libraryPath);
                }
                catch (Exception exception)
                {
                    this.logger.Log(TraceLevel.Error, exception, "GetJalnetiaManager");
                }

                // libraryName is sent back with the manager so a listener can tell which request
                // this answers; manager is still null when loading threw.
                this.delegateHandler.AsyncInvoke(this.JalnetiaManagerRetrieved, libraryName, manager);
            });
        }

        #endregion

        #region IL1MobileDeviceAccess events

        public event Action<L1MobileDeviceAccessChange> InfoChanged;
        public event Action<L1MobileFunctionType> MobileFunctionFailed;
        public event Action<bool, long> DisconnectingFinished;
        public event Action QueryingAvailableNetworksFinished;
        public event Action<PreferredWanConnection> SelectingRatPreferenceFinished;
        public event Action<bool> SelectingOperatorFinished;
        public event Action<bool> ChangingPinFinished;
        public event Action<bool> EnteringPinFinished;
        public event Action<bool> EnteringPukFinished;
        public event Action<bool> TogglingPinRequestFinished;
        public event Action CurrentProfileChanged;
        public event Action AvailableProfilesChanged;
        public event Action<L1SdkHandlerChange> SdkChanged;
        public event Action<bool> UnsolicitedOnStop;
        public event Action<string, object> SelectingDeviceFinished;
        public event Action<bool> SoftwareEnablingOrDisablingDeviceFinished;
        public event Action<string> ConnectingFailed;
        public event Action<string, object> JalnetiaManagerRetrieved;
        public event Action<bool> SdkStartingFinished;
        public event Action<bool, bool, bool> SdkStoppingFinished;

        #endregion

        #region IL1MobileDeviceAccess information

        public IL1MobileDeviceInfo DeviceInfo
        {
            get { return this.deviceHandler.Information; }
        }

        public IL1MobileSimInfo SimInfo
        {
            get { return this.simHandler.Information; }
        }

        public IL1MobileNetworkInfo NetworkInfo
        {
            get { return this.networkHandler.Information; }
        }

        public IL1MobileConnectionInfo ConnectionInfo
        {
            get { return this.connectionHandler.Information; }
        }

        public IL1MobileProfile ProfileInfo
        {
            get { return this.profileHandler.Information; }
        }

        public void GetAvailableNetworks(IList<IL1MobileNetworkDescription> networks, out long ticks)
        {
            this.networkHandler.GetAvailableNetworks(networks, out ticks);
        }

        public void GetAvailableProfiles(IList<IL1MobileProfile> profiles)
        {
            this.profileHandler.GetAvailableProfiles(profiles);
        }

        #endregion

        #region IL1MobileDeviceAccess SDK

        /// <summary>
        /// SdkHandlerStatus and L1SdkHandlerStatus list the same states in the same order.
        /// </summary>
        public L1SdkHandlerStatus Status
        {
            // A plain numeric cast: for example, the second SdkHandlerStatus member becomes the
            // second L1SdkHandlerStatus member.
            get { return (L1SdkHandlerStatus)this.sdkHandler.Status; }
        }

        /// <summary>
        /// True means only that the start was requested; SdkChanged reports the new status.
        /// </summary>
        public bool StartSdk()
        {
            return this.Request("StartSdk", () => this.sdkHandler.Start());
        }

        public bool StopSdk()
        {
            // As with StartSdk, true only means sdkHandler.Stop did not throw; the outcome arrives
            // through SdkHandler_Changed.
            return this.Request("StopSdk", () => this.sdkHandler.Stop());
        }

        /// <summary>
        /// SdkChanged reports the new list of supported devices.
        /// </summary>
        public bool GetDeviceDescriptions()
        {
            return this.Request("GetDeviceDescriptions", () => this.sdkHandler.GetDeviceDescriptions());
        }

        /// <summary>
        /// Selects the supported device whose instance id is the adapter's or the parent's one and
        /// waits until the SDK has answered; SelectingDeviceFinished then hands over the device the
        /// SDK has selected. The library is the one attached.
        /// </summary>
        public bool SelectDevice(string parentInstanceId, string adapterInstanceId, string libraryName)
        {
            this.logger.Log(TraceLevel.Info, "SelectDevice: parentInstanceId={0}; adapterInstanceId={1}; libraryName={2}",
                parentInstanceId, adapterInstanceId, libraryName);

            // When no supported device matches, the adapter id is used if it is non-empty, else
            // the parent id. Example: adapter null and parent "X" send "X".
            string deviceInstanceId = string.IsNullOrEmpty(adapterInstanceId) ? parentInstanceId : adapterInstanceId;
            foreach (IJalnetiaDeviceDescription description in this.sdkHandler.SupportedDevices)
            {
                // Matches are taken in the SDK's list order, not adapter before parent: if the
                // parent's entry comes first, it is chosen. The SDK's own spelling is kept, so
                // parent "abc" matching the listed "ABC" sends "ABC".
                if (string.Equals(description.DeviceInstanceId, adapterInstanceId, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(description.DeviceInstanceId, parentInstanceId, StringComparison.OrdinalIgnoreCase))
                {
                    deviceInstanceId = description.DeviceInstanceId;
                    break;
                }
            }

            // libraryName is only logged; the request goes to the manager already attached.
            bool requested = this.Request("SelectDevice", () => this.sdkHandler.SelectDevice(deviceInstanceId));
            if (!requested)
            {
                return false;
            }

            // CurrentDevice is read right after the request returns and may be null. The id passed
            // along is the one requested, which may differ from the selected device's own id.
            this.delegateHandler.AsyncInvoke<string, object>(this.SelectingDeviceFinished, deviceInstanceId, this.sdkHandler.CurrentDevice);
            return true;
        }

        /// <summary>
        /// The JALNETIA SDK finds its devices by instance id; the COM port is not needed.
        /// </summary>
        public bool SelectDevice(string parentInstanceId, string adapterInstanceId, string libraryName, string comPort)
        {
            return this.SelectDevice(parentInstanceId, adapterInstanceId, libraryName);
        }

        public L1MobileDeviceAccessChange SetSelectedDevice(object device)
        {
            // Unlike UpdateCurrentDevice, the change is returned to the caller instead of being
            // raised as InfoChanged. An object that is not an IJalnetiaGsmDevice detaches the
            // device.
            lock (this.updateLock)
            {
                IJalnetiaGsmDevice gsmDevice = device as IJalnetiaGsmDevice;
                JalnetiaGsmDeviceWrapper.AttachedGsmDevice = gsmDevice;
                return this.ReadAll(gsmDevice != null);
            }
        }

        /// <summary>
        /// Fills the list with the instance ids of the devices the SDK supports.
        /// </summary>
        public void GetSupportedDevices(IList<string> devices)
        {
            if (devices == null)
            {
                throw new ArgumentNullException("devices");
            }

            // The list is cleared first, so it holds only the current ids; duplicates in the SDK's
            // list are kept.
            devices.Clear();
            foreach (IJalnetiaDeviceDescription description in this.sdkHandler.SupportedDevices)
            {
                devices.Add(description.DeviceInstanceId);
            }
        }

        public int GetSupportedDevicesCount()
        {
            // The enumeration is copied once only to count it, so the count matches what
            // GetSupportedDevices would add at that moment.
            return new List<IJalnetiaDeviceDescription>(this.sdkHandler.SupportedDevices).Count;
        }

        #endregion

        #region IL1MobileDeviceAccess device functions

        /// <summary>
        /// Connects with the profile built from preference (the device's default profile when it
        /// is null). Failure is reported as MobileFunctionFailed, the new state through InfoChanged.
        /// </summary>
        public bool Connect(ConnectionPreference preference, out long requestId)
        {
            // requestId is the CallState's id, and it is 0 when the request was rejected.
            return this.DeviceRequest("IJalnetiaDevice.Connect", out requestId, state =>
            {
                if (preference == null)
                {
                    JalnetiaGsmDeviceWrapper.Connect(state);
                }
                else
                {
                    JalnetiaGsmDeviceWrapper.ConnectWithProfile(SdkConvert.ToProfile(preference), state);
                }
            });
        }

        /// <summary>
        /// DisconnectingFinished reports the outcome with this requestId.
        /// </summary>
        public bool Disconnect(out long requestId)
        {
            return this.DeviceRequest("IJalnetiaDevice.Disconnect", out requestId,
                state => JalnetiaGsmDeviceWrapper.Disconnect(state));
        }

        /// <summary>
        /// The request id is dropped because QueryingAvailableNetworksFinished carries no id.
        /// </summary>
        public bool QueryAvailableNetworks()
        {
            long requestId;
            return this.DeviceRequest("IJalnetiaDevice.QueryAvailableNetworks", out requestId,
                state => JalnetiaGsmDeviceWrapper.QueryAvailableNetworks(state));
        }

        public bool SelectOperator(bool automaticSelection, string plmn)
        {
            long requestId;
            // SdkConvert.ToMode turns the flag into the SDK's selection mode; plmn is passed on
            // unchanged.
            return this.DeviceRequest("IJalnetiaGsmDevice.SelectOperator", out requestId,
                state => JalnetiaGsmDeviceWrapper.SelectOperator(SdkConvert.ToMode(automaticSelection), plmn, state));
        }

        public bool SetSelectedRadioAccessPreference(PreferredWanConnection ratPreference)
        {
            long requestId;
            return this.DeviceRequest("IJalnetiaGsmDevice.SetSelectedRadioAccessPreference", out requestId,
                state => JalnetiaGsmDeviceWrapper.SetSelectedRadioAccessPreference(SdkConvert.ToPreference(ratPreference), state));
        }

        public bool SetSoftwareEnabled(bool enable)
        {
            long requestId;
            return this.DeviceRequest("IJalnetiaDevice.SetSoftwareEnabled", out requestId,
                state => JalnetiaGsmDeviceWrapper.SetSoftwareEnabled(enable, state));
        }

        #endregion

        #region IL1MobileDeviceAccess SIM functions

        public bool ChangePin(string oldPin, string newPin)
        {
            long requestId;
            // The PINs never reach the log here: DeviceRequest logs only the call name and the
            // call state.
            return this.DeviceRequest("IJalnetiaSim.ChangePin", out requestId,
                state => JalnetiaSimWrapper.ChangePin(oldPin, newPin, state));
        }

        public bool EnterPin(string pin)
        {
            long requestId;
            return this.DeviceRequest("IJalnetiaSim.EnterPin", out requestId,
                state => JalnetiaSimWrapper.EnterPin(pin, state));
        }

        public bool EnterPuk(string puk, string pin)
        {
            long requestId;
            return this.DeviceRequest("IJalnetiaSim.EnterPuk", out requestId,
                state => JalnetiaSimWrapper.EnterPuk(puk, pin, state));
        }

        public bool TogglePinRequest(string pin, bool enable)
        {
            long requestId;
            return this.DeviceRequest("IJalnetiaSim.SetIsPinRequested", out requestId,
                state => JalnetiaSimWrapper.SetIsPinRequested(pin, enable, state));
        }

        #endregion

        #region Requests

        /// <summary>
        /// Runs an SDK handler request; false when it throws (no manager attached, wrong input).
        /// </summary>
        private bool Request(string functionName, Action request)
        {
            // Any exception counts as a rejected request and is logged under functionName; nothing
            // is rethrown.
            try
            {
                this.logger.Log(TraceLevel.Info, "MobileDeviceAccess.{0}", functionName);
                request();
                return true;
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception, functionName);
                return false;
            }
        }

        /// <summary>
        /// Registers a call state and sends the request to the attached device; false when no
        /// device is attached or the request is rejected, and then the call state is dropped.
        /// </summary>
        private bool DeviceRequest(string callName, out long requestId, Action<CallState> request)
        {
            // The state is inserted before the request is sent, so a callback that arrives before
            // request returns still finds it.
            CallState state = this.callStates.InsertUniqueCallState(callName);
            requestId = state.RequestId;

            try
            {
                this.logger.Log(TraceLevel.Info, "MobileDeviceAccess: {0} ({1})", callName, state);
                // The state travels with the request and comes back as result.State, which
                // ResultCallback uses to remove it.
                request(state);
                return true;
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception, callName);
                // Removing the state means a rejected request leaves nothing outstanding, and
                // requestId 0 tells the caller nothing was sent.
                this.callStates.RemoveExistingCallState(callName, state);

                requestId = 0;
                return false;
            }
        }

        /// <summary>
        /// Removes the call state of a finished device request; returns whether the SDK reports
        /// success.
        /// </summary>
        private bool ResultCallback(string callbackName, IJalnetiaRequestResult result)
        {
            // A callback whose state is not registered here, such as an unrequested or repeated
            // one, is only logged and processing goes on. A null result throws here, and the
            // calling callback's catch logs it.
            if (!this.callStates.RemoveExistingCallState(callbackName, result.State))
            {
                this.logger.Log(TraceLevel.Info, "Unexpected {0}", callbackName);
            }

            // Any error other than None counts as failure, whether or not the call state was
            // found.
            if (result.Error != JalnetiaError.None)
            {
                CallbackParameterChecker.LogJalnetiaSdkError(string.Format("{0} returns {1}", callbackName, result.Error));
                return false;
            }

            return true;
        }

        #endregion

        #region Updating the handlers

        /// <summary>
        /// Attaches the selected device (null detaches it), its SIM, network, connection,
        /// profiles, phonebook, SMS, USSD and AT objects, and reads their state.
        /// </summary>
        private void UpdateCurrentDevice(IJalnetiaGsmDevice device)
        {
            // updateLock is taken here and again in ReadAll. Monitor locks are re-entrant, so the
            // same thread passes both.
            lock (this.updateLock)
            {
                JalnetiaGsmDeviceWrapper.AttachedGsmDevice = device;
                // The change is reported while the lock is held, but InfoChanged itself is raised
                // asynchronously.
                this.UpdateAll(device != null);
            }
        }

        /// <summary>
        /// Reads the device, attaches the objects it holds now and reads their state; every change
        /// found is reported with one InfoChanged.
        /// </summary>
        private void UpdateAll(bool mustExist)
        {
            this.ReportChange(this.ReadAll(mustExist));
        }

        private L1MobileDeviceAccessChange ReadAll(bool mustExist)
        {
            lock (this.updateLock)
            {
                // One tick count stamps every handler update of this pass.
                long ticks = TickProvider.GetTickCount();
                // The device is read first because every object attached below comes from its
                // Information.
                L1MobileDeviceAccessChange change = this.deviceHandler.UpdateDeviceInfo(mustExist, ticks);

                MobileDeviceInfo information = this.deviceHandler.Information;
                // The connection hangs off the network, so both are null when the device has no
                // network.
                IJalnetiaNetwork network = (information == null) ? null : information.Network;

                JalnetiaSimWrapper.AttachedSim = (information == null) ? null : information.Sim;
                JalnetiaNetworkWrapper.AttachedNetwork = network;
                JalnetiaConnectionWrapper.AttachedConnection = (network == null) ? null : network.Connection;
                JalnetiaProfilesWrapper.AttachedProfiles = (information == null) ? null : information.Profiles;
                JalnetiaPhonebookWrapper.AttachedPhonebook = (information == null) ? null : information.Phonebook;
                // Attaching a new SMS handler raises OnAttachedHandler synchronously, so its
                // listeners run while updateLock is held.
                JalnetiaSmsHandlerWrapper.AttachedSmsHandler = (information == null) ? null : information.SmsHandler;
                UssdCommandsOnJalnetia.GetObject(this.delegateHandler).SetCurrentUssdCommands((information == null) ? null : information.UssdPassThrough);
                AtCommandsOnJalnetia.GetObject(this.delegateHandler).SetCurrentAtCommands((information == null) ? null : information.AtPassThrough);

                // These handlers get false whatever mustExist is. The flags are ORed, so a pass
                // that changes both the device and the SIM reports both bits in one value.
                change |= this.simHandler.UpdateSimInfo(false, ticks);
                change |= this.networkHandler.UpdateNetworkInfo(false, ticks);
                change |= this.connectionHandler.UpdateConnectionInfo(false, ticks);
                change |= this.profileHandler.UpdateProfileInfo(false, ticks);

                return change;
            }
        }

        private void ReportChange(L1MobileDeviceAccessChange change)
        {
            // No bits set means nothing changed, so no event is raised.
            if (change == 0)
            {
                return;
            }

            this.logger.Log(TraceLevel.Verbose, "MobileDeviceAccess.InfoChanged: {0}", change);
            this.delegateHandler.AsyncInvoke(this.InfoChanged, change);
        }

        #endregion

        #region SDK handler callbacks

        /// <summary>
        /// Attaches the current device whenever the SDK handler has another one, then passes the
        /// change on.
        /// </summary>
        private void SdkHandler_Changed(SdkHandlerChange change)
        {
            try
            {
                // Reference comparison: the device is attached again only when the SDK handler now
                // holds another object, including a switch to or from null.
                IJalnetiaGsmDevice current = this.sdkHandler.CurrentDevice;
                if (current != JalnetiaGsmDeviceWrapper.AttachedGsmDevice)
                {
                    this.UpdateCurrentDevice(current);
                }

                // The flags are cast bit for bit to L1SdkHandlerChange.
                this.delegateHandler.AsyncInvoke(this.SdkChanged, (L1SdkHandlerChange)change);

                // Only Started and NotStarted end a start or a stop; any other status raises no
                // finish event. The first flag of SdkStoppingFinished is true here and false on an
                // unsolicited stop.
                if ((change & SdkHandlerChange.SdkStatusChanged) != 0)
                {
                    SdkHandlerStatus status = this.sdkHandler.Status;
                    if (status == SdkHandlerStatus.Started)
                    {
                        this.delegateHandler.AsyncInvoke(this.SdkStartingFinished, true);
                    }
                    else if (status == SdkHandlerStatus.NotStarted)
                    {
                        this.delegateHandler.AsyncInvoke(this.SdkStoppingFinished, true, true, false);
                    }
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// The SDK stopped by itself; the flag tells whether the system is being suspended.
        /// </summary>
        private void SdkHandler_UnsolicitedOnStop(JalnetiaError error)
        {
            try
            {
                // The device objects are detached before listeners hear of the stop, so what they
                // read is already empty.
                this.UpdateCurrentDevice(null);
                // SystemSuspended is the only error reported as true.
                this.delegateHandler.AsyncInvoke(this.UnsolicitedOnStop, error == JalnetiaError.SystemSuspended);
                this.delegateHandler.AsyncInvoke(this.SdkStoppingFinished, false, true, error == JalnetiaError.SystemSuspended);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #region Device callbacks

        private void Device_OnConnect(IJalnetiaRequestResult result)
        {
            try
            {
                // Failure raises MobileFunctionFailed and ConnectingFailed with the error's enum
                // name. Success has no event of its own and shows only through InfoChanged.
                if (!this.ResultCallback("IJalnetiaDevice.OnConnect", result))
                {
                    this.delegateHandler.AsyncInvoke(this.MobileFunctionFailed, L1MobileFunctionType.Connect);
                    this.delegateHandler.AsyncInvoke(this.ConnectingFailed, result.Error.ToString());
                }

                // This runs after a failure too, so the state read back always follows the
                // request.
                this.UpdateAll(true);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        private void Device_OnDisconnect(IJalnetiaRequestResult result)
        {
            try
            {
                // Unlike Connect, a failure raises no MobileFunctionFailed; the success flag
                // travels in DisconnectingFinished instead.
                bool success = this.ResultCallback("IJalnetiaDevice.OnDisconnect", result);
                this.UpdateAll(true);

                // The request id is the one Disconnect handed out; a disconnect that was not
                // requested here is reported with request id 0.
                CallState state = result.State as CallState;
                long requestId = (state == null) ? 0 : state.RequestId;

                this.delegateHandler.AsyncInvoke(this.DisconnectingFinished, success, requestId);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        private void Device_OnNetwork(IJalnetiaNetwork network)
        {
            // The payload is ignored: UpdateAll reads the device again and attaches its current
            // network, so the new one is picked up there.
            this.UpdateFromCallback("OnNetwork");
        }

        private void Device_OnNetworkRegistrationStatus(JalnetiaNetworkRegistrationStatus status)
        {
            this.UpdateFromCallback("OnNetworkRegistrationStatus");
        }

        private void Device_OnPhonebook(IJalnetiaPhonebook phonebook)
        {
            this.UpdateFromCallback("OnPhonebook");
        }

        private void Device_OnSim(IJalnetiaSim sim)
        {
            this.UpdateFromCallback("OnSim");
        }

        private void Device_OnStatusChange(JalnetiaDeviceStatus status)
        {
            this.UpdateFromCallback("OnStatusChange");
        }

        private void Device_OnQueryAvailableNetworks(IList<IJalnetiaNetworkDescription> networks, IJalnetiaRequestResult result)
        {
            try
            {
                // The list is stored only on success and when it is not null. The finish event
                // follows either way and carries no flag, so listeners read the result through
                // GetAvailableNetworks.
                if (this.ResultCallback("IJalnetiaDevice.OnQueryAvailableNetworks", result) && (networks != null))
                {
                    this.networkHandler.UpdateAvailableNetworks(networks, TickProvider.GetTickCount());
                }

                this.delegateHandler.AsyncInvoke(this.QueryingAvailableNetworksFinished);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        private void Device_OnSelectedRadioAccessPreference(JalnetiaRadioAccessPreference ratPreference, IJalnetiaRequestResult result)
        {
            try
            {
                // The success flag is ignored. The finish event carries the preference the SDK
                // returned, converted to PreferredWanConnection, even after an error.
                this.ResultCallback("IJalnetiaGsmDevice.OnSelectedRadioAccessPreference", result);
                this.UpdateAll(true);
                this.delegateHandler.AsyncInvoke(this.SelectingRatPreferenceFinished, SdkConvert.ToConnection(ratPreference));
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        private void Device_OnOperatorSelection(IJalnetiaRequestResult result)
        {
            try
            {
                bool success = this.ResultCallback("IJalnetiaGsmDevice.OnOperatorSelection", result);
                this.UpdateAll(true);
                this.delegateHandler.AsyncInvoke(this.SelectingOperatorFinished, success);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        private void Device_OnSetSoftwareEnabled(IJalnetiaRequestResult result)
        {
            try
            {
                bool success = this.ResultCallback("IJalnetiaDevice.OnSetSoftwareEnabled", result);
                if (!success)
                {
                    this.delegateHandler.AsyncInvoke(this.MobileFunctionFailed, L1MobileFunctionType.SetSoftwareEnabled);
                }

                // Here the finish event comes before the re-read, while the other callbacks update
                // first.
                this.delegateHandler.AsyncInvoke(this.SoftwareEnablingOrDisablingDeviceFinished, success);

                this.UpdateAll(true);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #region SIM callbacks

        private void Sim_OnChangePin(IJalnetiaRequestResult result)
        {
            this.SimResult("IJalnetiaSim.OnChangePin", result, this.ChangingPinFinished);
        }

        private void Sim_OnEnterPin(IJalnetiaRequestResult result)
        {
            this.SimResult("IJalnetiaSim.OnEnterPin", result, this.EnteringPinFinished);
        }

        private void Sim_OnEnterPuk(IJalnetiaRequestResult result)
        {
            this.SimResult("IJalnetiaSim.OnEnterPuk", result, this.EnteringPukFinished);
        }

        private void Sim_OnIsPinRequestedChange(IJalnetiaRequestResult result)
        {
            this.SimResult("IJalnetiaSim.OnIsPinRequestedChange", result, this.TogglingPinRequestFinished);
        }

        private void Sim_OnAttemptsRemaining(int attempts)
        {
            this.UpdateFromCallback("OnAttemptsRemaining");
        }

        private void Sim_OnStatus(JalnetiaSimStatus status)
        {
            this.UpdateFromCallback("OnSimStatus");
        }

        /// <summary>
        /// Reads the SIM again and reports the outcome of a PIN request.
        /// </summary>
        private void SimResult(string callbackName, IJalnetiaRequestResult result, Action<bool> finished)
        {
            try
            {
                // If ResultCallback or UpdateAll throws, the finish event is skipped and the
                // exception is only logged.
                bool success = this.ResultCallback(callbackName, result);
                this.UpdateAll(true);
                this.delegateHandler.AsyncInvoke(finished, success);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #region Network, connection and profile callbacks

        private void Network_OnNetRegistrationDataChanged(IJalnetiaNetRegistrationData registrationData)
        {
            this.UpdateFromCallback("OnNetRegistrationDataChanged");
        }

        private void Network_OnRadioAccessTechnologyChanged(JalnetiaRadioAccessTechnology radioAccessTechnology)
        {
            this.UpdateFromCallback("OnRadioAccessTechnologyChanged");
        }

        private void Network_OnRoamingChanged(bool roaming)
        {
            this.UpdateFromCallback("OnRoamingChanged");
        }

        private void Network_OnSignalStrength(int signalStrength)
        {
            this.UpdateFromCallback("OnSignalStrength");
        }

        private void Connection_OnDataTransferred(ulong uploaded, ulong downloaded, long ticks)
        {
            // The byte counts and ticks are ignored; only the re-read matters.
            this.UpdateFromCallback("OnDataTransferred");
        }

        private void Connection_OnStateChange(JalnetiaConnectionState state, long ticks)
        {
            this.UpdateFromCallback("OnConnectionStateChange");
        }

        private void Profiles_OnAvailable(IList<IJalnetiaProfile> profiles, long ticks)
        {
            this.UpdateFromCallback("OnAvailableProfiles");
            // Raised after the re-read. UpdateFromCallback swallows its exceptions, so this event
            // follows even when reading failed.
            this.delegateHandler.AsyncInvoke(this.AvailableProfilesChanged);
        }

        private void Profiles_OnCurrent(IJalnetiaProfile profile, long ticks)
        {
            this.UpdateFromCallback("OnCurrentProfile");
            this.delegateHandler.AsyncInvoke(this.CurrentProfileChanged);
        }

        /// <summary>
        /// A value of the attached objects changed: read them all again.
        /// </summary>
        private void UpdateFromCallback(string callbackName)
        {
            try
            {
                this.logger.Log(TraceLevel.Verbose, "MobileDeviceAccess.{0}", callbackName);
                // UpdateAll(true) also attaches the objects the device holds now, so a new SIM or
                // network reported by the device is wired in here.
                this.UpdateAll(true);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion
    }
}
