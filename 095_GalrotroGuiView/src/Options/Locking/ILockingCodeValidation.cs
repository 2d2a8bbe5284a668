/*
 * Handles whole-code checks; its signature matches the views' code-validation events.
 */
namespace Galrotro.Gui.View.Options.Locking
{
  public interface ILockingCodeValidation
  {
    void ProcessValidateLockingCode(RequestWithResponsePin<LockingCodeValidationRequest, bool> request);
  }
}
