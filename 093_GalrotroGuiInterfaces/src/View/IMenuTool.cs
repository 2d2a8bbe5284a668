/*
 * Extends ITool with a method that triggers the tool's click from code.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IMenuTool : ITool
  {
    void InvokeToolClick();
  }
}
