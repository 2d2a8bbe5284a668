/*
 * Starts device signals and network queries without waiting for them. The constructor fills one of
 * two device access fields and sets the other to null. Each call builds a worker object, begins it
 * with the worker itself as async state and returns. The static completion handlers recover that
 * worker from AsyncState, call its End method and log any exception instead of passing it on.
 */
using System;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.AsyncCallProvider {
    internal class MobileAsyncCall: IL1MobileAsyncCall {
        private readonly IMobileConnectionServices mobileDeviceAccess;
        private readonly IL1MobileDeviceAccess mobileDeviceAccess2;


        internal MobileAsyncCall(IMobileConnectionServices mobileDeviceAccess) {
            this.mobileDeviceAccess = mobileDeviceAccess;
            this.mobileDeviceAccess2 = null;
        }


        internal MobileAsyncCall(IL1MobileDeviceAccess mobileDeviceAccess) {
            this.mobileDeviceAccess = null;
            this.mobileDeviceAccess2 = mobileDeviceAccess;
        }


        /// <summary>
        /// The signal is built around whichever field is set; the IAsyncResult from BeginCall is
        /// dropped, so completion and errors are seen only in SignalCompleted.
        /// </summary>
        public void AsyncSignal(OpCode operation) {
            Signal signal;

            if(this.mobileDeviceAccess != null) {
                signal = new Signal(this.mobileDeviceAccess, operation);
            } else {
                signal = new Signal(this.mobileDeviceAccess2, operation);
            }

            signal.BeginCall(SignalCompleted, signal);
        }


        private static void SignalCompleted(IAsyncResult ar) {
            using(Tracer tracer = new Tracer()) {
                try {
                    // The worker arrives as AsyncState because AsyncSignal passed it to BeginCall;
                    // if it were missing, the null reference would be caught and logged below.
                    Signal signal = ar.AsyncState as Signal;
                    signal.EndCall(ar);
                } catch(Exception e) {
                    tracer.WriteErrorLine(e);
                }
            }
        }


        public void AsyncQueryAvailableNetworks(L1NetworkQueryType type) {
            QueryAvailableNetworks query = new QueryAvailableNetworks(this.mobileDeviceAccess2, type);
            query.BeginQuery(QueryAvailableNetworksCompleted, query);
        }


        private static void QueryAvailableNetworksCompleted(IAsyncResult ar) {
            using(Tracer tracer = new Tracer()) {
                try {
                    QueryAvailableNetworks query = ar.AsyncState as QueryAvailableNetworks;
                    query.EndQuery(ar);
                } catch(Exception e) {
                    tracer.WriteErrorLine(e);
                }
            }
        }
    }
}
