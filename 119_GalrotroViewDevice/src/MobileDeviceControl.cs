/*
 * Shows a mobile device as a row with an enable checkbox. After the base refresh, it reads from
 * the device whether the user may switch it on or off, and its current state. It dims the image
 * when the device's status is one of the disabled modes.
 */
using Galrotro.Core.Contracts;
using Galrotro.Resources;

namespace Galrotro.View.Device
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class MobileDeviceControl : DeviceControl
    {
        public MobileDeviceControl(IGuiDevice device)
            : base(device)
        {
        }

        public override void UpdateControl()
        {
            base.UpdateControl();

            if (Item == null)
            {
                return;
            }
            // Items that are not mobile devices keep only the base refresh.
            var mobileDevice = Item as IGuiMobileDevice;
            if (mobileDevice == null)
            {
                return;
            }

            CheckBoxText = Strings.DeviceEnabled;
            // The checkbox appears only on the item that reports IsCurrent.
            IsCheckboxVisible = Item.IsCurrent;
            bool isChecked;
            // The return value says whether the user may toggle the device, and isChecked receives
            // its present enabled state.
            bool enabled = mobileDevice.IsSoftwareEnablingOrDisablingDeviceAllowed(out isChecked);
            IsCheckboxEnabled = enabled;
            IsSelectable = true;
            Checked = isChecked;
            // Four boot or hardware disabled statuses dim the image. Every other status clears the
            // flag, so a later refresh after the status changes back undoes an earlier dimming.
            switch (mobileDevice.Status)
            {
                case ActivityMode.TemporaryDisabledInBootMode:
                case ActivityMode.PermanentDisabledInBootMode:
                case ActivityMode.HardwareDisabled:
                case ActivityMode.BootfailedAndDeviceHardwareDisabled:
                    ShowImageDisabled = true;
                    break;
                default:
                    ShowImageDisabled = false;
                    break;
            }
        }
    }
}
