/*
 * MSL operation selector; Verify is zero, so it is the default.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum MslOp
    {
        Unlock = 1,
        Lock = 2,
        Verify = 0,
    }
}
