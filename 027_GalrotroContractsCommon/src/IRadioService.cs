using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Common
{
    /// <summary>
    /// Common contract for mobile and wireless LAN connections. Counters reset by storing the
    /// collected value in the matching AtReset property, so a since-reset amount is Collected minus
    /// AtReset; for example 5000 collected with 3000 at reset gives 2000.
    /// </summary>
    public interface IRadioService : IService
    {
        #region Counters

        /// <summary>
        /// Gets the date/time the last connection was started.
        /// </summary>
        DateTime ConnectionStarted { get; }
        /// <summary>
        /// Check if any data transfer has been done
        /// </summary>
        bool HasDataTransfer { get; }
        /// <summary>
        /// Data transfer for the current connection (since connection started)
        /// This value is reset to zero on each network connection and disconnection.
        /// </summary>
        long CurrentDataTransfer { get; }
        /// <summary>
        /// Data transfer value for the previous network connection
        /// </summary>
        long PreviousDataTransfer { get; }
        /// <summary>
        /// Data transfer value since last reset. Do not change this value.
        /// </summary>
        long CollectedDataTransfer { get; }
        /// <summary>
        /// Data transfer value at last reset. Reset a counter by setting this property
        /// to CollectedDataTransfer
        /// </summary>
        long DataTransferAtReset { get; set; }
        /// <summary>
        /// Duration (I.e session time) since last reset - do not change this value.
        /// Provides the current duration if connected and previous duration at this moment
        /// if disconnected. To get an estimated duration in real time use "CurrentDuration"
        /// if connected otherwise use "PreviousDuration"
        /// </summary>
        long Duration { get; }
        /// <summary>
        /// Gets the duration in milliseconds for the current sessison (I.e since last 
        /// connected/disconnected). If connected the value returned is the estimated value at
        /// this moment, otherwise it's PreviousDuration.
        /// </summary>
        long CurrentDuration { get; }
        /// <summary>
        /// Gets the duration in milliseconds for the current sessison (I.e since last 
        /// connected/disconnected).
        /// </summary>
        long PreviousDuration { get; }
        /// <summary>
        /// Since last reset counter - do not change value
        /// </summary>
        long CollectedDuration { get; }
        /// <summary>
        /// Duration (I.e session time) at last reset - reset by setting this property to
        /// the value seen in "CollectedDuration"
        /// </summary>
        long DurationAtReset { get; set; }
        /// <summary>
        /// IsVolumeBased determines if the counter is counted on purpose on duration or 
        /// data transfer. This member makes it possible to determine what is stored in the 
        /// recent counter logs.
        /// </summary>
        bool IsVolumeBased { get; }
        #endregion
        #region ConnectionState

        /// <summary>
        /// This event is sent when the connection state is ok
        /// </summary>
        event MisaliaAction ConnectionOk;
        /// <summary>
        /// This event is sent when the connection state is not ok
        /// </summary>
        event MisaliaAction ConnectionNok;
        /// <summary>
        /// Switches connection state to either connect or disconnect
        /// </summary>
        void ChangeState();

        /// <summary>
        /// Starts a connection on user request rather than toggling, unlike ChangeState which picks
        /// connect or disconnect from the current state.
        /// </summary>
        void DoManualConnect();
        /// <summary>
        /// Disconnects and leaves the connection in standby; listeners see the state through
        /// ConnectionOk and ConnectionNok rather than a return value.
        /// </summary>
        void DisconnectStandby();

        #endregion
    }
}
