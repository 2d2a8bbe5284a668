/*
 * Queued request that stores an operator id and a connection type. When Execute runs, it passes
 * both to SelectWan on SingleThreadActor.MIII. It exposes no result.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    using System;

    using Galrotro.Data;

    /// <summary>
    /// Selects the WAN
    /// </summary>
    [Serializable]
    internal sealed class SelectWanRequest : Request
    {
        private readonly int operatorId;
        private readonly ConnectionType connType;

        /// <summary>
        /// The parameterless constructor leaves the operator id at 0 and the connection type at its
        /// default value.
        /// </summary>
        public SelectWanRequest()
        {}

        internal SelectWanRequest(int operatorId, ConnectionType connectionType, AsyncCallbackEx client, object state) 
            : base(state, client)
        {
            this.operatorId = operatorId;
            this.connType = connectionType;
        }

        /// <summary>
        /// Executes the call to WAN
        /// </summary>
        internal override void Execute(object state)
        {
            // The state argument is not used; only the stored fields are passed on.
            SingleThreadActor.MIII.SelectWan(this.operatorId, this.connType);
        }
    }
}
