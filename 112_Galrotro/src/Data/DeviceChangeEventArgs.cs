/*
 * Carries event data describing a device change as four lists of names: ports that were inserted
 * or removed, and disks that were inserted or removed. The read-only properties hand back exactly
 * the lists given to the constructor.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Data
{
    public class DeviceChangeEventArgs : EventArgs
    {
        private readonly List<string> insertedPorts;
        private readonly List<string> removedPorts;

        private readonly List<string> insertedDisks;
        private readonly List<string> removedDisks;

        public List<string> InsertedPorts { get { return insertedPorts; } }
        public List<string> RemovedPorts { get { return removedPorts; } }

        public List<string> InsertedDisks { get { return insertedDisks; } }
        public List<string> RemovedDisks { get { return removedDisks; } }

        /// <summary>
        /// The lists are stored as passed, without copying or null checks, so a null argument stays
        /// null and later changes to a caller's list show through the matching property.
        /// </summary>
        public DeviceChangeEventArgs(List<string> insertedPorts, List<string> removedPorts, List<string> insertedDisks, List<string> removedDisks)
        {
            this.insertedPorts = insertedPorts;
            this.removedPorts = removedPorts;
            this.insertedDisks = insertedDisks;
            this.removedDisks = removedDisks;
        }
    }
}
