/*
 * Holds the LAN state snapshot that LanManager.HandleChanges rewrites under its lock; it starts
 * disconnected with speed 0.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.LanManager
{
    internal class LanCurrentInfo : IL2LanCurrentInfo
    {
        public bool Connected { get; internal set; }
        public long Speed { get; internal set; }
        internal LanCurrentInfo()
        {
            Connected = false;
            Speed = 0;
        }
    }
}
