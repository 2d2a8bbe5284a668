/*
 * Lists the lifecycle states of SDK handling, with transitional values beside the settled states
 * Started, Paused and Stopped.
 */
using System.Timers;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;
using CommonObjects.Level1;

namespace Quickstartsdk.Level2
{
  internal enum SdkHandlingStatus
  {
    Starting,
    Started,
    Pausing,
    Paused,
    Resuming,
    Stopping,
    Stopped
  }
}
