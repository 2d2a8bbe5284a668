/*
 * Bit flags; setting both gives 3, NoDisconnect combined with WillReconnect.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanInheritFlags
    {
        WillReconnect = 2,
        NoDisconnect = 1,
    }
}
