/*
 * Takes a code and its confirmation as the same string pair that the views' confirm events raise,
 * and reports outcomes through OnLockingCodeConfirmed.
 */
using System;

namespace Galrotro.Gui.View.Options.Locking
{
  public interface ILockingCodeConfirmation
  {
    void ProcessConfirmLockingCode(string code, string confirmation);

    event Action<LockingCodeConfirmationInfo> OnLockingCodeConfirmed;

    void ProcessValidateNewLockingCode(string code, string confirmation);
  }
}
