using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A single conflicting application component
    /// </summary>
    public interface IL0ConflictingApplicationComponent
    {
        /// <summary>
        /// The type of the conflicting application component
        /// </summary>
        L0ConflictingApplicationComponentType Type { get; }

        /// <summary>
        /// The name of the component
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The algorithm for the shutdown process of the conflicting application component
        /// </summary>
        L0ConflictingApplicationShutdownType Shutdown { get; }

        /// <summary>
        /// The zero-based order of the shutdown procedure for the conflicting application component
        /// </summary>
        short ShutdownOrder { get; }

        /// <summary>
        /// The algorithm for the restart process of the conflicting application component
        /// </summary>
        L0ConflictingApplicationRestartType Restart { get; }

        /// <summary>
        /// The zero-based order of the restart procedure for the conflicting application component
        /// </summary>
        short RestartOrder { get; }

        /// <summary>
        /// Gets a collection of valid versions as strings
        /// </summary>
        /// <param name="versions">The collection of strings that holds all valid versions on return</param>
        void GetVersions(IList<string> versions);
    }
}
