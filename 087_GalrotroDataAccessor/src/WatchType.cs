namespace Galrotro.DataAccessor
{
    /// <summary>
    /// Kind of change source watched: a directory or the registry.
    /// </summary>
    public enum WatchType
    {
        /// <summary>
        /// Directory watch
        /// </summary>
        Directory,

        /// <summary>
        /// Registry watch
        /// </summary>
        Registry
    }
}
