namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Result of loading the wireless API. Success is the default value.
    /// </summary>
    public enum Win32WlanApiLoadingResult
    {
        Success,

        AlreadyLoaded,

        DllNotLoaded,
        HandleNotOpened,

        /// <summary>
        /// The WLAN service is not running, so no client handle could be opened.
        /// </summary>
        ServiceNotActive
    }
}
