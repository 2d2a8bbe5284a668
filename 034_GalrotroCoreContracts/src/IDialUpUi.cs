/*
 * Starts a dial-up connection by entry name and reports the outcome as a bool.
 */
namespace Galrotro.Core.Contracts
{
    public interface IDialUpUi
    {
        #region methods

        bool ConnectDialUp(string entryName);

        #endregion
    }
}
