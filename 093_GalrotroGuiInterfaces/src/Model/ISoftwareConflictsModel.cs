/*
 * Extends IOptionsModel with a view-data round trip: read, write back, or create a fresh
 * ISoftwareConflictsViewData.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface ISoftwareConflictsModel : IOptionsModel
    {
        ISoftwareConflictsViewData GetViewData();

        void SetModelFromViewData(ISoftwareConflictsViewData viewData);

        ISoftwareConflictsViewData CreateCleanViewData();
    }
}
