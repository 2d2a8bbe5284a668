/*
 * Compares an entered locking code with its confirmation, shows the given error text when they
 * differ, and in either case raises OnLockingCodeConfirmed with the result and the code. The two
 * public methods differ only in which error text they pass.
 */
using System;
using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.Locking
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
            // String equality is ordinal and case-sensitive, so two null inputs count as
            // confirmed.
            var isConfirmed = code == confirmation;

            if (!isConfirmed)
            {
                DisplayMessages.DisplayErrorMessage(message, false);
            }

            OnLockingCodeConfirmed(new LockingCodeConfirmationInfo(isConfirmed, code));
        }
    }
}
