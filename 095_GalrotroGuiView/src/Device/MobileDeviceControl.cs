/*
 * Renders a mobile device entry: the image is chosen by device type and the name becomes the text.
 * The checkbox, selection and greyed-out states come from the mobile-device interface, and the
 * settings button's visibility is fixed at construction from the device.
 */
using System.Drawing;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Device
{
    internal sealed class MobileDeviceControl : DeviceControl
    {
        /// <summary>
        /// Returns with no change when Item is null. An item that is not a mobile device gets only
        /// its image and name, so any earlier checkbox settings stay as they were.
        /// </summary>
        internal override void UpdateControl()
        {
            if (Item == null)
            {
                return;
            }

            SetImageForItem();
            Text = Item.Name;

            IGuiMobileDevice device = Item as IGuiMobileDevice;
            if (device == null)
            {
                return;
            }

            CheckBoxText = Strings.DeviceEnabled;
            // The enable checkbox shows only for the current device; whether it can be toggled is
            // a separate flag.
            IsCheckboxVisible = device.IsCurrent;
            IsCheckboxEnabled = device.SoftwareEnablingOrDisablingDeviceIsAllowed;
            IsSelectable = true;
            Checked = device.DeviceIsEnabled;
            ShowImageDisabled = device.DeviceIsGreyedOut;
        }

        protected override void SetImageForItem()
        {
            IGuiMobileDevice device = Item as IGuiMobileDevice;
            // Mobile_40x54 is kept for a non-mobile item and for any device type not listed in the
            // switch below.
            Image image = Images.Mobile_40x54;

            if (device != null)
            {
                switch (device.DeviceType)
                {
                    case GuiMobileDeviceType.BuiltIn:
                        image = Images.BuiltIn_40x54;
                        break;
                    case GuiMobileDeviceType.Bluetooth:
                        image = Images.Bluetooth_40x54;
                        break;
                    case GuiMobileDeviceType.USB:
                        image = Images.USB_40x54px;
                        break;
                    case GuiMobileDeviceType.Phone:
                        image = Images.Phone_40x54;
                        break;
                    case GuiMobileDeviceType.ExpressCard:
                        image = Images.ExpressCard_40x54;
                        break;
                    default:
                        break;
                }
            }

            Image = image;
        }

        internal MobileDeviceControl(IGuiMobileDevice device)
            : base(device)
        {
            ShowSettingsButton = device.DeviceHasSettings;
        }
    }
}
