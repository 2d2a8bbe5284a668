/*
 * Tool that accepts a text string through SetText.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface ITextTool
  {
    void SetText(string text);
  }
}
