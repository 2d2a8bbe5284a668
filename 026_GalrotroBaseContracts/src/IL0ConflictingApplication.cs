using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A single conflicting application
    /// </summary>
    public interface IL0ConflictingApplication : IL0ConflictingApplicationInfo
    {
        /// <summary>
        /// The oem string as supported by this application
        /// </summary>
        string Oem { get; }

        /// <summary>
        /// The os string as supported by this application
        /// </summary>
        string Os { get; }

        /// <summary>
        /// The shutdown type as necessary to shutdown this application in the correct manner
        /// </summary>
        L0ConflictingApplicationShutdownType Shutdown { get; }

        /// <summary>
        /// The restart type as necessary to restart this application in the correct manner
        /// </summary>
        L0ConflictingApplicationRestartType Restart { get; }

        /// <summary>
        /// The meta data of the special dll component type to be found in this application
        /// </summary>
        string SpecialDllName { get; }

        /// <summary>
        /// Gets a collection of detailed component information attached to this conflicting application
        /// </summary>
        /// <param name="components">The collection that contains all conflicting application components on return</param>
        void GetComponents(IList<IL0ConflictingApplicationComponent> components);
    }
}
