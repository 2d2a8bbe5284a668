/*
 * State enums for SDK lifecycle, SIM lock, session management, device adding and sessions, plus an
 * async-result contract with cancellation.
 */
using System;
using System.Net.NetworkInformation;

namespace Galrotro.DeviceAccess.Obridex
{
  internal delegate void AsyncCallbackEx(IAsyncResultEx ar);

  /// <summary>
  /// Adds Cancel to IAsyncResult, so whoever holds a result passed to an AsyncCallbackEx can ask
  /// for cancellation.
  /// </summary>
  internal interface IAsyncResultEx : IAsyncResult
  {
    void Cancel();
  }

  internal enum SdkState
  {
    Initializing,
    Running,
    Stopping,
    Stopped,
    Resetting,
    ResetPaused
  }

  /// <summary>
  /// Enum class that hold the card lock states for PIN and PUK functions
  /// </summary>
  internal enum SimLockState
  {
    /// <summary>
    /// Unknown has value zero, so an uninitialized field reads as Unknown.
    /// </summary>
    Unknown,
    UnlockWithPin1,
    UnlockWithPuk1,
    UnlockWithPin2,
    UnlockWithPuk2,
    Unlocked,
    SimKaput
  }

  internal enum SMState
  {
    SMStartup,
    SMIdle,
    SMSingleSession,
  }

  internal enum AddingState
  {
    NotAdding,
    Adding,
    KnownDeviceInserted,
    NewDeviceNotConfirmed,
    NewDeviceConfirmed,
  }

  internal enum SessionState
  {
    Idle,
    Inactive,
    Active,
    CancelDisconnect,
  }
}
