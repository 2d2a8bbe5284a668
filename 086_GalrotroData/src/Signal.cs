/*
 * Sends one operation code to IMobileConnectionServices, either blocking through Call or on a
 * thread-pool thread through BeginCall and EndCall. The two paths treat failures differently: Call
 * logs and swallows them, while the asynchronous path logs the error and stores it in the
 * AsyncResultNoResult it returned. The service and code are fixed at construction and shared by
 * both paths, so every call on an instance sends the same code.
 */
using System;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    // --------------------------------------------------------------------
    /// <summary>
    /// Signalling of an operation code
    /// </summary>
    // --------------------------------------------------------------------
    public sealed class Signal
    {
        // --------------------------------------------------------------------
        // Private variables
        // --------------------------------------------------------------------
        private IMobileConnectionServices rs = null;
        /// <summary>
        /// Never changed after construction, so repeated Call or BeginCall invocations all signal
        /// this same code.
        /// </summary>
        private OpCode opc;


        // --------------------------------------------------------------------
        // Public constructor(s)
        // --------------------------------------------------------------------
        public Signal(IMobileConnectionServices rs, OpCode opc)
        {
            this.rs = rs;
            this.opc = opc;
        }


        // --------------------------------------------------------------------
        // Synchronous method call
        // --------------------------------------------------------------------
        public void Call()
        {
            // Sends the stored operation code; failures are only logged.
            Tracer tracer = new Tracer();
            try
            {
                rs.Signal(this.opc);
            }
            // General exceptions
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
            }
            finally
            {
                tracer.Dispose();
            }
        } // Call


        // --------------------------------------------------------------------
        // Asynchronous method call
        // --------------------------------------------------------------------
        public AsyncResultNoResult BeginCall(AsyncCallback callback, object state)
        {
            // The callback and state are kept in the result so they are available when CallHelper
            // completes it on the worker thread.
            AsyncResultNoResult result = new AsyncResultNoResult(callback, state);

            {
                // The thread that is used to process the work item.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(CallHelper), result);
            }

            return result;
        } // BeginCall


        public void EndCall(IAsyncResult asyncResultNoResult)
        {
            // The cast requires the object returned by BeginCall.
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;

            result.EndInvoke();
        } // EndCall


        // --------------------------------------------------------------------
        // Private function(s)
        // --------------------------------------------------------------------
        private void CallHelper(object asyncResultNoResult)
        {
            // Parameters conversion
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;

            // --------------------------------------------
            try
            {
                // rs.Signal is called directly rather than through Call, because Call swallows
                // exceptions and a failure would then be reported as success.
                rs.Signal(this.opc);
                // Completion is reached only when the signal was delivered.
                result.SetAsCompleted(null, false);
            }
            catch (Exception e)
            {
                // The tracer is created only on failure and disposed in the finally block, even if
                // writing the error throws.
                Tracer tracer = new Tracer();
                try
                {
                    tracer.WriteErrorLine(e);
                }
                finally
                {
                    tracer.Dispose();
                }
                // The failure is recorded in the result instead of being rethrown, because an
                // exception escaping a thread-pool work item has no caller to receive it.
                result.SetAsCompleted(e, false);
            }
        } // CallHelper

    } // Signal
} // Galrotro.Data
