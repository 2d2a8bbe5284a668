/*
 * Holds the old and new PIN entries and whether a PIN was supplied.
 */
namespace Galrotro.Core.Contracts {

    public interface IChangePinResult
    {
        string OldPin { get; set; }

        string NewPin { get; set; }

        bool PinGiven { get; set; }

        int AttemptsRemaining { get; }
    }
}
