/*
 * Registration screen user control with MoveBack, RegisterApplication and Close events, a
 * back-navigation flag and page browsing by URI string.
 */
using System;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IRegistrationScreenView : IUserControl
  {
    event EventHandler MoveBack;
    event EventHandler RegisterApplication;
    event EventHandler Close;

    bool AllowMoveBack { get; set; }

    void BrowsePage(string uri);
  }
}
