/*
 * EnteredPuk is read-only here, while the PIN and the entered flag are writable.
 */
namespace Galrotro.Core.Contracts
{
    public interface IEnterNewPinResult
    {
        #region properties

        string EnteredPuk { get; }
        string EnteredPin { get; set; }
        bool PinWasEntered { get; set; }

        #endregion
    }
}
