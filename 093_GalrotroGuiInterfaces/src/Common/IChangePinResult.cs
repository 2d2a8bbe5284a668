/*
 * Outcome of the change-PIN dialog: the old and new PIN, plus a flag telling whether a PIN was
 * entered.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IChangePinResult
    {
        string OldPin { get; set; }
        string NewPin { get; set; }

        bool PinWasEntered { get; set; }
    }
}
