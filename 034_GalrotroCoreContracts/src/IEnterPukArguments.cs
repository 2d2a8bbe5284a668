/*
 * Remaining PUK attempts go in, and the Result object carries the answer.
 */
namespace Galrotro.Core.Contracts
{
    public interface IEnterPukArguments
    {
        #region properties

        int RemainingPukAttempts { get; }
        IEnterPukResult Result { get; }

        #endregion
    }
}
