/*
 * Start and exit settings view with a start mode, an exit mode and an ask-before-closing flag, all
 * read-write.
 */
using Galrotro.Data;
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IStartAndExitView : IView
  {
    L0QualaliaStartMode StartOptions { get; set; }

    QualaliaExitMode CloseOptions { get; set; }

    bool AskBeforeClosing { get; set; }
  }
}
