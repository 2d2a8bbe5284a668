/*
 * Read-only global timing values, idle-time and idle-throughput thresholds chosen by a mobile
 * flag, and a lookup of a VPN client description by name.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0GlobalSettings
    {
        int TimeUntilSimIsReady { get; }
        int TimeUntilReportingIsFinished { get; }
        int TimeUntilOpcoFileIsChanged { get; }
        /// <summary>
        /// Both thresholds come back through out parameters, and forMobile picks which pair is
        /// returned.
        /// </summary>
        void GetMinimumIdleTimeAndMaximumIdleThroughput(bool forMobile, out long time, out long throughput);
        IL0GlobalVpnClient GetVpnClient(string clientName);
    }
}
