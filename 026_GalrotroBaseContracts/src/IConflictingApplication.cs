/*
 * A full conflicting-application record that extends the Id, GuiName and Type from
 * IConflictingApplicationInfo with Oem, Os, application-wide shutdown and restart modes, a
 * SpecialDllName and its components.
 */
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IConflictingApplication : IConflictingApplicationInfo
    {
        string Oem { get; }
        string Os { get; }

        ConflictingApplicationShutdownType Shutdown { get; }
        ConflictingApplicationRestartType Restart { get; }

        string SpecialDllName { get; }

        /// <summary>
        /// Adds the components to a list the caller owns, so the caller chooses and reuses the
        /// collection.
        /// </summary>
        void GetComponents(IList<IConflictingApplicationComponent> components);
    }
}
