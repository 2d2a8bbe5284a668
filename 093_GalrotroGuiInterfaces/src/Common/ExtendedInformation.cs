namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// A single extra attribute shown with a connection.
    /// </summary>
    public enum ExtendedInformation
    {
        None,
        Roaming,
        HomeZone,
        Encrypted,

        // Names the GUI views use
        Homezone = HomeZone,
        AirportEncryption = Encrypted,
        WlanProfileExistsAndIsWpaProtected = Encrypted,
        FullWlan = 4,

        // Names the status model (105) uses
        WlanSecured = Encrypted,
    }
}
