/*
 * Notification prompt contract. Show takes text and HidePrompt hides it, NotificationAction
 * reports a bool, and MainConnection hands over an IMainConnection.
 */
using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface INotificationView
  {
    event Action<bool> NotificationAction;
    bool IsActive { get; set; }
    void Show(string text);
    void HidePrompt();
    void MainConnection(IMainConnection mainConnection);
  }
}
