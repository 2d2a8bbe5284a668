/*
 * Writable PUK text plus a flag telling whether one was entered.
 */
namespace Galrotro.Core.Contracts
{
    public interface IEnterPukResult
    {
        #region properties

        string EnteredPuk { get; set; }
        bool PukWasEntered { get; set; }

        #endregion
    }
}
