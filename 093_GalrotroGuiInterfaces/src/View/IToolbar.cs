/*
 * Ribbon toolbar contract built on Infragistics UltraWinToolbars types. It covers the minimized
 * state with a user-initiated flag, a tooltip toggle, a tab per IFunction, tool registration, a
 * key, option sets and the ApplicationMenu.
 */
using System.Collections.Generic;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IToolbar
  {
    bool IsMinimized { get; set; }
    bool MinimizedRibbonStateInitiatedByUser { get; }
    bool ShowToolTips { get; set; }
    void AddTab(IFunction function);

    ApplicationMenu ApplicationMenu { get; }
    void RegisterTool(ITool tool);
    IEnumerable<IFunction> Functions { get; }

    string Key { get; set; }

    void AddOptionSet(OptionSet optionSet);
  }
}
