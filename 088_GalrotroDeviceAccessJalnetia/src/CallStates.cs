/*
 * Keeps one process-wide registry of pending calls, keyed by request IDs it hands out itself.
 * InsertUniqueCallState takes the next free ID, stores a new CallState under it and returns that
 * state. The caller later passes the state back as a plain object to RemoveExistingCallState. The
 * entry is removed only when the stored instance is that same object. The counter and the
 * dictionary are read and written only inside the lock on activeStatesLock, so concurrent callers
 * never receive the same active ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.LogEngine;




namespace Galrotro.DeviceAccess.Jalnetia
{


    internal class CallStates
    {

        #region Static methods, variables and constructors


        private static CallStates singleton = null;
        private static readonly object singletonLock = new object();



        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists. The
        /// inner test stops two threads that both saw null from each creating an instance.
        /// </summary>
        internal static CallStates GetObject()
        {

            if (singleton == null)
            {

                lock (singletonLock)
                {

                    if (singleton == null)
                    {
                        singleton = new CallStates();
                    }

                }

            }

            return singleton;

        }


        #endregion


        private Logger logger;
        /// <summary>
        /// Holds the last ID issued. It is incremented before use, so 0 is never handed out.
        /// </summary>
        private UInt32 requestIdCounter;
        Dictionary<UInt32, CallState> activeStates;
        private Object activeStatesLock;



        private CallStates()
        {

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaClient, "JalnetiaClient");

            requestIdCounter = 0;
            activeStates = new Dictionary<UInt32, CallState>(17);
            activeStatesLock = new Object();

        }



        internal CallState InsertUniqueCallState(string methodName)
        {

            if (methodName == null)
            {
                throw new ArgumentNullException("methodName");
            }

            lock (activeStatesLock)
            {

                var uniqueId = false;

                do
                {

                    uniqueId = true;

                    // Wraps at the top of the range. A counter at UInt32.MaxValue is reset to 0
                    // and then incremented to 1, so IDs run from 1 to MaxValue.
                    if (requestIdCounter == UInt32.MaxValue)
                    {
                        logger.Log(TraceLevel.Warning, "Jalnetia CallStates overflow");
                        requestIdCounter = 0;
                    }

                    requestIdCounter++;

                    // After a wrap, an ID can still belong to a call that has not completed. Such
                    // an ID is skipped and the loop tries the next one.
                    if (activeStates.ContainsKey(requestIdCounter))
                    {
                        logger.Log(TraceLevel.Error, "Jalnetia CallStates corrupted");
                        uniqueId = false;
                    }

                } while (!uniqueId);

                var state = new CallState(methodName, requestIdCounter);
                activeStates.Add(requestIdCounter, state);

                logger.Log(TraceLevel.Verbose, "Jalnetia CallStates function call: D#{0} -> {1}", requestIdCounter, methodName);

                return state;

            }

        }



        /// <summary>
        /// Accepts an untyped state object. Null or any non-CallState value is logged and yields
        /// false, and the dictionary is left untouched.
        /// </summary>
        internal bool RemoveExistingCallState(string methodName, object state)
        {

            if (methodName == null)
            {
                throw new ArgumentNullException("methodName");
            }

            var callState = state as CallState;

            if (callState == null)
            {
                logger.Log(TraceLevel.Info, "Jalnetia CallStates received invalid state: {0}", methodName);
                return false;
            }

            var ok = RemoveExistingCallState(methodName, callState);

            return ok;

        }


        private bool RemoveExistingCallState(string methodName, CallState state)
        {

            lock (activeStatesLock)
            {

                CallState existingCallState;

                if (!activeStates.TryGetValue(state.RequestId, out existingCallState))
                {
                    logger.Log(TraceLevel.Error, "Jalnetia CallStates request ID not found: D#{0} -> {1}", state.RequestId, methodName);
                    return false;
                }

                // CallState does not override Equals, so this is a reference comparison. A
                // different instance carrying the same request ID is rejected and the stored entry
                // stays.
                if (!existingCallState.Equals(state))
                {
                    logger.Log(TraceLevel.Error, "Jalnetia CallStates wrong state for request D#{0}: -> {1}", state.RequestId, methodName);
                    return false;
                }

                logger.Log(TraceLevel.Verbose, "Jalnetia CallStates matching state for D#{0}: {1} -> {2}", state.RequestId, state.MethodName, methodName);

                activeStates.Remove(state.RequestId);
                return true;

            }

        }


    }
}
