/*
 * Conflict entry pairing an application's display name with whether it is to be resolved; both
 * values are set once by the internal constructor and are read-only to callers.
 */
namespace Galrotro.Core.Internals.ConflictManager
{
    using Galrotro.Core.Contracts;

    internal class ConflictInfo : IL2ConflictInfo
    {
        internal ConflictInfo(string name, bool isResolved)
        {
            this.Name = name;
            this.IsResolved = isResolved;
        }

        #region Implementation of IL2ConflictInfo

        public string Name { get; private set; }

        public bool IsResolved { get; private set; }
        #endregion
    }
}
