/*
 * Conflict list for the software conflicts view, with flags for managed conflicts and automatic
 * resolution. AddConflict records each conflict together with its resolved state.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface ISoftwareConflictsViewData
    {
        bool AreConflictsManaged { get; set; }
        bool IsAutomaticResolution { get; set; }
        IEnumerable<IL2Conflict> Conflicts { get; }
        void AddConflict(IL2Conflict conflict, bool isResolved);
    }
}
