/*
 * Bit flags that combine, so 1|4 = 5 means both the current device and the SDK status changed.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
    using System;

    [Flags]
    internal enum SdkHandlerChange
    {
        None = 0,
        CurrentDeviceChanged = 1,
        SupportedDevicesChanged = 2,
        SdkStatusChanged = 4
    }
}
