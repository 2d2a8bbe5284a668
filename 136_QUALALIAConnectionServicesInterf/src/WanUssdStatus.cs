/*
 * USSD status passed to UssdMessage; Done is zero and Error is the highest at 6.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanUssdStatus
    {
        Error = 6,
        NotSupported = 4,
        NetTimeout = 5,
        OtherClientResponded = 3,
        NetCanceled = 2,
        ActionRequired = 1,
        Done = 0,
    }
}
