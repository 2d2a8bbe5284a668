/*
 * Triplet request results; Success is zero and each failure cause is nonzero.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanTripletRequest
    {
        Success = 0,
        FailedNohandler = 4,
        BadRand = 3,
        ErrorMemoryAlloc = 2,
        NoUiIfaceSet = 1,
    }
}
