/*
 * Update event kinds 0–3, passed to the TraceFilterUpdEvt callback.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum UpdateEvents
    {
        UpdateConnectionStatsEx = 3,
        UpdTxRxBytesEx = 2,
        UpdateBattery = 1,
        UpdateRssi = 0,
    }
}
