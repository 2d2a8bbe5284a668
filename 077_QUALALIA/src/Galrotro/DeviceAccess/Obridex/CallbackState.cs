/*
 * Bit flags for device and network conditions; each member holds its own bit, so several can be
 * combined and tested independently.
 */
using System;

namespace Galrotro.DeviceAccess.Obridex
{
  [Flags]
  internal enum CallbackState
  {
    /// <summary>
    /// Because None is zero, HasFlag(None) is true for every value.
    /// </summary>
    None = 0x00000000,
    CardDetected = 0x00000001,
    CardLocked = 0x00000002,
    NetworkAvailable = 0x00000004,
    NoService = 0x00000008,
    DeviceInfoReady = 0x00000010,
    NetworkAvailableAutoReconnect = 0x00000020,
    Connected = 0x00000040,
    WanSdkDisabled = 0x00000080,
    CardUnstable = 0x00000100,
    FirstNetworkAvailableRecd = 0x00000200,
  }
}
