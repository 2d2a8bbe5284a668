/*
 * Result codes: ApnStatus for reading the APN list, and TryState for the outcome of trying the
 * APNs in frmApnChecker.
 */
namespace Galrotro.Plugin.ApnChecker
{
  public enum ApnStatus
  {
    NoApnFound = 0,
    MisaliaNotStarted = 1,
    MisaliaNotReady = 2,
    MisaliaInvalidState = 3,
    AlreadyConnected = 4,
    ApnsAvailable = 5
  }

  public enum TryState
  {
    NoStarted = 0,
    Working = 1,
    Connected = 2,
    NoHit = 3,
    Canceled = 4
  }
}
