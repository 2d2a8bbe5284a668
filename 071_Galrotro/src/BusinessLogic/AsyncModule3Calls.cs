/*
 * Starts Module3 operations (signal, WAN selection, PIN setting) without blocking the caller, each
 * through a proxy object built over the shared mobile connection services. Every public method
 * creates a new proxy, begins its call and passes that same proxy as the async state. The matching
 * static completion callback can then recover it from the IAsyncResult and end the call. Any
 * exception raised while ending a call is caught and written through a Tracer, so failures never
 * reach the caller of an Async method and show up only in the trace.
 */
using System;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    public class AsyncModule3Calls
    {
        #region Member fields

        /// <summary>
        /// Shared by every proxy created here; assigned once in the constructor and never null
        /// afterwards.
        /// </summary>
        private readonly IMobileConnectionServices mobileConnectionServices;

        #endregion

        #region Constructor

        public AsyncModule3Calls(IMobileConnectionServices mobileConnectionServices)
        {
            // Rejecting null here lets the Async methods hand the services to proxies without
            // further checks.
            if (mobileConnectionServices == null)
            {
                throw new ArgumentNullException("mobileConnectionServices");
            }

            this.mobileConnectionServices = mobileConnectionServices;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Calls signal method of Module3 asynchronously.
        /// </summary>
        /// <param name="operation">The new status.</param>
        public void AsyncSignal(OpCode operation)
        {
            Signal proxy = new Signal(mobileConnectionServices, operation);
            // The proxy doubles as the async state so that SignalCompleted can call EndCall on
            // this exact instance.
            proxy.BeginCall(SignalCompleted, proxy);
        }

        /// <summary>
        /// Static because everything it needs arrives in ar.AsyncState; runs when the signal call
        /// finishes.
        /// </summary>
        private static void SignalCompleted(IAsyncResult ar)
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    Signal proxy = ar.AsyncState as Signal;
                    proxy.EndCall(ar);
                }
                catch (Exception exception)
                {
                    trace.WriteErrorLine(exception);
                }
            }
        }

        /// <summary>
        /// Calls SelectWan method of Module3 asynchronously.
        /// </summary>
        /// <param name="operatorId">The new operator id.</param>
        /// <param name="connectionType">Type of the connection.</param>
        public void AsyncSelectWan(int operatorId, ConnectionType connectionType)
        {
            SelectWan proxy = new SelectWan(mobileConnectionServices, operatorId, connectionType);
            // Same pattern as AsyncSignal: the proxy is its own state, so SelectWanCompleted can
            // end the matching call.
            proxy.BeginSelect(SelectWanCompleted, proxy);
        }

        private static void SelectWanCompleted(IAsyncResult ar)
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    SelectWan instance = ar.AsyncState as SelectWan;
                    instance.EndSelect(ar);
                }
                catch (Exception exception)
                {
                    trace.WriteErrorLine(exception);
                }
            }
        }

        /// <summary>
        /// Begins a PIN change with the given value, PIN/PUK option and new PIN; completion is
        /// handled by SetPinCompleted, which only traces errors.
        /// </summary>
        public void AsyncSetPin( string value, PinPuk option, string newPin )
        {
            SetPIN proxy = new SetPIN(mobileConnectionServices,  value, option,  newPin);
            proxy.BeginSet(SetPinCompleted, proxy);  
        }

        private static void SetPinCompleted(IAsyncResult ar)
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    SetPIN proxy = ar.AsyncState as SetPIN;
                    proxy.EndSet(ar);
                }
                catch (Exception exception)
                {
                    trace.WriteErrorLine(exception);
                }
            }

        }

        #endregion
    }
}
