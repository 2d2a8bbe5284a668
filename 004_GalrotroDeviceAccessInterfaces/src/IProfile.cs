namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// IProfile interface.
    /// </summary>
    public interface IProfile
    {
        /// <summary>
        /// Gets or sets the name of current profile.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Indicate is profile default.
        /// </summary>
        bool IsDefault { get; set; }
    }
}
