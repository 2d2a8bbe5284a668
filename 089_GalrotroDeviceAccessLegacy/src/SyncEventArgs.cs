using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Implementations are handed to a provider as ISyncRequestEventArgs, so the strategy can only
    /// be set by the subclass itself, through the protected setter.
    /// </summary>
    internal abstract class SyncEventArgs : TickCountEventArgs, ObraTo.ISyncRequestEventArgs
    {
        /// <summary>
        /// Left at the default SyncExecStrategy value until a subclass sets it; nothing here forces
        /// it to be assigned.
        /// </summary>
        private SyncExecStrategy execStrategy;

        /// <summary>
        /// All sync operations must implement this method.
        /// The sync operation implementation should take into account the value in the ExecutionStrategy property
        /// and should throw a DA exception with the proper error code if necessary.
        /// Also the operation should check by itself the timeout (should be handled it in the sync request implementation).
        /// </summary>
        /// <param name="sender">The provider that triggered this request</param>
        public abstract void Execute(Object sender);

        /// <summary>
        /// Gets or sets the execution strategy to use for the sync operation (deferred or immediate)
        /// </summary>
        protected internal SyncExecStrategy ExecutionStrategy
        {
            get
            {
                return execStrategy;
            }
            protected set
            {
                execStrategy = value;
            }
        }
    }
}
