/*
 * Combinable connect-cause flags: UnknownCause means no bit is set, and All sets all eight low
 * bits.
 */
using System;

namespace Galrotro.Core.Contracts
{
    [Flags]
    public enum ConnectReason
    {
        UnknownCause = 0,
        ByUser = 1,
        ByABC = 2,
        NotByMisalia = 4,
        AbcCheckConnectivity = 8,
        All = 255
    }

}
