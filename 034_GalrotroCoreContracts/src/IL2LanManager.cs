/*
 * Exposes the LAN permission and display name, and returns a current-state snapshot on request.
 */
namespace Galrotro.Core.Contracts
{
    public interface IL2LanManager
    {
        #region properties

        bool IsAllowed { get; }

        string DisplayName { get; }

        #endregion

        #region methods

        IL2LanCurrentInfo GetCurrentInfo();

        #endregion
    }
}
