using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// The status is stored on the request, so callers read Status only after Execute has finished.
    /// </summary>
    [Serializable]
    sealed class GetProviderStatusRequest : Request
    {
        public GetProviderStatusRequest()
        {
        }

        /// <summary>
        /// Synchronous operation. Blocking. 
        /// </summary>
        /// <param name="client">callback client</param>
        /// <param name="state">operation state. Defacto network/interface provider indicator</param>
        internal GetProviderStatusRequest(AsyncCallbackEx client, object state)
            : base(state, client)
        {
        }

        /// <summary>
        /// Reads the provider status
        /// </summary>
        /// <param name="state"> the state of the operation (network/interface)</param>
        internal override void Execute(Object state)
        {
            // Blocking device read; Status keeps its previous value if this throws.
            this.Status = SingleThreadActor.MIII.GetProviderStatus();
        }

        public L1ProviderStatusData Status { get; private set; }
    }
}
