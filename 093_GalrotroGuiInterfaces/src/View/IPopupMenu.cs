/*
 * Menu tool that also exposes its child ITool items as a read-only sequence.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IPopupMenu : IMenuTool
  {
    IEnumerable<ITool> MenuItems { get; }
  }
}
