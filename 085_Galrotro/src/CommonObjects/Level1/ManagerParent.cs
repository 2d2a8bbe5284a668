/*
 * Sits between one JalnetiaManager and the rest of the SDK, in both directions. Requests such as
 * Start, Stop or SelectDevice arrive with the calling manager, which must be the one built in the
 * constructor. They are logged, checked and handed to ParentFunctions.PerformThreadOperation
 * together with the current handler of the matching ...Called event, so subscribers run on a new
 * background thread. Results come in through the Trigger methods: each is wrapped into a
 * JalnetiaRequestResult, checked with CallbackParameterChecker, logged and passed to the matching
 * Trigger method of that manager. The seven event fields are the only mutable state, and
 * compare-and-swap loops change them, so no lock is taken.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using CommonObjects.Level0;

using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
    /// <summary>
    /// Routes calls from the single JalnetiaManager it creates: requests are checked, logged and run on
    /// a background thread, and result callbacks are checked, logged and passed back to that same
    /// manager.
    /// </summary>
    internal class ManagerParent
    {
        /// <summary>
        /// Prefix of every log line written here, so a Start request logs as
        /// "JalnetiaManager.Start: state=..." through the "{0}.{1}: {2}" format in ParentFunctions.
        /// </summary>
        private const string ModuleName = "JalnetiaManager";

        /// <summary>
        /// Read only by the constructor, which hands it to the manager; no other member uses it.
        /// </summary>
        private readonly SdkHandling parent;
        /// <summary>
        /// Built once in the constructor and never replaced, so it is non-null for the life of this
        /// object. It is both the only child that requests accept and the only target of callbacks.
        /// </summary>
        private readonly JalnetiaManager jalnetiaManager;

        /// <summary>
        /// Backing fields of the events below. Each is null until a handler is added, and the
        /// request methods read it directly to get the delegate that the background thread invokes.
        /// </summary>
        private Action<object> eventGetDeviceDescriptionsCalled;
        private Action<object> eventPauseCalled;
        private Action<object> eventResumeCalled;
        /// <summary>
        /// Handlers of this type are invoked with two arguments, deviceInstanceId first and state
        /// second, in the order of the array built in FunctionWithDeviceInstanceIdAndState.
        /// </summary>
        private SdkAction<String, object> eventSelectDeviceCalled;
        private Action<object> eventStartCalled;
        private SdkAction<String, object> eventStartWithIdCalled;
        private Action<object> eventStopCalled;

        /// <summary>
        /// The custom accessors make add and remove atomic without a lock, so subscribers on
        /// several threads cannot lose each other's handlers.
        /// </summary>
        internal event Action<object> GetDeviceDescriptionsCalled
        {
            add
            {
                // Takes a snapshot of the current list. Delegates are immutable, so Combine builds
                // a new list and never alters one that a background thread may be invoking.
                Action<object> handler = eventGetDeviceDescriptionsCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Combine(assumption, value);
                    // Installs the new list only if the field still holds the snapshot.
                    // CompareExchange returns the value it found, so if another thread changed the
                    // field in the meantime, the loop retries with that newer value. Example: two
                    // threads both read A; one installs A+B, the other's exchange fails, it gets
                    // A+B back and then installs A+B+C.
                    handler = Interlocked.CompareExchange(ref eventGetDeviceDescriptionsCalled, combination, assumption);
                }
                while (handler != assumption);
            }
            remove
            {
                Action<object> handler = eventGetDeviceDescriptionsCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    // Delegate.Remove drops the last matching occurrence and yields null once the
                    // list is empty. Removing a handler that was never added leaves the list as it
                    // is, and the exchange still succeeds.
                    Action<object> combination = (Action<object>)Delegate.Remove(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventGetDeviceDescriptionsCalled, combination, assumption);
                }
                while (handler != assumption);
            }
        }

        /// <summary>
        /// Same lock-free pattern; its handlers run for Pause requests with the caller's state as
        /// the only argument.
        /// </summary>
        internal event Action<object> PauseCalled
        {
            add
            {
                Action<object> handler = eventPauseCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Combine(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventPauseCalled, combination, assumption);
                }
                while (handler != assumption);
            }
            remove
            {
                Action<object> handler = eventPauseCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Remove(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventPauseCalled, combination, assumption);
                }
                while (handler != assumption);
            }
        }
        /// <summary>
        /// Same pattern; its handlers run for Resume requests.
        /// </summary>
        internal event Action<object> ResumeCalled
        {
            add
            {
                Action<object> handler = eventResumeCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Combine(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventResumeCalled, combination, assumption);
                }
                while (handler != assumption);
            }
            remove
            {
                Action<object> handler = eventResumeCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Remove(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventResumeCalled, combination, assumption);
                }
                while (handler != assumption);
            }
        }
        /// <summary>
        /// Handlers receive the device instance id first and the caller's state second.
        /// </summary>
        internal event SdkAction<String, object> SelectDeviceCalled
        {
            add
            {
                SdkAction<String, object> handler = eventSelectDeviceCalled;
                SdkAction<String, object> assumption;
                do
                {
                    assumption = handler;
                    SdkAction<String, object> combination = (SdkAction<String, object>)Delegate.Combine(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventSelectDeviceCalled, combination, assumption);
                }
                while (handler != assumption);
            }
            remove
            {
                SdkAction<String, object> handler = eventSelectDeviceCalled;
                SdkAction<String, object> assumption;
                do
                {
                    assumption = handler;
                    SdkAction<String, object> combination = (SdkAction<String, object>)Delegate.Remove(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventSelectDeviceCalled, combination, assumption);
                }
                while (handler != assumption);
            }
        }
        /// <summary>
        /// Runs only for Start without a device id; the overload that takes an id uses
        /// StartWithIdCalled instead.
        /// </summary>
        internal event Action<object> StartCalled
        {
            add
            {
                Action<object> handler = eventStartCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Combine(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventStartCalled, combination, assumption);
                }
                while (handler != assumption);
            }
            remove
            {
                Action<object> handler = eventStartCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Remove(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventStartCalled, combination, assumption);
                }
                while (handler != assumption);
            }
        }
        internal event SdkAction<String, object> StartWithIdCalled
        {
            add
            {
                SdkAction<String, object> handler = eventStartWithIdCalled;
                SdkAction<String, object> assumption;
                do
                {
                    assumption = handler;
                    SdkAction<String, object> combination = (SdkAction<String, object>)Delegate.Combine(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventStartWithIdCalled, combination, assumption);
                }
                while (handler != assumption);
            }
            remove
            {
                SdkAction<String, object> handler = eventStartWithIdCalled;
                SdkAction<String, object> assumption;
                do
                {
                    assumption = handler;
                    SdkAction<String, object> combination = (SdkAction<String, object>)Delegate.Remove(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventStartWithIdCalled, combination, assumption);
                }
                while (handler != assumption);
            }
        }
        internal event Action<object> StopCalled
        {
            add
            {
                Action<object> handler = eventStopCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Combine(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventStopCalled, combination, assumption);
                }
                while (handler != assumption);
            }
            remove
            {
                Action<object> handler = eventStopCalled;
                Action<object> assumption;
                do
                {
                    assumption = handler;
                    Action<object> combination = (Action<object>)Delegate.Remove(assumption, value);
                    handler = Interlocked.CompareExchange(ref eventStopCalled, combination, assumption);
                }
                while (handler != assumption);
            }
        }

        /// <summary>
        /// Starts without a device id, so only StartCalled handlers run, never those of
        /// StartWithIdCalled.
        /// </summary>
        internal void Start(JalnetiaManager child, Object state)
        {
            // The event field is read here, at call time. Handlers added after this line do not
            // run for this request. If no handler is registered, a thread is still started, and it
            // logs that its delegate is null.
            FunctionWithState(child, state, "Start", FunctionType.ManagerStart, eventStartCalled);
        }

        /// <summary>
        /// Overload with a device instance id; it goes to StartWithIdCalled handlers under
        /// FunctionType.ManagerStartWithId.
        /// </summary>
        internal void Start(JalnetiaManager child, String deviceInstanceId, Object state)
        {
            FunctionWithDeviceInstanceIdAndState(child, deviceInstanceId, state, "Start", FunctionType.ManagerStartWithId, eventStartWithIdCalled);
        }

        internal void Stop(JalnetiaManager child, Object state)
        {
            FunctionWithState(child, state, "Stop", FunctionType.ManagerStop, eventStopCalled);
        }

        internal void Pause(JalnetiaManager child, Object state)
        {
            FunctionWithState(child, state, "Pause", FunctionType.ManagerPause, eventPauseCalled);
        }

        internal void Resume(JalnetiaManager child, Object state)
        {
            FunctionWithState(child, state, "Resume", FunctionType.ManagerResume, eventResumeCalled);
        }

        /// <summary>
        /// The device instance id passes through unchanged; CheckDeviceInstanceId runs after
        /// CheckState.
        /// </summary>
        internal void SelectDevice(JalnetiaManager child, String deviceInstanceId, Object state)
        {
            FunctionWithDeviceInstanceIdAndState(child, deviceInstanceId, state, "SelectDevice", FunctionType.ManagerSelectDevice, eventSelectDeviceCalled);
        }

        internal void GetDeviceDescriptions(JalnetiaManager child, Object state)
        {
            FunctionWithState(child, state, "GetDeviceDescriptions", FunctionType.ManagerGetDeviceDescriptions, eventGetDeviceDescriptionsCalled);
        }

        /// <summary>
        /// Result path for SelectDevice. It reaches the manager's TriggerOnDeviceSelected only if
        /// both the device and the result pass their checks.
        /// </summary>
        internal void TriggerOnDeviceSelected(JalnetiaGsmDevice device, Object state, JalnetiaError error)
        {
            TriggerCallbackWithDeviceAndResult(device, state, error, "OnDeviceSelected", CallbackType.ManagerOnDeviceSelected);
        }

        /// <summary>
        /// GetDeviceDescriptions and Start both report a device list, so they share the
        /// list-converting path and differ only in callback type.
        /// </summary>
        internal void TriggerOnGetDeviceDescriptions(IEnumerable<DeviceDescription> deviceInfoList, Object state, JalnetiaError error)
        {
            TriggerCallbackWithDeviceListAndResult(deviceInfoList, state, error, "OnGetDeviceDescriptions", CallbackType.ManagerOnGetDeviceDescriptions);
        }

        /// <summary>
        /// Pause and Stop carry nothing beyond state and error, so they use the result-only path.
        /// </summary>
        internal void TriggerOnPause(Object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, "OnPause", CallbackType.ManagerOnPause);
        }

        /// <summary>
        /// Resume reports a device, like SelectDevice, and shares its checks.
        /// </summary>
        internal void TriggerOnResume(JalnetiaGsmDevice device, Object state, JalnetiaError error)
        {
            TriggerCallbackWithDeviceAndResult(device, state, error, "OnResume", CallbackType.ManagerOnResume);
        }

        internal void TriggerOnStart(IEnumerable<DeviceDescription> deviceInfoList, Object state, JalnetiaError error)
        {
            TriggerCallbackWithDeviceListAndResult(deviceInfoList, state, error, "OnStart", CallbackType.ManagerOnStart);
        }

        internal void TriggerOnStop(Object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, "OnStop", CallbackType.ManagerOnStop);
        }

        /// <summary>
        /// Returns the manager built in the constructor, typed as the interface; it is never null.
        /// </summary>
        internal IJalnetiaManager GetObject()
        {
            return jalnetiaManager;
        }

        /// <summary>
        /// Only the manager created by this instance passes; a null or any other manager fails.
        /// </summary>
        private bool IsCorrectChild(JalnetiaManager child)
        {
            if (child == null || jalnetiaManager == null)
            {
                return false;
            }

            return (jalnetiaManager == child);
        }

        /// <summary>
        /// Shared path for requests whose handlers take only state. It rejects a wrong child, logs
        /// the parameters, checks state and then starts the thread, so the parameters are logged
        /// before the check runs.
        /// </summary>
        private void FunctionWithState(JalnetiaManager child, Object state, String functionName, FunctionType functionType, Delegate threadFunction)
        {
            // A wrong child is logged as invalid, and the request is dropped before anything is
            // logged, checked or started.
            if (!IsCorrectChild(child))
            {
                ParentFunctions.LogInvalidObject(ModuleName, functionName);
                return;
            }

            String stateString = SdkConvert.StateToString(state);
            ParentFunctions.LogParameters(ModuleName, functionName, "state={0}", stateString);

            FunctionParameterChecker.CheckState(state);

            // state goes into a one-element array. Since that is already an Object[], it becomes
            // the params array as it is, and DynamicInvoke passes its single item to the
            // Action<object> handler.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, new Object[] { state });
        }

        /// <summary>
        /// Same steps as FunctionWithState, for handlers that take a device instance id and state.
        /// </summary>
        private void FunctionWithDeviceInstanceIdAndState(JalnetiaManager child, String deviceInstanceId, Object state, String functionName, FunctionType functionType, Delegate threadFunction)
        {
            if (!IsCorrectChild(child))
            {
                ParentFunctions.LogInvalidObject(ModuleName, functionName);
                return;
            }

            String stateString = SdkConvert.StateToString(state);
            ParentFunctions.LogParameters(ModuleName, functionName, "deviceInstanceId={0}; state={1}", deviceInstanceId, stateString);

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckDeviceInstanceId(deviceInstanceId);

            // The array order must match the handler signature: deviceInstanceId at index 0, state
            // at index 1.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, new Object[] { deviceInstanceId, state });
        }

        private void TriggerCallbackWithResult(Object state, JalnetiaError error, String functionName, CallbackType callbackType)
        {
            // State and error are wrapped first, so one checker validates them together, and the
            // same object is logged and forwarded.
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);

            bool isCorrect = CallbackParameterChecker.IsCorrectRequestResult(result);

            if (!isCorrect)
            {
                // A rejected result is dropped here: nothing is logged by this method, and the
                // manager is not notified.
                return;
            }

            String resultString = SdkConvert.ToString(result);
            ParentFunctions.LogParameters(ModuleName, functionName, "result={0}", resultString);

            // Only ManagerOnPause and ManagerOnStop are valid on this path. Any other type is
            // logged as unknown, and no manager callback fires.
            switch (callbackType)
            {
                case CallbackType.ManagerOnPause:
                    jalnetiaManager.TriggerOnPause(result);
                    break;
                case CallbackType.ManagerOnStop:
                    jalnetiaManager.TriggerOnStop(result);
                    break;
                default:
                    ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                    break;
            }
        }

        private void TriggerCallbackWithDeviceAndResult(JalnetiaGsmDevice device, Object state, JalnetiaError error, String functionName, CallbackType callbackType)
        {
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);

            // The device is checked before the result; && skips the result check when the device
            // fails.
            bool isCorrect = CallbackParameterChecker.IsCorrectDevice(device) && CallbackParameterChecker.IsCorrectRequestResult(result);

            if (!isCorrect)
            {
                return;
            }

            String deviceString = SdkConvert.ToString(device);
            String resultString = SdkConvert.ToString(result);
            ParentFunctions.LogParameters(ModuleName, functionName, "device={0}; result={1}", deviceString, resultString);

            // Only ManagerOnDeviceSelected and ManagerOnResume reach the manager; the public
            // wrappers always pass one of them.
            switch (callbackType)
            {
                case CallbackType.ManagerOnDeviceSelected:
                    jalnetiaManager.TriggerOnDeviceSelected(device, result);
                    break;
                case CallbackType.ManagerOnResume:
                    jalnetiaManager.TriggerOnResume(device, result);
                    break;
                default:
                    ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                    break;
            }
        }

        private void TriggerCallbackWithDeviceListAndResult(IEnumerable<DeviceDescription> deviceList, Object state, JalnetiaError error, String functionName, CallbackType callbackType)
        {
            // Copies the descriptions into a list of the interface type that the checker, the
            // logger and the manager receive. deviceList must not be null, because foreach over
            // null throws NullReferenceException before any check runs.
            List<IJalnetiaDeviceDescription> convertedDeviceList = new List<IJalnetiaDeviceDescription>();

            foreach (DeviceDescription deviceInfo in deviceList)
            {
                convertedDeviceList.Add(deviceInfo);
            }

            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);

            // The list is checked before the result, and the result check is skipped if the list
            // fails.
            bool isCorrect = CallbackParameterChecker.IsCorrectDeviceDescriptionList(convertedDeviceList) && CallbackParameterChecker.IsCorrectRequestResult(result);

            if (!isCorrect)
            {
                return;
            }

            String deviceListString = SdkConvert.ToString(convertedDeviceList);
            String resultString = SdkConvert.ToString(result);
            ParentFunctions.LogParameters(ModuleName, functionName, "deviceInfoList={0}; result={1}", deviceListString, resultString);

            switch (callbackType)
            {
                case CallbackType.ManagerOnGetDeviceDescriptions:
                    // The same converted list is passed on, so the manager receives exactly what
                    // was checked and logged.
                    jalnetiaManager.TriggerOnGetDeviceDescriptions(convertedDeviceList, result);
                    break;
                case CallbackType.ManagerOnStart:
                    jalnetiaManager.TriggerOnStart(convertedDeviceList, result);
                    break;
                default:
                    ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                    break;
            }
        }

        /// <summary>
        /// A null parent throws ArgumentNullException before any manager is created.
        /// </summary>
        internal ManagerParent(SdkHandling parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;
            this.jalnetiaManager = new JalnetiaManager(this.parent);
        }
    }
}
