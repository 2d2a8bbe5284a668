/*
 * Decides whether the SIM is almost out of SMS space, either directly or on a thread-pool thread
 * through a Begin/End pair around an AsyncResult<bool>. BeginCheckSmsCapacity queues the helper,
 * which runs the check and completes the result. EndCheckSmsCapacity must be given the object
 * Begin returned, because it casts it back.
 */
using System;
using System.Threading;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.AsyncCallProvider {
    internal class CheckNoSpaceOnSim {
        private readonly ISmsHandler rs;


        public CheckNoSpaceOnSim(ISmsHandler rs) {
            this.rs = rs;           
        }


        /// <summary>
        /// Returns true only when the data is ready, fewer than two free slots remain and the slot
        /// count is valid: a free capacity of 1 gives true and 2 gives false. Any exception while
        /// reading is logged and gives false.
        /// </summary>
        public bool CheckSmsCapacity() {
            Tracer tracer = new Tracer();

            try {
                Thread.Sleep(123);

                SmsData smsData = this.rs.ReadSmsData();
                tracer.WriteTraceLine(smsData);

                if(smsData.IsReady == InfoMode.Ready && smsData.FreeSmsCapacity < 2 && ! smsData.FreeSlotsInvalid) {
                    tracer.WriteTraceLine("Ask user!");
                    return true;
                }

                return false;
            } catch(Exception e) {
                tracer.WriteErrorLine(e);
                return false;
            } finally {
                tracer.Dispose();
            }
        }


        public IAsyncResult BeginCheckSmsCapacity(AsyncCallback callback, object state) {
            AsyncResult<bool> asyncResult = new AsyncResult<bool>(callback, state);

            ThreadPool.QueueUserWorkItem(this.CheckSmsCapacityHelper, asyncResult);

            return asyncResult;
        }


        public bool EndCheckSmsCapacity(IAsyncResult asyncResult) {
            AsyncResult<bool> asyncResultLocal = (AsyncResult<bool>)asyncResult;

            return asyncResultLocal.EndInvoke();
        }


        private void CheckSmsCapacityHelper(Object asyncResult) {
            AsyncResult<bool> ar = (AsyncResult<bool>)asyncResult;

            try {
                bool ok = this.CheckSmsCapacity();
                ar.SetAsCompleted(ok, false);
            } catch (Exception ex) {
                ar.SetAsCompleted(ex, false);
            }
        }
    }
}
