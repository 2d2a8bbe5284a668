/*
 * Passes SIM PIN state into the enter-or-toggle PIN dialog and carries back its result. The state
 * covers whether saving the PIN is allowed, whether it is saved, the remaining attempts, and
 * whether the dialog is for toggling the PIN request rather than entering the PIN.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Model.PinPuk
{
    internal class EnterOrTogglePinArguments : IEnterOrTogglePinArguments
    {
        public bool SavingPinIsAllowed { get; private set; }
        public bool PinIsSaved { get; private set; }
        public int RemainingPinAttempts { get; private set; }
        public bool PinShouldBeToggled { get; private set; }
        public IEnterOrTogglePinResult Result { get; private set; }

        internal EnterOrTogglePinArguments(bool savingPinIsAllowed, bool pinIsSaved, int remainingPinAttempts, bool pinShouldBeToggled)
        {
            SavingPinIsAllowed = savingPinIsAllowed;
            PinIsSaved = pinIsSaved;
            RemainingPinAttempts = remainingPinAttempts;
            PinShouldBeToggled = pinShouldBeToggled;
            Result = new EnterOrTogglePinResult();
        }
    }
}
