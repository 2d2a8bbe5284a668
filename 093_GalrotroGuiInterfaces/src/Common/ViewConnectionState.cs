/*
 * Gives the three connection states a view shows, including a transition between them.
 */
namespace Galrotro.Gui.Interfaces.Common
{
  public enum ViewConnectionState
  {
    Disconnected,
    Transition,
    Connected
  }
}
