using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.View.Device
{
    /// <summary>
    /// Device Control factory
    /// </summary>
    internal sealed class DeviceControlFactory
    {
        /// <summary>
        /// Device Control factory
        /// </summary>
        /// <param name="device">the device to create a control for</param>
        internal DeviceControl CreateControl(IGuiDevice device)
        {
            // Embedded and dongle modems share one control; phones get the dial-up control.
            switch (device.DeviceType)
            {
                case DeviceType.Embedded:
                case DeviceType.Dongle:
                    return new MobileDeviceControl(device);
                case DeviceType.Phone:
                    return new DialUpDeviceControl(device);
                // Any other device type falls back to the plain base control, so a control is
                // always returned.
                default:
                    // we have to return something, therefore should not normally happen
                    return new DeviceControl(device);
            }
        }
    }
}
