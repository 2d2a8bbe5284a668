/*
 * Options view with a read-write tooltip location, unlike the write-only one in
 * IManagedToolTipView.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IToolTipOptionsView : IView
  {
    L0ToolTipLocation ToolTipLocation { get; set; }
  }
}
