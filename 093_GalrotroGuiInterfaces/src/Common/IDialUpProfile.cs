namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// One dial-up entry as shown in the interface.
    /// </summary>
    public interface IDialUpProfile
    {
        /// <summary>
        /// Gets the DialUp name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the DialUp device.
        /// </summary>
        string Device { get; set; }

        /// <summary>
        /// Determines whether the profile uses AutoVPN.
        /// </summary>
        bool IsAutoVpn { get; set; }

        /// <summary>
        /// Gets the local DialUp phone number.
        /// </summary>
        string LocalPhoneNumber { get; set; }

        /// <summary>
        /// Gets the DialUp phone prefix.
        /// </summary>
        string PhonePrefix { get; set; }

        /// <summary>
        /// Determines whether the profile is locked.
        /// </summary>
        bool IsLockedEntry { get; set; }
    }
}
