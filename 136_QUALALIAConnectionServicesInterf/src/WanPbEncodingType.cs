/*
 * Phonebook text encoding; None is zero, so it is the default.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanPbEncodingType
    {
        Ascii = 1,
        None = 0,
        Ucs = 2,
    }
}
