using System;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Internal contract over IL2GlobalWifi; WISPr log-on and log-off calls only start or cancel
    /// work, and their outcome arrives later through the two events below rather than as a return
    /// value.
    /// </summary>
    internal interface IGlobalWifi : IL2GlobalWifi
    {
        /// <summary>
        /// Raised when a log-on started by WisprLogOn ends, and also for CancelWisprLogOn, so
        /// handlers must expect a result for a cancelled attempt too.
        /// </summary>
        event Action<L2GlobalWifiFunctionResult> WisprLoggingOnFinished;
        /// <summary>
        /// Raised when a log-off started by WisprLogOff ends, and also for CancelWisprLogOff; it is
        /// separate from the log-on event so both flows can be told apart.
        /// </summary>
        event Action<L2GlobalWifiFunctionResult> WisprLoggingOffFinished;
        
        /// <summary>
        /// Checks if WIFI is connected to the internet.
        /// <para />(synchronous, call it in a BackgroundWorker)
        /// </summary>
        /// <param name="result">Result of function execution.</param>
        /// <returns><b>True</b>, when there's an INET connection, otherwise <b>false</b>.</returns>
        bool HasInternetConnection(out L2GlobalWifiFunctionResult result);

        /// <summary>
        /// Checks if <paramref name="ssid"/> is a known SSID.
        /// </summary>
        /// <param name="ssid">SSID of connected wifi.</param>
        /// <param name="result">Result of function execution.</param>
        /// <returns><b>True</b> if known SSID, otherwise <b>false</b>.</returns>
        bool IsKnownSsid(string ssid, out L2GlobalWifiFunctionResult result);

        // Wispr login-logout -->

        /// <summary>
        /// Starts WISPr log on for <paramref name="ssid"/>.
        /// <para />(event: <b>WisprLoggingOnFinished</b>, thread safe)
        /// </summary>
        /// <param name="ssid">SSID of connected wifi.</param>
        void WisprLogOn(string ssid);

        /// <summary>
        /// Cancels WISPr log on for <paramref name="ssid"/>.
        /// <para />(event: <b>WisprLoggingOnFinished</b>, thread safe)
        /// </summary>
        /// <param name="ssid">SSID of connected wifi.</param>
        void CancelWisprLogOn(string ssid);

        /// <summary>
        /// Starts WISPr log off for <paramref name="ssid"/>.
        /// <para />(event: <b>WisprLoggingOffFinished</b>, thread safe)
        /// </summary>
        /// <param name="ssid">SSID of connected wifi.</param>
        void WisprLogOff(string ssid);

        /// <summary>
        /// Cancels WISPr log off for <paramref name="ssid"/>.
        /// <para />(event: <b>WisprLoggingOffFinished</b>, thread safe)
        /// </summary>
        /// <param name="ssid">SSID of connected wifi.</param>
        void CancelWisprLogOff(string ssid);
        // <-- Wispr login-logout
    }
}
