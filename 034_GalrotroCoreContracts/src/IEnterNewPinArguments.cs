/*
 * Wraps the result object that a new-PIN prompt fills in.
 */
namespace Galrotro.Core.Contracts
{
    public interface IEnterNewPinArguments
    {
        #region properties

        IEnterNewPinResult Result { get; }

        #endregion
    }
}
