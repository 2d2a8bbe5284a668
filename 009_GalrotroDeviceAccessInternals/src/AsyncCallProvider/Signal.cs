/*
 * Sends one device signal with an OpCode on a thread-pool thread. The object stores the operation
 * and one of two access objects, setting the other field to null. BeginCall queues CallHelper with
 * a fresh AsyncResultNoResult; CallHelper runs Call and completes that result with null or with
 * the exception, and EndCall ends the same object. Unlike the query and SMS workers, Call rethrows
 * after logging, so failures reach the result.
 */
using System;
using System.Threading;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.AsyncCallProvider {
    internal class Signal {
        private readonly IMobileConnectionServices mobileDeviceAccess;
        private readonly IL1MobileDeviceAccess mobileDeviceAccess2;
        private readonly OpCode opc;


        internal Signal(IMobileConnectionServices mobileDeviceAccess, OpCode opc) {
            this.mobileDeviceAccess = mobileDeviceAccess;
            this.mobileDeviceAccess2 = null;
            this.opc = opc;
        }


        internal Signal(IL1MobileDeviceAccess mobileDeviceAccess, OpCode opc) {
            this.mobileDeviceAccess = null;
            this.mobileDeviceAccess2 = mobileDeviceAccess;
            this.opc = opc;
        }


        internal AsyncResultNoResult BeginCall(AsyncCallback callback, object state) {
            AsyncResultNoResult asyncResultNoResult = new AsyncResultNoResult(callback, state);

            ThreadPool.QueueUserWorkItem(CallHelper, asyncResultNoResult);

            return asyncResultNoResult;
        }


        internal void EndCall(IAsyncResult asyncResultNoResult) {
            AsyncResultNoResult ar = (AsyncResultNoResult)asyncResultNoResult;
            ar.EndInvoke();
        }


        /// <summary>
        /// Uses the non-null access field; the tick count is always 0. Signal errors are
        /// logged and passed on to EndCall. Signal(OpCode, tick) is a member of
        /// IL1MobileConnectionServices, so the mobile device access is asked for that interface.
        /// </summary>
        private void Call() {
            Tracer tracer = new Tracer();

            try {
                // If the stored IL1MobileDeviceAccess does not implement
                // IL1MobileConnectionServices, the cast throws InvalidCastException, which takes
                // the same logged-and-rethrown path as any other signal error.
                if(this.mobileDeviceAccess != null) {
                    this.mobileDeviceAccess.Signal(opc);
                } else {
                    ((IL1MobileConnectionServices)this.mobileDeviceAccess2).Signal(opc, 0);
                }
            } catch(Exception e) {
                tracer.WriteErrorLine(e);
                // Rethrowing is what lets CallHelper hand the exception to SetAsCompleted; the
                // finally block still disposes the tracer first.
                throw;
            } finally {
                tracer.Dispose();
            }
        }


        private void CallHelper(Object asyncResultNoResult) {
            AsyncResultNoResult ar = (AsyncResultNoResult)asyncResultNoResult;

            try {
                this.Call();
                ar.SetAsCompleted(null, false);
            } catch (Exception ex) {
                ar.SetAsCompleted(ex, false);
            }
        }
    }
}
