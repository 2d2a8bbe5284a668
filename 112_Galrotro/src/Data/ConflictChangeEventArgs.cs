/*
 * Carries three lists of ushort ids (deactivated, ignored and found) as the payload of a
 * conflict-change event. The constructor keeps the caller's list references without copying or
 * null checks, and each property returns that same instance.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Data
{
    /// <summary>
    /// ushort is not a CLS-compliant type, and every constructor parameter and property here
    /// exposes it, so the class opts out of CLS compliance.
    /// </summary>
    [CLSCompliant(false)]
    public class ConflictChangeEventArgs : EventArgs
    {
        private readonly List<ushort> deactivatedIds;
        private readonly List<ushort> ignoredIds;
        private readonly List<ushort> foundIds;

        public ConflictChangeEventArgs(List<ushort> deactivatedIds, List<ushort> ignoredIds, List<ushort> foundIds)
        {
            this.deactivatedIds = deactivatedIds;
            this.ignoredIds = ignoredIds;
            this.foundIds = foundIds;
        }

        public List<ushort> DeactivatedIds
        {
            get { return deactivatedIds; }
        }

        public List<ushort> IgnoredIds
        {
            get { return ignoredIds; }
        }

        public List<ushort> FoundIds
        {
            get { return foundIds; }
        }
    }
}
