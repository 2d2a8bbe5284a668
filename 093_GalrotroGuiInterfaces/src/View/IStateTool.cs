/*
 * Checkable ITool with an option setter, an AutoReset flag, a ResetChecked call and a read-write
 * IOptionSet.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IStateTool : ITool
  {
    void SetOption(IOption newOption);
    bool Checked { get; set; }
    bool AutoReset { get; set; }
    IOptionSet OptionSetInternal { get; set; }
    void ResetChecked();
  }
}
