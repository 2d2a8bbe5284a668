/*
 * SMS coding flags, one bit each; WanSmsCodingIndex gives each bit's position.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanSmsCoding
    {
        Ascii = 16,
        Turkish = 8,
        Ucs2 = 4,
        _8Bit = 2,
        _7Bit = 1,
        Unknown = 0,
    }
}
