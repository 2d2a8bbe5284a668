/*
 * Options-model contract for conflict management that round-trips through a view-data object.
 * GetViewData fills one, SetModelFromViewData applies an edited one back, and CreateCleanViewData
 * supplies a fresh one.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    // Model for control "Conflict Management"
    public interface ISoftwareConflictsModel : IOptionsModel
    {
        ISoftwareConflictsViewData GetViewData();
        void SetModelFromViewData(ISoftwareConflictsViewData viewData);
        ISoftwareConflictsViewData CreateCleanViewData();
    }

    public interface ISoftwareConflictsViewData
    {
        bool AreConflictsManaged { get; set; }
        bool IsAutomaticResolution { get; set; }
        IEnumerable<IL2Conflict> Conflicts { get; }
        void AddConflict(IL2Conflict conflict, bool isResolved);
    }
}
