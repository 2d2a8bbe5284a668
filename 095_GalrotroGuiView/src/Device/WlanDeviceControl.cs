/*
 * Shows a WLAN device entry with the same WLAN image for every item and no settings button.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Device
{
    internal sealed class WlanDeviceControl : DeviceControl
    {
        protected override void SetImageForItem()
        {
            Image = Images.WLAN_40x54;
        }

        internal WlanDeviceControl(IGuiWlanDevice device)
            : base(device)
        {
            ShowSettingsButton = false;
        }
    }
}
