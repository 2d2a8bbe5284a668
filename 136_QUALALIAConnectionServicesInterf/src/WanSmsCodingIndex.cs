/*
 * Bit positions for WanSmsCoding; for example, Ascii 4 gives 1 << 4 = 16. MaxCodes counts the
 * positions.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanSmsCodingIndex
    {
        MaxCodes = 5,
        Ascii = 4,
        Turkish = 3,
        Ucs2 = 2,
        _8Bit = 1,
        _7Bit = 0,
    }
}
