/*
 * Holds a conflict's fixed id and name, along with Deactivated, Resolved and Postponed flags that
 * all start false and can be changed only from inside the assembly.
 */
using System;

using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.ConflictHandling
{
    internal class Conflict : IL2Conflict
    {
        #region Properties

        public Int16 Id { get; private set; }
        public String Name { get; private set; }
        public Boolean Deactivated { get; internal set; }
        internal Boolean Resolved { get; set; }
        internal Boolean Postponed { get; set; }

        #endregion

        internal Conflict(Int16 id, String name)
        {
            this.Id = id;
            this.Name = name;

            this.Deactivated = false;
            this.Resolved = false;
            this.Postponed = false;
        }
    }
}
