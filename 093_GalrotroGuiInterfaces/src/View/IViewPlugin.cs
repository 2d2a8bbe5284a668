/*
 * Plugin that reports whether it is configured and exposes its IUserControl content.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IViewPlugin
  {
    bool IsConfigured();
    IUserControl Content { get; }
  }
}
