/*
 * Accepts an IUserControl plugin to add to a standard view.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IStandardViewPlugin
  {
    void AddPlugin(IUserControl plugin);
  }
}
