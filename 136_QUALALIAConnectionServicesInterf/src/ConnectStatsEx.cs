/*
 * Traffic totals and rates for one connection, passed whole to the UpdateConnectionStatsEx
 * callback; only ConnectDuration is 32-bit, and the other fields are 64-bit unsigned.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public struct ConnectStatsEx
    {
        public ulong BytesReceived;
        public ulong BytesTransmitted;
        public uint ConnectDuration;
        public ulong UserRateUplink;
        public ulong UserRateDownlink;
        public ulong ActualRateUplink;
        public ulong ActualRateDownlink;
    }
}
