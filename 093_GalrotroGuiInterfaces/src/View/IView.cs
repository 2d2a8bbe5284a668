/*
 * Base view contract with visibility and enabled flags plus an Init method.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IView
  {
    bool Visible { get; set; }
    bool Enabled { get; set; }
    void Init();
  }
}
