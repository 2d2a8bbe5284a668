/*
 * Event data holding a list of unsigned 16-bit ids, which can only be assigned through the
 * internal constructor.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.BusinessLogic
{
    public class CAEventArgs : EventArgs
    {
        public List<UInt16> FoundIds { get; private set; }

        internal CAEventArgs(List<UInt16> foundIds)
        {
            FoundIds = foundIds;
        }

    }
}
