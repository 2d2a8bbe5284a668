/*
 * View that displays an IMessagingObject and also carries IView's flags and Init.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IMessagingView : IView
  {
    void DisplayMessaging(IMessagingObject messagingObject);
  }
}
