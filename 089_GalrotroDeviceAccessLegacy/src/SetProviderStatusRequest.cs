/*
 * Queued request that carries an L1ProviderStatusData value, which Execute hands to
 * SetProviderStatus on SingleThreadActor.MIII. The constructor and Execute both run inside a
 * Tracer scope. That scope writes any exception's text as an error line and then rethrows it, so
 * the caller still sees the failure.
 */
using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
	/// <summary>
	/// Requests a change of the provider status.
	/// </summary>
	[Serializable]
	internal sealed class SetProviderStatusRequest : Request
	{
        private readonly L1ProviderStatusData statusData;

        public SetProviderStatusRequest()
        {}

        internal SetProviderStatusRequest(L1ProviderStatusData statusData, AsyncCallbackEx client, object state) 
            : base (state, client)
        {
            using (Tracer entryTracer = new Tracer())
            {
                try
                {
                    this.statusData = statusData;
                }
                catch (Exception e)
                {
                    entryTracer.WriteErrorLine(e.ToString());
                    // A bare throw keeps the original stack trace.
                    throw;
                }
            }
        }
        /// <summary>
        /// Should be called ONLY by the queue thread processor.
        /// </summary>
        internal override void Execute(object state)
        {
            using (Tracer entryTracer = new Tracer())
            {
                try
                {
                    // The state argument is ignored; the status data captured at construction is
                    // what gets applied.
                    SingleThreadActor.MIII.SetProviderStatus(this.statusData);
                }
                catch (Exception e)
                {
                    entryTracer.WriteErrorLine(e.ToString());
                    throw;
                }
            }
        }
    }
}
