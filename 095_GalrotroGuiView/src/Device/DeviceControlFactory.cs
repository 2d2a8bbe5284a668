/*
 * Builds the list control that matches a device's runtime interface, testing mobile, then WLAN,
 * then dial-up. The first match wins, so a device implementing several interfaces gets the
 * earliest type. Any other device yields null.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Device
{
    internal static class DeviceControlFactory
    {
        internal static DeviceControl CreateControl(IGuiDevice device)
        {
            var mobileDevice = device as IGuiMobileDevice;
            if (mobileDevice != null)
                return new MobileDeviceControl(mobileDevice);

            var wlanDevice = device as IGuiWlanDevice;
            if (wlanDevice != null)
                return new WlanDeviceControl(wlanDevice);

            var dialUpDevice = device as IGuiDialUpDevice;
            if (dialUpDevice != null)
                return new DialUpDeviceControl(dialUpDevice);

            return null;
        }
    }
}
