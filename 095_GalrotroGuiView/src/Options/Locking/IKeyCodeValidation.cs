/*
 * Handles key checks; its signature matches the views' OnValidateKeyCode events.
 */
namespace Galrotro.Gui.View.Options.Locking
{
  public interface IKeyCodeValidation
  {
    void ProcessValidateKeyCode(RequestWithResponsePin<char, bool> request);
  }
}
