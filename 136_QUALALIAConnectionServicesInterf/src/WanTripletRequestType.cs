/*
 * Requested triplet kind; Default is zero, _2G one and _3G two.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanTripletRequestType
    {
        Default = 0,
        _3G = 2,
        _2G = 1,
    }
}
