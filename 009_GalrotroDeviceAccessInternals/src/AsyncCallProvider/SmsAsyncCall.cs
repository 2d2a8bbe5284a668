/*
 * Starts SMS capacity checks and SMS removal without blocking the caller. Each goes through a new
 * worker object whose Begin method gets a completion handler and the worker itself as async state.
 * The capacity result goes back to the caller's callback through the delegate handler's
 * SyncInvoke, while removal reports nothing beyond the log.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.AsyncCallProvider {
    internal class SmsAsyncCall: IL1SmsAsyncCall {
        private readonly IL0DelegateHandler delegateHandler;
        private readonly ISmsHandler smsHandler;

        /// <summary>
        /// Holds only the most recent callback: a check started before an earlier one completes
        /// replaces it, and both results are then delivered to the newer callback.
        /// </summary>
        private Action<bool> checkNoSpaceOnSimCallback;


        internal SmsAsyncCall(IL0DelegateHandler delegateHandler, ISmsHandler smsHandler) {
            this.delegateHandler = delegateHandler;
            this.smsHandler = smsHandler;

            this.checkNoSpaceOnSimCallback = null;
        }


        public void AsyncCheckNoSpaceOnSim(Action<bool> callback) {
            this.checkNoSpaceOnSimCallback = callback;

            CheckNoSpaceOnSim checkObject = new CheckNoSpaceOnSim(this.smsHandler);
            IAsyncResult ar = checkObject.BeginCheckSmsCapacity(CheckNoSpaceOnSimCompleted, checkObject);
        }


        private void CheckNoSpaceOnSimCompleted(IAsyncResult ar) {
            using(Tracer tracer = new Tracer()) {
                try {
                    CheckNoSpaceOnSim checkObject = ar.AsyncState as CheckNoSpaceOnSim;
                    // Exceptions from ending the check or from invoking the callback are logged
                    // and not passed on; CheckSmsCapacity already turns read failures into false.
                    bool ok = checkObject.EndCheckSmsCapacity(ar);
                    this.delegateHandler.SyncInvoke(this.checkNoSpaceOnSimCallback, ok);
                } catch(Exception e) {
                    tracer.WriteErrorLine(e);
                }
            }            
        }


        public void AsyncRemoveSmsMessages() {
            RemoveSmsMessages removerObject = new RemoveSmsMessages(this.smsHandler);
            IAsyncResult ar = removerObject.BeginRemove(RemoveSmsMessagesCompleted, removerObject);
        }


        private static void RemoveSmsMessagesCompleted(IAsyncResult ar) {
            using(Tracer tracer = new Tracer()) {
                try {
                    RemoveSmsMessages removerObject = ar.AsyncState as RemoveSmsMessages;
                    removerObject.EndRemove(ar);
                } catch(Exception e) {
                    tracer.WriteErrorLine(e);
                }
            }            
        }
    }
}
