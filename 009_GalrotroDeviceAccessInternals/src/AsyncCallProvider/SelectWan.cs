/*
 * Runs a WAN selection for an operator id and connection type on a thread-pool thread, through a
 * Begin/End pair. BeginSelect creates the async result and queues SelectHelper. SelectHelper calls
 * Select, then completes that same result with null or with the caught exception. Select passes
 * the stored values to whichever device-access object the constructor received.
 */
using System;
using System.Threading;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.AsyncCallProvider
{
    internal class SelectWan
    {
        /// <summary>
        /// Each constructor sets one of these two fields and leaves the other null. Select uses
        /// this one when it is non-null and otherwise the second.
        /// </summary>
        private readonly IMobileConnectionServices mobileDeviceAccess;
        private readonly IL1MobileDeviceAccess mobileDeviceAccess2;
        private readonly int operatorId;
        private readonly ConnectionType connectionType;

        internal SelectWan(IMobileConnectionServices mobileDeviceAccess, int operatorId, ConnectionType connectionType)
        {
            this.mobileDeviceAccess = mobileDeviceAccess;
            this.mobileDeviceAccess2 = null;
            this.operatorId = operatorId;
            this.connectionType = connectionType;
        }
        
        internal SelectWan(IL1MobileDeviceAccess mobileDeviceAccess, int operatorId, ConnectionType connectionType)
        {
            this.mobileDeviceAccess = null;
            this.mobileDeviceAccess2 = mobileDeviceAccess;
            this.operatorId = operatorId;
            this.connectionType = connectionType;
        }

        internal AsyncResultNoResult BeginSelect(AsyncCallback callback, Object state)
        {
            AsyncResultNoResult asyncResultNoResult = new AsyncResultNoResult(callback, state);
            // The result object doubles as the work item's state so SelectHelper can complete it;
            // the caller gets it back at once, before the work runs.
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.SelectHelper), asyncResultNoResult);
            return asyncResultNoResult;
        }

        internal void EndSelect(IAsyncResult asyncResultNoResult)
        {
            // Throws InvalidCastException if the argument is not an AsyncResultNoResult.
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;
            result.EndInvoke();
        }

        private void Select()
        {
            using(Tracer tracer = new Tracer())
            {
                try
                {
                    if (this.mobileDeviceAccess != null)
                    {
                        this.mobileDeviceAccess.SelectWan(this.operatorId, this.connectionType);
                    }
                    else
                    {
                        // SelectWan is a member of IL1MobileConnectionServices.
                        ((IL1MobileConnectionServices)this.mobileDeviceAccess2).SelectWan(this.operatorId, this.connectionType);
                    }
                }
                catch(Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    // A bare throw keeps the original stack trace for the exception that
                    // SelectHelper stores.
                    throw;
                }
            }
        }
        
        private void SelectHelper(Object asyncResultNoResult)
        {
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;
            try
            {
                Select();
                result.SetAsCompleted(null, false);
            }
            catch (Exception ex)
            {
                // Catching here keeps the exception from escaping the thread-pool thread and hands
                // it to the result instead.
                result.SetAsCompleted(ex, false);
            }
        }
    }
}
