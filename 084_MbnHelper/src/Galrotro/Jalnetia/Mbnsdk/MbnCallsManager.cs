/*
 * Keeps one process-wide table that pairs each pending request id with a request kind and a state
 * object from the caller, so that a later callback can hand that state back. GetObject supplies
 * the shared instance. mbnCall records an entry. mbnCallback removes and returns an entry, either
 * by its id or, when the id is -1, by the first entry of a given kind. ClearRequests empties the
 * table. Each change to the table happens under one lock object, and mbnCall and mbnCallback log
 * their results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    internal class MbnCallsManager
    {
        /// <summary>
        /// mbnCallback can match the two radio-state kinds by name when the id is -1. Passing
        /// Unknown turns that name search off.
        /// </summary>
        internal enum RequestName { SetSoftwareRadioStateEnable, SetSoftwareRadioStateDisable, Unknown }

        #region Dictionary class
        /// <summary>
        /// dictValue class
        /// </summary>
        private class dictValue
        {
            public RequestName Name { get; set; }
            public object JalnetiaState { get; set; }
            public dictValue(RequestName name, object jalnetiaState)
            {
                Name = name;
                JalnetiaState = jalnetiaState;
            }
        }
        #endregion

        #region Singleton
        /// <summary>
        /// Single object instance.
        /// </summary>
        private static MbnCallsManager singleton = null;

        // Object used to synchronize threads during First Access to the Singleton.
        private readonly static object singletonLock = new object();

        /// <summary>
        /// Creates the instance on first use. The lock makes concurrent first calls share one
        /// object instead of each building its own.
        /// </summary>
        public static MbnCallsManager GetObject()
        {
            // Synchronize threads during First Access to the Singleton
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new MbnCallsManager();
                }
                return singleton;
            }
        }
        #endregion

        /// <summary>
        /// Lock held by mbnCall, mbnCallback and ClearRequests while they touch mbnRequestIds.
        /// </summary>
        private object locks;

        /// <summary>
        /// Pending requests, keyed by request id. An entry lives from mbnCall until mbnCallback or
        /// ClearRequests removes it.
        /// </summary>
        private Dictionary<int, dictValue> mbnRequestIds = new Dictionary<int, dictValue>();

        /// <summary>
        /// Constructor
        /// </summary>
        private MbnCallsManager()
        {
            locks = new object();
        }

        /// <summary>
        /// If requestId is already present, the first entry is kept and the new state is dropped.
        /// The log line then shows no detail, because lstrLogString stays empty.
        /// </summary>
        internal void mbnCall(int requestId, RequestName requestName, object state)
        {
            using (MbnTracer tracer = new MbnTracer())
            {
                string lstrLogString = string.Empty;
                lock (locks)
                {
                    if (!mbnRequestIds.ContainsKey(requestId))
                    {
                        dictValue dv = new dictValue(requestName, state);
                        mbnRequestIds.Add(requestId, dv);
                        lstrLogString += requestId.ToString() + " | " + state.ToString();
                    }
                }
                JalnetiaLogger.Log(TraceLevel.Info, "Call: " + lstrLogString);
            }
        }

        internal object mbnCallback(int requestId, RequestName requestName)
        {
            using (MbnTracer tracer = new MbnTracer(requestId.ToString()))
            {
                JalnetiaLogger.Log(TraceLevel.Info, "mbnCallback:{0} Dictionary entries", mbnRequestIds.Count.ToString());
                object lobjJalnetiaState = null;
                string lstrLogString = requestId.ToString() + " | ";
                // An id of -1 means the callback did not identify its request, so the entry is
                // looked up by requestName instead.
                if (requestId != -1)
                {
                    lock (locks)
                    {
                        if (mbnRequestIds.ContainsKey(requestId))
                        {
                            lobjJalnetiaState = mbnRequestIds[requestId].JalnetiaState;
                            lstrLogString += lobjJalnetiaState.ToString();
                            mbnRequestIds.Remove(requestId);
                        }
                    }
                }
                else
                {
                    if (requestName != RequestName.Unknown)
                    {
                        lock (locks)
                        {
                            int llngRequestId = -1;
                            // Only the first entry whose Name matches, in dictionary enumeration
                            // order, is taken. Other pending requests of the same kind stay in the
                            // table.
                            foreach (KeyValuePair<int, dictValue> kvp in mbnRequestIds)
                            {
                                if (kvp.Value.Name == requestName)
                                {
                                    lobjJalnetiaState = kvp.Value.JalnetiaState;
                                    lstrLogString += lobjJalnetiaState.ToString();
                                    llngRequestId = kvp.Key;
                                    break;
                                }
                            }
                            // The removal happens after the loop because removing an entry from a
                            // Dictionary while enumerating it with foreach throws
                            // InvalidOperationException.
                            if (llngRequestId != -1)
                            {
                                mbnRequestIds.Remove(llngRequestId);
                            }
                        }
                    }
                }
                // This covers any failed lookup. For example, id 7 with no entry, or id -1 with
                // Unknown, returns null and logs "7  | null" or "-1  | null".
                if (lobjJalnetiaState == null)
                {
                    lstrLogString = requestId.ToString() + "  | null";
                }
                JalnetiaLogger.Log(TraceLevel.Info, "CallBack: " + lstrLogString);
                return lobjJalnetiaState;
            }
        }

        /// <summary>
        /// Drops every pending entry, so later callbacks for those requests return null.
        /// </summary>
        internal void ClearRequests()
        {
            lock (locks)
            {
                mbnRequestIds.Clear();
            }
        }
    }
}
