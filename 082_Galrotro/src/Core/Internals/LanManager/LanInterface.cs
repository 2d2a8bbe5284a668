/*
 * Describes one network adapter as tracked by LanManager. HandleChanges treats an adapter as the
 * same interface when both Name and UniqueId match, reusing this object. It calls InvalidateObject
 * once the adapter is no longer reported.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;
using ILanInterface = Galrotro.Core.Interfaces.ILanInterface;

namespace Galrotro.Core.Internals.LanManager
{
    internal class LanInterface : ILanInterface
    {
        public string Name { get; private set; }
        public bool IsValidObject { get; private set; }

        public long Index { get; private set; }

        /// <summary>
        /// Together with Name, this is the identity HandleChanges matches on. Index alone is not
        /// used for matching.
        /// </summary>
        internal Guid UniqueId { get; private set; }

        internal void InvalidateObject()
        {
            IsValidObject = false;
        }

        internal LanInterface(string name, Guid uniqueId, long index)
        {
            Name = name;
            IsValidObject = true;
            UniqueId = uniqueId;
            Index = index;
        }
    }
}
