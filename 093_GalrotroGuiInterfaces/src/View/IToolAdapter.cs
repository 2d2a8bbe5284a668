/*
 * Sets a tool's visibility and caption through two separate calls.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IToolAdapter
  {
    void SetVisible(bool visible);

    void SetCaption(string caption);
  }
}
