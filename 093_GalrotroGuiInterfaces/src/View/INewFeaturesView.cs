/*
 * User control with MoveNext and Close events, flags for startup display and forward navigation,
 * an EnableAbcAssistant switch and page browsing by URI string.
 */
using System;

namespace Galrotro.Gui.Interfaces.View
{
  public interface INewFeaturesView : IUserControl
  {
    event EventHandler MoveNext;
    bool ShowAtStartup { get; set; }
    bool AllowMoveNext { get; set; }
    void EnableAbcAssistant(bool enabled);
    event EventHandler Close;
    void BrowsePage(string uri);
  }
}
