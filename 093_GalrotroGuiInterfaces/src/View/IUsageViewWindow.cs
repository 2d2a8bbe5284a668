/*
 * Window that exposes its IUsageView and shows it for a given WinForms IWin32Window.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IUsageViewWindow
  {
    void ShowUsageView(System.Windows.Forms.IWin32Window currentView);

    IUsageView UsageView { get; }
  }
}
