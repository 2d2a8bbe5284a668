/*
 * LAN snapshot: a connected flag and a speed given as a long.
 */
namespace Galrotro.Core.Contracts
{
    public interface IL2LanCurrentInfo
    {
        #region properties

        bool Connected { get; }

        long Speed { get; }

        #endregion
    }
}
