/*
 * Encryption requirement for a RAS entry; None is zero and Optional is three.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum RasEntryEncryptionType
    {
        Optional = 3,
        RequireMax = 2,
        Require = 1,
        None = 0,
    }
}
