/*
 * Contract for a radio connection service built on IService. It exposes the connection start time,
 * current, previous and collected counters for both data transfer and duration, settable reset
 * baselines, commands to connect and disconnect, and success and failure events.
 */
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    public interface IRadioService : IService
    {
        System.DateTime ConnectionStarted { get; }
        bool HasDataTransfer { get; }
        long CurrentDataTransfer { get; }
        long PreviousDataTransfer { get; }
        long CollectedDataTransfer { get; }
        /// <summary>
        /// Unlike the other counters this one has a setter, so the data-transfer baseline at reset
        /// can be written from outside.
        /// </summary>
        long DataTransferAtReset { get; set; }
        long Duration { get; }
        long CurrentDuration { get; }
        long PreviousDuration { get; }
        long CollectedDuration { get; }
        long DurationAtReset { get; set; }
        bool IsVolumeBased { get; }
        event MisaliaAction ConnectionOk;  // Invoked when a connection successfully established
        event MisaliaAction ConnectionNok; // Invoked if a connection attempt was not successful
        void ChangeState();
        void DoManualConnect();
        void DisconnectStandby();
        void Disconnect();
    }
}
