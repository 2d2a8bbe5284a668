namespace QUALALIA.ApplicationHost.Impl
{
    internal partial class ServiceManager
    {
        /// <summary>
        /// Pauses the periodic modem poll (through RequestPolling) while a dialog waits for the user.
        /// </summary>
        internal void SuspendM3Poll()
        {
            FireRequestPolling(false);
        }

        internal void ResumeM3Poll()
        {
            FireRequestPolling(true);
        }
    }
}
