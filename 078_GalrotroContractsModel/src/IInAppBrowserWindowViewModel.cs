using System;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// State of the in-app browser window; UrlChanged reports navigation.
  /// </summary>
  public interface IInAppBrowserWindowViewModel
  {
    event Action<String> UrlChanged;
    /// Returns the title of the current page.
    string Title { get; }

    string ApplicationName { get; }

    String Url { get; set;}

    event Galrotro.Base.Contracts.MisaliaAction CloseBrowser;
  }
}
