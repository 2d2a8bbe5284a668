/*
 * Immutable conflict record whose id, name and deactivated flag are set once by the constructor
 * and exposed read-only through IL2Conflict.
 */
namespace Galrotro.Model.Options
{
    using Core.Contracts;

    internal class ConflictInfo : IL2Conflict
    {
        public short Id { get; private set; }

        public string Name { get; private set; }

        public bool Deactivated { get; private set; }

        internal ConflictInfo(short id, string name, bool deactivated)
        {
            Id = id;
            Name = name;
            Deactivated = deactivated;
        }
    }
}
