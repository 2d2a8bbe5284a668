/*
 * Holds the current LAN link state, a connected flag and a speed, which internal code updates; a
 * new instance starts disconnected at speed 0.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.LanManager
{
    internal class LanCurrentInfo : IL2LanCurrentInfo
    {
        #region IL2LanCurrentInfo implementation

        public bool Connected { get; internal set; }

        public long Speed { get; internal set; }
        #endregion

        internal LanCurrentInfo()
        {
            Connected = false;
            Speed = 0;
        }
    }
}
