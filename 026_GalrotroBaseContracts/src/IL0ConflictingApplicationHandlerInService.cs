namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Implements a conflicting application handler for being used in the service
    /// </summary>
    public interface IL0ConflictingApplicationHandlerInService
    {
        /// <summary>
        /// Loads conflicting applications 
        /// </summary>
        /// <param name="filename">The filename of the source the conflicting applications, if any, must be read from</param>
        /// <param name="applicationBlock">The application block containing the conflicting applications on return</param>
        /// <returns>True if the information was read successfully, otherwise false</returns>
        bool LoadApplications(string filename, out IL0ConflictingApplicationBlock applicationBlock);
    }
}
