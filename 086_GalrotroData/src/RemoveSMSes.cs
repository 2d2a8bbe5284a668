/*
 * Deletes the SMS messages stored on the SIM through the connection services given at
 * construction, then reads and traces the resulting SMS data. Remove works synchronously and logs
 * any failure without passing it on. BeginRemove queues RemoveHelper on the thread pool with an
 * AsyncResultNoResult. The helper completes that result after Remove returns, and EndRemove
 * finishes through the same object.
 */
using System;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    // --------------------------------------------------------------------
    /// <summary>
    /// Removal of SMS messages
    /// </summary>
    // --------------------------------------------------------------------
    public sealed class RemoveSMSes
    {
        // --------------------------------------------------------------------
        // Private variables
        // --------------------------------------------------------------------
        private IConnectionServices rs = null;


        // --------------------------------------------------------------------
        // Public constructor(s)
        // --------------------------------------------------------------------
        public RemoveSMSes(IConnectionServices rs)
        {
            this.rs = rs;
        }


        // --------------------------------------------------------------------
        // Public function(s)
        // --------------------------------------------------------------------
        public void Remove()
        {
            Tracer tracer = new Tracer();
            try
            {
                // Only the SIM store is targeted, through RemoveSmsOption.SIM.
                rs.RemoveSmsMessages(RemoveSmsOption.SIM);
                // The data is re-read after removal so that the trace shows the state left behind.
                SmsData smsData = rs.ReadSmsData();
                tracer.WriteTraceLine(smsData);
            }
            // General exceptions
            catch (Exception e)
            {
                // The error is logged but not rethrown, so callers of Remove or EndRemove see
                // success even when removal failed.
                tracer.WriteErrorLine(e);
            }
            finally
            {
                tracer.Dispose();
            }
        } // Remove


        // --------------------------------------------------------------------
        // Asynchronous method call
        // --------------------------------------------------------------------
        public AsyncResultNoResult BeginRemove(AsyncCallback callback, object state)
        {
            AsyncResultNoResult result = new AsyncResultNoResult(callback, state);

            // The thread that is used to process the work item.
            {
                // The pool thread runs RemoveHelper, which gets the result object as its state.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(RemoveHelper), result);
            }

            return result;
        } // BeginRemove


        public void EndRemove(IAsyncResult asyncResultNoResult)
        {
            // The cast only works on the object that BeginRemove returned.
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;

            result.EndInvoke();
        } // EndRemove


        // --------------------------------------------------------------------
        // Private function(s)
        // --------------------------------------------------------------------
        private void RemoveHelper(object asyncResultNoResult)
        {
            // Parameters conversion
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;

            // --------------------------------------------
            try
            {
                Remove();
                // Remove swallows its own errors, so this branch is the usual outcome.
                result.SetAsCompleted(null, false);
            }
            catch (Exception e)
            {
                // This branch only catches exceptions that escape Remove's try block.
                result.SetAsCompleted(e, false);
            }
        } // RemoveHelper

    } // RemoveSMSes
} // Galrotro.Data
