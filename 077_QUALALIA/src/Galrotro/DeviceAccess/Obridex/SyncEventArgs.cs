using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// Abstract class for related execution strategy
    /// </summary>
    abstract class SyncEventArgs : TickCountEventArgs, ObraTo.ISyncRequestEventArgs
    {
        /// <summary>
        /// Each request carries the strategy the synchronizer checks against its run state to
        /// decide whether it runs or is dropped.
        /// </summary>
        private SyncExecStrategy execStrategy;

        /// <summary>
        /// Method for execute the synchronized (delayed!) operation.
        /// </summary>
        /// <param name="sender">Reference of the sender class (e.g. M3)</param>
        abstract public void Execute(object sender);


        #region Properties

        /// <summary>
        /// Subclasses set this in their constructor; it is read both when a request is queued and
        /// again when it runs.
        /// </summary>
        protected internal SyncExecStrategy ExecutionStrategy
        {
            get { return execStrategy; }
            protected set { execStrategy = value; }
        }

        #endregion Properties
    }
}
