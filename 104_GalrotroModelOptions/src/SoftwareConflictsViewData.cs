/*
 * Holds the two conflict flags and a private copy of the given conflicts, so the source list can
 * be reused without changing this object.
 */
using System.Collections.Generic;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;

namespace Galrotro.Model.Options
{
    public class SoftwareConflictsViewData : ISoftwareConflictsViewData
    {
        private readonly List<IL2Conflict> conflicts;

        public bool AreConflictsManaged { get; set; }
        public bool IsAutomaticResolution { get; set; }
        public IEnumerable<IL2Conflict> Conflicts { get { return conflicts; } }

        public SoftwareConflictsViewData(IEnumerable<IL2Conflict> conflicts, bool areConflictsManaged, bool isAutomaticResolution)
        {
            AreConflictsManaged = areConflictsManaged;
            IsAutomaticResolution = isAutomaticResolution;
            this.conflicts = new List<IL2Conflict>(conflicts);
        }

        public void AddConflict(IL2Conflict conflict, bool isResolved)
        {
            // Stores a new ConflictInfo with the given id and name, using isResolved as its
            // Deactivated flag; the passed conflict is left untouched.
            conflicts.Add(new ConflictInfo(conflict.Id, conflict.Name, isResolved));
        }
    }
}
