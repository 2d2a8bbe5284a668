/*
 * New-PIN request carrying a PUK and the result object to fill in.
 */
namespace Galrotro.Core.Contracts
{
    public interface INewPinRequiredArguments
    {
        string Puk { get; }
        INewPinRequiredResult Result { get; }
    }
}
