/*
 * One process or service within a conflicting application, with its own shutdown and restart
 * modes, and ShutdownOrder and RestartOrder values kept next to each mode.
 */
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IConflictingApplicationComponent
    {
        ConflictingApplicationComponentType Type { get; }
        string Name { get; }

        ConflictingApplicationShutdownType Shutdown { get; }
        short ShutdownOrder { get; }

        ConflictingApplicationRestartType Restart { get; }
        short RestartOrder { get; }

        /// <summary>
        /// Adds the known version strings to a list the caller supplies.
        /// </summary>
        void GetVersions(IList<string> versions);
    }
}
