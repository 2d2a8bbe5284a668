/*
 * Displays IVsraAlert entries along with a flag telling whether new logs are present.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IVsraUpdatesView
  {
    void DisplayAlerts(bool containsNewLogs, IEnumerable<IVsraAlert> alerts);
  }
}
