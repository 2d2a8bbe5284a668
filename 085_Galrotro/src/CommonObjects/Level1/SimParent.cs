/*
 * Routes SIM PIN and PUK requests and their result callbacks between a JalnetiaSim wrapper and the
 * SDK layer, keeping one current wrapper built around the latest Sim data. SetObject receives new
 * Sim data and creates, updates or drops the wrapper, and GetObject hands that wrapper out. The
 * four request methods accept calls only from the wrapper held now. They log masked arguments,
 * check the arguments, then pass them with the matching event to
 * ParentFunctions.PerformThreadOperation. The Trigger methods go the other way: they build or read
 * a value, validate it and forward it to the current wrapper, while informationLock guards the sim
 * and jalnetiaSim fields both directions share.
 */
using System;
using System.Diagnostics;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
    internal class SimParent
    {
        /// <summary>
        /// Module tag passed with every log call from this class.
        /// </summary>
        private const string ModuleName                            = "JalnetiaSim";

        /// <summary>
        /// Placeholder logged in place of every PIN argument, so LogParameters is never given the
        /// real PIN here; DefaultPuk does the same for PUKs.
        /// </summary>
        private const string DefaultPin = "xxxx";
        private const string DefaultPuk = "xxxxxxxx";

        /// <summary>
        /// SDK handle given to each new JalnetiaSim created in SetObject; it is fixed for the life
        /// of this parent.
        /// </summary>
        private readonly SdkHandling      parent;
        private readonly object informationLock;

        /// <summary>
        /// The wrapper handed out by GetObject and the only child whose requests are accepted; it
        /// is null until SetObject gets a non-null sim.
        /// </summary>
        private JalnetiaSim    jalnetiaSim;

        /// <summary>
        /// Latest Sim data from SetObject; the attempt-count and status triggers read their values
        /// from it at the time they run.
        /// </summary>
        private Sim sim;
        
        /// <summary>
        /// Each event's current delegate is passed to PerformThreadOperation as the operation to
        /// run with the request's arguments.
        /// </summary>
        internal event SdkAction <string, string, object> ChangePinCalled;
        internal event SdkAction <string, object>         EnterPinCalled;
        internal event SdkAction <string, string, object> EnterPukCalled;
        internal event SdkAction <string, bool, object>   SetIsPinRequestedCalled;

        internal void ChangePin(JalnetiaSim child, string oldPin, string newPin, object state)
        {
            // Both PINs are checked and forwarded in old, new order.
            FunctionWithPinAndPinAndState(child, oldPin, newPin, state, "ChangePin", FunctionType.SimChangePin, ChangePinCalled);
        }

        internal void EnterPin(JalnetiaSim child, string pin, object state)
        {
            FunctionWithPinAndState(child, pin, state, "EnterPin", FunctionType.SimEnterPin, EnterPinCalled);
        }

        internal void EnterPuk(JalnetiaSim child, string puk, string pin, object state)
        {
            // The argument order is puk then pin, and it is kept through logging, checks and
            // dispatch.
            FunctionWithPukAndPinAndState(child, puk, pin, state, "EnterPuk", FunctionType.SimEnterPuk, EnterPukCalled);
        }

        internal void SetIsPinRequested(JalnetiaSim child, string pin, bool request, object state)
        {
            FunctionWithPinAndRequestAndState(child, pin, request, state, "SetIsPinRequested", FunctionType.SimSetIsPinRequested, SetIsPinRequestedCalled);
        }

        /// <summary>
        /// The Trigger methods are the return path: each pairs state with error in a
        /// JalnetiaRequestResult and sends it to the current wrapper.
        /// </summary>
        internal void TriggerOnChangePin(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, "OnChangePin", CallbackType.SimOnChangePin);
        }

        internal void TriggerOnEnterPin(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, "OnEnterPin", CallbackType.SimOnEnterPin);
        }

        internal void TriggerOnEnterPuk(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, "OnEnterPuk", CallbackType.SimOnEnterPuk);
        }

        internal void TriggerOnIsPinRequestedChange(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, "OnIsPinRequestedChange", CallbackType.SimOnIsPinRequestedChange);
        }

        /// <summary>
        /// Takes no value because the count is read from the current sim when it runs, so it
        /// reflects the most recent SetObject.
        /// </summary>
        internal void TriggerOnPinAttemptsRemaining()
        {
            TriggerCallbackWithPinAttempts("OnPinAttemptsRemaining", CallbackType.SimOnPinAttemptsRemaining);
        }

        internal void TriggerOnPukAttemptsRemaining()
        {
            TriggerCallbackWithPukAttempts("OnPukAttemptsRemaining", CallbackType.SimOnPukAttemptsRemaining);
        }

        internal void TriggerOnStatus()
        {
            TriggerCallbackWithStatus("OnStatus", CallbackType.SimOnStatus);
        }

        /// <summary>
        /// Keeps jalnetiaSim in step with sim. A non-null sim creates the wrapper on first use and
        /// updates it afterwards. A null sim drops the wrapper, so IsCorrectChild rejects every
        /// older child from then on.
        /// </summary>
        internal void SetObject(Sim sim)
        {
            // Trace: SetObject(A) with no wrapper creates one around A. SetObject(B) then only
            // calls Update(B), so the same wrapper and any caller holding it stay valid.
            // SetObject(null) clears the wrapper, and a later SetObject(C) builds a brand-new one,
            // so the wrapper handed out earlier is rejected.
            lock (informationLock)
            {
                // sim is stored before the branches, so the wrapper is built or updated from the
                // new value and the triggers see it at once.
                this.sim = sim;
                    
                if (!IsCorrectJalnetiaObject() && this.sim != null)
                {
                    jalnetiaSim = new JalnetiaSim(parent, this.sim);
                    return;
                }

                if (IsCorrectJalnetiaObject() && this.sim == null)
                {
                    jalnetiaSim = null;
                    return;
                }

                // At this point jalnetiaSim is non-null, because the first branch handled the null
                // case, so Update can be called safely. When both sim and jalnetiaSim are null,
                // nothing changes.
                if (this.sim != null)
                {
                    jalnetiaSim.Update(this.sim);
                }
            }
        }

        internal JalnetiaSim GetObject()
        {
            // The reference is read under the lock but used by the caller outside it; once
            // SetObject replaces it, calls made through the old one are turned away by
            // IsCorrectChild.
            lock (informationLock)
            {
                return jalnetiaSim;
            }
        }

        [Conditional("DEBUG")]
        void DebugSetRealValue(string realValue, ref string retrievedValue)
        {
            retrievedValue = realValue;
        }

        /// <summary>
        /// Only tests for a wrapper's presence; it compares it against nothing.
        /// </summary>
        private bool IsCorrectJalnetiaObject()
        {
            return jalnetiaSim != null;
        }

        /// <summary>
        /// Requires both a wrapper and sim data, since the attempt and status triggers need both.
        /// </summary>
        private bool IsCorrectJalnetiaObjectAndInfoExists()
        {
            return IsCorrectJalnetiaObject() && sim != null;
        }

        /// <summary>
        /// A call is accepted only from the JalnetiaSim instance this parent holds right now. A stale
        /// instance, left over after SetObject replaced or cleared it, is rejected.
        /// </summary>
        private bool IsCorrectChild(JalnetiaSim child)
        {
            // A null child is rejected even when no wrapper exists, so null never matches a null
            // field.
            if (child == null || !IsCorrectJalnetiaObject())
            {
                return false;
            }

            return jalnetiaSim == child;
        }
        
        /// <summary>
        /// The child check runs under the lock, but logging, argument checks and dispatch run
        /// outside it. The JalnetiaSim may therefore be swapped or cleared after the check passes, and
        /// the operation still goes ahead.
        /// </summary>
        private void FunctionWithPinAndState(JalnetiaSim child, string pin, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }
            
            // Logging comes before the argument checks, so a call with a bad PIN is still logged,
            // with the placeholder shown instead of the value.
            ParentFunctions.LogParameters(ModuleName, functionName, "pin={0}; state={1}", DefaultPin, SdkConvert.StateToString(state));

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckPin(pin);
            
            // Arguments follow the order pin, then state, matching the EnterPinCalled signature.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, pin, state);
        }

        private void FunctionWithPinAndPinAndState(JalnetiaSim child, string oldPin, string newPin, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }
                
            // Both PINs are logged as the same placeholder, so the log cannot show whether old and
            // new differ.
            ParentFunctions.LogParameters(ModuleName, functionName, "oldPin={0}; newPin={1}; state={2}", DefaultPin, DefaultPin, SdkConvert.StateToString(state));

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckPin(oldPin);
            FunctionParameterChecker.CheckPin(newPin);
            
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, oldPin, newPin, state);
        }

        private void FunctionWithPukAndPinAndState(JalnetiaSim child, string puk, string pin, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            ParentFunctions.LogParameters(ModuleName, functionName, "puk={0}; pin={1}; state={2}", DefaultPuk, DefaultPin, SdkConvert.StateToString(state));

            FunctionParameterChecker.CheckState(state);
            // The PUK goes through its own checker and the PIN through CheckPin, matching the two
            // masks used in the log line.
            FunctionParameterChecker.CheckPuk(puk);
            FunctionParameterChecker.CheckPin(pin);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, puk, pin, state);
        }

        private void FunctionWithPinAndRequestAndState(JalnetiaSim child, string pin, bool request, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }
            
            // request is logged as is; only the PIN is masked.
            ParentFunctions.LogParameters(ModuleName, functionName, "pin={0}; request={1}; state={2}", DefaultPin, request, SdkConvert.StateToString(state));

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckPin(pin);
            FunctionParameterChecker.CheckRequest(request);
            
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, pin, request, state);
        }

        private void TriggerCallbackWithResult(object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            // The result is built and validated before taking the lock, so a rejected result
            // returns quietly with no invalid-object log.
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);
            
            bool areCorrectParameters = CallbackParameterChecker.IsCorrectRequestResult(result);
            
            if (!areCorrectParameters)
            {
                return;
            }

            ParentFunctions.LogParameters(ModuleName, functionName, "result={0}", SdkConvert.ToString(result));

            // The wrapper is checked and called under the same lock, so SetObject on another
            // thread cannot clear it between check and call; it waits until the trigger returns.
            lock (informationLock)
            {
                // Unlike the request path, no child is compared here: the result goes to whichever
                // wrapper is current, even one created after the request was made.
                if (!IsCorrectJalnetiaObject())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                switch (callbackType)
                {
                    case CallbackType.SimOnChangePin:
                        jalnetiaSim.TriggerOnChangePin(result);
                        return;
            
                    case CallbackType.SimOnEnterPin:
                        jalnetiaSim.TriggerOnEnterPin(result);
                        return;

                    case CallbackType.SimOnEnterPuk:
                        jalnetiaSim.TriggerOnEnterPuk(result);
                        return;
        
                    case CallbackType.SimOnIsPinRequestedChange:
                        jalnetiaSim.TriggerOnIsPinRequestedChange(result);
                        return;
                }

                // Reached only when callbackType matches none of the four cases, for example
                // CallbackType.SimOnStatus.
                ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
            }
        }

        private void TriggerCallbackWithPinAttempts(string functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                // Needs both the wrapper and the sim. The count is read from sim, while the
                // callback goes to jalnetiaSim.
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // Read under the lock, so the count and the wrapper it is sent to come from the
                // same SetObject state.
                int pinAttempts = sim.PinAttemptsRemaining;

                // A count the checker rejects is dropped without a log entry.
                bool areCorrectParameters = CallbackParameterChecker.AreCorrectPinAttempts(pinAttempts);
                
                if (!areCorrectParameters)
                {
                    return;
                }
                
                ParentFunctions.LogParameters(ModuleName, functionName, "pinAttempts={0}", pinAttempts);

                if (callbackType == CallbackType.SimOnPinAttemptsRemaining)
                {
                    jalnetiaSim.TriggerOnPinAttemptsRemaining(pinAttempts);
                    return;
                }

                ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
            }
        }


        private void TriggerCallbackWithPukAttempts(string functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // Same steps as the PIN counter, reading PukAttemptsRemaining instead.
                int pukAttempts = sim.PukAttemptsRemaining;

                bool areCorrectParameters = CallbackParameterChecker.AreCorrectPukAttempts(pukAttempts);

                if (!areCorrectParameters)
                {
                    return;
                }
                
                ParentFunctions.LogParameters(ModuleName, functionName, "pukAttempts={0}", pukAttempts);

                if (callbackType == CallbackType.SimOnPukAttemptsRemaining)
                {
                    jalnetiaSim.TriggerOnPukAttemptsRemaining(pukAttempts);
                    return;
                }

                ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
            }
        }

        private void TriggerCallbackWithStatus(string functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // Status is read from sim at trigger time rather than passed in, and it is
                // validated before it is logged.
                JalnetiaSimStatus status = sim.Status;
                
                bool areCorrectParameters = CallbackParameterChecker.IsCorrectStatus(status);
                
                if (!areCorrectParameters)
                {
                    return;
                }

                ParentFunctions.LogParameters(ModuleName, functionName, "status={0}", status);

                if (callbackType == CallbackType.SimOnStatus)
                {
                    jalnetiaSim.TriggerOnStatus(status);
                    return;
                }

                ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
            }
        }

        internal SimParent(SdkHandling parent)
        {
            if (parent == null)
            {
                // Construction without an SDK handle fails at once, so SetObject can rely on
                // parent when it creates wrappers.
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;

            // A private lock object guards jalnetiaSim and sim together, so that outside code cannot
            // lock on it.
            informationLock = new object();

            // Both fields start null, so every request is rejected until SetObject is given a sim.
            // Until then, triggers whose values pass their checks log an invalid object.
            jalnetiaSim = null;
            sim = null;
        }

    }

}
