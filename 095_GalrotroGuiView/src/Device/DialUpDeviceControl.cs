/*
 * Device control for dial-up devices that always shows its settings button and uses the fixed
 * dial-up image.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Device
{
    sealed class DialUpDeviceControl : DeviceControl
    {
        internal DialUpDeviceControl(IGuiDialUpDevice device)
            : base(device)
        {
            ShowSettingsButton = true;
        }

        protected override void SetImageForItem()
        {
            Image = Images.Fix_Dial_Up_40x54;
        }
    }
}
