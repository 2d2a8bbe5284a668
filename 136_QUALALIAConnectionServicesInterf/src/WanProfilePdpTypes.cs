/*
 * PDP type flags; Max is 5, which equals X25 | Ipv6, and Default equals Unknown (0).
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanProfilePdpTypes
    {
        Max = 5,
        Ppp = 16,
        Ospih = 8,
        Ipv6 = 4,
        Ip = 2,
        X25 = 1,
        Default = 0,
        Unknown = 0
    }
}
