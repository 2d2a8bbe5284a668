/*
 * Contract for selecting a function by its string key.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IFunctionSelector
  {
    void SetSelectedFunction(string key);
  }
}
