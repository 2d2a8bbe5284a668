/*
 * Declares a view for setting a locking code: it requests validation of the code, raises a
 * confirmation, and takes back the validity flag and the confirmation result.
 */
using System;

namespace Galrotro.Gui.View.Options.Locking
{
  public interface ISetLockingCodeView
  {
    event Action<RequestWithResponsePin<LockingCodeValidationRequest, bool>> OnValidateLockingCode;

    event Action<string, string> OnConfirmLockingCode;

    void ProcessLockingCodeValidated(bool isValid);

    void ProcessLockingCodeConfirmed(LockingCodeConfirmationInfo info);

    event Action<RequestWithResponsePin<char, bool>> OnValidateKeyCode;
  }
}
