/*
 * Event arguments stamped with a tick count, either passed in or taken from
 * TickProvider.GetTickCount() at construction. Only the constructors set it.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public class TickCountEventArgs : EventArgs
    {
        public long TickCount { get; private set; }

        public TickCountEventArgs()
            : this(Base.Contracts.TickProvider.GetTickCount())
        {
        }

        public TickCountEventArgs(long tickCount)
        {
            TickCount = tickCount;
        }
    }
}
