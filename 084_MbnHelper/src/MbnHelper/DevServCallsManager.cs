namespace MbnHelper
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using MbnApi;

    /// <summary>
    ///  Manages tracking of async calls to device service threads
    /// </summary>
    internal class DevServCallsManager
    {
        private static DevServCallsManager singleton = null;
        private static readonly object singletonLock = new object();
        /// <summary>
        /// Maps each outstanding request ID to the completion type it expects. Every access is
        /// guarded by locks.
        /// </summary>
        private Dictionary<uint, MbnDevServicesEventType> mbnRequestIds = new Dictionary<uint, MbnDevServicesEventType>();
        private object locks;
        /// <summary>
        /// Never assigned in this class, so GetEventData returns an empty string.
        /// </summary>
        private string eventData;

        /// <summary>
        /// private constructor
        /// </summary>
        private DevServCallsManager()
        {
            locks = new object();
        }

        /// <summary>
        /// public function to get a singleton object
        /// </summary>
        /// <returns></returns>
        public static DevServCallsManager GetObject()
        {
            lock (singletonLock)
            {
                // if the singleton hasn't been created yet,
                // then create it
                if (singleton == null)
                {
                    singleton = new DevServCallsManager();
                }

                return singleton;
            }
        }

        #region MBN Reqs
        /// <summary>
        /// Adds the specified requestId to the list of mbn async calls tracked
        /// </summary>
        /// <param name="requestId">  </param>
        /// <param name="expectedEvent"> </param>
        internal void mbnCall(uint requestId, MbnDevServicesEventType expectedEvent)
        {
            lock (locks)
            {
                // A duplicate request ID keeps its first expected event, and the second
                // registration is ignored.
                if (!mbnRequestIds.ContainsKey(requestId))
                {
                    mbnRequestIds.Add(requestId, expectedEvent);
                }
            }
        }

        /// <summary>
        /// Removes the specified requestId from the list of mbn async calls to be tracked.
        /// Returns the corresponding expected event if found in the list. Returns 
        /// Unknown event otherwise
        /// </summary>
        /// <param name="requestId"> </param>
        /// <returns></returns>
        internal MbnDevServicesEventType mbnCallback(uint requestId)
        {
            MbnDevServicesEventType retEvent = MbnDevServicesEventType.Unknown;
            lock (locks)
            {
                // The lookup and removal happen under one lock, so each ID is consumed at most
                // once even with concurrent callbacks.
                if (mbnRequestIds.ContainsKey(requestId))
                {
                    retEvent = mbnRequestIds[requestId];
                    mbnRequestIds.Remove(requestId);
                    return retEvent;
                }
            }

            MbnHelperLogger.Log(TraceLevel.Info, "Callback not in stored list");
            return retEvent;
        }

        /// <summary>
        /// Runs under locks, like every other access to the dictionary.
        /// </summary>
        internal void ClearRequests()
        {
            lock (locks)
            {
                mbnRequestIds.Clear();
            }
        }
        #endregion
        internal string GetEventData()
        {
            string retStringEvent;
            lock (locks)
            {
                // A null buffer yields an empty string. Reading and resetting happen under one
                // lock, so no event is returned twice.
                retStringEvent = string.Copy(eventData ?? string.Empty);
                eventData = string.Empty;
            }

            return retStringEvent;
        }
    }
}
