/*
 * Holds a fixed copy of one LAN connection's name and speed. LanManager.GetConnection builds one
 * so callers get values rather than the managed connection object.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.LanManager
{
    internal class LanConnection : IL2LanConnection
    {
        /// <summary>
        /// Set only by the internal constructor, so the value cannot change after construction.
        /// </summary>
        public string Name { get; private set; }

        public long Speed { get; private set; }

        internal LanConnection(string name, long speed)
        {
            Name = name;
            Speed = speed;
        } 
    }
}
