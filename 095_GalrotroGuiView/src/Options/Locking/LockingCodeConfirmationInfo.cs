/*
 * Result of a code confirmation: whether code and confirmation matched, plus the entered code,
 * which is passed even on a mismatch.
 */
namespace Galrotro.Gui.View.Options.Locking
{
    public struct LockingCodeConfirmationInfo
    {
        public LockingCodeConfirmationInfo(bool isConfirmed, string lockingCode) : this()
        {
            IsLockingCodeConfirmed = isConfirmed;
            LockingCode = lockingCode;
        }

        public bool IsLockingCodeConfirmed { get; private set; }

        public string LockingCode { get; private set; }
    }
}
