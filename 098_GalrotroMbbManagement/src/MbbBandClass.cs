/*
 * Declares band classes as single bits, so several can be held in one value by OR-ing them. NONE
 * is zero, the 18 numbered classes take bits 0 through 17, and CUSTOM takes the top bit.
 */
using System;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Frequency band classes as bits; the values are those of MBN_BAND_CLASS.
    /// </summary>
    [Flags]
    public enum MbbBandClass
    {
        BandClass_NONE = 0x00000000,
        BandClass_0 = 0x00000001,
        BandClass_I = 0x00000002,
        BandClass_II = 0x00000004,
        BandClass_III = 0x00000008,
        BandClass_IV = 0x00000010,
        BandClass_V = 0x00000020,
        BandClass_VI = 0x00000040,
        BandClass_VII = 0x00000080,
        BandClass_VIII = 0x00000100,
        BandClass_IX = 0x00000200,
        BandClass_X = 0x00000400,
        BandClass_XI = 0x00000800,
        BandClass_XII = 0x00001000,
        BandClass_XIII = 0x00002000,
        BandClass_XIV = 0x00004000,
        BandClass_XV = 0x00008000,
        BandClass_XVI = 0x00010000,
        BandClass_XVII = 0x00020000,
        /// <summary>
        /// 0x80000000 does not fit in int, so the unchecked cast turns it into the sign bit, and
        /// CUSTOM is negative (int.MinValue).
        /// </summary>
        BandClass_CUSTOM = unchecked((int)0x80000000)
    }
}
