/*
 * Holds a conflict's id and name, fixed at construction, plus deactivated, resolved and postponed
 * flags that all start false. Only Deactivated is publicly readable, and every flag is set from
 * inside the assembly.
 */
namespace Galrotro.Core.Internals.ConflictHandling
{
    using Galrotro.Core.Contracts;

    internal class Conflict : IL2Conflict
    {
        public short Id { get; private set; }
        public string Name { get; private set; }
        public bool Deactivated { get; internal set; }
        internal bool Resolved { get; set; }
        internal bool Postponed { get; set; }
        
        internal Conflict(short id, string name)
        {
            this.Id = id;
            this.Name = name;
            this.Deactivated = false;
            this.Resolved = false;
            this.Postponed = false;
        }
    }
}
