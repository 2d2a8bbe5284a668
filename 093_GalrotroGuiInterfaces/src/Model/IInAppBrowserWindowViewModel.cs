/*
 * Holds an in-app browser's title and URL, with events for URL changes and closing.
 */
using System;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IInAppBrowserWindowViewModel
  {
    event Action<string> UrlChanged;
    string Title { get; }
    string ApplicationName { get; }
    string Url { get; set; }
    event Action CloseBrowser;
  }
}
