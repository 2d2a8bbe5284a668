namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Web-ui anchors
    /// </summary>
    public interface IL0DeviceExtraInformationWebUi
    {
        /// <summary>
        /// The anchor for the 'Home' menu item
        /// </summary>
        string Home { get; }

        /// <summary>
        /// The anchor for the 'SMS' menu item
        /// </summary>
        string Sms { get; }

        /// <summary>
        /// The anchor for the 'Account' menu item
        /// </summary>
        string Account { get; }

        /// <summary>
        /// The anchor for the 'Settings' menu item
        /// </summary>
        string Settings { get; }

        /// <summary>
        /// The anchor for the 'Help' menu item
        /// </summary>
        string Help { get; }

        /// <summary>
        /// The anchor for the 'Locked (Device/Network drop down) menu item
        /// </summary>
        string Locked { get; }
    }
}
