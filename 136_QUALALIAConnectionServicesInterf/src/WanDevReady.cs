/*
 * Device readiness values; ImsiReady is one and None is zero.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanDevReady
    {
        None = 0,
        ImsiReady = 1,
    }
}
