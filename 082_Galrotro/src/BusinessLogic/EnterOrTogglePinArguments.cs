/*
 * Carries the inputs for a PIN prompt that may also toggle the PIN: whether saving is allowed,
 * whether a PIN is saved, remaining attempts and whether to toggle. It also carries a Result that
 * the prompt fills in. Both constructors are internal, and the arguments constructor creates an
 * empty Result whose PIN is null and whose flags are false.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class EnterOrTogglePinArguments : IEnterOrTogglePinArguments
    {
        #region IEnterOrTogglePinArguments Members

        public bool SavingPinIsAllowed { get; set; }

        public bool PinIsSaved { get; set; }

        public int RemainingPinAttempts { get; set; }

        public bool PinShouldBeToggled { get; set; }

        public IEnterOrTogglePinResult Result { get; set; }

        #endregion IEnterOrTogglePinArguments Members

        #region Internals

        internal EnterOrTogglePinArguments()
        {
            Result = new EnterOrTogglePinResult();
        }

        #endregion Internals
    }

    internal class EnterOrTogglePinResult : IEnterOrTogglePinResult
    {
        #region IEnterOrTogglePinResult Members

        public string EnteredPin { get; set; }

        public bool PinShouldBeSaved { get; set; }

        public bool PinWasEntered { get; set; }

        #endregion IEnterOrTogglePinResult Members

        #region Internals

        internal EnterOrTogglePinResult()
        {
        }

        #endregion Internals
    }
}
