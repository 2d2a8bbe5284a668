/*
 * Read-write selected IOption of a state option tool.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IStateOptionTool
  {
    IOption SelectedOption { get; set; }
  }
}
