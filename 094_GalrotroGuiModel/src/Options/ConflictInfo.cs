/*
 * Immutable holder for the id, name and deactivated flag of one software conflict, set once
 * through the internal constructor.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Model.Options
{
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
