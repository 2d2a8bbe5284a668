/*
 * Declares a view that raises events to confirm an old code, validate a new one and check single
 * key characters, and receives the confirmation results back.
 */
using System;

namespace Galrotro.Gui.View.Options.Locking
{
  public interface IChangeLockingCodeView
  {
    event Action<string, string> OnConfirmOldLockingCode;

    event Action<RequestWithResponsePin<LockingCodeValidationRequest, bool>> OnValidateNewLockingCode;

    event Action<string, string> OnConfirmNewLockingCode;

    void ProcessOldLockingCodeConfirmed(LockingCodeConfirmationInfo info);

    void ProcessNewLockingCodeConfirmed(LockingCodeConfirmationInfo info);

    event Action<RequestWithResponsePin<char, bool>> OnValidateKeyCode;
  }
}
