/*
 * Extends a service with connection start time and data transfer and duration counters, events for
 * connection success or failure, and manual connect and standby disconnect.
 */
using System;

using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IRadioService : IService
  {
    DateTime ConnectionStarted { get; }
    bool HasDataTransfer { get; }
    long CurrentDataTransfer { get; }
    long PreviousDataTransfer { get; }
    long CollectedDataTransfer { get; }
    /// <summary>
    /// This and DurationAtReset are the only settable counters; all other transfer and duration
    /// values are read-only.
    /// </summary>
    long DataTransferAtReset { get; set; }
    long Duration { get; }
    long CurrentDuration { get; }
    long PreviousDuration { get; }
    long CollectedDuration { get; }
    long DurationAtReset { get; set; }

    event Action ConnectionOk;
    event Action ConnectionNok;
    bool IsVolumeBased { get; }
    void ChangeState();
    void DoManualConnect();
    void DisconnectStandby();
  }
}
