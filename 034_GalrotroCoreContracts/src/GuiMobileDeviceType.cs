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
        Mobile
    }
}
