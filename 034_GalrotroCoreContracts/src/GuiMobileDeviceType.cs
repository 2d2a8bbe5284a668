namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// How a mobile device is attached to the machine.
    /// </summary>
    public enum GuiMobileDeviceType
    {
        BuiltIn,
        Bluetooth,
        Usb,
        Phone,
        ExpressCard,
        Mobile,

        // Names the core uses
        Gui_MobileDevice_Embedded = BuiltIn,
        Gui_MobileDevice_PCCard_USB = Usb,

        // Names the GUI views use
        USB = Usb,
    }
}
