/*
 * Reply to a PIN prompt: the PIN, the save choice, and whether a PIN was given.
 */
namespace Galrotro.Core.Contracts
{
    public interface IPinRequiredResult
    {
        string Pin { get; set; }
        bool SavePin { get; set; }
        bool PinGiven { get; set; }
    }
}
