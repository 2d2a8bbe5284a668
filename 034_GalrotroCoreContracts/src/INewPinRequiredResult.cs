/*
 * Reply to a new-PIN request: read-only PUK, the chosen PIN, and whether a PIN was given.
 */
namespace Galrotro.Core.Contracts
{
    public interface INewPinRequiredResult
    {
        string Puk { get; }
        string Pin { get; set; }
        bool PinGiven { get; set; }
    }
}
