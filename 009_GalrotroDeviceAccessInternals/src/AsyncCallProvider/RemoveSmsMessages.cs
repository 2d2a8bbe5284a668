/*
 * Clears stored SMS messages from both the SIM and the device. It does this directly, or on the
 * thread pool through BeginRemove and EndRemove, which share an AsyncResultNoResult the same way
 * the other workers in this namespace do.
 */
using System;
using System.Threading;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.AsyncCallProvider {
    internal class RemoveSmsMessages {
        private readonly ISmsHandler rs;


        public RemoveSmsMessages(ISmsHandler rs) {
            this.rs = rs;           
        }


        /// <summary>
        /// Both storage flags are combined into one removal request, and the SMS data read
        /// afterwards only feeds the trace. Any failure, from the removal or from the read, is
        /// logged and swallowed, so RemoveHelper completes the result with null either way.
        /// </summary>
        public void Remove() {
            Tracer tracer = new Tracer();

            try {
                this.rs.RemoveSmsMessages(RemoveSmsOption.SIM | RemoveSmsOption.Device);
                SmsData smsData = this.rs.ReadSmsData();
                tracer.WriteTraceLine(smsData);
            } catch(Exception e) {
                tracer.WriteErrorLine(e);
            } finally {
                tracer.Dispose();
            }
        }


        public AsyncResultNoResult BeginRemove(AsyncCallback callback, object state) {
            AsyncResultNoResult asyncResultNoResult = new AsyncResultNoResult(callback, state);

            ThreadPool.QueueUserWorkItem(this.RemoveHelper, asyncResultNoResult);

            return asyncResultNoResult;
        }


        public void EndRemove(IAsyncResult asyncResultNoResult) {
            AsyncResultNoResult ar = (AsyncResultNoResult)asyncResultNoResult;
            ar.EndInvoke();
        }


        private void RemoveHelper(Object asyncResultNoResult) {
            AsyncResultNoResult ar = (AsyncResultNoResult)asyncResultNoResult;

            try {
                this.Remove();
                ar.SetAsCompleted(null, false);
            } catch (Exception ex) {
                ar.SetAsCompleted(ex, false);
            }
        }
    }
}
