/*
 * Checks an object value and displays a warning for a value judged invalid.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IValidator
  {
    bool Validate(object value);
    void DisplayWarning(object invalidValue);
  }
}
