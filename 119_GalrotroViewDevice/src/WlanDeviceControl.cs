/*
 * Shows a WLAN device as a non-selectable entry whose checkbox marks the current device and can be
 * ticked only for an enabled device that is not already current.
 */
using Galrotro.Contracts.Model;
using Galrotro.Resources;

namespace Galrotro.View.Device
{
    internal sealed class WlanDeviceControl : DeviceControl
    {
        public WlanDeviceControl(IGuiDevice device) : base(device)
        {
            this.IsSelectable = false;
        }

        public override void UpdateControl()
        {
            base.UpdateControl();

            if (this.Item == null)
                return;

            var device = this.Item as IWlanDevice;

            // Items that are not WLAN devices keep only what the base update set.
            if (device == null)
                return;

            this.Text = Item.Name;
            this.Checked = this.Item.IsCurrent;
            IsCheckboxVisible = true;
            CheckBoxText = Strings.DefaultString;
            ShowImageDisabled = !device.IsEnabled;
            this.IsCheckboxEnabled = !device.IsCurrent && device.IsEnabled;
        }
    }
}
