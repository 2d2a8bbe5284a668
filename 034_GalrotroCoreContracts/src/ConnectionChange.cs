/*
 * Flags saying which parts of a connection changed; the values combine bitwise.
 */
using System;

namespace Galrotro.Core.Contracts
{
    [Flags]
    public enum ConnectionChange
    {
        Status =            1,
        ThroughputSample =  2,
        Invalidated =       4
    }
}
