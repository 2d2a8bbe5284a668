/*
 * Raw interface kind; its only named value is Mbapi, which is two.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanRawIntfc
    {
        Mbapi = 2,
    }
}
