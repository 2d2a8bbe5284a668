/*
 * Selects a WAN network through mobile connection services, using an operator id and connection
 * type fixed at construction. Select makes a single service call. BeginSelect runs the same call
 * on a thread-pool worker through SelectHelper. The helper records success or the exception in an
 * AsyncResultNoResult, and EndSelect then finishes that result. Unlike the SMS removal, failures
 * here reach the caller.
 */
using System;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    // --------------------------------------------------------------------
    /// <summary>
    /// WAN Selection
    /// </summary>
    // --------------------------------------------------------------------
    public sealed class SelectWan
    {
        // --------------------------------------------------------------------
        // Private variables
        // --------------------------------------------------------------------
        private IMobileConnectionServices rs = null;
        /// <summary>
        /// Passed to the service unchanged. Zero is only the initial value, and the constructor
        /// overwrites it.
        /// </summary>
        private int operatorId = 0;
        private ConnectionType connectionType;


        // --------------------------------------------------------------------
        // Public constructor(s)
        // --------------------------------------------------------------------
        public SelectWan(IMobileConnectionServices rs, int operatorId, ConnectionType connectionType)
        {
            this.rs = rs;
            this.operatorId = operatorId;
            this.connectionType = connectionType;
        }


        // --------------------------------------------------------------------
        // Synchronous method call
        // --------------------------------------------------------------------
        public void Select()
        {
            // Passes the operator id and connection type given at construction; failures are
            // logged, then rethrown.
            Tracer tracer = new Tracer();
            try
            {
                // This is the one call that can fail. Nothing is retried.
                rs.SelectWan(this.operatorId, this.connectionType);
            }
            // General exceptions
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                // The tracer is disposed on success and on failure alike.
                tracer.Dispose();
            }
        } // Select


        // --------------------------------------------------------------------
        // Asynchronous method call
        // --------------------------------------------------------------------
        public AsyncResultNoResult BeginSelect(AsyncCallback callback, object state)
        {
            AsyncResultNoResult result = new AsyncResultNoResult(callback, state);

            // The thread that is used to process the work item.
            {
                // BeginSelect returns at once, and the result object reaches SelectHelper as its
                // state.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(SelectHelper), result);
            }

            return result;
        } // BeginSelect


        public void EndSelect(IAsyncResult asyncResultNoResult)
        {
            // The cast only works on the object that BeginSelect returned.
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;

            // Surfaces the outcome that SelectHelper recorded.
            result.EndInvoke();
        } // EndSelect


        // --------------------------------------------------------------------
        // Private function(s)
        // --------------------------------------------------------------------
        private void SelectHelper(object asyncResultNoResult)
        {
            // Parameters conversion
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;

            // --------------------------------------------
            try
            {
                Select();
                // Select rethrows exceptions, so a failed selection completes below with its
                // error.
                result.SetAsCompleted(null, false);
            }
            catch (Exception e)
            {
                // The exception is stored here instead of escaping the pool thread, where an
                // unhandled exception would end the process.
                result.SetAsCompleted(e, false);
            }
        } // SelectHelper

    } // SelectWan
} // Galrotro.Data
