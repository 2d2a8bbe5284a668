/*
 * Immutable record of one software conflict that is handed back to the conflict handler: its Id
 * and Name, plus whether the user chose to deactivate it.
 */
namespace Galrotro.Gui.Model.SoftwareConflicts
{
    using Galrotro.Core.Contracts;

    internal class ConflictInfo : IL2Conflict
    {
        public short Id { get; private set; }

        public string Name { get; private set; }
        
        public bool Deactivated { get; private set; }

        internal ConflictInfo(
            short id,
            string name,
            bool deactivated)
        {
            this.Id = id;
            this.Name = name;
            this.Deactivated = deactivated;
        }
    }
}
