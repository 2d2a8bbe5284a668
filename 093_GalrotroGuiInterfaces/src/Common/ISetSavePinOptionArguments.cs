/*
 * Asks whether the PIN should be saved, and carries the Result for the PIN options.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface ISetSavePinOptionArguments
    {
        bool PinShouldBeSaved { get; }

        ISetSavePinOptionResult Result { get; }
    }
}
