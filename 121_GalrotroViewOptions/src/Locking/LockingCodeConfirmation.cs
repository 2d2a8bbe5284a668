/*
 * Checks that a locking code matches its confirmation; the two public methods differ only in which
 * error message is shown on a mismatch.
 */
using System;
using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.View.Options.Locking
{
   public class LockingCodeConfirmation : ILockingCodeConfirmation
   {
      public event Action<LockingCodeConfirmationInfo> OnLockingCodeConfirmed;

      public void ProcessConfirmLockingCode(string code, string confirmation)
      {
         ConfirmLockingCode(code, confirmation, Strings.LockingCodeInvalid);
      }

      public void ProcessValidateNewLockingCode(string code, string confirmation)
      {
         ConfirmLockingCode(code, confirmation, Strings.LockingConfirmInvalid);
      }

      private void ConfirmLockingCode(string code, string confirmation, string message)
      {
         // This is plain string equality, so it is case-sensitive and two nulls count as a match.
         var isValid = (code == confirmation);

         if (!isValid)
         {
            DisplayMessages.DisplayErrorMessage(message, false);
         }

         // The event is raised on both outcomes and carries the code even when it is invalid, so
         // subscribers must check the validity flag.
         OnLockingCodeConfirmed(new LockingCodeConfirmationInfo(isValid, code));
      }
   }
}
