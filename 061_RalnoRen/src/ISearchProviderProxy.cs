namespace RalnoRen
{
    /// <summary>
    /// Exposes how many searches are still outstanding, so callers can tell when searching is idle.
    /// </summary>
    internal interface ISearchProviderProxy
    {
        /// <summary>
        /// This property let the monitor object know about number of outstanding search requests.
        /// <returns>Current number of active of search requests.</returns>
        /// </summary>
        long SearchRequestNumber();
    }
}
