/*
 * Exposes a read-only sequence of IJumpListTool entries for jump-list use.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IJumpListFilter
  {
    IEnumerable<IJumpListTool> JumpListTools { get; }
  }
}
