/*
 * Header compression flags; CompMax is 4, the same value as Rfc2507, so the two compare equal.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanProfileHComp
    {
        CompMax = 4,
        Rfc3095 = 8,
        Rfc2507 = 4,
        Rfc1144 = 2,
        Default = 1,
        Off = 0,
        NotSupported = 0
    }
}
