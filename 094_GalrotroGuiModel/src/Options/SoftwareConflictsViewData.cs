using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using MBB = Galrotro.Resources;

namespace Galrotro.Gui.Model.Options
{
    /// <summary>
    /// Snapshot handed to the options view; its conflict list is a private copy.
    /// </summary>
    internal class SoftwareConflictsViewData : ISoftwareConflictsViewData
    {
        public bool AreConflictsManaged { get; set; }
        public bool IsAutomaticResolution { get; set; }

        /// <summary>
        /// Owned copy, so later refills of the model's buffer do not change this snapshot.
        /// </summary>
        readonly List<IL2Conflict> conflicts;

        /// <summary>
        /// Gets all currently present conflicts.
        /// </summary>
        public IEnumerable<IL2Conflict> Conflicts { get { return conflicts; } }

        internal SoftwareConflictsViewData(IEnumerable<IL2Conflict> conflicts, bool areConflictsManaged, bool isAutomaticResolution)
        {
            AreConflictsManaged = areConflictsManaged;
            IsAutomaticResolution = isAutomaticResolution;
            // Copies the sequence; a null argument throws here.
            this.conflicts = new List<IL2Conflict>(conflicts);
        }

        /// <summary>
        /// Adds a new conflict information at the end of the list of conflict information.
        /// </summary>
        /// <param name="conflict">The conflict to be added.</param>
        /// <param name="isResolved">Represents whether or not the conflict was resolved.</param>
        public void AddConflict(IL2Conflict conflict, bool isResolved)
        {
            // Adds a new entry built from the conflict's id and name, so the list does not share
            // the given instance.
            conflicts.Add(new ConflictInfo(conflict.Id, conflict.Name, isResolved));
        }
    }
}
