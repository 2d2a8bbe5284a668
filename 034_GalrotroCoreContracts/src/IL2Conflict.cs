/*
 * One conflict entry: a short Id, a name and a deactivated flag, all read-only.
 */
namespace Galrotro.Core.Contracts
{
    public interface IL2Conflict
    {
        #region properties

        short Id { get; }

        string Name { get; }

        bool Deactivated { get; }

        #endregion
    }
}
