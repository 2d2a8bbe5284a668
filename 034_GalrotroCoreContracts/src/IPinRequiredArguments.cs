/*
 * PIN prompt request: whether saving is allowed or preset, attempts remaining, whether it is a
 * toggle request, and the result to fill in.
 */
namespace Galrotro.Core.Contracts
{
    public interface IPinRequiredArguments
    {
        bool SavePinAllowed { get; }
// ReSharper disable LocalizableElement
        int AttemptsRemaining { get; }
// ReSharper restore LocalizableElement
        bool SavePin { get; }
        bool IsToggleRequestPin { get; }

        IPinRequiredResult Result { get; }
    }
}
