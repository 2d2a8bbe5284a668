/*
 * Mediates between the SDK core and the single JalnetiaLocation wrapper that clients hold.
 * SetObject creates, refreshes or drops the wrapper as Location data arrives, and GetObject hands
 * it out. Client calls are accepted only from the wrapper currently held. They are then logged,
 * argument-checked and passed with their event delegate to ParentFunctions.PerformThreadOperation.
 * Trigger methods work the other way, building callback values from the stored Location and
 * forwarding them to the wrapper. SetObject must supply data before any call or trigger succeeds.
 */
namespace CommonObjects.Level1
{
    using System;

    using Galrotro.Jalnetia.Contracts;
    using CommonObjects.Level0;

    internal class LocationParent
    {
        private const string ModuleName = @"JalnetiaLocation";

        /// <summary>
        /// Passed into every wrapper that SetObject creates.
        /// </summary>
        private readonly SdkHandling parent;

        /// <summary>
        /// Held whenever jalnetiaLocation or location is read or written, so the wrapper and its
        /// data change together.
        /// </summary>
        private readonly object informationLock;

        private JalnetiaLocation jalnetiaLocation;

        private Location location;

        /// <summary>
        /// The delegate subscribed at the time of the call is read and handed to
        /// PerformThreadOperation along with the request's arguments.
        /// </summary>
        internal event SdkAction<double, object> SetUpdateDifferenceCalled;

        internal event Action<object> StartCalled;

        internal event Action<object> StopCalled;

        internal void SetUpdateDifference(JalnetiaLocation child, double updateDifference, object state)
        {
            FunctionWithUpdateDifferenceAndState(child, updateDifference, state, @"SetUpdateDifference", FunctionType.LocationSetUpdateDifference, this.SetUpdateDifferenceCalled);
        }

        internal void Start(JalnetiaLocation child, object state)
        {
            FunctionWithState(child, state, @"Start", FunctionType.LocationStart, this.StartCalled);
        }

        internal void Stop(JalnetiaLocation child, object state)
        {
            FunctionWithState(child, state, @"Stop", FunctionType.LocationStop, this.StopCalled);
        }

        internal void TriggerOnPositionChange()
        {
            TriggerCallbackWithPositionAndTicks(@"OnPositionChange", CallbackType.LocationOnPositionChange);
        }

        internal void TriggerOnSetUpdateDifference(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, @"OnSetUpdateDifference", CallbackType.LocationOnSetUpdateDifference);
        }

