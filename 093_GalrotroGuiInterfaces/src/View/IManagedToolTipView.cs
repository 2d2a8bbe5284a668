/*
 * Write-only property through which a tooltip location is pushed into a view.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IManagedToolTipView
  {
    L0ToolTipLocation ToolTipLocation { set; }
  }
}
