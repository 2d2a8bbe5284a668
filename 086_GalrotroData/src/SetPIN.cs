using System;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    // --------------------------------------------------------------------
    /// <summary>
    /// SIM PIN setting
    /// </summary>
    // --------------------------------------------------------------------
    public sealed class SetPIN
    {
        // --------------------------------------------------------------------
        // Private variables
        // --------------------------------------------------------------------
        private IMobileConnectionServices rs = null;
        private string value;
        private PinPuk option;
        private string newPin;


        // --------------------------------------------------------------------
        // Public constructor(s)
        // --------------------------------------------------------------------
        public SetPIN(IMobileConnectionServices rs, string value, PinPuk option, string newPin)
        {
            this.rs = rs;
            this.value = value;
            this.option = option;
            this.newPin = newPin;
        }


        // --------------------------------------------------------------------
        // Synchronous method call
        // --------------------------------------------------------------------
        public void Set()
        {
            // Forwards value, option and newPin unchanged; no checks on them are made here, and
            // errors are logged and passed on to the caller.
            Tracer tracer = new Tracer();
            try
            {
                rs.SetPIN(this.value, this.option, this.newPin);
            }
            // General exceptions
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                throw;
            }
            finally
            {
                tracer.Dispose();
            }
        } // Set


        // --------------------------------------------------------------------
        // Asynchronous method call
        // --------------------------------------------------------------------
        public AsyncResultNoResult BeginSet(AsyncCallback callback, object state)
        {
            AsyncResultNoResult result = new AsyncResultNoResult(callback, state);

            // The thread that is used to process the work item.
            {
                // Runs on a thread-pool thread so the caller is not held while the device answers.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(SetHelper), result);
            }

            return result;
        } // BeginSet


        public void EndSet(IAsyncResult asyncResultNoResult)
        {
            // The cast requires the object returned by BeginSet.
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;

            result.EndInvoke();
        } // EndSet


        // --------------------------------------------------------------------
        // Private function(s)
        // --------------------------------------------------------------------
        private void SetHelper(object asyncResultNoResult)
        {
            // Parameters conversion
            AsyncResultNoResult result = (AsyncResultNoResult)asyncResultNoResult;

            // --------------------------------------------
            try
            {
                Set();
                // Set passes exceptions on, so a rejected PIN is reported through EndSet.
                result.SetAsCompleted(null, false);
            }
            catch (Exception e)
            {
                result.SetAsCompleted(e, false);
            }
        } // SetHelper

    } // SetPIN
} // Galrotro.Data
