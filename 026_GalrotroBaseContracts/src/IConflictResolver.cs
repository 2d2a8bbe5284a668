namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Interface for conflicting applications
    /// </summary>
    public interface IConflictResolver
    {
        /// <summary>
        /// Block the conflicting applications
        /// </summary>
        /// <param name="logger">The logger to use</param>
        void Deactivate(ILogger logger);

        /// <summary>
        /// Return to the original status
        /// </summary>
        /// <param name="logger">The logger to use</param>
        void Reactivate(ILogger logger);
    }
}
