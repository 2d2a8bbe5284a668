/*
 * All three members are settable, so the prompt can record the PIN, the save choice and whether
 * anything was entered.
 */
namespace Galrotro.Core.Contracts
{
    public interface IEnterOrTogglePinResult
    {
        #region properties

        string EnteredPin { get; set; }
        bool PinShouldBeSaved { get; set; }
        bool PinWasEntered { get; set; }
        #endregion
    }
}
