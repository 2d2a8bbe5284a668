namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Result of unloading the wireless API. Success is the default value.
    /// </summary>
    public enum Win32WlanApiUnloadingResult
    {
        Success,

        AlreadyUnloaded,

        HandleNotClosed,
        DllNotFreed,

        /// <summary>
        /// The WLAN service stopped before the client handle was closed.
        /// </summary>
        ServiceNotActive
    }
}
