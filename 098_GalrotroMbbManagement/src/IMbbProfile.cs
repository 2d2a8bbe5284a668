namespace Galrotro.MbbManagement
{
    /// <summary>
    /// A connection profile stored for a device.
    /// </summary>
    public interface IMbbProfile : IMbbObject
    {
        string Name { get; }

        /// <summary>
        /// Writes access string, user, password, authentication and the default flag into the
        /// stored profile; false when the device refused it.
        /// </summary>
        bool Update(string apn, string user, string password, MbbSecurityType security, bool isDefault);
    }
}
