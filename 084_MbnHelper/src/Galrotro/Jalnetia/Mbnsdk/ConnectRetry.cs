using System.Diagnostics;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Tracks whether a newly seen device failed its first connect; Retry allows at most 10
    /// attempts for that device id.
    /// </summary>
    internal class ConnectRetry
    {
        private string deviceId = string.Empty;
        private bool firstConnect = false;
        private int numAttempts = 0;

        /// <summary>
        /// Is the device a new one and did it fail during it's first connect.
        /// The filter part will be called on each service availability event,
        /// which might conflict with updating numAttempts.
        /// So this method should not have any side effects!
        /// </summary>
        internal bool Retry(string deviceId)
        {
            return firstConnect && numAttempts < 10 && deviceId == this.deviceId;
        }

        internal void NewDeviceActions(string deviceId)
        {
            ClearConnectRetry();
            firstConnect = true;
            this.deviceId = deviceId;
        }

        internal void ClearConnectRetry()
        {
            firstConnect = false;
            deviceId = string.Empty;
            numAttempts = 0;
        }
        internal void IncrementNumAttempts()
        {
            // The value logged is the count from before the increment.
            JalnetiaLogger.Log(TraceLevel.Info, "connectRetry:numAttempts=" + (numAttempts++).ToString());
        }
    }
}
