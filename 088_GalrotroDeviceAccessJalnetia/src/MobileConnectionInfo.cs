/*
 * Snapshot of a mobile connection's data counters and connection state, each group paired with its
 * own change-ticks value. Setters are internal, so only this assembly fills it, while consumers
 * read it through the data and state interfaces.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class MobileConnectionInfo : IL1MobileConnectionInfo, IL1MobileConnectionInfoAboutData,
        IL1MobileConnectionInfoAboutState
    {
        public long DataDownload
        {
            get;
            internal set;
        }

        public long DataUpload
        {
            get;
            internal set;
        }

        public long DataChangeTicks
        {
            get;
            internal set;
        }

        public L1ConnectionState State
        {
            get;
            internal set;
        }

        public long StateChangeTicks
        {
            get;
            internal set;
        }

        /// <summary>
        /// Every value, the enum state included, goes through its own ToString, giving one
        /// bracketed, semicolon-separated line.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "[DataDownload={0};DataUpload={1};DataChangeTicks={2};State={3};StateChangeTicks={4}]",
                DataDownload.ToString(), DataUpload.ToString(), DataChangeTicks.ToString(), this.State.ToString(), StateChangeTicks.ToString());
        }
    }
}
