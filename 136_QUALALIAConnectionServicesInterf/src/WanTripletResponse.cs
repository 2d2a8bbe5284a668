/*
 * Triplet outcome passed to TripletResponse; Success is zero.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanTripletResponse
    {
        NoDevice = 1,
        Success = 0,
        NoTripletsFromDevice = 3,
        CsimFailed = 2,
    }
}
