/*
 * Runs a network scan on the thread pool behind a Begin/End pair that shares one
 * AsyncResultNoResult. BeginQuery queues QueryHelper with the result object, and QueryHelper runs
 * Query and completes that result. EndQuery casts the same object back and ends it, so it must
 * receive what BeginQuery returned.
 */
using System;
using System.Threading;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.AsyncCallProvider {
    /// <summary>
    /// Runs a single network scan on a pool thread; IL1MobileDeviceAccess scans without a query type.
    /// </summary>
    internal class QueryAvailableNetworks {
        private readonly IL1MobileDeviceAccess mobileDeviceAccess2;
        private readonly L1NetworkQueryType type;


        internal QueryAvailableNetworks(IL1MobileDeviceAccess mobileDeviceAccess, L1NetworkQueryType type) {
            this.mobileDeviceAccess2 = mobileDeviceAccess;
            this.type = type;
        }


        internal AsyncResultNoResult BeginQuery(AsyncCallback callback, object state) {
            AsyncResultNoResult asyncResultNoResult = new AsyncResultNoResult(callback, state);

            ThreadPool.QueueUserWorkItem(QueryHelper, asyncResultNoResult);

            return asyncResultNoResult;
        }


        internal void EndQuery(IAsyncResult asyncResultNoResult) {
            AsyncResultNoResult ar = (AsyncResultNoResult)asyncResultNoResult;
            ar.EndInvoke();
        }


        /// <summary>
        /// Exceptions from the scan are logged and swallowed here, so QueryHelper completes the
        /// result with null for them as well.
        /// </summary>
        private void Query() {
            Tracer tracer = new Tracer();

            try {
                this.mobileDeviceAccess2.QueryAvailableNetworks();
            } catch (Exception e) {
                tracer.WriteErrorLine(e);
            } finally {
                tracer.Dispose();
            }
        }


        private void QueryHelper(Object asyncResultNoResult) {
            AsyncResultNoResult ar = (AsyncResultNoResult)asyncResultNoResult;

            try {
                Query();
                // The false argument marks the completion as not synchronous, which fits because
                // this runs on a pool thread rather than inside BeginQuery.
                ar.SetAsCompleted(null, false);
            } catch (Exception ex) {
                ar.SetAsCompleted(ex,  false);
            }
        }
    }
}
