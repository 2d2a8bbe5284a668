/*
 * Conflicts view: SetViewData loads an ISoftwareConflictsViewData, and GetViewData takes one and
 * returns one.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface ISoftwareConflictsView : IView
  {
    void SetViewData(ISoftwareConflictsViewData viewData);

    ISoftwareConflictsViewData GetViewData(ISoftwareConflictsViewData viewData);
  }
}
