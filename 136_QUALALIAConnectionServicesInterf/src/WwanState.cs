/*
 * Overall WWAN state; Undefined is zero and therefore the default, and the values 0–7 are declared
 * out of order.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WwanState
    {
        Connected = 2,
        NoSim = 7,
        DeviceLocked = 6,
        ReadyToConnect = 5,
        AcquiringDataService = 4,
        SearchingForNetwork = 3,
        NoDevice = 1,
        Undefined = 0
    }
}
