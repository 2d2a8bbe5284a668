/*
 * Reply to a PUK prompt: the PUK and whether one was given.
 */
namespace Galrotro.Core.Contracts
{
    public interface IPukRequiredResult
    {
        string Puk { get; set; }
        bool PukGiven { get; set; }
    }
}
