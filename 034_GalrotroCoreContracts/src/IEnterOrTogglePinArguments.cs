/*
 * Inputs for a PIN prompt: read-only flags and an attempt count, plus a Result object the prompt
 * writes back to.
 */
namespace Galrotro.Core.Contracts
{
    public interface IEnterOrTogglePinArguments
    {
        #region properties

        bool SavingPinIsAllowed { get; }
        int RemainingPinAttempts { get; }
        bool PinIsSaved { get; }
        bool PinShouldBeToggled { get; }
        IEnterOrTogglePinResult Result { get; }

        #endregion
    }
}
