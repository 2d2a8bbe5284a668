using System;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Data classes (radio access technologies) as bits; the values are those of MBN_DATA_CLASS,
    /// from which the classes are cast. Automatic (no bit) lets the device choose.
    /// </summary>
    [Flags]
    public enum MbbDataClass
    {
        Automatic = 0,
        Gprs = 0x1,
        Edge = 0x2,
        UmtsFdd = 0x4,
        HsdpaUmtsFdd = 0x8,
        Hsupa = 0x10,
        Lte = 0x20,
        OneXRtt = 0x10000,
        OneXEvdo = 0x20000,
        OneXEvdoRevA = 0x40000,
        OneXEvdv = 0x80000,
        ThreeXRtt = 0x100000,
        OneXEvdoRevB = 0x200000,
        Umb = 0x400000,
        Custom = unchecked((int)0x80000000)
    }
}
