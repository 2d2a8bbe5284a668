namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// All possible NW search (query) types (causes)
    /// </summary>
    internal enum NetworkQueryType
    {
        /// <summary>
        /// Query was initiated but we do not know which type it was
        /// </summary>
        Unknown,

        /// <summary>
        /// Manual NW selection (aka User query) 
        /// </summary>
        ManualSearch,

        /// <summary>
        /// Private NW selection (aka Startup query) 
        /// </summary>
        FirstNwAvailableTimeout
    }
}
