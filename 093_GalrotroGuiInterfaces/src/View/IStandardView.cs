using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.View
{
  /// <summary>
  /// The standard window: the small window for shortcuts and programs, one of the startup
  /// windows the user can switch between.
  /// </summary>
  public interface IStandardView : IDialogView, ISwitchView
  {
    /// <summary>
    /// Builds the application menu from the menu tools given.
    /// </summary>
    void GenerateApplicationMenu(IEnumerable<IMenuTool> menuitems);

    /// <summary>
    /// The id of the process that shows the window.
    /// </summary>
    int ProcessId { get; }
  }
}
