using System;

namespace Galrotro.Gui.Interfaces.View
{
  /// <summary>
  /// Provides an interface for displaying brandable activation pages like SERD.
  /// </summary>
  public interface IInAppBrowserWindow
  {
    /// <summary>
    /// Raised when the browser window is closed, so the owner can react.
    /// </summary>
    event Action BrowserClosed;

    void ShowBrowser();

    /// <summary>
    /// Kept apart from showing, so the owner chooses when the browser's resources are released.
    /// </summary>
    void DisposeBrowser();
  }
}