        internal void TriggerOnStart(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, @"OnStart", CallbackType.LocationOnStart);
        }

        internal void TriggerOnStop(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, @"OnStop", CallbackType.LocationOnStop);
        }

        internal void TriggerOnStateChange()
        {
            TriggerCallbackWithState(@"OnStateChange", CallbackType.LocationOnStateChange);
        }

        /// <summary>
        /// Calling SetObject(a) creates wrapper W, and SetObject(b) then refreshes W in place, so
        /// the object clients hold stays valid. SetObject(null) discards W, after which calls made
        /// through W are logged as invalid.
        /// </summary>
        internal void SetObject(Location location)
        {
            lock (this.informationLock)
            {
                this.location = location;

                // No wrapper with data creates one, a wrapper with null drops it, and a wrapper
                // with data is updated. No wrapper with null leaves everything unchanged.
                if (!IsCorrectJalnetiaObject() && (null != this.location))
                {
                    this.jalnetiaLocation = new JalnetiaLocation(this.parent, this.location);
                }
                else if (IsCorrectJalnetiaObject() && (null == this.location))
                {
                    this.jalnetiaLocation = null;
                }
                else
                {
                    if (null != this.location)
                    {
                        this.jalnetiaLocation.Update(this.location);
                    }
                }
            }
        }

        internal JalnetiaLocation GetObject()
        {
            lock (this.informationLock)
            {
                return this.jalnetiaLocation;
            }
        }

        private bool IsCorrectJalnetiaObject()
        {
            return null != this.jalnetiaLocation;
        }

        private bool IsCorrectJalnetiaObjectAndInfoExists()
        {
            return IsCorrectJalnetiaObject() && (null != this.location);
        }

        /// <summary>
        /// A null child fails, as does a stale wrapper a client kept after SetObject(null) or one
        /// from another parent. Only the wrapper currently held passes.
        /// </summary>
        private bool IsCorrectChild(JalnetiaLocation child)
        {
            if (null == child || !IsCorrectJalnetiaObject())
            {
                return false;
            }

            return this.jalnetiaLocation == child;
        }

        private void FunctionWithUpdateDifferenceAndState(JalnetiaLocation child, double updateDifference, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (this.informationLock)
            {
                // The lock covers only this identity check. Logging, argument checks and dispatch
                // run after it is released, so they don't block SetObject or triggers.
                if (!IsCorrectChild(child))
                {
                    // A call from the wrong object is logged and ignored without an exception.
                    // Because this runs before the argument checks, a stale child passing null
                    // state does not throw.
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            ParentFunctions.LogParameters(ModuleName, functionName, @"updateDifference={0}; state={1}", updateDifference, SdkConvert.StateToString(state));

            // These throw to the caller, so a bad argument from the right wrapper surfaces as an
            // exception and nothing is dispatched.
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckUpdateDifference(updateDifference);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, updateDifference, state);
        }

        private void FunctionWithState(JalnetiaLocation child, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (this.informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            ParentFunctions.LogParameters(ModuleName, functionName, @"state={0}", SdkConvert.StateToString(state));

            FunctionParameterChecker.CheckState(state);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, state);
        }

        private void TriggerCallbackWithResult(object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            // The result is built and validated before taking the lock, and an invalid one is
            // dropped here without logging.
            JalnetiaRequestResult jalnetiaRequestResult = new JalnetiaRequestResult(state, error);

            if (!CallbackParameterChecker.IsCorrectRequestResult(jalnetiaRequestResult))
            {
                return;
            }

            ParentFunctions.LogParameters(ModuleName, functionName, @"result={0}", SdkConvert.ToString(jalnetiaRequestResult));

            lock (this.informationLock)
            {
                // Result callbacks need only the wrapper, not stored Location data, unlike the
                // position and state callbacks.
                if (!IsCorrectJalnetiaObject())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // Each public trigger above passes its own matching type, so any other value only
                // gets logged.
                switch (callbackType)
                {
                    case CallbackType.LocationOnSetUpdateDifference:
                        this.jalnetiaLocation.TriggerOnSetUpdateDifference(jalnetiaRequestResult);
                        break;
                    case CallbackType.LocationOnStart:
                        this.jalnetiaLocation.TriggerOnStart(jalnetiaRequestResult);
                        break;
                    case CallbackType.LocationOnStop:
                        this.jalnetiaLocation.TriggerOnStop(jalnetiaRequestResult);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        private void TriggerCallbackWithPositionAndTicks(string functionName, CallbackType callbackType)
        {
            // Ticks are read before waiting on the lock, so the timestamp reflects when the
            // trigger was raised.
            long ticks = TickProvider.GetTickCount();

            lock (this.informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // The stored Location is used as the Position, so the value reported is whatever
                // the last SetObject supplied.
                Position position = this.location;

                if (!CallbackParameterChecker.IsCorrectPosition(position) || !CallbackParameterChecker.AreCorrectTicks(ticks))
                {
                    return;
                }

                ParentFunctions.LogParameters(ModuleName, functionName, @"position={0}; ticks={1}", SdkConvert.ToString(position), ticks);

                switch (callbackType)
                {
                    case CallbackType.LocationOnPositionChange:
                        this.jalnetiaLocation.TriggerOnPositionChange(position, ticks);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        private void TriggerCallbackWithState(string functionName, CallbackType callbackType)
        {
            lock (this.informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // The state comes from the last stored Location rather than an argument, so fresh
                // data must reach SetObject before this trigger is raised.
                JalnetiaGpsState state = this.location.State;

                if (!CallbackParameterChecker.IsCorrectState(state))
                {
                    return;
                }

                ParentFunctions.LogParameters(ModuleName, functionName, @"state={0}", state);

                switch (callbackType)
                {
                    case CallbackType.LocationOnStateChange:
                        this.jalnetiaLocation.TriggerOnStateChange(state);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        /// <summary>
        /// Both references start null, so every call and trigger is logged as invalid until the
        /// first SetObject with data creates the wrapper.
        /// </summary>
        internal LocationParent(SdkHandling parent)
        {
            if (null == parent)
            {
                throw new ArgumentNullException(@"parent");
            }

            this.parent = parent;

            informationLock = new object();
            this.jalnetiaLocation = null;
            this.location = null;
        }
    }
}
