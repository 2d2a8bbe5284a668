/*
 * Declares a view that checks each typed key through an event, raises a code confirmation and
 * accepts the confirmation result.
 */
using System;

namespace Galrotro.Gui.View.Options.Locking
{
  public interface IEnterLockingCodeView
  {
    event Action<RequestWithResponsePin<char, bool>> OnValidateKeyCode;

    event Action<string, string> OnConfirmLockingCode;

    void ProcessLockingCodeConfirmed(LockingCodeConfirmationInfo info);
  }
}
