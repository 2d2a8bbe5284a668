/*
 * Reads the home-zone state from the profile off the calling thread, using the Begin/End
 * asynchronous pattern. BeginCheckHomeZoneState queues a thread-pool work item and returns its
 * AsyncResult. The worker runs CheckHomeZoneState and completes that result with the state or an
 * exception. EndCheckHomeZoneState returns whatever EndInvoke yields for that object. A changed
 * home zone raises the service manager's home-zone notification when the user profile enables it.
 */
using System;
using System.Threading;
using Galrotro.Data;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.Common;

namespace QUALALIA.ApplicationHost.Impl
{
    internal sealed class CheckHomeZone
    {
        private readonly ServiceManager serviceManager;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        internal CheckHomeZone(ServiceManager serviceManager, IL2CoreGuiSeparation coreGuiSeparation)
        {
            if(serviceManager == null) { throw new ArgumentNullException("serviceManager"); }
            if(coreGuiSeparation == null) { throw new ArgumentNullException("coreGuiSeparation"); }

            this.serviceManager = serviceManager;
            this.coreGuiSeparation = coreGuiSeparation;
        }

        #region Methods

        /// <summary>
        /// Starts at Unknown and returns it if reading fails; exceptions are logged here and not
        /// rethrown. The notification fires only when both the profile flag is set and the state is
        /// Changed. UnChanged with a preferred mobile service only logs an error line.
        /// </summary>
        private HomeZoneState CheckHomeZoneState()
        {
            HomeZoneState result = HomeZoneState.Unknown;
            using(Tracer tracer = new Tracer())
            {
                try
                {
                    bool isSet = this.coreGuiSeparation.UserProfileNotificationShowHomeZoneNotification;
                    result = this.coreGuiSeparation.OpcoProfileReadHomeZoneState();
                    tracer.WriteTraceLine("State=" + result + ";ShowNotif=" + isSet);
  
                    if (isSet && result == HomeZoneState.Changed)
                    {
                        this.serviceManager.HomeZoneNotification();
                    }
                    else if(result == HomeZoneState.UnChanged && this.serviceManager.PreferredIsMobileService)
                    {
                        tracer.WriteErrorLine("Home Zone Indicator not implemented");
                    }
                    return result;
                }
                catch(Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    return result;
                }
            }
        }

        internal IAsyncResult BeginCheckHomeZoneState(AsyncCallback callback, object state)
        {
            AsyncResult<HomeZoneState> asyncResult = new AsyncResult<HomeZoneState>(callback, state);

            // The same AsyncResult is passed as work-item state, so the worker completes exactly
            // the object handed back to the caller.
            ThreadPool.QueueUserWorkItem(this.CheckHomeZoneStateHelper, asyncResult);

            return asyncResult;
        }

        /// <summary>
        /// Callers must pass the object returned by BeginCheckHomeZoneState; any other IAsyncResult
        /// makes the cast throw InvalidCastException.
        /// </summary>
        internal static HomeZoneState EndCheckHomeZoneState(IAsyncResult asyncResult)
        {
            AsyncResult<HomeZoneState> host = (AsyncResult<HomeZoneState>)asyncResult;

            return host.EndInvoke();
        }

        /// <summary>
        /// The exception branch covers failures outside CheckHomeZoneState's own try block and
        /// hands them to the AsyncResult instead of the thread pool.
        /// </summary>
        private void CheckHomeZoneStateHelper(object asyncResult)
        {
            AsyncResult<HomeZoneState> host = (AsyncResult<HomeZoneState>)asyncResult;
            try
            {
                HomeZoneState result = this.CheckHomeZoneState();
                host.SetAsCompleted(result, false);
            }
            catch(Exception e)
            {
                host.SetAsCompleted(e, false);
            }
        }
        #endregion
    }
}
