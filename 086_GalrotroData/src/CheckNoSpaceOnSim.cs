/*
 * Decides whether the user should be asked about SIM SMS storage, by reading SMS data through the
 * connection services given at construction. CheckSmsCapacity does the check on the calling
 * thread. BeginCheckSmsCapacity queues CheckSmsCapacityHelper on the thread pool. The helper runs
 * the same check and completes the shared AsyncResult<bool>, and EndCheckSmsCapacity returns that
 * boolean. EndCheckSmsCapacity must get the object that BeginCheckSmsCapacity returned, because it
 * casts to AsyncResult<bool>.
 */
using System;

using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    // --------------------------------------------------------------------
    /// <summary>
    /// Checking of free SMS capacity
    /// </summary>
    // --------------------------------------------------------------------
    public sealed class CheckNoSpaceOnSim
    {
        // --------------------------------------------------------------------
        // Private variables
        // --------------------------------------------------------------------
        private IConnectionServices rs = null;


        // --------------------------------------------------------------------
        // Public constructor(s)
        // --------------------------------------------------------------------
        public CheckNoSpaceOnSim(IConnectionServices rs)
        {
            this.rs = rs;
        }


        // --------------------------------------------------------------------
        // Public function(s)
        // --------------------------------------------------------------------
        public bool CheckSmsCapacity()
        {
            Tracer tracer = new Tracer();
            try
            {
                // Give UI some time to update
                System.Threading.Thread.Sleep(123);

                // This read happens only after the fixed 123 ms pause, which every check pays,
                // whether it runs synchronously or on a pool thread.
                SmsData smsData = rs.ReadSmsData();
                tracer.WriteTraceLine(smsData);
                // The check asks only when the device is Ready and fewer than 2 slots are free.
                // For example, 1 free slot gives true and 2 gives false.
                if (smsData.IsReady == InfoMode.Ready              &&
                    smsData.FreeSmsCapacity < 2)
                {
                    // A slot count flagged as invalid never triggers the prompt, even if it reads
                    // 0.
                    if (smsData.FreeSlotsInvalid ==  false)
                    {
                        tracer.WriteTraceLine("Ask user!");
                        return true;
                    }
                }
                return false;
            }
            // General exceptions
            catch (Exception e)
            {
                tracer.WriteErrorLine(e);
                // A failed read counts as "no need to ask", so the caller never prompts on an
                // error.
                return false;
            }
            finally
            {
                // Dispose runs on every path, including the early returns above.
                tracer.Dispose();
            }
        } // CheckSmsCapacity


        // --------------------------------------------------------------------
        // Asynchronous method call
        // --------------------------------------------------------------------
        public IAsyncResult BeginCheckSmsCapacity(AsyncCallback callback, object state)
        {
            AsyncResult<bool> result = new AsyncResult<bool>(callback, state);

            // The thread that is used to process the work item.
            {
                // Begin returns at once, and the result object travels to the helper as its state.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(CheckSmsCapacityHelper), result);
            }

            return result;
        } // BeginCheckSmsCapacity


        public bool EndCheckSmsCapacity(IAsyncResult asyncResult)
        {
            AsyncResult<bool> result = (AsyncResult<bool>)asyncResult;

            return result.EndInvoke();
        } // EndCheckSmsCapacity


        // --------------------------------------------------------------------
        // Private function(s)
        // --------------------------------------------------------------------
        private void CheckSmsCapacityHelper(object asyncResult)
        {
            // Parameters conversion
            AsyncResult<bool> result = (AsyncResult<bool>)asyncResult;

            // --------------------------------------------
            try
            {
                result.SetAsCompleted(CheckSmsCapacity(), false);
            }
            catch (Exception e)
            {
                // CheckSmsCapacity swallows errors inside its own try, so only exceptions escaping
                // it arrive here.
                result.SetAsCompleted(e, false);
            }
        } // CheckSmsCapacityHelper

    } // CheckNoSpaceOnSim
} // Galrotro.Data
