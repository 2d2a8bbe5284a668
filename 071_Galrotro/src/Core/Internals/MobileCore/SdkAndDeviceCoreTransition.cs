/*
 * Bit flags for device changes; the five members are single bits, so any mix fits in 0x1F and 0
 * means none is set.
 */
using System;

namespace Galrotro.Core.Internals.MobileCore
{
   [Flags]
   internal enum SdkAndDeviceCoreTransition
   {
      ToBeRemovedDevice              = 0x0001,
      DeviceExists                   = 0x0002,
      DeviceStatus                   = 0x0004,
      DeviceIsActive                 = 0x0008,
      ToBeRemovedDeviceIsActiveFaked = 0x0010,
   }
}
