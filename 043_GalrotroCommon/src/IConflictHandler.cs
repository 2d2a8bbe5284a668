namespace Galrotro.Common
{
    /// <summary>
    /// Interface for the handler of a conflicting application, loaded by the service from
    /// Galrotro.ConflictHandler{id}.dll.
    /// </summary>
    public interface IConflictHandler
    {
        /// <summary>
        /// Block the conflicting application
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Return to the original status
        /// </summary>
        void Reactivate();
    }
}
